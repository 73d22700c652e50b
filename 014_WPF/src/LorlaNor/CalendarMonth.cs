/*
 * Lays out one month of a Calendar as a 6×7 grid of day buttons, with a row of weekday headers, a
 * column of week numbers, separator rectangles and a month-selector button. OnApplyTemplate finds
 * the owning Calendar, builds every child in the template's grid and calls RefreshLayout.
 * RefreshLayout fills the headers, then the day buttons, then the week numbers. UpdateDays fills
 * two shared lists: DisplayedDates holds every date shown, including neighbouring-month days, and
 * monthDates holds only the displayed month's days. Week-number lookup and every click handler
 * read those lists, so UpdateDays must run before any of them. The control looks up most styles,
 * visibilities and selection state on the owning Calendar.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Linq;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Globalization;
using Controls.Internal;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [TemplatePart(Name = ContentGridPartName, Type = typeof(Grid))]
    public class CalendarMonth : Control, IThemedControl
    {
        /// <summary>
        /// Only creates the empty child lists and the shared converter; the buttons themselves are
        /// built later in OnApplyTemplate, once a template grid exists.
        /// </summary>
        public CalendarMonth()
        {
            this.dayButtons = new List<CalendarDayButton>();
            this.dayHeaderButtons = new List<BareButton>();
            this.weekButtons = new List<BareButton>();
            this.visibilityConverter = new BooleanToVisibilityConverter();
        }
        /// <summary>
        /// Does nothing until OnApplyTemplate has set contentGrid, so calls made before the
        /// template is applied are silently ignored.
        /// </summary>
        internal void UpdateDayHeaders()
        {
            if (this.contentGrid == null)
            {
                return;
            }
            foreach (BareButton bareButton in this.dayHeaderButtons)
            {
                bareButton.ClearValue(ContentControl.ContentProperty);
            }
            // Header text starts at the calendar's FirstDayOfWeek and wraps around the week, e.g.
            // Monday (1) gives Mon, Tue … Sat, then Sun (0).
            DayNameFormat dayNameFormat = this.OwnerCalendar.DayHeaderFormat;
            int dayIndex = (int)this.OwnerCalendar.FirstDayOfWeek;
            CultureInfo equivalentCulture = this.OwnerCalendar.Language.GetEquivalentCulture();
            foreach (BareButton headerButton in this.dayHeaderButtons)
            {
                headerButton.Content = CalendarMonth.GetDayHeaderText(equivalentCulture.DateTimeFormat, dayNameFormat, dayIndex);
                // Enum.GetValues orders DayOfWeek by value, Sunday = 0 to Saturday = 6, so this
                // equals (DayOfWeek)dayIndex; the header click handler later reads this Tag to
                // pick matching days.
                headerButton.Tag = (DayOfWeek)Enum.GetValues(typeof(DayOfWeek)).GetValue(dayIndex);
                // Wraps 6 back to 0 so that seven steps visit each weekday exactly once.
                dayIndex = ((dayIndex + 1) % 7 == 0) ? 0 : (dayIndex + 1);
            }
        }
        /// <summary>
        /// Maps a header format to text from the culture's DateTimeFormatInfo; FirstLetter and
        /// FirstTwoLetters cut the full day name, and any other enum value yields an empty string.
        /// </summary>
        private static string GetDayHeaderText(DateTimeFormatInfo format, DayNameFormat nameFormat, int dayIndex)
        {
            switch (nameFormat)
            {
                case DayNameFormat.Full:
                    {
                        DayOfWeek dayOfWeek = (DayOfWeek)Enum.GetValues(typeof(DayOfWeek)).GetValue(dayIndex);
                        return format.GetDayName(dayOfWeek);
                    }

                case DayNameFormat.Short:
                    {
                        DayOfWeek dayOfWeek2 = (DayOfWeek)Enum.GetValues(typeof(DayOfWeek)).GetValue(dayIndex);
                        return format.GetAbbreviatedDayName(dayOfWeek2);
                    }

                case DayNameFormat.FirstLetter:
                    {
                        DayOfWeek dayOfWeek3 = (DayOfWeek)Enum.GetValues(typeof(DayOfWeek)).GetValue(dayIndex);
                        return format.GetDayName(dayOfWeek3).Substring(0, 1);
                    }

                case DayNameFormat.FirstTwoLetters:
                    {
                        DayOfWeek dayOfWeek4 = (DayOfWeek)Enum.GetValues(typeof(DayOfWeek)).GetValue(dayIndex);
                        return format.GetDayName(dayOfWeek4).Substring(0, 2);
                    }

                case DayNameFormat.Shortest:
                    {
                        DayOfWeek dayOfWeek5 = (DayOfWeek)Enum.GetValues(typeof(DayOfWeek)).GetValue(dayIndex);
                        return format.GetShortestDayName(dayOfWeek5);
                    }
            }
            return string.Empty;
        }
        /// <summary>
        /// Headers, then days, then week numbers; week numbers depend on the dates and buttons that
        /// UpdateDays has just filled.
        /// </summary>
        internal void RefreshLayout()
        {
            this.UpdateDayHeaders();
            this.UpdateDays();
            this.UpdateWeekNumbers();
        }
        static CalendarMonth()
        {
            // The month itself never takes focus, and Continue lets Tab move on through its child
            // buttons.
            UIElement.FocusableProperty.OverrideMetadata(typeof(CalendarMonth), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(CalendarMonth), new FrameworkPropertyMetadata(KeyboardNavigationMode.Continue));
            // DisplayDate defaults to today and binds two-way by default; a change rebuilds the
            // day buttons and week numbers but not the headers, because headers depend only on
            // calendar settings.
            CalendarMonth.DisplayDateProperty = DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(CalendarMonth), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                CalendarMonth calendarMonth = (CalendarMonth)sender;
                calendarMonth.UpdateDays();
                calendarMonth.UpdateWeekNumbers();
            }
            ));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarMonth), new FrameworkPropertyMetadata(typeof(CalendarMonth)));
        }
        [Bindable(true)]
        [Obfuscation(Feature = "rename", Exclude = true)]
        public DateTime DisplayDate
        {
            get
            {
                return (DateTime)base.GetValue(CalendarMonth.DisplayDateProperty);
            }
            set
            {
                base.SetValue(CalendarMonth.DisplayDateProperty, value);
            }
        }
        /// <summary>
        /// Registers the theme before base initialization runs.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }
        /// <summary>
        /// Created lazily on first use; UpdateDays clears and refills it, in on-screen order, with
        /// every date given a button.
        /// </summary>
        internal List<DateTime> DisplayedDates
        {
            get
            {
                return this.displayedDates ?? (this.displayedDates = new List<DateTime>());
            }
        }
        internal Calendar OwnerCalendar
        {
            get
            {
                return this.ownerCalendar;
            }
        }
        /// <summary>
        /// A template may be applied more than once, so the child lists are cleared and every part
        /// is created again inside the new grid.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Calendar calendar = VisualTreeFinder.FindAncestor<Calendar>(this);
            this.ownerCalendar = calendar;
            if (this.ownerCalendar == null)
            {
                // Every binding and update reads settings from the owning Calendar, so the control
                // refuses to work outside one.
                throw new InvalidOperationException("The 'CalendarMonth' control can only be used from 'Calendar', reconsider using the 'Calendar' control for your task.");
            }
            this.contentGrid = ThemeHelper.FindRequiredElement<Grid>(this, CalendarMonth.ContentGridPartName);
            // The layout uses rows 0 (headers), 1 (separator) and 2–7 (six weeks), and columns 0
            // (week numbers), 1 (separator) and 2–8 (seven days), hence the 8 × 9 minimum.
            if (this.contentGrid.RowDefinitions.Count < 8 || this.contentGrid.ColumnDefinitions.Count < 9)
            {
                throw new InvalidOperationException(string.Format("The '{0}' does not meet the minimum required number of rows and columns of (8x9)", CalendarMonth.ContentGridPartName));
            }
            this.dayButtons.Clear();
            this.dayHeaderButtons.Clear();
            this.weekButtons.Clear();
            // Children are created before RefreshLayout because the update methods write into
            // these buttons by index.
            CalendarMonth.CreateDayHeaders(this, this.contentGrid);
            CalendarMonth.CreateDayHeaderSeparator(this, this.contentGrid);
            CalendarMonth.CreateDayButtons(this, this.contentGrid);
            CalendarMonth.CreateWeekNumberSeparator(this, this.contentGrid);
            CalendarMonth.CreateWeekButtons(this, this.contentGrid);
            CalendarMonth.CreateMonthSelector(this, this.contentGrid);
            this.RefreshLayout();
        }
        /// <summary>
        /// The selector gets no row or column, so the grid puts it in cell (0, 0), where the header
        /// row meets the week-number column.
        /// </summary>
        private static void CreateMonthSelector(CalendarMonth month, Grid grid)
        {
            BareButton bareButton = new BareButton();
            grid.Children.Add(bareButton);
            BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.EnableMonthSelectorProperty, bareButton, UIElement.VisibilityProperty, month.visibilityConverter);
            BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.MonthSelectorStyleProperty, bareButton, FrameworkElement.StyleProperty);
            // Clicking selects all days of the displayed month, not the neighbouring-month days.
            // Without Ctrl the calendar first runs RemoveInvalidSelectedDates; with Ctrl that step
            // is skipped.
            bareButton.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (!month.OwnerCalendar.EnableMonthSelector || month.OwnerCalendar == null)
                {
                    return;
                }
                if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                {
                    month.OwnerCalendar.RemoveInvalidSelectedDates();
                }
                month.OwnerCalendar.SelectDates(month.monthDates);
            }
            ;
        }
        /// <summary>
        /// Vertical bar in column 1 spanning the six week rows (2–7), shown only while
        /// ShowWeekNumber is on.
        /// </summary>
        private static void CreateWeekNumberSeparator(CalendarMonth month, Grid grid)
        {
            Rectangle rectangle = new Rectangle();
            grid.Children.Add(rectangle);
            BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.ShowWeekNumberProperty, rectangle, UIElement.VisibilityProperty, month.visibilityConverter);
            BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.WeekNumberSeparatorStyleProperty, rectangle, FrameworkElement.StyleProperty);
            Grid.SetColumn(rectangle, 1);
            Grid.SetRow(rectangle, 2);
            Grid.SetRowSpan(rectangle, 6);
        }
        /// <summary>
        /// One week-number button per day row; button i sits in grid row i + 2 next to day row i,
        /// and UpdateWeekNumbers fills the buttons by that same index.
        /// </summary>
        private static void CreateWeekButtons(CalendarMonth month, Grid grid)
        {
            for (int i = 0; i < 6; i++)
            {
                BareButton bareButton = new BareButton();
                grid.Children.Add(bareButton);
                month.weekButtons.Add(bareButton);
                BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.ShowWeekNumberProperty, bareButton, UIElement.VisibilityProperty, month.visibilityConverter);
                BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.WeekButtonStyleProperty, bareButton, FrameworkElement.StyleProperty);
                bareButton.Click += month.OnWeekButtonClick;
                Grid.SetColumn(bareButton, 0);
                Grid.SetRow(bareButton, i + 2);
            }
        }
        /// <summary>
        /// Ignores buttons with no number, since UpdateWeekNumbers leaves rows without a week start
        /// empty.
        /// </summary>
        private void OnWeekButtonClick(object sender, RoutedEventArgs e)
        {
            if (!this.OwnerCalendar.EnableWeekSelector || this.OwnerCalendar == null)
            {
                return;
            }
            BareButton bareButton = (BareButton)sender;
            if (!PropertyValueChecks.HasLocalValue(bareButton, ContentControl.ContentProperty))
            {
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                this.OwnerCalendar.RemoveInvalidSelectedDates();
            }
            // Content holds the week number as a boxed int, written by UpdateWeekNumbers.
            int weekNumber = (int)bareButton.Content;
            IEnumerable<DateTime> dayList = this.GetWeekDates(weekNumber);
            this.OwnerCalendar.SelectDates(dayList);
        }
        /// <summary>
        /// Collects the displayed dates whose GetWeekNumber equals weekNumber.
        /// </summary>
        private IEnumerable<DateTime> GetWeekDates(int weekNumber)
        {
            List<DateTime> result = new List<DateTime>();
            List<DateTime> candidates = new List<DateTime>(this.DisplayedDates);
            // In yearly numbering a week can straddle two month views, so the last seven dates of
            // the previous view and the first seven of the next view are added. Selecting a week
            // number then also picks up its days shown in the neighbouring views.
            if (this.OwnerCalendar.WeekNumberFormat == WeekNumberFormat.Yearly)
            {
                int index = this.OwnerCalendar.MonthViews.IndexOf(this);
                if (index > 0)
                {
                    CalendarMonth previousMonth = (CalendarMonth)this.OwnerCalendar.MonthViews[index - 1];
                    IEnumerable<DateTime> second = from d in previousMonth.DisplayedDates
                                                   select d;
                    second = second.Skip(previousMonth.DisplayedDates.Count - 7);
                    candidates = (from d in candidates.Concat(second)
                                  select d).ToList<DateTime>();
                }
                if (index < this.OwnerCalendar.MonthViews.Count - 1)
                {
                    CalendarMonth nextMonth = (CalendarMonth)this.OwnerCalendar.MonthViews[index + 1];
                    IEnumerable<DateTime> second2 = from d in nextMonth.DisplayedDates
                                                    select d;
                    second2 = second2.Take(7);
                    candidates = (from d in candidates.Concat(second2)
                                  select d).ToList<DateTime>();
                }
            }
            using (List<DateTime>.Enumerator enumerator = candidates.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DateTime dateTime = enumerator.Current;
                    if (this.GetWeekNumber(dateTime) == weekNumber)
                    {
                        result.Add(dateTime);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Horizontal bar under the headers in row 1, spanning the seven day columns 2–8.
        /// </summary>
        private static void CreateDayHeaderSeparator(CalendarMonth month, Grid grid)
        {
            Rectangle rectangle = new Rectangle();
            grid.Children.Add(rectangle);
            Grid.SetRow(rectangle, 1);
            Grid.SetColumn(rectangle, 2);
            Grid.SetColumnSpan(rectangle, 7);
            BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.DayHeaderSeparatorStyleProperty, rectangle, FrameworkElement.StyleProperty);
            BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.ShowDayHeadersProperty, rectangle, UIElement.VisibilityProperty, month.visibilityConverter);
        }
        /// <summary>
        /// Seven header buttons in row 0, columns 2–8; their text and DayOfWeek Tag are set later
        /// by UpdateDayHeaders.
        /// </summary>
        private static void CreateDayHeaders(CalendarMonth month, Grid grid)
        {
            for (int i = 0; i < 7; i++)
            {
                BareButton bareButton = new BareButton
                {
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                BareButton bareButton2 = bareButton;
                bareButton2.Click += delegate (object sender, RoutedEventArgs e)
                {
                    if (month.OwnerCalendar == null || !month.OwnerCalendar.EnableDayHeaderSelector)
                    {
                        return;
                    }
                    BareButton headerButton = sender as BareButton;
                    if (headerButton == null)
                    {
                        return;
                    }
                    // Only days of the displayed month are chosen, e.g. every Tuesday of that
                    // month, not Tuesdays shown from adjacent months.
                    List<DateTime> list = (from day in month.monthDates
                                           where day.DayOfWeek == (DayOfWeek)headerButton.Tag
                                           select day).ToList<DateTime>();
                    // In Multiple mode a header click toggles the column: if all its days are
                    // already selected it deselects them, otherwise it selects them.
                    if (month.OwnerCalendar.SelectionMode == SelectionMode.Multiple)
                    {
                        if (month.OwnerCalendar.AreAllDatesSelected(list))
                        {
                            month.OwnerCalendar.DeselectDates(list);
                            return;
                        }
                        month.OwnerCalendar.SelectDates(list);
                        return;
                    }
                    else
                    {
                        bool controlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                        bool shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                        // Outside Multiple mode, holding Ctrl and Shift together does nothing.
                        // Ctrl alone adds to the selection, and no modifier first runs
                        // RemoveInvalidSelectedDates.
                        if (!shiftPressed || !controlPressed)
                        {
                            if (!controlPressed)
                            {
                                month.OwnerCalendar.RemoveInvalidSelectedDates();
                            }
                            month.OwnerCalendar.SelectDates(list);
                            return;
                        }
                        return;
                    }
                };
                grid.Children.Add(bareButton);
                month.dayHeaderButtons.Add(bareButton);
                BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.ShowDayHeadersProperty, bareButton, UIElement.VisibilityProperty, month.visibilityConverter);
                BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.DayHeaderStyleProperty, bareButton, FrameworkElement.StyleProperty);
                Grid.SetColumn(bareButton, i + 2);
            }
        }
        /// <summary>
        /// Creates all 42 day buttons in row-major order, so list index = row × 7 + column;
        /// UpdateDays relies on this order when it fills the buttons one index at a time.
        /// </summary>
        private static void CreateDayButtons(CalendarMonth month, Grid grid)
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    CalendarDayButton calendarDayButton = new CalendarDayButton
                    {
                        ContainingMonth = month
                    };
                    month.dayButtons.Add(calendarDayButton);
                    BindingHelper.BindTwoWay(month.OwnerCalendar, Calendar.DayButtonStyleProperty, calendarDayButton, FrameworkElement.StyleProperty);
                    grid.Children.Add(calendarDayButton);
                    Grid.SetColumn(calendarDayButton, j + 2);
                    Grid.SetRow(calendarDayButton, i + 2);
                }
            }
        }
        /// <summary>
        /// Sets one day button's flags from the date and the calendar. IsNoneMonth marks dates
        /// outside DisplayDate's month, and IsToday compares the date with the local date.
        /// </summary>
        private void InitializeDayButton(CalendarDayButton button, DateTime date)
        {
            button.ApplyDayState(date, this.OwnerCalendar.DayButtonStyle);
            button.IsNoneMonth = !DateHelper.IsSameMonth(date, this.DisplayDate);
            button.IsToday = DateHelper.IsSameDay(date, DateTime.Today);
            try
            {
                // isSyncSuspended is false only while the state flags are written; the finally
                // block sets it back to true even if a calendar lookup throws.
                this.isSyncSuspended = false;
                if (this.OwnerCalendar != null)
                {
                    button.IsDisabled = Calendar.IsDateDisabled(this.OwnerCalendar, date);
                    button.IsSelected = this.OwnerCalendar.SelectedDates.Contains(date);
                    button.IsWeekend = DateHelper.IsWeekendDay(date, this.OwnerCalendar.FirstDayOfWeek, this.OwnerCalendar);
                }
            }
            finally
            {
                this.isSyncSuspended = true;
            }
        }
        /// <summary>
        /// Identifies the first and last month views; only these may show neighbouring-month days,
        /// so adjacent views in a multi-month layout do not show the same dates twice.
        /// </summary>
        internal bool IsFirstMonth()
        {
            return this.OwnerCalendar != null && this.OwnerCalendar.MonthViews[0] == this;
        }
        internal bool IsLastMonth()
        {
            return this.OwnerCalendar != null && this.OwnerCalendar.MonthViews[this.OwnerCalendar.MonthViews.Count - 1] == this;
        }
        /// <summary>
        /// Assigns dates to the 42 buttons in three runs: leading days, the month's own days, then
        /// trailing days. Any leading or trailing slot that is not shown gets DataContext
        /// DateTime.MinValue and is hidden. Example: a 31-day month with 2 leading days leaves 42 −
        /// 33 = 9 trailing slots.
        /// </summary>
        private void UpdateDays()
        {
            if (this.OwnerCalendar == null)
            {
                return;
            }
            this.DisplayedDates.Clear();
            this.monthDates.Clear();
            int index = 0;
            List<CalendarDayButton> buttons = this.dayButtons;
            foreach (CalendarDayButton calendarDayButton in buttons)
            {
                // Clears leftover state from the previous month before any button is reused.
                calendarDayButton.ResetAppearance();
            }
            int leadingCount = this.GetLeadingDayCount();
            // GetLeadingDayCount returns 7, not 0, when the month starts on FirstDayOfWeek, which
            // reserves a full row of earlier days. A single-month view that hides non-month days
            // drops that row so the month starts on the first line.
            if (!this.OwnerCalendar.IsInMultiMonthView && !this.OwnerCalendar.ShowNonMonthDays && leadingCount == 7)
            {
                leadingCount = 0;
            }
            if (this.IsFirstMonth() && this.OwnerCalendar.ShowNonMonthDays)
            {
                if (leadingCount != 0)
                {
                    foreach (DateTime dateTime in this.GetPreviousMonthDates(leadingCount))
                    {
                        CalendarDayButton button = buttons[index];
                        this.InitializeDayButton(button, dateTime);
                        this.DisplayedDates.Add(dateTime);
                        index++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < leadingCount; i++)
                {
                    CalendarDayButton calendarDayButton2 = buttons[index];
                    // Hidden slots still hold a DateTime, so GetButtonDate can cast every button's
                    // DataContext.
                    calendarDayButton2.SetValue(FrameworkElement.DataContextProperty, DateTime.MinValue);
                    calendarDayButton2.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
                    index++;
                }
            }
            List<DateTime> monthDays = this.GetMonthDates().ToList<DateTime>();
            foreach (DateTime dateTime2 in monthDays)
            {
                CalendarDayButton button2 = buttons[index];
                this.InitializeDayButton(button2, dateTime2);
                this.DisplayedDates.Add(dateTime2);
                this.monthDates.Add(dateTime2);
                index++;
            }
            // The count already includes the leading days, so the three runs always add up to the
            // 42 buttons.
            int trailingCount = 42 - (leadingCount + monthDays.Count<DateTime>());
            if (this.IsLastMonth() && this.OwnerCalendar.ShowNonMonthDays)
            {
                foreach (DateTime dateTime3 in this.GetNextMonthDates(this.DisplayDate, trailingCount))
                {
                    CalendarDayButton button3 = buttons[index];
                    this.InitializeDayButton(button3, dateTime3);
                    this.DisplayedDates.Add(dateTime3);
                    index++;
                }
            }
            else
            {
                for (int k = 0; k < trailingCount; k++)
                {
                    CalendarDayButton calendarDayButton3 = buttons[index];
                    calendarDayButton3.SetValue(FrameworkElement.DataContextProperty, DateTime.MinValue);
                    calendarDayButton3.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
                    index++;
                }
            }
        }
        /// <summary>
        /// Counts the grid cells before day 1. Example: day 1 on Wednesday (3) with Monday (1)
        /// first gives 2. Day 1 on Sunday (0) gives (0 − 1) % 7 = −1 in C#, so the result is 7 − 1
        /// = 6. An offset of 0 becomes 7, so the result is always between 1 and 7.
        /// </summary>
        private int GetLeadingDayCount()
        {
            DateTime dateTime = new DateTime(this.DisplayDate.Year, this.DisplayDate.Month, 1);
            DayOfWeek dayOfWeek = dateTime.DayOfWeek;
            int firstDay = (int)this.OwnerCalendar.FirstDayOfWeek;
            int offset = ((int)dayOfWeek - firstDay) % 7;
            if (offset == 0)
            {
                offset = 7;
            }
            if (offset >= 0)
            {
                return offset;
            }
            return 7 + offset;
        }
        /// <summary>
        /// Passes the last count day numbers of the previous month to DateHelper.PreviousMonth, in
        /// ascending order; e.g. a 30-day month with count 3 passes 28, 29 and 30.
        /// </summary>
        private IEnumerable<DateTime> GetPreviousMonthDates(int count)
        {
            List<DateTime> list = new List<DateTime>();
            DateTime dateTime = DateHelper.PreviousMonth(this.DisplayDate, 1);
            int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            for (int i = daysInMonth - count; i < daysInMonth; i++)
            {
                list.Add(DateHelper.PreviousMonth(this.DisplayDate, i + 1));
            }
            return list;
        }
        /// <summary>
        /// Yields day 1 through the last day of DisplayDate's month, e.g. 1–29 for February of a
        /// leap year.
        /// </summary>
        private IEnumerable<DateTime> GetMonthDates()
        {
            return from day in Enumerable.Range(1, DateTime.DaysInMonth(this.DisplayDate.Year, this.DisplayDate.Month))
                   select this.GetDateInMonth(day);
        }
        /// <summary>
        /// Builds count dates with DateHelper.NextMonth from baseDate, passing 1 up to count.
        /// </summary>
        private IEnumerable<DateTime> GetNextMonthDates(DateTime baseDate, int count)
        {
            return from c in Enumerable.Range(1, count)
                   select DateHelper.NextMonth(baseDate, c);
        }
        /// <summary>
        /// Writes a week number into the week button of each row that starts a week. Yearly
        /// numbering looks only at the month's own days, while other formats also include the
        /// visible neighbouring days.
        /// </summary>
        internal void UpdateWeekNumbers()
        {
            if (this.contentGrid == null)
            {
                return;
            }
            this.weekButtons.ForEach(bareButton => bareButton.ClearValue(ContentControl.ContentProperty));
            // The indexed Where overload makes the first date always count as a week start, so the
            // first row gets a number even when it begins mid-week.
            IEnumerable<DateTime> source = ((this.OwnerCalendar.WeekNumberFormat == WeekNumberFormat.Yearly) ? this.monthDates : this.DisplayedDates)
                                            .Where(this.IsWeekStart)
                                            .Select(date => date);
            List<DateTime> list = source.ToList<DateTime>();
            List<BareButton> buttons = this.weekButtons;
            // Rows 0 and 1 hold the headers and separator, so subtracting 2 turns the grid row of
            // the first numbered day into an index into weekButtons.
            int firstRow = Grid.GetRow(this.FindDayButton(list[0])) - 2;
            for (int i = 0; i < list.Count; i++)
            {
                DateTime weekStart = list[i];
                int content = this.GetWeekNumber(weekStart);
                buttons[firstRow + i].Content = content;
            }
        }
        /// <summary>
        /// Counts weeks from the start of the year (Yearly) or of the month by stepping 7 days from
        /// the FirstDayOfWeek on or before day 1. Example: Jan 1 on Wednesday (3), Monday (1) first
        /// → start Dec 30. For date Jan 1 one step passes it, so the result is week 1.
        /// </summary>
        private int GetWeekNumber(DateTime date)
        {
            // In single-month view, dates from the year after or before the first visible month
            // are replaced by a date inside that month before numbering.
            if (!this.OwnerCalendar.IsInMultiMonthView)
            {
                DateTime firstVisibleMonth = this.OwnerCalendar.FirstVisibleMonth;
                if (date.Year == firstVisibleMonth.Year + 1)
                {
                    date = new DateTime(firstVisibleMonth.Year, firstVisibleMonth.Month, 30);
                }
                else if (date.Year == firstVisibleMonth.Year - 1)
                {
                    date = new DateTime(firstVisibleMonth.Year, firstVisibleMonth.Month, 1);
                }
            }
            DateTime dateTime = (this.OwnerCalendar.WeekNumberFormat == WeekNumberFormat.Yearly) ? new DateTime(date.Year, 1, 1) : new DateTime(date.Year, date.Month, 1);
            int weekNumber = 0;
            int startDay = (int)dateTime.DayOfWeek;
            int firstDay = (int)this.OwnerCalendar.FirstDayOfWeek;
            // Steps back to the nearest FirstDayOfWeek not after day 1; e.g. day 1 on Sunday (0)
            // with Monday (1) first moves by 1 − 0 − 7 = −6 days.
            dateTime = ((firstDay > startDay) ? dateTime.AddDays(firstDay - startDay - 7) : dateTime.AddDays(firstDay - startDay));
            while (dateTime <= date)
            {
                dateTime = dateTime.AddDays(7.0);
                weekNumber++;
            }
            return weekNumber;
        }
        /// <summary>
        /// Reads the date kept in the button's local DataContext; UpdateDays writes
        /// DateTime.MinValue there for hidden slots.
        /// </summary>
        internal static DateTime GetButtonDate(CalendarDayButton container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            return (DateTime)container.ReadLocalValue(FrameworkElement.DataContextProperty);
        }
        /// <summary>
        /// Checks DisplayedDates first as a quick rejection, then scans only visible buttons, so
        /// hidden slots holding MinValue are never returned.
        /// </summary>
        internal CalendarDayButton FindDayButton(DateTime date)
        {
            if (!this.DisplayedDates.Contains(date))
            {
                return null;
            }
            CalendarDayButton result = null;
            using (List<CalendarDayButton>.Enumerator enumerator = this.VisibleDayButtons.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    CalendarDayButton calendarDayButton = enumerator.Current;
                    DateTime dateTime = CalendarMonth.GetButtonDate(calendarDayButton);
                    if (date == dateTime)
                    {
                        result = calendarDayButton;
                        break;
                    }
                }
            }
            return result;
        }
        private List<CalendarDayButton> VisibleDayButtons
        {
            get
            {
                return (from d in this.dayButtons
                        where d.Visibility == Visibility.Visible
                        select d).ToList<CalendarDayButton>();
            }
        }
        /// <summary>
        /// Recomputes the weekend, selected and disabled flags of visible buttons in place, without
        /// reassigning dates, so a change of calendar settings shows up without a full UpdateDays.
        /// </summary>
        internal void UpdateWeekendStates()
        {
            if (this.contentGrid == null)
            {
                return;
            }
            IEnumerable<CalendarDayButton> enumerable = from d in this.dayButtons
                                                        where d.Visibility == Visibility.Visible
                                                        select d;
            List<CalendarDayButton> list = enumerable.ToList<CalendarDayButton>();
            this.isSyncSuspended = false;
            using (List<CalendarDayButton>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    CalendarDayButton calendarDayButton = enumerator.Current;
                    DateTime dateTime = CalendarMonth.GetButtonDate(calendarDayButton);
                    calendarDayButton.IsWeekend = DateHelper.IsWeekendDay(dateTime, this.OwnerCalendar.FirstDayOfWeek, this.OwnerCalendar);
                    calendarDayButton.IsSelected = this.OwnerCalendar.SelectedDates.Contains(dateTime);
                    calendarDayButton.IsDisabled = Calendar.IsDateDisabled(this.OwnerCalendar, dateTime);
                }
            }
            this.isSyncSuspended = true;
        }
        /// <summary>
        /// Marks only visible buttons of the displayed month, so a date also shown as a
        /// neighbouring day in another view is not toggled here; an empty list returns at once.
        /// </summary>
        internal void SetDaysSelected(List<DateTime> dates, bool selected)
        {
            if (dates.Count == 0)
            {
                return;
            }
            IEnumerable<CalendarDayButton> enumerable = from d in this.dayButtons
                                                        where d.Visibility == Visibility.Visible && !d.IsNoneMonth
                                                        select d;
            List<CalendarDayButton> list = enumerable.ToList<CalendarDayButton>();
            try
            {
                this.isSyncSuspended = false;
                using (List<CalendarDayButton>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        CalendarDayButton calendarDayButton = enumerator.Current;
                        DateTime dateTime = CalendarMonth.GetButtonDate(calendarDayButton);
                        if (dates.Contains(dateTime))
                        {
                            calendarDayButton.IsSelected = selected;
                        }
                    }
                }
            }
            finally
            {
                this.isSyncSuspended = true;
            }
        }
        private DateTime GetDateInMonth(int day)
        {
            return new DateTime(this.DisplayDate.Year, this.DisplayDate.Month, day);
        }
        /// <summary>
        /// Uses the index from the Where overload: position 0 or any date falling on FirstDayOfWeek
        /// starts a week row.
        /// </summary>
        private bool IsWeekStart(DateTime date, int index)
        {
            return index == 0 || date.DayOfWeek == this.OwnerCalendar.FirstDayOfWeek;
        }
        private const string ContentGridPartName = "PART_ContentPresenter";
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DisplayDateProperty;
        /// <summary>
        /// Set in OnApplyTemplate from the nearest Calendar ancestor and null until then.
        /// </summary>
        internal Calendar ownerCalendar;
        private List<DateTime> displayedDates;
        private readonly List<BareButton> weekButtons;
        private readonly List<BareButton> dayHeaderButtons;
        private readonly List<CalendarDayButton> dayButtons;
        private readonly BooleanToVisibilityConverter visibilityConverter;
        private Grid contentGrid;
        /// <summary>
        /// Starts true; it is false only while InitializeDayButton, UpdateWeekendStates or
        /// SetDaysSelected write button flags.
        /// </summary>
        internal bool isSyncSuspended = true;
        /// <summary>
        /// Only the displayed month's own days, filled by UpdateDays; the month selector, header
        /// clicks and yearly week numbering read it.
        /// </summary>
        private readonly List<DateTime> monthDates = new List<DateTime>();
    }
}
