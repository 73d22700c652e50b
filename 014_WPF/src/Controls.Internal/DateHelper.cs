/*
 * Static date helpers: month stepping that rolls over year boundaries, equality checks that ignore
 * time of day, and a weekend test that defers to the given Calendar's WeekendDays.
 */
using System;
using System.Linq;
using LorlaNor;

namespace Controls.Internal
{
    static class DateHelper
    {
        /// <summary>
        /// December rolls to January of the next year, e.g. 5 December 2023 gives 5 January 2024;
        /// the day must exist in the target month or the DateTime constructor throws.
        /// </summary>
        internal static DateTime NextMonth(DateTime date, int day)
        {
            if (date.Month != 12)
            {
                return new DateTime(date.Year, date.Month + 1, day);
            }
            return new DateTime(date.Year + 1, 1, day);
        }

        /// <summary>
        /// January steps back to December of the previous year.
        /// </summary>
        internal static DateTime PreviousMonth(DateTime date, int day)
        {
            if (date.Month != 1)
            {
                return new DateTime(date.Year, date.Month - 1, day);
            }
            return new DateTime(date.Year - 1, 12, day);
        }

        /// <summary>
        /// Times of day are ignored, so 09:00 and 23:59 on one date match.
        /// </summary>
        internal static bool IsSameDay(DateTime first, DateTime second)
        {
            return first.Year == second.Year && first.Month == second.Month && first.Day == second.Day;
        }

        internal static bool IsWeekendDay(DateTime date, DayOfWeek dayOfWeek, Calendar calendar)
        {
            return calendar.WeekendDays.Contains(date.DayOfWeek);
        }

        internal static bool IsSameMonth(DateTime first, DateTime second)
        {
            return first.Month == second.Month && first.Year == second.Year;
        }
    }
}
