/*
 * Carries per-day data for calendar rendering. DayRenderEventArgs bundles the HtmlTextWriter with
 * the CalendarDay being written, so a handler can read the day and emit markup. CalendarDay
 * extends the ASP.NET CalendarDay with disabled and out-of-range flags. Like the base flags, these
 * are fixed at construction and exposed read-only.
 */
#region Using directives

using System;
using App.Internal;

#endregion

namespace VELTELIX.Web
{
    /// <summary>
    /// Provides rendering event argument.
    /// </summary>
    public class DayRenderEventArgs : EventArgs
    {
        private System.Web.UI.HtmlTextWriter writer;
        private CalendarDay day;

        /// <summary>
        /// Both arguments are stored as given and returned unchanged by Day and Writer; neither is
        /// checked for null.
        /// </summary>
        public DayRenderEventArgs(System.Web.UI.HtmlTextWriter writer
            , CalendarDay day)
        {
            this.writer = writer;
            this.day = day;
        }
        public CalendarDay Day
        {
            get
            {
                return day;
            }
        }
        public System.Web.UI.HtmlTextWriter Writer
        {
            get
            {
                return writer;
            }
        }
    }
    /// <summary>
    /// Provides the VELTELIX.Web Calendar control with information about a day in the Calendar.
    /// </summary>
    public class CalendarDay : System.Web.UI.WebControls.CalendarDay
    {
        bool isDisabled;
        bool isOutOfRange;

        /// <summary>
        /// Six arguments go to the base constructor. isDisabled and isOutOfRange have no base
        /// counterpart and are kept only in this class's fields; note they sit between other base
        /// flags in the parameter order.
        /// </summary>
        public CalendarDay(System.DateTime date
            , bool isWeekend
            , bool isToday
            , bool isSelected
            , bool isDisabled
            , bool isOtherMonth
            , bool isOutOfRange
            , string dayNumberText)
            : base(date, isWeekend, isToday, isSelected, isOtherMonth, dayNumberText)
        {
            this.isDisabled = isDisabled;
            this.isOutOfRange = isOutOfRange;
        }

        public bool IsDisabled
        {
            get
            {
                return isDisabled;
            }
        }

        public bool IsOutOfRange
        {
            get
            {
                return isOutOfRange;
            }
        }
    }
}
