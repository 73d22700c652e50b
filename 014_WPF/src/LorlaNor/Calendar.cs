/*
 * Hosts a month-grid date picker whose months are CalendarMonth children of the UniformGrid
 * template part; their count comes from MonthRows × MonthColumns, and their dates come from
 * FirstVisibleMonth or LastVisibleMonth. MinDate and MaxDate coerce the visible months and decide
 * which dates can be selected, together with DisabledDaysOfWeek and DisabledDates. Every selection
 * change, from clicks, keys, commands or the public collections, goes through the shared
 * SelectedDateTracker between BeginUpdate and EndUpdate. The IsUpdating flag keeps day-button
 * events and collection events from feeding back into the tracker. Navigation can animate: the old
 * months are rendered to a bitmap, and the two views slide apart on a DispatcherTimer.
 */
namespace LorlaNor {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Controls.Internal;

    /// <summary>
    /// Represents a control that enables a user to select a date by using a visual calendar display.
    /// </summary>    
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    [TemplatePart(Name = "PART_MonthsViewContainer", Type = typeof(UniformGrid))]
    [StyleTypedProperty(Property = "DayButtonStyle", StyleTargetType = typeof(CalendarDayButton))]
    [StyleTypedProperty(Property = "PreviousButtonStyle", StyleTargetType = typeof(RepeatButton))]
    [StyleTypedProperty(Property = "NextButtonStyle", StyleTargetType = typeof(RepeatButton))]
    [StyleTypedProperty(Property = "WeekButtonStyle", StyleTargetType = typeof(BareButton))]
    [StyleTypedProperty(Property = "MonthSelectorStyle", StyleTargetType = typeof(BareButton))]
    [StyleTypedProperty(Property = "DayHeaderStyle", StyleTargetType = typeof(BareButton))]
    [StyleTypedProperty(Property = "DayHeaderSeparatorStyle", StyleTargetType = typeof(System.Windows.Shapes.Rectangle))]
    [StyleTypedProperty(Property = "WeekNumberSeparatorStyle", StyleTargetType = typeof(System.Windows.Shapes.Rectangle))]
    [StyleTypedProperty(Property = "HeaderStyle", StyleTargetType = typeof(System.Windows.Controls.Border))]
    [StyleTypedProperty(Property = "MonthPickerStyle", StyleTargetType = typeof(MonthPicker))]
    [StyleTypedProperty(Property = "MonthStyle", StyleTargetType = typeof(CalendarMonth))]
    [StyleTypedProperty(Property = "FooterStyle", StyleTargetType = typeof(System.Windows.Controls.Border))]
    [StyleTypedProperty(Property = "TodayButtonStyle", StyleTargetType = typeof(Button))]
    [StyleTypedProperty(Property = "MonthHeaderStyle", StyleTargetType = typeof(System.Windows.Controls.Label))]
    public class Calendar : Control, IThemedControl, IDateRangeControl {
        #region Constructors

        // Runs once per type. It makes the calendar itself non-focusable and not a tab stop, so
        // keyboard focus lands on the day buttons, whose key events then reach OnKeyDown. It
        // registers class handlers and builds the static commands before any instance exists.
        static Calendar() {
            FocusableProperty.OverrideMetadata(typeof(Calendar), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
            IsTabStopProperty.OverrideMetadata(typeof(Calendar), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
            HorizontalAlignmentProperty.OverrideMetadata(typeof(Calendar), new FrameworkPropertyMetadata(HorizontalAlignment.Center));
            VerticalAlignmentProperty.OverrideMetadata(typeof(Calendar), new FrameworkPropertyMetadata(VerticalAlignment.Center));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Calendar), new FrameworkPropertyMetadata(typeof(Calendar)));

            // Class handlers receive the Selected and Unselected routed events that bubble up from
            // every CalendarDayButton inside any Calendar instance. This way all button-driven
            // selection flows through ApplyDayButtonSelection.
            EventManager.RegisterClassHandler(typeof(Calendar), CalendarDayButton.SelectedEvent, new RoutedEventHandler(OnDayButtonSelected));
            EventManager.RegisterClassHandler(typeof(Calendar), CalendarDayButton.UnselectedEvent, new RoutedEventHandler(OnDayButtonUnselected));
            EventManager.RegisterClassHandler(typeof(Calendar), Mouse.MouseWheelEvent, new MouseWheelEventHandler(OnCalendarMouseWheel));

            // Fills the static command fields. NextPage, PreviousPage, NextMonth, PreviousMonth
            // and Today would return null if read before this ran, and the static constructor
            // guarantees that it runs first.
            InitializeCommands();
        }

        // Assigns WeekendDays through its setter so that the collection-changed handler gets
        // attached.
        public Calendar() {
            WeekendDays = CreateDefaultWeekendDays();
            CoerceValue(FirstDayOfWeekProperty);
            // EnableDayHeaderSelector defaults to true while SelectionMode defaults to Single, and
            // coercion only runs when asked for. Forcing it here makes the property read false
            // from the start.
            CoerceValue(EnableDayHeaderSelectorProperty);
        }

        #endregion
        #region Fields

        // The template part that holds the CalendarMonth views. It stays null until
        // OnApplyTemplate, and IsTemplateApplied, MonthViews and every layout method test it
        // before touching months.
        private UniformGrid monthsViewContainer;
        // Re-entrancy guard. UpdateMonths writes FirstVisibleMonth and LastVisibleMonth, whose
        // change callbacks call UpdateMonths again. While this flag is set, those nested calls
        // return at once.
        private bool isUpdatingMonths;
        private DateRangeCollection disabledDates;
        // Created lazily by the Selection property, so every caller shares one tracker bound to
        // this calendar.
        private SelectedDateTracker selection;
        private WeekDaysCollection weekendDays;
        private SelectedDateCollection selectedDates;
        // The fixed end of a shift-range selection. Single clicks, toggles and arrow moves set it,
        // and SelectDateRange reads it as the start of the range.
        private DateTime? selectionAnchor;
        // A new timer is created for each transition and set back to null in StopTransition. While
        // no animation runs, it is null.
        private DispatcherTimer transitionTimer;
        // Optional template child named PART_DuplicateView that shows the snapshot of the old
        // months during a slide. When the template has no such element, CanAnimateTransition is
        // false and navigation jumps without animation.
        private Bitmap CalendarView;
        private bool isTransitionRunning;
        private bool transitionForward;
        // The container width is divided by this to get the pixels moved per tick. For example, a
        // 210-pixel container moves 10.5 pixels per tick, which takes about 20 ticks.
        private const int TransitionSteps = 20;
        // Horizontal offsets, in pixels, of the live months view and of the snapshot. The live
        // view counts down from the full width to zero, while the snapshot counts up from zero.
        private double currentViewOffset;
        private double previousViewOffset;

        // Ordered list of selected dates as read in this class. FirstSelectedDate takes index 0,
        // and SelectDateRange takes the last element as a fallback anchor.
        internal IList<DateTime> selectedDateList = new List<DateTime>();

        internal bool IsTemplateApplied {
            get { return monthsViewContainer != null; }
        }

        // Returns null before the template is applied. Callers either check for null or test
        // IsTemplateApplied before enumerating the months.
        internal UIElementCollection MonthViews {
            get {
                if (monthsViewContainer == null) {
                    return null;
                }
                return monthsViewContainer.Children;
            }
        }

        internal SelectedDateTracker Selection {
            get {
                // Copies the field to a local and creates the tracker on first access, passing
                // this calendar as its owner.
                SelectedDateTracker s = selection;
                if (s == null) {
                    s = selection = new SelectedDateTracker(this);
                }
                return s;
            }
        }

        internal DateTime? FirstSelectedDate {
            get {
                // Reports the first date in selectedDateList, or null when nothing is selected.
                if (selectedDateList.Count != 0) {
                    return selectedDateList[0];
                }
                return null;
            }
        }

        internal DateTime? SelectionAnchor {
            get { return selectionAnchor; }
            set { selectionAnchor = value; }
        }

        #endregion
        #region Dependency Properties

        #region DayHeaderFormat

        // When the format changes after the template exists, every month rebuilds its day headers.
        // The validate callback rejects any value other than the five named formats, and WPF then
        // throws ArgumentException from SetValue.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DayHeaderFormatProperty = DependencyProperty.Register("DayHeaderFormat", typeof(DayNameFormat), typeof(Calendar),
                new FrameworkPropertyMetadata(DayNameFormat.Short, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;
            if (c.IsTemplateApplied) {
                foreach (CalendarMonth m in c.MonthViews) m.UpdateDayHeaders();
            }
        }), delegate(object value) {
            DayNameFormat v = (DayNameFormat)value;
            return v == DayNameFormat.Full ||
                    v == DayNameFormat.Short ||
                    v == DayNameFormat.Shortest ||
                    v == DayNameFormat.FirstTwoLetters ||
                    v == DayNameFormat.FirstLetter;
        });

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DayNameFormat DayHeaderFormat {
            get { return (DayNameFormat)GetValue(DayHeaderFormatProperty); }
            set { SetValue(DayHeaderFormatProperty, value); }
        }
        #endregion
        #region ShowWeekNumber

        // Month views refresh their week numbers only when ShowWeekNumber is switched on.
        // Switching it off triggers no call into the months.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowWeekNumberProperty = DependencyProperty.Register("ShowWeekNumber", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.FalseValue, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;
            if ((bool)e.NewValue && c.IsTemplateApplied) {
                foreach (CalendarMonth m in c.MonthViews) m.UpdateWeekNumbers();
            }
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool ShowWeekNumber {
            get { return (bool)GetValue(ShowWeekNumberProperty); }
            set { SetValue(ShowWeekNumberProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region EnableWeekSelector

        // Coerced to false while SelectionMode is Single. WPF keeps the base value, so a true that
        // was set in Single mode reappears once the SelectionMode callback re-coerces under
        // Multiple or Extended.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EnableWeekSelectorProperty = DependencyProperty.Register("EnableWeekSelector", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.FalseValue, null, delegate(DependencyObject element, object value) {
            return ((Calendar)element).SelectionMode == SelectionMode.Single ? BoxedBooleans.FalseValue : value;
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool EnableWeekSelector {
            get { return (bool)GetValue(EnableWeekSelectorProperty); }
            set { SetValue(EnableWeekSelectorProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region EnableMonthSelector

        // Coerced the same way as EnableWeekSelector: it reads false in Single mode and keeps its
        // requested value otherwise.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EnableMonthSelectorProperty = DependencyProperty.Register("EnableMonthSelector", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.FalseValue, null, delegate(DependencyObject element, object value) {
            return ((Calendar)element).SelectionMode == SelectionMode.Single ? BoxedBooleans.FalseValue : value;
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool EnableMonthSelector {
            get { return (bool)GetValue(EnableMonthSelectorProperty); }
            set { SetValue(EnableMonthSelectorProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region WeekNumberFormat

        // The week numbers are recomputed only when they are visible and the month views exist.
        // Otherwise the new format is just stored until it is next used.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty WeekNumberFormatProperty = DependencyProperty.Register("WeekNumberFormat", typeof(WeekNumberFormat), typeof(Calendar),
                new FrameworkPropertyMetadata(WeekNumberFormat.Yearly, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;

            // MonthViews is null before the template is applied, so this check also covers the
            // case where no template has been applied yet.
            if (c.ShowWeekNumber &&
                    c.MonthViews != null) {
                foreach (CalendarMonth m in c.MonthViews) {
                    m.UpdateWeekNumbers();
                }
            }
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public WeekNumberFormat WeekNumberFormat {
            get { return (WeekNumberFormat)GetValue(WeekNumberFormatProperty); }
            set { SetValue(WeekNumberFormatProperty, value); }
        }
        #endregion
        #region HighlightWeekends

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty HighlightWeekendsProperty = DependencyProperty.Register("HighlightWeekends", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool HighlightWeekends {
            get { return (bool)GetValue(HighlightWeekendsProperty); }
            set { SetValue(HighlightWeekendsProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region HighlightToday

        public static readonly DependencyProperty HighlightTodayProperty = DependencyProperty.Register("HighlightToday", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool HighlightToday {
            get { return (bool)GetValue(HighlightTodayProperty); }
            set { SetValue(HighlightTodayProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region FirstDayOfWeek

        // A new first weekday reflows the day grid of each month. IsValidWeekDay rejects numeric
        // values outside the seven named days.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty FirstDayOfWeekProperty = DependencyProperty.Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(Calendar),
                new FrameworkPropertyMetadata(DayOfWeek.Sunday, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;
            if (c.IsTemplateApplied) {
                foreach (CalendarMonth m in c.MonthViews) m.RefreshLayout();
            }
        }), IsValidWeekDay);

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DayOfWeek FirstDayOfWeek {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }
        #endregion
        #region WeekendDays

        // Swapping the collection moves the changed handler from the old collection to the new
        // one. A null value is replaced by the Saturday and Sunday default, so the getter never
        // returns null once the constructor has run. The setter itself does not refresh the
        // months; they update on the next change to the collection or on template application.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public WeekDaysCollection WeekendDays {
            get { return weekendDays; }
            set {
                if (weekendDays != null) {
                    weekendDays.CollectionChanged -= WeekendDayCollectionChanged;
                }
                weekendDays = value ?? CreateDefaultWeekendDays();

                weekendDays.CollectionChanged += WeekendDayCollectionChanged;
            }
        }
        #endregion
        #region IsInMultiMonthView

        // Read-only for outside code. Only the MonthRows and MonthColumns callbacks set it, to
        // true when the grid has more than one row or column. LastVisibleMonth coercion and
        // navigation branch on it.
        private static readonly DependencyPropertyKey isInMultiMonthViewPropertyKey = DependencyProperty.RegisterReadOnly("IsInMultiMonthView", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.FalseValue,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsInMultiMonthViewProperty = isInMultiMonthViewPropertyKey.DependencyProperty;

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool IsInMultiMonthView {
            get { return (bool)GetValue(IsInMultiMonthViewProperty); }
            private set { SetValue(isInMultiMonthViewPropertyKey, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region SelectionMode

        // Every change re-coerces the three selector flags, so they read false in Single mode and
        // get their requested values back in the other modes.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(Calendar),
                new FrameworkPropertyMetadata(SelectionMode.Single,
                delegate(DependencyObject element, DependencyPropertyChangedEventArgs e) {
                    Calendar c = (Calendar)element;
                    c.CoerceValue(EnableWeekSelectorProperty);
                    c.CoerceValue(EnableMonthSelectorProperty);
                    c.CoerceValue(EnableDayHeaderSelectorProperty);
                }
            ));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public SelectionMode SelectionMode {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }
        #endregion
        #region SelectedDates

        [Obfuscation(Feature = "rename", Exclude = true)]
        public ObservableCollection<DateTime> SelectedDates {
            // Created on first access and hooked to SelectedDates_CollectionChanged. From then on,
            // edits made by outside code are forwarded to the tracker.
            get {
                if (selectedDates == null) {
                    selectedDates = new SelectedDateCollection(this);
                    selectedDates.CollectionChanged += SelectedDates_CollectionChanged;
                }
                return selectedDates;
            }
        }
        #endregion
        #region SelectedDate

        // The change callback hands the coerced value to OnSelectedDateChanged, which pushes it
        // into the tracker and raises SelectedDateChanged.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(Calendar),
                new FrameworkPropertyMetadata(null, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                    Calendar c = (Calendar)o;
                    c.OnSelectedDateChanged((DateTime?)e.OldValue, c.SelectedDate);
                }, delegate(DependencyObject d, object v) {
                    // Null passes through unchanged. A date rejected by IsSelectableDate is
                    // coerced back to the current SelectedDate, so setting a disabled or
                    // out-of-range date leaves the property as it was.
                    if (v == null) {
                        return null;
                    }

                    Calendar cal = (Calendar)d;
                    DateTime dt = (DateTime)v;

                    if (!cal.IsSelectableDate(dt)) {
                        return cal.SelectedDate;
                    }

                    return v;
                }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DateTime? SelectedDate {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }
        #endregion
        #region DisabledDaysOfWeek

        // Weekday flags for dates that may not be selected. A change makes each month refresh its
        // day states through RefreshDayStates.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DisabledDaysOfWeekProperty = DependencyProperty.Register("DisabledDaysOfWeek", typeof(DayOfWeekFlags), typeof(Calendar),
                new FrameworkPropertyMetadata(DayOfWeekFlags.None, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;
            if (c != null) {
                c.RefreshDayStates();
            }
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DayOfWeekFlags DisabledDaysOfWeek {
            get { return (DayOfWeekFlags)GetValue(DisabledDaysOfWeekProperty); }
            set { SetValue(DisabledDaysOfWeekProperty, value); }
        }
        #endregion
        #region DisabledDates

        // Created lazily with the purge handler attached. Assigning a new collection attaches the
        // handler to it and runs the handler at once, so selected dates that the new ranges cover
        // are dropped right away.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public DateRangeCollection DisabledDates {
            get {
                if (disabledDates == null) {
                    disabledDates = new DateRangeCollection();
                    disabledDates.CollectionChanged += DisabledDates_CollectionChanged;
                }
                return disabledDates;
            }
            set {
                disabledDates = value;
                disabledDates.CollectionChanged += DisabledDates_CollectionChanged;
                DisabledDates_CollectionChanged(null, null);
            }
        }

        // Deselects every selected date that the disabled ranges now contain, all inside one
        // tracker update, and then refreshes the day states. The sender and event arguments are
        // not read, which is why the DisabledDates setter can pass nulls.
        private void DisabledDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            IEnumerable<DateTime> toremove = SelectedDates.Where(d => DisabledDates.Contains(d));

            // If disabled dates are changed, some may get removed from the selection!
            Selection.BeginUpdate();
            // If any deselection throws before EndUpdate, committed stays false and Reset discards
            // the partial update instead of leaving the tracker mid-update.
            bool committed = false;
            try {
                foreach (DateTime dt in toremove) {
                    Selection.DeselectDate(dt);
                }
                Selection.EndUpdate();
                committed = true;
            } finally {
                if (!committed) {
                    Selection.Reset();
                }
            }
            RefreshDayStates();
        }
        #endregion
        #region MinDate

        // MaxDate is re-coerced first, so it is at least MinDate before the visible months are
        // clamped. The visible months are then re-clamped into the new range.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate", typeof(DateTime), typeof(Calendar),
                new FrameworkPropertyMetadata(DateTime.MinValue, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                    Calendar c = (Calendar)o;
                    c.CoerceValue(MaxDateProperty);
                    c.CoerceValue(FirstVisibleMonthProperty);
                    c.CoerceValue(LastVisibleMonthProperty);
                }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DateTime MinDate {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }
        #endregion
        #region MaxDate

        // The coerce callback raises any MaxDate below MinDate to MinDate, which keeps the range
        // from ever being inverted. A change re-clamps both visible months.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(Calendar),
                new FrameworkPropertyMetadata(DateTime.MaxValue, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                    Calendar c = (Calendar)o;
                    c.CoerceValue(FirstVisibleMonthProperty);
                    c.CoerceValue(LastVisibleMonthProperty);
                }, delegate(DependencyObject d, object v) {
                    Calendar c = (Calendar)d;

                    return ((DateTime)v < c.MinDate) ? c.MinDate : v;
                }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DateTime MaxDate {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }
        #endregion
        #region FirstVisibleMonth

        // The default is the first day of the month current when the type was loaded, evaluated
        // once. Coercion clamps into MinDate..MaxDate without moving the result to day 1, so a
        // MinDate in mid-month gives a mid-month FirstVisibleMonth.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty FirstVisibleMonthProperty = DependencyProperty.Register("FirstVisibleMonth", typeof(DateTime), typeof(Calendar),
                new FrameworkPropertyMetadata(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                    // Order of work: the event is raised and the months are laid out from this
                    // first month, and only then is LastVisibleMonth re-coerced against the new
                    // value.
                    Calendar c = (Calendar)o;
                    DateTime oldDate = (DateTime)e.OldValue;
                    DateTime newDate = c.FirstVisibleMonth;

                    c.UpdateAfterFirstVisibleMonthChanged(oldDate, newDate);
                    c.CoerceValue(LastVisibleMonthProperty);
                }, delegate(DependencyObject d, object v) {
                    Calendar c = (Calendar)d;
                    DateTime dt = (DateTime)v;
                    dt = (dt < c.MinDate) ? c.MinDate : dt;
                    dt = (dt > c.MaxDate) ? c.MaxDate : dt;
                    return dt;
                }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DateTime FirstVisibleMonth {
            get { return (DateTime)GetValue(FirstVisibleMonthProperty); }
            set { SetValue(FirstVisibleMonthProperty, value); }
        }
        #endregion
        #region LastVisibleMonth

        // Anchors the grid at its end. It is used by page-forward and mouse-wheel navigation in
        // multi-month view, and by UpdateMonths when it lays out backward from this month.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty LastVisibleMonthProperty = DependencyProperty.Register("LastVisibleMonth", typeof(DateTime), typeof(Calendar),
                new FrameworkPropertyMetadata(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                    Calendar c = (Calendar)o;
                    DateTime oldDate = (DateTime)e.OldValue;
                    DateTime newDate = (DateTime)e.NewValue;

                    c.UpdateAfterLastVisibleMonthChanged(oldDate, newDate);
                }, delegate(DependencyObject d, object v) {
                    Calendar c = (Calendar)d;
                    DateTime dt = ((DateTime)v);
                    // In single-month view, the last month can only equal FirstVisibleMonth,
                    // whatever value was requested. In multi-month view, the value is only clamped
                    // into MinDate..MaxDate.
                    if (!c.IsInMultiMonthView) {
                        if (dt != c.FirstVisibleMonth) {
                            return c.FirstVisibleMonth;
                        } else {
                            return dt;
                        }
                    }
                    dt = (dt < c.MinDate) ? c.MinDate : dt;
                    dt = (dt > c.MaxDate) ? c.MaxDate : dt;

                    return dt;
                }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DateTime LastVisibleMonth {
            get { return (DateTime)GetValue(LastVisibleMonthProperty); }
            set { SetValue(LastVisibleMonthProperty, value); }
        }
        #endregion
        #region ShowDayHeaders

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowDayHeadersProperty = DependencyProperty.Register("ShowDayHeaders", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool ShowDayHeaders {
            get { return (bool)GetValue(ShowDayHeadersProperty); }
            set { SetValue(ShowDayHeadersProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region ShowHeader

        public static readonly DependencyProperty ShowHeaderProperty = DependencyProperty.Register("ShowHeader", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool ShowHeader {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region HeaderTemplate

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DataTemplate HeaderTemplate {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }
        #endregion
        #region MonthPickerStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MonthPickerStyleProperty = DependencyProperty.Register("MonthPickerStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style MonthPickerStyle {
            get { return (Style)GetValue(MonthPickerStyleProperty); }
            set { SetValue(MonthPickerStyleProperty, value); }
        }
        #endregion
        #region HeaderStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register("HeaderStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style HeaderStyle {
            get { return (Style)GetValue(HeaderStyleProperty); }
            set { SetValue(HeaderStyleProperty, value); }
        }
        #endregion
        #region FooterTemplate

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register("FooterTemplate", typeof(DataTemplate), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public DataTemplate FooterTemplate {
            get { return (DataTemplate)GetValue(FooterTemplateProperty); }
            set { SetValue(FooterTemplateProperty, value); }
        }
        #endregion
        #region ShowFooter

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowFooterProperty = DependencyProperty.Register("ShowFooter", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool ShowFooter {
            get { return (bool)GetValue(ShowFooterProperty); }
            set { SetValue(ShowFooterProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region FooterStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty FooterStyleProperty = DependencyProperty.Register("FooterStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style FooterStyle {
            get { return (Style)GetValue(FooterStyleProperty); }
            set { SetValue(FooterStyleProperty, value); }
        }
        #endregion
        #region ShowNonMonthDays

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowNonMonthDaysProperty = DependencyProperty.Register("ShowNonMonthDays", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;
            if (c.IsTemplateApplied) {
                foreach (CalendarMonth m in c.MonthViews) m.RefreshLayout();
            }
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool ShowNonMonthDays {
            get { return (bool)GetValue(ShowNonMonthDaysProperty); }
            set { SetValue(ShowNonMonthDaysProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion
        #region TodayButtonStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TodayButtonStyleProperty = DependencyProperty.Register("TodayButtonStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style TodayButtonStyle {
            get { return (Style)GetValue(TodayButtonStyleProperty); }
            set { SetValue(TodayButtonStyleProperty, value); }
        }
        #endregion
        #region DayColumnWidth

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DayColumnWidthProperty = DependencyProperty.Register("DayColumnWidth", typeof(GridLength), typeof(Calendar),
                new FrameworkPropertyMetadata(new GridLength(1.0, GridUnitType.Star)));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public GridLength DayColumnWidth {
            get { return (GridLength)GetValue(DayColumnWidthProperty); }
            set { SetValue(DayColumnWidthProperty, value); }
        }
        #endregion
        #region MonthRows

        // Values of zero or less are coerced to 1. A change recomputes IsInMultiMonthView and
        // rebuilds the month views. For example, 2 rows and 3 columns make a multi-month grid of 6
        // months.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MonthRowsProperty = DependencyProperty.Register("MonthRows", typeof(int), typeof(Calendar),
                new FrameworkPropertyMetadata(1, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;
            c.IsInMultiMonthView = (c.MonthColumns > 1 || c.MonthRows > 1);
            c.UpdateMonths(true, true);
        }, delegate(DependencyObject d, object v) {
            return ((int)v > 0) ? v : 1;
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public int MonthRows {
            get { return (int)GetValue(MonthRowsProperty); }
            set { SetValue(MonthRowsProperty, value); }
        }
        #endregion
        #region MonthColumns

        // Same rules as MonthRows. Setting -4 gives 1 column, and any column or row count above 1
        // turns on multi-month view.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MonthColumnsProperty = DependencyProperty.Register("MonthColumns", typeof(int), typeof(Calendar),
                new FrameworkPropertyMetadata(1, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            Calendar c = (Calendar)o;
            c.IsInMultiMonthView = (c.MonthColumns > 1 || c.MonthRows > 1);
            c.UpdateMonths(true, true);
        }, delegate(DependencyObject d, object v) {
            return ((int)v > 0) ? v : 1;
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public int MonthColumns {
            get { return (int)GetValue(MonthColumnsProperty); }
            set { SetValue(MonthColumnsProperty, value); }
        }
        #endregion
        #region DayButtonStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DayButtonStyleProperty = DependencyProperty.Register("DayButtonStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style DayButtonStyle {
            get { return (Style)GetValue(DayButtonStyleProperty); }
            set { SetValue(DayButtonStyleProperty, value); }
        }
        #endregion
        #region DayHeaderStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DayHeaderStyleProperty = DependencyProperty.Register("DayHeaderStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style DayHeaderStyle {
            get { return (Style)GetValue(DayHeaderStyleProperty); }
            set { SetValue(DayHeaderStyleProperty, value); }
        }
        #endregion
        #region DayHeaderSeparatorStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DayHeaderSeparatorStyleProperty = DependencyProperty.Register("DayHeaderSeparatorStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style DayHeaderSeparatorStyle {
            get { return (Style)GetValue(DayHeaderSeparatorStyleProperty); }
            set { SetValue(DayHeaderSeparatorStyleProperty, value); }
        }
        #endregion
        #region WeekNumberSeparatorStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty WeekNumberSeparatorStyleProperty = DependencyProperty.Register("WeekNumberSeparatorStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style WeekNumberSeparatorStyle {
            get { return (Style)GetValue(WeekNumberSeparatorStyleProperty); }
            set { SetValue(WeekNumberSeparatorStyleProperty, value); }
        }
        #endregion
        #region WeekButtonStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty WeekButtonStyleProperty = DependencyProperty.Register("WeekButtonStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style WeekButtonStyle {
            get { return (Style)GetValue(WeekButtonStyleProperty); }
            set { SetValue(WeekButtonStyleProperty, value); }
        }
        #endregion
        #region MonthSelectorStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MonthSelectorStyleProperty = DependencyProperty.Register("MonthSelectorStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style MonthSelectorStyle {
            get { return (Style)GetValue(MonthSelectorStyleProperty); }
            set { SetValue(MonthSelectorStyleProperty, value); }
        }
        #endregion
        #region MonthStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MonthStyleProperty = DependencyProperty.Register("MonthStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style MonthStyle {
            get { return (Style)GetValue(MonthStyleProperty); }
            set { SetValue(MonthStyleProperty, value); }
        }
        #endregion
        #region MonthHeaderStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MonthHeaderStyleProperty = DependencyProperty.Register("MonthHeaderStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style MonthHeaderStyle {
            get { return (Style)GetValue(MonthHeaderStyleProperty); }
            set { SetValue(MonthHeaderStyleProperty, value); }
        }
        #endregion
        #region NextButtonStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty NextButtonStyleProperty = DependencyProperty.Register("NextButtonStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style NextButtonStyle {
            get { return (Style)GetValue(NextButtonStyleProperty); }
            set { SetValue(NextButtonStyleProperty, value); }
        }
        #endregion
        #region PreviousButtonStyle

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty PreviousButtonStyleProperty = DependencyProperty.Register("PreviousButtonStyle", typeof(Style), typeof(Calendar),
                new FrameworkPropertyMetadata(null));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public Style PreviousButtonStyle {
            get { return (Style)GetValue(PreviousButtonStyleProperty); }
            set { SetValue(PreviousButtonStyleProperty, value); }
        }
        #endregion
        #region EnableDayHeaderSelector

        // Defaults to true but is coerced to false whenever SelectionMode is Single. A false
        // request is never turned into true.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EnableDayHeaderSelectorProperty = DependencyProperty.Register("EnableDayHeaderSelector", typeof(bool), typeof(Calendar),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue, null, delegate(DependencyObject d, object v) {
            Calendar c = (Calendar)d;
            if (c.SelectionMode == SelectionMode.Single && (bool)v) {
                return BoxedBooleans.FalseValue;
            }
            return v;
        }));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool EnableDayHeaderSelector {
            get { return (bool)GetValue(EnableDayHeaderSelectorProperty); }
            set { SetValue(EnableDayHeaderSelectorProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion

        #endregion
        #region Routed Events

        #region SelectedDateChanged

        // Bubbles from the calendar and is raised from OnSelectedDateChanged each time
        // SelectedDate changes value.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent SelectedDateChangedEvent = EventManager.RegisterRoutedEvent("SelectedDateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Calendar));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler SelectedDateChanged {
            add { AddHandler(SelectedDateChangedEvent, value); }
            remove { RemoveHandler(SelectedDateChangedEvent, value); }
        }
        #endregion
        #region SelectedDatesChanged

        // Raised after the tracker commits a change made through SelectedDates, SelectDates or
        // DeselectDates.
        public static readonly RoutedEvent SelectedDatesChangedEvent = EventManager.RegisterRoutedEvent("SelectedDatesChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Calendar));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler SelectedDatesChanged {
            add { AddHandler(SelectedDatesChangedEvent, value); }
            remove { RemoveHandler(SelectedDatesChangedEvent, value); }
        }
        #endregion
        #region FirstVisibleMonthChanged

        // Raised from the FirstVisibleMonth change callback before the month views are
        // repositioned.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent FirstVisibleMonthChangedEvent = EventManager.RegisterRoutedEvent("FirstVisibleMonthChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Calendar));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler FirstVisibleMonthChanged {
            add { AddHandler(FirstVisibleMonthChangedEvent, value); }
            remove { RemoveHandler(FirstVisibleMonthChangedEvent, value); }
        }
        #endregion
        #region LastVisibleMonthChanged

        // Raised from the LastVisibleMonth change callback before the month views are
        // repositioned.
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent LastVisibleMonthChangedEvent = EventManager.RegisterRoutedEvent("LastVisibleMonthChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Calendar));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler LastVisibleMonthChanged {
            add { AddHandler(LastVisibleMonthChangedEvent, value); }
            remove { RemoveHandler(LastVisibleMonthChangedEvent, value); }
        }
        #endregion

        #endregion
        #region Routed Commands

        // Set once by InitializeCommands and shared by all calendars. The command handlers receive
        // the target calendar as their sender.
        private static RoutedCommand nextPageCommand;
        private static RoutedCommand previousPageCommand;
        private static RoutedCommand nextMonthCommand;
        private static RoutedCommand previousMonthCommand;
        private static RoutedCommand todayCommand;

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand NextPage {
            get {
                return nextPageCommand;
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand PreviousPage {
            get {
                return previousPageCommand;
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand NextMonth {
            get {
                return nextMonthCommand;
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand PreviousMonth {
            get {
                return previousMonthCommand;
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand Today {
            get {
                return todayCommand;
            }
        }

        #endregion
        #region Private Members

        // Creates the five routed commands and binds each one to its static handler at class
        // level, so any Calendar instance can execute them.
        private static void InitializeCommands() {
            nextMonthCommand = new RoutedCommand("NextMonth", typeof(Calendar));
            previousMonthCommand = new RoutedCommand("PreviousMonth", typeof(Calendar));
            nextPageCommand = new RoutedCommand("NextPage", typeof(Calendar));
            previousPageCommand = new RoutedCommand("PreviousPage", typeof(Calendar));
            todayCommand = new RoutedCommand("Today", typeof(Calendar));

            // Install the command bindings
            CommandHelper.RegisterCommandHandler(typeof(Calendar), nextMonthCommand, new ExecutedRoutedEventHandler(OnNextMonthExecuted));
            CommandHelper.RegisterCommandHandler(typeof(Calendar), previousMonthCommand, new ExecutedRoutedEventHandler(OnPreviousMonthExecuted));
            CommandHelper.RegisterCommandHandler(typeof(Calendar), nextPageCommand, new ExecutedRoutedEventHandler(OnNextPageExecuted));
            CommandHelper.RegisterCommandHandler(typeof(Calendar), previousPageCommand, new ExecutedRoutedEventHandler(OnPreviousPageExecuted));
            CommandHelper.RegisterCommandHandler(typeof(Calendar), todayCommand, new ExecutedRoutedEventHandler(OnTodayExecuted));
        }

        // Tells each month to recompute its weekend styling after the weekend set changes. It is
        // also called with nulls from OnApplyTemplate, so the first layout shows the current
        // weekends.
        private void WeekendDayCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (MonthViews != null) {
                foreach (CalendarMonth cm in MonthViews) cm.UpdateWeekendStates();
            }
        }

        // Forwards edits of the public SelectedDates collection to the tracker. Edits made before
        // the template exists, or made by the tracker itself during an update, are ignored. In
        // Single mode, outside edits throw InvalidOperationException. Add, Remove and Replace use
        // only the first item of each change, and Reset rebuilds the selection from the whole
        // collection.
        private void SelectedDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (!IsTemplateApplied || Selection.IsUpdating) return;

            if (SelectionMode == SelectionMode.Single) {
                throw new InvalidOperationException("Can only change the 'SelectedDates' collection if 'SelectionMode' is 'Multiple' or 'Extended'. Use 'SelectedDate' if 'SelectionMode' is 'Single'.");
            }
            Selection.BeginUpdate();
            bool committed = false;
            try {
                switch (e.Action) {
                    case NotifyCollectionChangedAction.Add:
                        DateTime added = (DateTime)e.NewItems[0];
                        Selection.SelectDate(added);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        DateTime removed = (DateTime)e.OldItems[0];
                        Selection.DeselectDate(removed);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        DateTime replaced = (DateTime)e.NewItems[0];
                        DateTime replacing = (DateTime)e.OldItems[0];
                        Selection.DeselectDate(replacing);
                        Selection.SelectDate(replaced);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Deselects a snapshot of every tracked date, then reselects whatever the
                        // collection now holds. The copy means the loop does not depend on
                        // selectedDateList staying unchanged while dates are deselected.
                        foreach (DateTime dt in selectedDateList.ToList()) {
                            Selection.DeselectDate(dt);
                        }
                        foreach (DateTime dt in (SelectedDateCollection)sender) {
                            Selection.SelectDate(dt);
                        }
                        break;
                    default:
                        throw new NotSupportedException(String.Format("Unexpected collection change action '{0}'.", e.Action));
                }
                Selection.EndUpdate();
                committed = true;
            } finally {
                if (!committed) {
                    Selection.Reset();
                }
            }
            OnSelectedDatesChanged();
        }

        // Builds the default weekend set of Saturday and Sunday. The constructor uses it, and so
        // does the WeekendDays setter when it is given null.
        private static WeekDaysCollection CreateDefaultWeekendDays() {
            WeekDaysCollection ret = new WeekDaysCollection();
            ret.Add(DayOfWeek.Saturday);
            ret.Add(DayOfWeek.Sunday);
            return ret;
        }

        // Moves the view to today's month, anchored as the first visible month, and then selects
        // today if it is selectable. In Single mode, or without Ctrl, today replaces the
        // selection; in Multiple or Extended mode, Ctrl+Today adds it to the existing dates.
        private static void OnTodayExecuted(object target, ExecutedRoutedEventArgs e) {
            Calendar c = target as Calendar;
            if (c == null) {
                return;
            }

            c.ChangeVisibleMonth(DateTime.Today, true);
            if (c.IsSelectableDate(DateTime.Today)) {
                if (c.SelectionMode == SelectionMode.Single) {
                    c.Selection.SelectSingleDate(DateTime.Today);
                } else if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
                    c.SelectDates(new DateTime[] { DateTime.Today });
                } else {
                    c.Selection.SelectSingleDate(DateTime.Today);
                }
            }
        }

        // Command handlers ignore targets that are not a Calendar. OnKeyDown calls them directly
        // with this as target and null arguments.
        private static void OnNextMonthExecuted(object target, RoutedEventArgs e) {
            Calendar c = target as Calendar;
            if (c == null) {
                return;
            }

            c.MoveToNextMonth();
        }

        // Moves forward by a whole page of MonthRows × MonthColumns months.
        private static void OnNextPageExecuted(object target, ExecutedRoutedEventArgs e) {
            Calendar c = target as Calendar;
            if (c == null) {
                return;
            }

            c.MoveToNextPage();
        }

        private static void OnPreviousMonthExecuted(object target, RoutedEventArgs e) {
            Calendar c = target as Calendar;
            if (c == null) {
                return;
            }

            c.MoveToPreviousMonth();
        }

        // Moves back by a whole page, stopping at MinDate.
        private static void OnPreviousPageExecuted(object target, ExecutedRoutedEventArgs e) {
            Calendar c = target as Calendar;
            if (c == null) {
                return;
            }

            c.MoveToPreviousPage();
        }

        protected override void OnInitialized(EventArgs args) {
            // Registers the control's theme resources before base initialization.
            ThemeHelper.EnsureThemeRegistered(this);

            base.OnInitialized(args);
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // The months container is required, while the duplicate view is optional; the cast
            // leaves CalendarView null when that element is missing or of another type.
            monthsViewContainer = ThemeHelper.FindRequiredElement<UniformGrid>(this, "PART_MonthsViewContainer");
            CalendarView = GetTemplateChild("PART_DuplicateView") as Bitmap;

            // Builds the month views for the current grid size, then applies the weekend states to
            // the new months.
            UpdateMonths(true, true);
            WeekendDayCollectionChanged(null, null);
        }

        // The event is raised first. The months are then laid out forward from the new first
        // month, and only when the template exists.
        private void UpdateAfterFirstVisibleMonthChanged(DateTime oldValue, DateTime newValue) {
            OnFirstVisibleMonthChanged(newValue);

            if (MonthViews != null) {
                UpdateMonths(true, false);
            }
        }

        // Lays the months out backward so that the new value becomes the final month of the grid.
        private void UpdateAfterLastVisibleMonthChanged(DateTime oldValue, DateTime newValue) {
            OnLastVisibleMonthChanged(newValue);

            if (MonthViews != null) {
                UpdateMonths(false, false);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        protected virtual void OnSelectedDateChanged(DateTime? oldSelectedDate, DateTime? newSelectedDate) {
            // When SelectedDate is set from outside, the tracker is told to select only that date.
            // While the tracker is itself updating, this step is skipped, so its own writes do not
            // loop back. A null value makes no tracker call here.
            if (!Selection.IsUpdating) {
                if (newSelectedDate.HasValue) {
                    Selection.SelectSingleDate(newSelectedDate.Value);
                }
            }
            RoutedEventArgs newEvent = new RoutedEventArgs { RoutedEvent = SelectedDateChangedEvent };
            RaiseEvent(newEvent);
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        protected virtual void OnSelectedDatesChanged() {
            RoutedEventArgs newEvent = new RoutedEventArgs { RoutedEvent = SelectedDatesChangedEvent };
            RaiseEvent(newEvent);
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        protected virtual void OnFirstVisibleMonthChanged(DateTime newDate) {
            RoutedEventArgs newEvent = new RoutedEventArgs { RoutedEvent = FirstVisibleMonthChangedEvent };
            RaiseEvent(newEvent);
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        protected virtual void OnLastVisibleMonthChanged(DateTime newDate) {
            RoutedEventArgs newEvent = new RoutedEventArgs { RoutedEvent = LastVisibleMonthChangedEvent };
            RaiseEvent(newEvent);
        }

        // Routes a day button's Selected event to the owning calendar. Events whose original
        // source is not a CalendarDayButton are ignored.
        private static void OnDayButtonSelected(object sender, RoutedEventArgs e) {
            Calendar c = sender as Calendar;
            if (c == null) {
                return;
            }
            CalendarDayButton b = e.OriginalSource as CalendarDayButton;
            if (b == null) {
                return;
            }

            c.ApplyDayButtonSelection(b, true, e);
        }

        // Routes a day button's Unselected event to ApplyDayButtonSelection with value false.
        private static void OnDayButtonUnselected(object sender, RoutedEventArgs e) {
            Calendar c = sender as Calendar;
            if (c == null) {
                return;
            }
            CalendarDayButton b = e.OriginalSource as CalendarDayButton;
            c.ApplyDayButtonSelection(b, false, e);
        }

        // Turns a button's IsSelected change into a tracker update. Changes raised while the
        // tracker is updating are ignored, because they mirror the tracker's own state onto
        // buttons. Marking the event handled stops it from bubbling past this calendar.
        internal void ApplyDayButtonSelection(CalendarDayButton button, bool value, RoutedEventArgs e) {
            if (Selection.IsUpdating) {
                return;
            }

            DateTime d = CalendarMonth.GetButtonDate(button);
            // Selecting a date that cannot be selected is reverted at once on the button, so the
            // button never shows a date that the tracker does not hold.
            if (IsSelectableDate(d) == false && value) {
                // The date cannot be selected.
                button.IsSelected = false;
                return;
            }

            Selection.BeginUpdate();
            try {
                if (value && IsSelectableDate(d)) {
                    Selection.SelectDate(d);
                } else if (!Selection.DeselectDate(d)) {
                    button.IsSelected = false;
                }
            } finally {
                Selection.EndUpdate();
            }
            e.Handled = true;
        }

        // Min and max are inclusive, so a date equal to MinDate or MaxDate can be selected unless
        // IsDateDisabled reports it.
        internal bool IsSelectableDate(DateTime date) {
            return !IsDateDisabled(this, date) &&
                    date >= MinDate &&
                    date <= MaxDate;
        }

        // Mirrors one date's selection state onto the first month whose FindDayButton returns a
        // button. The assignment happens only when the state differs, so no redundant Selected or
        // Unselected event is raised. Before the template exists, it does nothing.
        internal void SetDateSelected(DateTime date, bool value) {
            if (!IsTemplateApplied) {
                return;
            }

            CalendarDayButton button = null;
            foreach (CalendarMonth cm in MonthViews) {
                button = cm.FindDayButton(date);
                if (button != null) {
                    break;
                }
            }

            if (button != null && button.IsSelected != value) {
                button.IsSelected = value;
            }
        }

        // Applies a mouse click to the selection according to SelectionMode. In Single mode,
        // clicking an unselected day selects it; Ctrl-click on a selected day unselects it; a
        // plain click on a selected day changes nothing.
        internal void HandleDayButtonClick(CalendarDayButton button, MouseButton mouseButton) {
            DateTime date = CalendarMonth.GetButtonDate(button);

            switch (SelectionMode) {
                case SelectionMode.Single:
                    if (button.IsSelected) {
                        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
                            button.IsSelected = false;
                        }
                    } else {
                        button.IsSelected = true;
                    }
                    break;
                case SelectionMode.Multiple:
                    ToggleDateSelection(date);
                    break;
                case SelectionMode.Extended:
                    // Extended mode: Ctrl toggles one date, Shift selects from the anchor to this
                    // date, no modifier selects only this date, and Ctrl+Shift does nothing. This
                    // branch returns early because the anchor must survive shift-range clicks.
                    bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                    bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

                    if (ctrl && shift) break; // Nothing

                    if (ctrl) {
                        ToggleDateSelection(date);
                    } else if (shift) {
                        SelectDateRange(date, true);
                    } else {
                        SelectSingle(date);
                    }
                    ShowAndFocusDate(date, button.IsNoneMonth);
                    return;
                default:
                    break;
            }
            // Single and Multiple clicks always move the anchor to the clicked date.
            SelectionAnchor = date;

            ShowAndFocusDate(date, button.IsNoneMonth);
        }

        // Acts only for a selectable day that lies outside its month's own days. It brings that
        // day's month into view and focuses its button.
        private void ShowAndFocusDate(DateTime date, bool isOutsideMonth) {
            if (!isOutsideMonth || !IsSelectableDate(date)) {
                return;
            }

            if (IsInMultiMonthView) {
                // Anchors at the end only when the date falls in the month right after
                // LastVisibleMonth. For example, with months 3 to 5 shown, a trailing day of month
                // 6 sets LastVisibleMonth so the grid ends at 6, while a leading day of month 2
                // sets FirstVisibleMonth.
                ChangeVisibleMonth(date, date.Month != DateHelper.NextMonth(LastVisibleMonth, 1).Month);
            } else {
                ChangeVisibleMonth(date, true);
            }

            CalendarDayButton button = FindDayButton(date);
            if (button != null) {
                button.Focus();
            }
        }

        // Selects every day between the anchor and the given date, inclusive, in either order. For
        // example, an anchor on day 10 and a click on day 7 swap to select days 7, 8, 9 and 10.
        // With doAdd true, selected dates outside that span are dropped first, so the result is
        // exactly the span.
        internal void SelectDateRange(DateTime to, bool doAdd) {
            if (SelectionAnchor == null) {
                // Without an anchor, the last selected date is used, or else the first date shown
                // by the first month, which needs the template to be applied.
                SelectionAnchor = selectedDateList.Count > 0 ? selectedDateList[selectedDateList.Count - 1] : GetFirstDisplayedDate();
                if (SelectionAnchor == null) {
                    return;
                }
            }

            DateTime from = SelectionAnchor.Value;
            if (to < from) {
                DateTime temp = to;
                to = from;
                from = temp;
            }

            // Opens an update only when none is running, so the method can be nested inside a
            // caller's update without closing that update early.
            bool began = false;
            if (!Selection.IsUpdating) {
                began = true;
                Selection.BeginUpdate();
            }
            try {
                if (doAdd) {
                    foreach (DateTime dt in selectedDateList) {
                        if (dt >= from && dt <= to) {
                            continue;
                        }

                        Selection.DeselectDate(dt);
                    }
                }

                for (DateTime dt = from; dt <= to; dt = dt.AddDays(1)) {
                    Selection.SelectDate(dt);
                }
            } finally {
                if (began) {
                    Selection.EndUpdate();
                }
            }
        }

        // Reads the first displayed date of the first month view. It assumes the template is
        // applied and at least one month exists.
        private DateTime GetFirstDisplayedDate() {
            return ((CalendarMonth)MonthViews[0]).DisplayedDates[0];
        }

        // Replaces the selection with one date and anchors there. Dates that cannot be selected
        // are ignored, and the anchor keeps its old value.
        private void SelectSingle(DateTime date) {
            if (IsSelectableDate(date)) {
                Selection.SelectSingleDate(date);
                SelectionAnchor = date;
            }
        }

        // Adds the date if absent and anchors on it; otherwise removes it and leaves the anchor as
        // it was. Both paths go through SelectDates or DeselectDates, which raise
        // SelectedDatesChanged.
        private void ToggleDateSelection(DateTime date) {
            if (SelectedDates.Contains(date) == false) {
                SelectDates(new DateTime[] { date });
                SelectionAnchor = date;
            } else {
                DeselectDates(new DateTime[] { date });
            }
        }

        // Resizes and repositions the month views. resetMonths brings the child count to MonthRows
        // × MonthColumns, and first chooses whether layout starts at FirstVisibleMonth or ends at
        // LastVisibleMonth. It does nothing before the template exists or during its own nested
        // calls.
        private void UpdateMonths(bool first, bool resetMonths) {
            if (!IsTemplateApplied || isUpdatingMonths) {
                return;
            }

            int numMonths = MonthRows * MonthColumns;
            if (resetMonths) {
                int d = Math.Abs(MonthViews.Count - numMonths);
                // In multi-month view, d months are removed from the end, with their style binding
                // cleared, or d new bound months are appended. For example, going from 6 months to
                // 4 gives d = 2, and the last two months are removed.
                if (IsInMultiMonthView) {
                    // Resize the months collection
                    if (MonthViews.Count > numMonths) {
                        // Remove months
                        for (int i = 0; i < d; i++) {
                            int last = MonthViews.Count - 1;
                            CalendarMonth m = (CalendarMonth)MonthViews[last];
                            UnbindMonthStyle(m);
                            MonthViews.RemoveAt(last);
                        }
                    } else {
                        // Add months
                        for (int i = 0; i < d; i++) {
                            CalendarMonth cm = new CalendarMonth();
                            BindMonthStyle(cm);
                            MonthViews.Add(cm);
                        }
                    }
                } else {
                    // In single-month view, extra months are trimmed down to one, or one bound
                    // month is created when none exists yet.
                    if (MonthViews.Count >= 1) {
                        for (int i = 0; i < d; i++) {
                            int last = MonthViews.Count - 1;
                            MonthViews.RemoveAt(last);
                        }
                    } else {
                        CalendarMonth cm = new CalendarMonth();
                        BindMonthStyle(cm);
                        MonthViews.Add(cm);
                    }
                }

                // Months that already have a DisplayDate relayout at once, so a grid change is
                // reflected even when their date stays the same.
                foreach (CalendarMonth cm in MonthViews) {
                    if (PropertyValueChecks.HasLocalValue(cm, CalendarMonth.DisplayDateProperty)) {
                        cm.RefreshLayout();
                    }
                }
            }
            DateTime startingMonth;
            // In single view only month 0 is positioned, taking the first or last visible month as
            // requested.
            if (!IsInMultiMonthView) {
                startingMonth = first ? FirstVisibleMonth : LastVisibleMonth;
                ((CalendarMonth)MonthViews[0]).DisplayDate = startingMonth;
            } else {
                DateTime end;
                // Forward layout: the end is FirstVisibleMonth plus numMonths − 1, capped at
                // MaxDate. For example, a 2×2 grid starting at month 1 ends at month 4. Backward
                // layout subtracts from LastVisibleMonth and floors the start at MinDate.
                if (first) {
                    startingMonth = FirstVisibleMonth;
                    end = startingMonth.AddMonths(numMonths - 1);

                    if (end > MaxDate) end = MaxDate;
                } else {
                    end = LastVisibleMonth;
                    startingMonth = end.AddMonths((-numMonths) + 1);
                    if (startingMonth < MinDate) startingMonth = MinDate;
                }
                for (int i = 0; i < MonthViews.Count; i++) {
                    ((CalendarMonth)MonthViews[i]).DisplayDate = startingMonth.AddMonths(i);
                }
                // Writing both bounds fires their change callbacks. The flag makes the nested
                // UpdateMonths calls return, while the visible-month events are still raised.
                isUpdatingMonths = true;
                FirstVisibleMonth = startingMonth;
                LastVisibleMonth = end;
                isUpdatingMonths = false;
            }
        }

        // Return or Space on a day button applies selection by mode, arrows move focus, and Page
        // Up or Page Down page in multi-month view and step one month otherwise. Only handled keys
        // stop here; the others, and paging keys too, still reach base.OnKeyDown.
        protected override void OnKeyDown(KeyEventArgs e) {
            bool handled = false;
            switch (e.Key) {
                case Key.Return:
                case Key.Space:
                    CalendarDayButton cdb = e.OriginalSource as CalendarDayButton;
                    if (cdb == null || cdb.ContainingMonth == null) {
                        break;
                    }

                    // Return acts only when KeyboardNavigation.AcceptsReturn is true for the
                    // calendar. Otherwise it is left to base handling.
                    if (e.Key == Key.Return && !(bool)GetValue(KeyboardNavigation.AcceptsReturnProperty)) {
                        break;
                    }

                    // Selection is skipped only when Alt is held without Ctrl. Masking with
                    // Alt|Ctrl leaves exactly Alt in that case, while Ctrl+Alt or no modifier
                    // passes.
                    if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt) {
                        DateTime date = CalendarMonth.GetButtonDate(cdb);
                        switch (SelectionMode) {
                            case SelectionMode.Single:
                                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
                                    ToggleDateSelection(date);
                                } else {
                                    SelectSingle(date);
                                }
                                break;
                            case SelectionMode.Multiple:
                                ToggleDateSelection(date);
                                break;
                            case SelectionMode.Extended:
                                // Extended mode: Ctrl alone toggles, Shift alone extends from the
                                // anchor, and no Shift selects only this date. Ctrl+Shift matches
                                // no branch, and only these branches mark the key handled.
                                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == ModifierKeys.Control) {
                                    ToggleDateSelection(date);
                                    handled = true;
                                } else if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == ModifierKeys.Shift) {
                                    SelectDateRange(date, true);
                                    handled = true;
                                } else if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0) {
                                    SelectSingle(date);
                                    handled = true;
                                }
                                break;
                        }
                        // After a selection key, a day outside its month is brought into view and
                        // focused.
                        ShowAndFocusDate(date, cdb.IsNoneMonth);
                    }
                    break;
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    HandleArrowKey(e, out handled);
                    break;
                case Key.Prior:
                    if (IsInMultiMonthView) {
                        OnPreviousPageExecuted(this, null);
                    } else {
                        OnPreviousMonthExecuted(this, null);
                    }
                    break;
                case Key.Next:
                    if (IsInMultiMonthView) {
                        OnNextPageExecuted(this, null);
                    } else {
                        OnNextMonthExecuted(this, null);
                    }
                    break;
                case Key.End:
                    break;
                case Key.Home:
                    break;
            }

            if (handled) {
                e.Handled = true;
            } else {
                base.OnKeyDown(e);
            }
        }

        // Binds a month's Style two-way to the calendar's MonthStyle, so every month view follows
        // the same style setting.
        private void BindMonthStyle(CalendarMonth cm) {
            BindingHelper.BindTwoWay(this, MonthStyleProperty, cm, FrameworkElement.StyleProperty);
        }

        // Clears the style binding from a month that is being removed from the grid.
        private void UnbindMonthStyle(CalendarMonth cm) {
            BindingOperations.ClearBinding(cm, FrameworkElement.StyleProperty);
        }

        // Drops every selected date that has become unselectable and clears the matching button. A
        // copy is iterated while the tracker changes. The method returns at once when called
        // during another tracker update.
        internal void RemoveInvalidSelectedDates() {
            if (Selection.IsUpdating) {
                return;
            }

            Selection.BeginUpdate();
            try {
                foreach (DateTime date in SelectedDates.ToList()) {
                    if (IsSelectableDate(date)) {
                        continue;
                    }

                    Selection.DeselectDate(date);
                    CalendarMonth c = MonthViews.Cast<CalendarMonth>().SingleOrDefault(cm => cm.FindDayButton(date) != null);
                    if (c != null) {
                        c.FindDayButton(date).IsSelected = false;
                    }
                }
            } finally {
                Selection.EndUpdate();
            }
        }

        // Adds only selectable dates, in one tracker update. SelectedDatesChanged is raised after
        // a successful commit, even when every date was skipped; a failure resets the tracker
        // instead.
        internal void SelectDates(IEnumerable<DateTime> dates) {
            bool committed = false;
            try {
                Selection.BeginUpdate();
                foreach (DateTime date in dates) {
                    // Add only the valid ones.
                    if (IsSelectableDate(date) == false) {
                        continue;
                    }

                    Selection.SelectDate(date);
                }
                Selection.EndUpdate();
                committed = true;
            } finally {
                if (!committed) {
                    Selection.Reset();
                } else {
                    OnSelectedDatesChanged();
                }
            }
        }

        // Removes each given date in one tracker update. It raises SelectedDatesChanged on success
        // and calls Reset if anything throws.
        internal void DeselectDates(IEnumerable<DateTime> dates) {
            bool committed = false;
            try {
                Selection.BeginUpdate();

                foreach (DateTime date in dates) {
                    Selection.DeselectDate(date);
                }
                Selection.EndUpdate();
                committed = true;
            } finally {
                if (committed == false) {
                    Selection.Reset();
                } else {
                    OnSelectedDatesChanged();
                }
            }
        }

        // True when every date is in SelectedDates. It is also true for an empty sequence, since
        // All finds nothing to reject.
        internal bool AreAllDatesSelected(IEnumerable<DateTime> dates) {
            return dates.All(d => SelectedDates.Contains(d));
        }

        // Asks each month to recompute its day states after disabled days or disabled ranges
        // change. Before the template exists, it does nothing.
        private void RefreshDayStates() {
            if (!IsTemplateApplied) {
                return;
            }

            for (int i = 0; i < MonthViews.Count; i++) {
                ((CalendarMonth)MonthViews[i]).UpdateWeekendStates();
            }
        }

        // Validate callback for FirstDayOfWeek. An integer cast to DayOfWeek passes only if it is
        // one of the seven named days.
        internal static bool IsValidWeekDay(object value) {
            DayOfWeek weekday = (DayOfWeek)value;

            return weekday == DayOfWeek.Sunday ||
                    weekday == DayOfWeek.Monday ||
                    weekday == DayOfWeek.Tuesday ||
                    weekday == DayOfWeek.Wednesday ||
                    weekday == DayOfWeek.Thursday ||
                    weekday == DayOfWeek.Friday ||
                    weekday == DayOfWeek.Saturday;
        }

        // Works on any IDateRangeControl and reads only its interface members. Each weekday term
        // masks one flag out of DisabledDaysOfWeek and compares it with the date's own flag; for
        // example, with Saturday disabled, a Saturday matches the Saturday term. A date is also
        // disabled when a disabled range contains it or when it lies outside MinDate..MaxDate.
        internal static bool IsDateDisabled(IDateRangeControl c, DateTime date) {
            DayOfWeekFlags day = ToDayOfWeekFlags(date.DayOfWeek);

            return ((c.DisabledDaysOfWeek & DayOfWeekFlags.Sunday) == day) ||
                    ((c.DisabledDaysOfWeek & DayOfWeekFlags.Monday) == day) ||
                    ((c.DisabledDaysOfWeek & DayOfWeekFlags.Tuesday) == day) ||
                    ((c.DisabledDaysOfWeek & DayOfWeekFlags.Wednesday) == day) ||
                    ((c.DisabledDaysOfWeek & DayOfWeekFlags.Thursday) == day) ||
                    ((c.DisabledDaysOfWeek & DayOfWeekFlags.Friday) == day) ||
                    ((c.DisabledDaysOfWeek & DayOfWeekFlags.Saturday) == day) ||
                    c.DateRanges.Contains(date) ||
                    date < c.MinDate ||
                    date > c.MaxDate;
        }

        // Maps a weekday to its flag. DateTime.DayOfWeek always yields one of the seven named
        // values, so IsDateDisabled never receives the None fallback.
        private static DayOfWeekFlags ToDayOfWeekFlags(DayOfWeek dayOfWeek) {
            switch (dayOfWeek) {
                case DayOfWeek.Sunday:
                    return DayOfWeekFlags.Sunday;
                case DayOfWeek.Monday:
                    return DayOfWeekFlags.Monday;
                case DayOfWeek.Tuesday:
                    return DayOfWeekFlags.Tuesday;
                case DayOfWeek.Wednesday:
                    return DayOfWeekFlags.Wednesday;
                case DayOfWeek.Thursday:
                    return DayOfWeekFlags.Thursday;
                case DayOfWeek.Friday:
                    return DayOfWeekFlags.Friday;
                case DayOfWeek.Saturday:
                    return DayOfWeekFlags.Saturday;
            }
            return DayOfWeekFlags.None;
        }

        // Changes the visible months, ignoring targets outside MinDate..MaxDate. forward true sets
        // FirstVisibleMonth, and false sets LastVisibleMonth so the grid ends at newDate.
        private void ChangeVisibleMonth(DateTime newDate, bool forward) {
            if (newDate < MinDate || newDate > MaxDate) {
                return;
            }

            // The snapshot must be taken before the month property changes so that it shows the
            // old months. A transition still running is stopped first, so its timer and margins do
            // not conflict with the new slide.
            if (CanAnimateTransition) {
                if (isTransitionRunning) {
                    StopTransition();
                }

                CalendarView.Source = RenderMonthsView();

                if (forward) {
                    // The slide direction comes from comparing the target with the current anchor
                    // month. A later or equal date slides the new view in from the right.
                    transitionForward = (FirstVisibleMonth <= newDate); // If new date comes after old date
                    FirstVisibleMonth = newDate;
                } else {
                    transitionForward = (LastVisibleMonth <= newDate);
                    LastVisibleMonth = newDate;
                }
                StartTransition();
            } else {
                if (forward) {
                    FirstVisibleMonth = newDate;
                } else {
                    LastVisibleMonth = newDate;
                }
            }
        }

        // Both single-month moves anchor on FirstVisibleMonth, so in multi-month view the whole
        // grid shifts by one month.
        private void MoveToPreviousMonth() {
            ChangeVisibleMonth(DateHelper.PreviousMonth(FirstVisibleMonth, 1), true);
        }

        private void MoveToNextMonth() {
            ChangeVisibleMonth(DateHelper.NextMonth(FirstVisibleMonth, 1), true);
        }

        // Steps back by the number of visible months. If that falls before MinDate, it clamps to
        // MinDate, and it does nothing when the first month already equals MinDate. For example, a
        // 2×2 grid moves back 4 months.
        private void MoveToPreviousPage() {
            int numMonths = MonthColumns * MonthRows;
            DateTime newDate = FirstVisibleMonth.AddMonths(-numMonths);
            if (newDate < MinDate) {
                if (FirstVisibleMonth != MinDate) {
                    newDate = MinDate;
                } else {
                    return;
                }
            }

            ChangeVisibleMonth(newDate, true);
        }

        // Steps LastVisibleMonth forward by a page and anchors the grid at its end. An overshoot
        // clamps to MaxDate, and it does nothing when the last month already equals MaxDate.
        private void MoveToNextPage() {
            int numMonths = MonthColumns * MonthRows;
            DateTime newDate = LastVisibleMonth.AddMonths(numMonths);
            if (newDate > MaxDate) {
                if (LastVisibleMonth != MaxDate) {
                    newDate = MaxDate;
                } else {
                    return;
                }
            }

            ChangeVisibleMonth(newDate, false);
        }

        #region TransitionEffect Properties

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EnableTransitionEffectProperty = DependencyProperty.Register("EnableTransitionEffect", typeof(bool), typeof(Calendar), new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));

        [Bindable(true), Obfuscation(Feature = "rename", Exclude = true)]
        public bool EnableTransitionEffect {
            get { return (bool)GetValue(EnableTransitionEffectProperty); }
            set { SetValue(EnableTransitionEffectProperty, BoxedBooleans.GetBoxed(value)); }
        }
        // Animation needs both the optional duplicate view from the template and the
        // EnableTransitionEffect switch.
        private bool CanAnimateTransition {
            get {
                return CalendarView != null && EnableTransitionEffect;
            }
        }
        #endregion

        #region Effects

        // Starts a slide: the live months are pushed a full control width off one side by negative
        // and positive margins, and the snapshot is shown in place. A Render-priority timer then
        // ticks every 2 ms.
        private void StartTransition() {
            transitionTimer = new DispatcherTimer(DispatcherPriority.Render);
            currentViewOffset = ActualWidth;
            previousViewOffset = 0;

            transitionTimer.Interval = TimeSpan.FromMilliseconds(2);
            transitionTimer.Tick += OnTransitionTick;

            // Forward slides start the new view off to the right; backward slides start it off to
            // the left.
            monthsViewContainer.Margin = transitionForward ? new Thickness(currentViewOffset, 0, -currentViewOffset, 0) : new Thickness(-currentViewOffset, 0, currentViewOffset, 0);
            CalendarView.Visibility = Visibility.Visible;
            CalendarView.Margin = new Thickness(0);
            transitionTimer.Start();
            isTransitionRunning = true;
        }

        // Each tick moves both views by one twentieth of the container width. For example, 300
        // pixels gives 15 per tick. Once the live view's offset reaches zero or less,
        // StopTransition snaps everything into place.
        private void OnTransitionTick(object sender, EventArgs e) {
            double px = monthsViewContainer.ActualWidth / TransitionSteps;

            currentViewOffset -= px;
            previousViewOffset += px;

            if (currentViewOffset <= 0) {
                StopTransition();
            } else {
                // Forward: the live view enters from the right while the snapshot leaves to the
                // left. Backward mirrors this.
                if (transitionForward) {
                    monthsViewContainer.Margin = new Thickness(currentViewOffset, 0, -currentViewOffset, 0);
                    CalendarView.Margin = new Thickness(-previousViewOffset, 0, previousViewOffset, 0);
                } else {
                    monthsViewContainer.Margin = new Thickness(-currentViewOffset, 0, currentViewOffset, 0);
                    CalendarView.Margin = new Thickness(previousViewOffset, 0, -previousViewOffset, 0);
                }
            }
        }

        // Stops the timer, clears both margins, clears Shape.FillProperty on the snapshot and
        // hides it, then detaches the tick handler. ChangeVisibleMonth calls it both when a slide
        // ends and to interrupt one.
        private void StopTransition() {
            transitionTimer.Stop();
            CalendarView.Margin = monthsViewContainer.Margin = new Thickness();
            CalendarView.ClearValue(Shape.FillProperty);
            CalendarView.Visibility = Visibility.Hidden;
            isTransitionRunning = false;
            transitionTimer.Tick -= OnTransitionTick;
            transitionTimer = null;
        }

        // Renders the months container into a 96-DPI bitmap sized to its actual width and height,
        // rounded to whole pixels.
        private RenderTargetBitmap RenderMonthsView() {
            RenderTargetBitmap rtb = new RenderTargetBitmap(Convert.ToInt32(monthsViewContainer.ActualWidth), Convert.ToInt32(monthsViewContainer.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(monthsViewContainer);
            return rtb;
        }

        #endregion

        #endregion
        #region Protected Members

        // Moves keyboard focus from the focused day button to the next selectable date in the
        // arrow's direction. If that date has no button, or shows as a day outside its month, the
        // visible months change first. A successful focus without Ctrl also selects: Shift in
        // Extended mode extends the range, and otherwise only that date is selected and anchored.
        private void HandleArrowKey(KeyEventArgs e, out bool handled) {
            handled = false;
            switch (e.Key) {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    CalendarDayButton button = e.OriginalSource as CalendarDayButton;
                    if (button != null) {
                        DateTime date = CalendarMonth.GetButtonDate(button);
                        DateTime tomove = FindNextSelectableDate(this, date, e.Key);
                        CalendarDayButton temp = FindDayButton(tomove);
                        DateTime first = new DateTime(tomove.Year, tomove.Month, 1);

                        if (temp != null) {
                            // In multi-month view the grid is anchored at its start when the month
                            // holding the relevant button is the first month, and at its end
                            // otherwise. This keeps the target inside the grid.
                            if (temp.IsNoneMonth) {
                                if (!IsInMultiMonthView) {
                                    FirstVisibleMonth = first;
                                } else {
                                    if (temp.ContainingMonth.IsFirstMonth()) {
                                        FirstVisibleMonth = first;
                                    } else {
                                        LastVisibleMonth = first;
                                    }
                                }
                                // The lookup is repeated because changing the visible months
                                // rebuilds the buttons that hold each date.
                                temp = FindDayButton(tomove);
                            }
                        } else {
                            if (!IsInMultiMonthView) {
                                FirstVisibleMonth = first;
                            } else {
                                if (button.ContainingMonth.IsFirstMonth()) {
                                    FirstVisibleMonth = first;
                                } else {
                                    LastVisibleMonth = first;
                                }
                            }
                            temp = FindDayButton(tomove);
                        }

                        // handled is set only when focus actually moved. Ctrl+arrow moves focus
                        // without changing the selection.
                        if (temp.Focus()) {
                            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control) {
                                if (SelectionMode == SelectionMode.Extended && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                                    SelectDateRange(tomove, true);
                                } else {
                                    Selection.SelectSingleDate(tomove);
                                    SelectionAnchor = tomove;
                                }
                            }
                            handled = true;
                        }
                    }
                    break;
            }
        }

        // Returns the first button found across the months for the date, or null when no month
        // shows it.
        private CalendarDayButton FindDayButton(DateTime date) {
            CalendarDayButton ret = null;
            foreach (CalendarMonth cm in MonthViews) {
                ret = cm.FindDayButton(date);
                if (ret != null) {
                    break;
                }
            }

            return ret;
        }

        // Steps one day for Left or Right and seven days for Up or Down, then walks one day at a
        // time in the same direction until it finds a selectable date or reaches the range edge.
        // For example, Right from day 5 with days 6 and 7 disabled lands on day 8. If nothing
        // selectable is found, the starting date is returned.
        private static DateTime FindNextSelectableDate(Calendar c, DateTime where, Key direction) {
            DateTime ret = where;

            switch (direction) {
                case Key.Left:
                    ret = ret.AddDays(-1);
                    while (!c.IsSelectableDate(ret) && ret > c.MinDate) {
                        ret = ret.AddDays(-1);
                    }
                    break;
                case Key.Right:
                    ret = ret.AddDays(1);
                    while (!c.IsSelectableDate(ret) && ret < c.MaxDate) {
                        ret = ret.AddDays(1);
                    }
                    break;
                case Key.Up:
                    ret = ret.AddDays(-7);
                    while (!c.IsSelectableDate(ret) && ret > c.MinDate) {
                        ret = ret.AddDays(-1);
                    }
                    break;
                case Key.Down:
                    ret = ret.AddDays(7);
                    while (!c.IsSelectableDate(ret) && ret < c.MaxDate) {
                        ret = ret.AddDays(1);
                    }
                    break;
            }

            return c.IsSelectableDate(ret) ? ret : where;
        }

        // A positive wheel delta moves one month forward, anchored at the end in multi-month view;
        // any other delta moves one month back from the first month.
        private static void OnCalendarMouseWheel(object sender, MouseWheelEventArgs e) {
            Calendar c = sender as Calendar;
            if (c == null) {
                return;
            }

            if (e.Delta > 0) {
                if (c.IsInMultiMonthView) {
                    c.ChangeVisibleMonth(DateHelper.NextMonth(c.LastVisibleMonth, 1), false);
                } else {
                    c.ChangeVisibleMonth(DateHelper.NextMonth(c.FirstVisibleMonth, 1), true);
                }
            } else {
                c.ChangeVisibleMonth(DateHelper.PreviousMonth(c.FirstVisibleMonth, 1), true);
            }
        }

        #endregion

        #region IDateRangeControl Members

        // Explicit interface members forward to the dependency properties, so IsDateDisabled reads
        // the same values the calendar uses.
        System.DateTime IDateRangeControl.MinDate {
            get { return this.MinDate; }
            set { this.MinDate = value; }
        }

        System.DateTime IDateRangeControl.MaxDate {
            get { return this.MaxDate; }
            set { this.MaxDate = value; }
        }

        DayOfWeekFlags IDateRangeControl.DisabledDaysOfWeek {
            get { return this.DisabledDaysOfWeek; }
            set { this.DisabledDaysOfWeek = value; }
        }

        // DateRanges maps to DisabledDates, which creates the collection on first access.
        DateRangeCollection IDateRangeControl.DateRanges {
            get { return this.DisabledDates; }
        }
        #endregion
    }
}
