using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// A calendar: shows one or more months (its renderer is App.Internal.CalendarRenderer), lets the user scroll
    /// between months and select dates. The client script posts the visible month and the selected dates back
    /// ("visibleDate|selectedDates", see CalendarRenderer.ApplyPostback); a changed selection raises SelectionChanged.
    /// PopupCalendar and DatePicker derive from it.
    /// </summary>
    [ToolboxData("<{0}:Calendar runat=\"server\"></{0}:Calendar>")]
    [DefaultEvent("SelectionChanged")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [Designer(typeof(CalendarDesigner))]
    public class Calendar : WebControl, IPostBackEventHandler, ICallbackHandler
    {
        private enum CalendarSlot : int
        {
            VisibleDate = 0,
            MinValidDate = 1,
            MaxValidDate = 2,
            FirstDayOfWeek = 3,
            DayHeaderFormat = 4,
            MultiSelectModifier = 5,
            WeekNumberBase = 6,
            TitleTemplateScope = 7,
            AutoPostbackOnScroll = 8,
            DayHeaderVisible = 9,
            DisableWeekendDays = 10,
            GridLineVisible = 11,
            GridLineFrameVisible = 12,
            MonthGridLineVisible = 13,
            MonthGridLineFrameVisible = 14,
            MonthSelectorVisible = 15,
            MonthTitleVisible = 16,
            OtherMonthDayVisible = 17,
            TitleVisible = 18,
            WeekSelectorVisible = 19,
            DayCellHeight = 20,
            DayCellWidth = 21,
            DayCellSpacing = 22,
            MonthColumns = 23,
            MonthRows = 24,
            MonthSelectorImageWidth = 25,
            MonthSelectorImageHeight = 26,
            TitleArrowImageWidth = 27,
            TitleArrowImageHeight = 28,
            WeekSelectorImageWidth = 29,
            WeekSelectorImageHeight = 30,
            GridLineColor = 31,
            MonthGridLineColor = 32,
            TitleFormat = 33,
            TitleRangeSeparator = 34,
            MonthSelectorHtml = 35,
            MonthSelectorImageUrl = 36,
            WeekSelectorHtml = 37,
            WeekSelectorImageUrl = 38,
            TitleLeftArrowHtml = 39,
            TitleRightArrowHtml = 40,
            TitleLeftArrowImageUrl = 41,
            TitleLeftArrowHoverImageUrl = 42,
            TitleLeftArrowDownImageUrl = 43,
            TitleRightArrowImageUrl = 44,
            TitleRightArrowHoverImageUrl = 45,
            TitleRightArrowDownImageUrl = 46,
            DayNames = 47,
            AbbreviatedDayNames = 48,
            MonthNames = 49,
            AbbreviatedMonthNames = 50,
            SlotCount = 51
        }

        private const string DateFormat = "yyyy/M/d";
        private static readonly object SelectionChangedKey = new object();
        private static readonly object DayRenderKey = new object();
        private static readonly object VisibleDateChangedKey = new object();

        private PairedStateNode stateNode;
        private ElementStyle[] styles = new ElementStyle[19];
        private DateCollection selectedDates = new DateCollection();
        private DateCollection disabledDates = new DateCollection();
        private ClientTemplate titleTemplate;
        private ClientTemplate footerTemplate;
        private bool selectionChanged;
        private DateTime postedVisibleDate;

        public Calendar()
            : base(HtmlTextWriterTag.Table, typeof(IHtmlItem))
        {
            stateNode = new PairedStateNode(base.GetPart(), 0, (int)CalendarSlot.SlotCount);
        }

        private SerializableStateBag ReadState()
        {
            return stateNode.State;
        }

        private SerializableStateBag WriteState()
        {
            return stateNode.EnsuredState;
        }

        protected override PairedStateNode GetPart()
        {
            return stateNode;
        }

        /// <summary>Dates are kept in their client form (DateToString): the client script reads them.</summary>
        private DateTime GetDate(int slot, DateTime defaultValue)
        {
            string text = SerializableStateBag.GetString(ReadState(), slot);
            return StringHelpers.IsNonEmpty(text) ? StringToDate(text) : defaultValue;
        }

        private void SetDate(int slot, DateTime value, DateTime defaultValue)
        {
            WriteState()[slot] = value == defaultValue ? null : DateToString(value);
        }

        private IHtmlItem GetRenderer()
        {
            return (IHtmlItem)GetState();
        }

        private ElementStyle GetStyle(int index)
        {
            if (styles[index] == null)
                styles[index] = new ElementStyle(this);
            return styles[index];
        }

        [Category("Behavior")]
        [Description("Gets or sets the date that determines the month the calendar shows.")]
        public DateTime VisibleDate
        {
            get { return GetDate((int)CalendarSlot.VisibleDate, DateTime.MinValue); }
            set { SetDate((int)CalendarSlot.VisibleDate, value, DateTime.MinValue); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the earliest date that can be selected.")]
        public DateTime MinValidDate
        {
            get { return GetDate((int)CalendarSlot.MinValidDate, DateTime.MinValue); }
            set { SetDate((int)CalendarSlot.MinValidDate, value, DateTime.MinValue); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the latest date that can be selected.")]
        public DateTime MaxValidDate
        {
            get { return GetDate((int)CalendarSlot.MaxValidDate, DateTime.MaxValue); }
            set { SetDate((int)CalendarSlot.MaxValidDate, value, DateTime.MaxValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the first day of the week.")]
        public FirstDayOfWeek FirstDayOfWeek
        {
            get { return (FirstDayOfWeek)SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.FirstDayOfWeek, (int)FirstDayOfWeek.Default); }
            set { WriteState().SetInt((int)CalendarSlot.FirstDayOfWeek, (int)value, (int)FirstDayOfWeek.Default); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the format of the day names in the day header.")]
        public DayNameFormat DayHeaderFormat
        {
            get { return (DayNameFormat)SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.DayHeaderFormat, (int)DayNameFormat.FirstLetter); }
            set { WriteState().SetInt((int)CalendarSlot.DayHeaderFormat, (int)value, (int)DayNameFormat.FirstLetter); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the key that, held down, selects more than one date.")]
        public ModifierKeys MultiSelectModifier
        {
            get { return (ModifierKeys)SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MultiSelectModifier, (int)ModifierKeys.Shift); }
            set { WriteState().SetInt((int)CalendarSlot.MultiSelectModifier, (int)value, (int)ModifierKeys.Shift); }
        }

        [Category("Appearance")]
        [Description("Gets or sets how week numbers are computed; Disabled shows none.")]
        public CalendarWeekNumberBase WeekNumberBase
        {
            get { return (CalendarWeekNumberBase)SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.WeekNumberBase, (int)CalendarWeekNumberBase.Disabled); }
            set { WriteState().SetInt((int)CalendarSlot.WeekNumberBase, (int)value, (int)CalendarWeekNumberBase.Disabled); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the title template replaces the title text only or the whole title.")]
        public CalendarTitleTemplateScope TitleTemplateScope
        {
            get { return (CalendarTitleTemplateScope)SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.TitleTemplateScope, (int)CalendarTitleTemplateScope.TextOnly); }
            set { WriteState().SetInt((int)CalendarSlot.TitleTemplateScope, (int)value, (int)CalendarTitleTemplateScope.TextOnly); }
        }

        [Category("Behavior")]
        [Description("Gets or sets whether the page posts back when the calendar scrolls to another month.")]
        [DefaultValue(false)]
        public bool AutoPostbackOnScroll
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.AutoPostbackOnScroll, 0) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.AutoPostbackOnScroll, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the day names header shows.")]
        [DefaultValue(true)]
        public bool DayHeaderVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.DayHeaderVisible, 1) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.DayHeaderVisible, value ? 1 : 0, 1); }
        }

        [Category("Behavior")]
        [Description("Gets or sets whether Saturdays and Sundays cannot be selected.")]
        [DefaultValue(false)]
        public bool DisableWeekendDays
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.DisableWeekendDays, 0) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.DisableWeekendDays, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether grid lines show between the days.")]
        [DefaultValue(false)]
        public bool GridLineVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.GridLineVisible, 0) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.GridLineVisible, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the grid lines frame the days.")]
        [DefaultValue(true)]
        public bool GridLineFrameVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.GridLineFrameVisible, 1) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.GridLineFrameVisible, value ? 1 : 0, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether grid lines show between the months.")]
        [DefaultValue(false)]
        public bool MonthGridLineVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthGridLineVisible, 0) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.MonthGridLineVisible, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the month grid lines frame the months.")]
        [DefaultValue(true)]
        public bool MonthGridLineFrameVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthGridLineFrameVisible, 1) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.MonthGridLineFrameVisible, value ? 1 : 0, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the month selector shows.")]
        [DefaultValue(false)]
        public bool MonthSelectorVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthSelectorVisible, 0) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.MonthSelectorVisible, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether each month shows its title when more than one month shows.")]
        [DefaultValue(true)]
        public bool MonthTitleVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthTitleVisible, 1) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.MonthTitleVisible, value ? 1 : 0, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether days of the previous and next months show.")]
        [DefaultValue(true)]
        public bool OtherMonthDayVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.OtherMonthDayVisible, 1) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.OtherMonthDayVisible, value ? 1 : 0, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the title shows.")]
        [DefaultValue(true)]
        public bool TitleVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.TitleVisible, 1) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.TitleVisible, value ? 1 : 0, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the week selectors show.")]
        [DefaultValue(false)]
        public bool WeekSelectorVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.WeekSelectorVisible, 0) != 0; }
            set { WriteState().SetInt((int)CalendarSlot.WeekSelectorVisible, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of a day cell in pixels.")]
        [DefaultValue(int.MinValue)]
        public int DayCellHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.DayCellHeight, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.DayCellHeight, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the width of a day cell in pixels.")]
        [DefaultValue(int.MinValue)]
        public int DayCellWidth
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.DayCellWidth, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.DayCellWidth, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the spacing between day cells in pixels.")]
        [DefaultValue(0)]
        public int DayCellSpacing
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.DayCellSpacing, 0); }
            set { WriteState().SetInt((int)CalendarSlot.DayCellSpacing, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the number of months shown side by side.")]
        [DefaultValue(1)]
        public int MonthColumns
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthColumns, 1); }
            set { WriteState().SetInt((int)CalendarSlot.MonthColumns, value, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the number of months shown one above the other.")]
        [DefaultValue(1)]
        public int MonthRows
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthRows, 1); }
            set { WriteState().SetInt((int)CalendarSlot.MonthRows, value, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the width of the month selector image.")]
        [DefaultValue(int.MinValue)]
        public int MonthSelectorImageWidth
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthSelectorImageWidth, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.MonthSelectorImageWidth, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of the month selector image.")]
        [DefaultValue(int.MinValue)]
        public int MonthSelectorImageHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.MonthSelectorImageHeight, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.MonthSelectorImageHeight, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the width of the title arrow images.")]
        [DefaultValue(int.MinValue)]
        public int TitleArrowImageWidth
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.TitleArrowImageWidth, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.TitleArrowImageWidth, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of the title arrow images.")]
        [DefaultValue(int.MinValue)]
        public int TitleArrowImageHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.TitleArrowImageHeight, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.TitleArrowImageHeight, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the width of the week selector image.")]
        [DefaultValue(int.MinValue)]
        public int WeekSelectorImageWidth
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.WeekSelectorImageWidth, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.WeekSelectorImageWidth, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of the week selector image.")]
        [DefaultValue(int.MinValue)]
        public int WeekSelectorImageHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)CalendarSlot.WeekSelectorImageHeight, int.MinValue); }
            set { WriteState().SetInt((int)CalendarSlot.WeekSelectorImageHeight, value, int.MinValue); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the color of the grid lines between the days.")]
        public Color GridLineColor
        {
            get { return SerializableStateBag.GetValue<Color>(ReadState(), (int)CalendarSlot.GridLineColor, Color.Empty); }
            set { WriteState().SetOrClear((int)CalendarSlot.GridLineColor, value, Color.Empty); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the color of the grid lines between the months.")]
        public Color MonthGridLineColor
        {
            get { return SerializableStateBag.GetValue<Color>(ReadState(), (int)CalendarSlot.MonthGridLineColor, Color.Empty); }
            set { WriteState().SetOrClear((int)CalendarSlot.MonthGridLineColor, value, Color.Empty); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the format of the title.")]
        [DefaultValue("MMMM yyyy")]
        public string TitleFormat
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleFormat, "MMMM yyyy"); }
            set { WriteState().SetString((int)CalendarSlot.TitleFormat, value, "MMMM yyyy"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the text between the first and last month of a multi-month title.")]
        [DefaultValue("-")]
        public string TitleRangeSeparator
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleRangeSeparator, "-"); }
            set { WriteState().SetString((int)CalendarSlot.TitleRangeSeparator, value, "-"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the month selector.")]
        [DefaultValue("&gt;&gt;")]
        public string MonthSelectorHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.MonthSelectorHtml, "&gt;&gt;"); }
            set { WriteState().SetString((int)CalendarSlot.MonthSelectorHtml, value, "&gt;&gt;"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the month selector.")]
        [DefaultValue(null)]
        public string MonthSelectorImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.MonthSelectorImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.MonthSelectorImageUrl, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the week selectors.")]
        [DefaultValue("&gt;")]
        public string WeekSelectorHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.WeekSelectorHtml, "&gt;"); }
            set { WriteState().SetString((int)CalendarSlot.WeekSelectorHtml, value, "&gt;"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the week selectors.")]
        [DefaultValue(null)]
        public string WeekSelectorImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.WeekSelectorImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.WeekSelectorImageUrl, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the title's left arrow.")]
        [DefaultValue("&lt;")]
        public string TitleLeftArrowHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleLeftArrowHtml, "&lt;"); }
            set { WriteState().SetString((int)CalendarSlot.TitleLeftArrowHtml, value, "&lt;"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the title's right arrow.")]
        [DefaultValue("&gt;")]
        public string TitleRightArrowHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleRightArrowHtml, "&gt;"); }
            set { WriteState().SetString((int)CalendarSlot.TitleRightArrowHtml, value, "&gt;"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the title's left arrow.")]
        [DefaultValue(null)]
        public string TitleLeftArrowImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleLeftArrowImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.TitleLeftArrowImageUrl, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the title's left arrow under the mouse.")]
        [DefaultValue(null)]
        public string TitleLeftArrowHoverImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleLeftArrowHoverImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.TitleLeftArrowHoverImageUrl, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the title's left arrow while pressed.")]
        [DefaultValue(null)]
        public string TitleLeftArrowDownImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleLeftArrowDownImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.TitleLeftArrowDownImageUrl, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the title's right arrow.")]
        [DefaultValue(null)]
        public string TitleRightArrowImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleRightArrowImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.TitleRightArrowImageUrl, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the title's right arrow under the mouse.")]
        [DefaultValue(null)]
        public string TitleRightArrowHoverImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleRightArrowHoverImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.TitleRightArrowHoverImageUrl, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of the title's right arrow while pressed.")]
        [DefaultValue(null)]
        public string TitleRightArrowDownImageUrl
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)CalendarSlot.TitleRightArrowDownImageUrl, null); }
            set { WriteState().SetString((int)CalendarSlot.TitleRightArrowDownImageUrl, value, null); }
        }

        [Browsable(false)]
        [Description("Gets or sets the names of the days of the week, Sunday first.")]
        public string[] DayNames
        {
            get { return (string[])SerializableStateBag.GetValue(ReadState(), (int)CalendarSlot.DayNames) ?? CultureInfo.CurrentCulture.DateTimeFormat.DayNames; }
            set { WriteState()[(int)CalendarSlot.DayNames] = value; }
        }

        [Browsable(false)]
        [Description("Gets or sets the abbreviated names of the days of the week, Sunday first.")]
        public string[] AbbreviatedDayNames
        {
            get { return (string[])SerializableStateBag.GetValue(ReadState(), (int)CalendarSlot.AbbreviatedDayNames) ?? CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames; }
            set { WriteState()[(int)CalendarSlot.AbbreviatedDayNames] = value; }
        }

        [Browsable(false)]
        [Description("Gets or sets the names of the months.")]
        public string[] MonthNames
        {
            get { return (string[])SerializableStateBag.GetValue(ReadState(), (int)CalendarSlot.MonthNames) ?? CultureInfo.CurrentCulture.DateTimeFormat.MonthNames; }
            set { WriteState()[(int)CalendarSlot.MonthNames] = value; }
        }

        [Browsable(false)]
        [Description("Gets or sets the abbreviated names of the months.")]
        public string[] AbbreviatedMonthNames
        {
            get { return (string[])SerializableStateBag.GetValue(ReadState(), (int)CalendarSlot.AbbreviatedMonthNames) ?? CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames; }
            set { WriteState()[(int)CalendarSlot.AbbreviatedMonthNames] = value; }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle CalendarStyle
        {
            get { return GetStyle(0); }
            set { GetStyle(0).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle DayHeaderStyle
        {
            get { return GetStyle(1); }
            set { GetStyle(1).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle DayHoverStyle
        {
            get { return GetStyle(2); }
            set { GetStyle(2).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle DayStyle
        {
            get { return GetStyle(3); }
            set { GetStyle(3).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle DisabledDayStyle
        {
            get { return GetStyle(4); }
            set { GetStyle(4).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle MonthSelectorStyle
        {
            get { return GetStyle(5); }
            set { GetStyle(5).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle MonthStyle
        {
            get { return GetStyle(6); }
            set { GetStyle(6).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle MonthTitleStyle
        {
            get { return GetStyle(7); }
            set { GetStyle(7).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle OtherMonthDayStyle
        {
            get { return GetStyle(8); }
            set { GetStyle(8).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle OutOfRangeDayStyle
        {
            get { return GetStyle(9); }
            set { GetStyle(9).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle SelectedDayStyle
        {
            get { return GetStyle(10); }
            set { GetStyle(10).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle TitleArrowHoverStyle
        {
            get { return GetStyle(11); }
            set { GetStyle(11).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle TitleArrowStyle
        {
            get { return GetStyle(12); }
            set { GetStyle(12).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle TitleStyle
        {
            get { return GetStyle(13); }
            set { GetStyle(13).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle TodayHoverStyle
        {
            get { return GetStyle(14); }
            set { GetStyle(14).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle TodayStyle
        {
            get { return GetStyle(15); }
            set { GetStyle(15).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle WeekSelectorStyle
        {
            get { return GetStyle(16); }
            set { GetStyle(16).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle WeekendDayHoverStyle
        {
            get { return GetStyle(17); }
            set { GetStyle(17).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle WeekendDayStyle
        {
            get { return GetStyle(18); }
            set { GetStyle(18).Assign(value); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the selected date (the first of SelectedDates); DateTime.MinValue when none is selected.")]
        public DateTime SelectedDate
        {
            get { return selectedDates.Count > 0 ? selectedDates[0] : DateTime.MinValue; }
            set
            {
                selectedDates.Clear();
                if (value != DateTime.MinValue)
                    selectedDates.Add(value);
            }
        }

        [Category("Behavior")]
        [Description("Gets the selected dates.")]
        [TypeConverter(typeof(DateCollection.DateCollectionConverter))]
        [Editor(typeof(DateCollection.DateCollectionEditor), typeof(UITypeEditor))]
        public DateCollection SelectedDates
        {
            get { return selectedDates; }
        }

        [Category("Behavior")]
        [Description("Gets the dates that cannot be selected.")]
        [TypeConverter(typeof(DateCollection.DateCollectionConverter))]
        [Editor(typeof(DateCollection.DateCollectionEditor), typeof(UITypeEditor))]
        public DateCollection DisabledDates
        {
            get { return disabledDates; }
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets or sets the template of the title.")]
        public ClientTemplate TitleTemplate
        {
            get { return titleTemplate; }
            set { titleTemplate = value; }
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets or sets the template of the footer.")]
        public ClientTemplate FooterTemplate
        {
            get { return footerTemplate; }
            set { footerTemplate = value; }
        }

        /// <summary>Occurs when the user selects other dates (raised on the postback).</summary>
        [Category("Action")]
        public event EventHandler SelectionChanged
        {
            add { Events.AddHandler(SelectionChangedKey, value); }
            remove { Events.RemoveHandler(SelectionChangedKey, value); }
        }

        /// <summary>Occurs while a day cell renders: a handler writes the cell's content to e.Writer.</summary>
        [Category("Action")]
        public event DayRenderEventHandler DayRender
        {
            add { Events.AddHandler(DayRenderKey, value); }
            remove { Events.RemoveHandler(DayRenderKey, value); }
        }

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[SelectionChangedKey];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>The client side form of a date ("yyyy/M/d"); empty for DateTime.MinValue.</summary>
        public static string DateToString(DateTime date)
        {
            if (date == DateTime.MinValue)
                return string.Empty;
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>Parses the client side form of a date; empty text gives DateTime.MinValue.</summary>
        public static DateTime StringToDate(string text)
        {
            if (!StringHelpers.IsNonEmpty(text))
                return DateTime.MinValue;
            string[] parts = text.Trim().Split('/', ' ', ':');
            int year = int.Parse(parts[0], CultureInfo.InvariantCulture);
            int month = int.Parse(parts[1], CultureInfo.InvariantCulture);
            int day = int.Parse(parts[2], CultureInfo.InvariantCulture);
            int hour = parts.Length > 3 ? int.Parse(parts[3], CultureInfo.InvariantCulture) : 0;
            int minute = parts.Length > 4 ? int.Parse(parts[4], CultureInfo.InvariantCulture) : 0;
            int second = parts.Length > 5 ? int.Parse(parts[5], CultureInfo.InvariantCulture) : 0;
            return new DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>Loads a calendar (a skin) from a file holding its markup.</summary>
        internal static Calendar LoadCalendar(string fileName)
        {
            string markup = File.ReadAllText(fileName);
            System.Web.UI.Control parsed = new Page().ParseControl(markup);
            foreach (System.Web.UI.Control child in parsed.Controls)
            {
                if (child is Calendar)
                    return (Calendar)child;
            }
            throw new ArgumentException("The file does not hold a Calendar: " + fileName);
        }

        /// <summary>
        /// Copies the settings of another calendar (a skin); copyAll also takes its dates and overrides what this
        /// calendar has set, else a setting or style this calendar has of its own stays.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void CopyFrom(Calendar source, bool copyAll)
        {
            DateTime visibleDate = VisibleDate;
            SerializableStateBag sourceState = source.ReadState();
            if (sourceState != null)
            {
                for (int i = 0; i < (int)CalendarSlot.SlotCount; i++)
                {
                    if (copyAll || WriteState()[i] == null)
                        WriteState()[i] = sourceState[i];
                }
            }
            for (int i = 0; i < styles.Length; i++)
            {
                if (source.styles[i] != null && (copyAll || styles[i] == null || styles[i].IsEmpty))
                    GetStyle(i).Assign(source.styles[i]);
            }
            if (source.titleTemplate != null)
                titleTemplate = source.titleTemplate;
            if (source.footerTemplate != null)
                footerTemplate = source.footerTemplate;
            if (copyAll)
            {
                selectedDates.CopyFrom(source.selectedDates);
                disabledDates.CopyFrom(source.disabledDates);
            }
            else
                VisibleDate = visibleDate;
        }

        protected override void OnPrepareRender(bool apply)
        {
            if (!apply)
                return;
            string skinId = ControlSkinID;
            if (StringHelpers.IsNonEmpty(skinId) && skinId != "None")
            {
                Calendar skin = DatePickerSkins.GetSkin(skinId);
                if (skin != null && skin != this)
                {
                    DateTime visibleDate = VisibleDate;
                    DateTime minDate = MinValidDate, maxDate = MaxValidDate;
                    CopyFrom(skin, false);
                    VisibleDate = visibleDate;
                    MinValidDate = minDate;
                    MaxValidDate = maxDate;
                }
            }
        }

        protected override void RegisterClientState()
        {
            OnPrepareRender(true);
            base.RegisterClientState();
            if (VisibleDate == DateTime.MinValue)
                VisibleDate = SelectedDate != DateTime.MinValue ? SelectedDate : DateTime.Today;
        }

        /// <summary>
        /// The calendar's element carries what its client script needs to tell the date of a day cell: the first
        /// visible month, the first day of the week, the selected dates and (DatePicker) the picker's format; the days
        /// that cannot be selected ("disabledDates|disableWeekendDays|min|max", as the scroll callback's data), the
        /// multi-select modifier key, the title's format ("format|rangeSeparator|12 month names|12 abbreviated ones")
        /// and the client id of the scroll callback the arrows run (unless AutoPostbackOnScroll).
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            FirstDayOfWeek firstDay = FirstDayOfWeek;
            if (firstDay == FirstDayOfWeek.Default)
                firstDay = (FirstDayOfWeek)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            writer.AddAttribute("data-eo-visible", DateToString(VisibleDate));
            writer.AddAttribute("data-eo-firstday", ((int)firstDay).ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute("data-eo-selected", selectedDates.ToString());
            writer.AddAttribute("data-eo-uid", UniqueID);
            writer.AddAttribute("data-eo-disabled", string.Format("{0}|{1}|{2}|{3}", DisabledDates.ToString(), DisableWeekendDays ? "1" : "0",
                DateToString(MinValidDate), DateToString(MaxValidDate)));
            writer.AddAttribute("data-eo-multi", ((int)MultiSelectModifier).ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute("data-eo-title", string.Join("|", new string[] { TitleFormat, TitleRangeSeparator }) + "|" +
                string.Join("|", MonthNames, 0, 12) + "|" + string.Join("|", AbbreviatedMonthNames, 0, 12));
            if (!AutoPostbackOnScroll)
                writer.AddAttribute("data-eo-callback", GetRenderer().GetCssClass());
            if (this is DatePicker)
                writer.AddAttribute("data-eo-format", ((DatePicker)this).PickerFormat);
        }

        protected internal override string GetFallbackContent()
        {
            return GetRenderer().GetClientId();
        }

        protected override void RenderBody(HtmlTextWriter writer)
        {
            GetLifecycle().RenderHeader(writer);
            RenderStyleSheet(writer);
            GetRenderer().Render(writer);
            // the scroll callback: after the months it takes as its output on a scroll callback
            RenderChildren(writer);
            FireUnload(writer);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaiseSelectionChanged();
        }

        /// <summary>The renderer applies the posted client state at load (SetMessage): a changed selection raises SelectionChanged then.</summary>
        protected override void OnLoad(EventArgs e)
        {
            // the arrows scroll through the renderer's callback
            if (!AutoPostbackOnScroll)
                GetRenderer().GetCssClass();
            base.OnLoad(e);
            RaiseSelectionChanged();
        }

        private void RaiseSelectionChanged()
        {
            if (selectionChanged)
            {
                selectionChanged = false;
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        /// <summary>The selected dates the client posted ("d1,d2,...").</summary>
        void ICallbackHandler.SetMessage(string message)
        {
            DateCollection posted = DateCollection.Parse(message ?? string.Empty);
            if (!posted.HasSameDates(selectedDates))
            {
                selectedDates.CopyFrom(posted);
                selectionChanged = true;
            }
        }

        bool ICallbackHandler.Notify(HtmlTextWriter writer, DateTime date, bool isWeekend, bool isToday, bool isSelected, bool isDisabled, bool isOtherMonth, bool isOutOfRange, string dayText)
        {
            DayRenderEventHandler handler = (DayRenderEventHandler)Events[DayRenderKey];
            if (handler == null)
                return false;
            CalendarDay day = new CalendarDay(date, isWeekend, isToday, isSelected, isDisabled, isOtherMonth, isOutOfRange, dayText);
            handler(this, new DayRenderEventArgs(writer, day));
            return true;
        }
    }
}
