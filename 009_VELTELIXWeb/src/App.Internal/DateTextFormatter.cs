/*
 * Turns a date, or a single day of the week, into text using a small pattern language, with
 * culture name arrays passed in and English names used wherever an entry is null or empty. Each
 * constructor computes the whole result once and stores it in the text field, which ToString
 * returns. For a date, Format splits the pattern with Tokenize into runs of one repeated
 * character, quoted literals and escaped characters, maps each token through FormatToken, and
 * joins the pieces in order. The title constructor first makes every name in each array equal to
 * the longest one and then formats DateTime.MaxValue. The day-index constructor uses no pattern
 * and picks one name by DayNameFormat.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
    /// <summary>
    /// Provides a standard format string helper class.
    /// </summary>
    internal class DateTextFormatter
    {
        /// <summary>
        /// The finished output; only the constructors write it.
        /// </summary>
        private string text;
        /// <summary>
        /// Equal to DateTime.MinValue; FormatToken treats a time equal to it as having no value and
        /// writes blanks instead of digits or names.
        /// </summary>
        static System.DateTime MinDate = new System.DateTime(1, 1, 1);

        /// <summary>
        /// Initializes an instance of DateTextFormatter.
        /// </summary>
        /// <param name="time1">Date time value.</param>
        /// <param name="format1">The formatting string.</param>
        /// <param name="shortMonthNames1">Culture specific short month name array.</param>
        /// <param name="monthNames1">Culture specific month name array.</param>
        /// <param name="shortDayNames1">Culture specific short day name array.</param>
        /// <param name="dayNames1">Culture specific day name array.</param>
        /// <param name="amDesignator1">AM designator.</param>
        /// <param name="pmDesignator1">PM designator.</param>
        public DateTextFormatter(
            System.DateTime time1,
            string format1,
            string[] shortMonthNames1,
            string[] monthNames1,
            string[] shortDayNames1,
            string[] dayNames1,
            string amDesignator1,
            string pmDesignator1)
        {
            // The arrays are used as given; an empty entry is replaced per token by the English
            // default at the same index.
            this.Format(
                time1,
                format1,
                shortMonthNames1,
                monthNames1,
                shortDayNames1,
                dayNames1,
                amDesignator1,
                pmDesignator1);
        }
        /// <summary>
        /// Initializes an instance of DateTextFormatter for MonthCalendar's title.
        /// </summary>
        /// <param name="format1">The formatting string.</param>
        /// <param name="shortMonthNames1">Culture specific short month name array.</param>
        /// <param name="monthNames1">Culture specific month name array.</param>
        /// <param name="shortDayNames1">Culture specific short day name array.</param>
        /// <param name="dayNames1">Culture specific day name array.</param>
        /// <param name="amDesignator1">AM designator.</param>
        /// <param name="pmDesignator1">PM designator.</param>
        public DateTextFormatter(
            string format1,
            string[] shortMonthNames1,
            string[] monthNames1,
            string[] shortDayNames1,
            string[] dayNames1,
            string amDesignator1,
            string pmDesignator1)
        {
            // Each array becomes one of the same length whose entries are all the longest name
            // found, so whichever day or month the date selects, the longest name is written. For
            // example, if "September" is the longest month name, every month token yields
            // "September".
            shortDayNames1 = this.PadToLongest(shortDayNames1, DefaultShortDayNames);
            shortMonthNames1 = this.PadToLongest(shortMonthNames1, DefaultShortMonthNames);
            dayNames1 = this.PadToLongest(dayNames1, DefaultDayNames);
            monthNames1 = this.PadToLongest(monthNames1, DefaultMonthNames);

            // MaxValue is 31 December 9999 at 23:59:59, so the digit fields get high values ("dd"
            // 31, "MM" 12, "yyyy" 9999, "HH" 23). It is not MinDate, so no field is blanked.
            this.Format(
                System.DateTime.MaxValue,
                format1,
                shortMonthNames1,
                monthNames1,
                shortDayNames1,
                dayNames1,
                amDesignator1,
                pmDesignator1);
        }

        /// <summary>
        /// Initializes an instance of DateTextFormatter.
        /// </summary>
        /// <param name="dayIndex1">The day of week.</param>
        /// <param name="shortDayNames1">Culture specific short day name array.</param>
        /// <param name="dayNames1">Culture specific day name array.</param>
        /// <param name="dayNameFormat1">The day name format.</param>
        public DateTextFormatter(
            int dayIndex1,
            string[] shortDayNames1,
            string[] dayNames1,
            DayNameFormat dayNameFormat1)
        {
            // Every branch of the switch below overwrites this.
            this.text = string.Empty;
            switch (dayNameFormat1)
            {
                case DayNameFormat.Short:
                    // dayIndex1 indexes the arrays directly, so it must fit the seven-entry
                    // defaults, which start at Sunday. An empty caller entry falls back to the
                    // English short name.
                    if (StringHelpers.IsNonEmpty(shortDayNames1[dayIndex1]))
                    {
                        this.text = shortDayNames1[dayIndex1];
                    }
                    else
                    {
                        this.text = DefaultShortDayNames[dayIndex1];
                    }
                    break;
                case DayNameFormat.Shortest:
                    // Shortest ignores both caller arrays and always uses the fixed two-letter
                    // English names.
                    this.text = ShortestDayNames[dayIndex1];
                    break;
                // Full, FirstLetter and FirstTwoLetters all start from the full day name, caller's
                // or default, and the last two then shorten it.
                default:
                    if (StringHelpers.IsNonEmpty(dayNames1[dayIndex1]))
                    {
                        this.text = dayNames1[dayIndex1];
                    }
                    else
                    {
                        this.text = DefaultDayNames[dayIndex1];
                    }

                    if (dayNameFormat1 == DayNameFormat.FirstLetter)
                    {
                        // Keeps only the first character, for example "Monday" becomes "M".
                        this.text = this.text.Substring(0, 1);
                    }
                    else if (dayNameFormat1 == DayNameFormat.FirstTwoLetters && this.text.Length > 2)
                    {
                        // Names of two characters or fewer stay whole; "Tuesday" becomes "Tu".
                        this.text = this.text.Substring(0, 2);
                    }
                    break;
            }

        }
        /// <summary>
        /// Remove NULL strings and caculate item sizes.
        /// </summary>
        /// <param name="items1">The array to be cleaned.</param>
        /// <param name="defaults1">The array provides default values.</param>
        /// <returns>The array to be used.</returns>
        private string[] PadToLongest(string[] items1, string[] defaults1)
        {
            // The longest string seen so far; it starts empty, so if every entry and default is
            // empty the result is all empty strings.
            string maxItem = string.Empty;
            for (int i = 0; i < items1.Length; i++)
            {
                // Remove NULL
                string item = items1[i];
                // A null or empty entry is measured as the default at the same index, or as an
                // empty string when the defaults array is shorter. The caller's array is not
                // changed.
                if (!StringHelpers.IsNonEmpty(item))
                {
                    if (i < defaults1.Length)
                        item = defaults1[i];
                    else
                        item = string.Empty;
                }

                // Find length
                if (item.Length > maxItem.Length)
                    maxItem = item;
            }

            // Pad
            string[] newItems = new string[items1.Length];
            // The result has the caller's array length, not the defaults' length, and every slot
            // holds the same longest string.
            for (int i = 0; i < newItems.Length; i++)
            {
                newItems[i] = maxItem;
            }
            return newItems;
        }
        /// <summary>
        /// Formats a date time value into the text.
        /// </summary>
        /// <param name="time1">Date time value.</param>
        /// <param name="format1">The formatting string.</param>
        /// <param name="shortMonthNames1">Culture specific short month name array.</param>
        /// <param name="monthNames1">Culture specific month name array.</param>
        /// <param name="shortDayNames1">Culture specific short day name array.</param>
        /// <param name="dayNames1">Culture specific day name array.</param>
        /// <param name="amDesignator1">AM designator.</param>
        /// <param name="pmDesignator1">PM designator.</param>
        private void Format(
            System.DateTime time1,
            string format1,
            string[] shortMonthNames1,
            string[] monthNames1,
            string[] shortDayNames1,
            string[] dayNames1,
            string amDesignator1,
            string pmDesignator1)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The tokens stay in pattern order, and each one adds exactly one piece to the output.
            string[] items = this.Tokenize(format1);
            foreach (var item in items)
            {
                sb.Append(this.FormatToken(
                    time1,
                    item,
                    shortMonthNames1,
                    monthNames1,
                    shortDayNames1,
                    dayNames1,
                    amDesignator1,
                    pmDesignator1));
            }
            this.text = sb.ToString();
        }
        /// <summary>
        /// Override ToString method.
        /// </summary>
        public override string ToString()
        {
            return this.text;
        }

        #region Private Methods
        /// <summary>
        /// Parses a string formatter into a string array.
        /// </summary>
        /// <param name="format1">The string formatter to be parsed.</param>
        /// <returns>The parsing result.</returns>
        private string[] Tokenize(string format1)
        {
            // Tokens are runs of one repeated character, the inside of a quoted section, or a
            // single escaped character. For "dd/MM/yyyy" the result is "dd", "/", "MM", "/",
            // "yyyy".
            ArrayList array = new ArrayList();
            char[] chars = format1.ToCharArray();
            int posStart = -1;
            for (int i = 0; i < chars.Length; i++)
            {
                // Backslash escape support.
                if (chars[i] == '\\')
                {
                    // A backslash at the very end has nothing to escape and is dropped.
                    if (i < chars.Length - 1)
                    {
                        // Closes any run in progress before the escape, so "a\bc" yields "a", "b",
                        // "c".
                        if (posStart >= 0 && i > posStart)
                        {
                            array.Add(new string(chars, posStart, i - posStart));
                        }
                        // The character after the backslash becomes its own one-character token.
                        // Both characters are skipped, and the next run starts right after them.
                        array.Add(new string(chars[i + 1], 1));
                        i++;
                        posStart = i + 1;
                    }
                    continue;
                }

                // -1 means no run has started yet; the first ordinary character opens one.
                if (posStart < 0)
                {
                    posStart = 0;
                }
                // A character that differs from the run's first character closes the run and
                // starts a new one, so "ddMM" splits into "dd" and "MM".
                if (chars[i] != chars[posStart])
                {
                    array.Add(new string(chars, posStart, i - posStart));
                    posStart = i;
                }

                // The text up to the next quote becomes one token without the quotes. "''" gives
                // an empty token, and an unclosed quote takes the rest of the pattern.
                if (chars[i] == '\'')
                {
                    i++;
                    posStart = i;
                    while (i < chars.Length && chars[i] != '\'')
                    {
                        i++;
                    }
                    array.Add(new string(chars, posStart, i - posStart));
                    // Steps past the closing quote and starts a new run there. Because the for
                    // loop also increments i, the character after the quote is not compared, but
                    // it stays in the run that begins at posStart.
                    i++;
                    posStart = i;
                }

            }

            // Flushes the last run. After a quote at the end, posStart can reach or pass the
            // length, and this check skips that case.
            if (posStart >= 0 && chars.Length > posStart)
            {
                array.Add(new string(chars, posStart, chars.Length - posStart));
            }

            return (string[])array.ToArray(typeof(string));
        }
        /// <summary>
        /// Translates a formatter.
        /// </summary>
        /// <param name="time1">Date time value.</param>
        /// <param name="format1">The formatter.</param>
        /// <param name="shortMonthNames1">Culture specific short month name array.</param>
        /// <param name="monthNames1">Culture specific month name array.</param>
        /// <param name="shortDayNames1">Culture specific short day name array.</param>
        /// <param name="dayNames1">Culture specific day name array.</param>
        /// <param name="amDesignator1">AM designator.</param>
        /// <param name="pmDesignator1">PM designator.</param>
        /// <returns>The formatting result.</returns>
        private string FormatToken(
            System.DateTime time1,
            string format1,
            string[] shortMonthNames1,
            string[] monthNames1,
            string[] shortDayNames1,
            string[] dayNames1,
            string amDesignator1,
            string pmDesignator1)
        {
            int index;
            // Only an exact MinDate value counts as empty; any other value, even a date-only one,
            // is formatted.
            bool hasTime = (time1 != MinDate);
            // Tokens must match exactly. Any other token comes back unchanged, so separators,
            // quoted text and runs such as "yyy" or "ddddd" appear literally. With no time, each
            // known token becomes a fixed run of spaces.
            switch (format1)
            {
                case "d":
                    if (hasTime)
                        return time1.Day.ToString();
                    return "  ";
                case "dd":
                    if (hasTime)
                        return time1.Day.ToString("00");
                    return "  ";
                case "ddd":
                    if (hasTime)
                    {
                        // The day-of-week value, cast to int, indexes the seven-entry name arrays,
                        // which start at Sunday in the defaults.
                        index = (int)CalendarRenderer.GetDayOfWeek(time1);
                        if (StringHelpers.IsNonEmpty(shortDayNames1[index]))
                        {
                            return shortDayNames1[index];
                        }
                        return DefaultShortDayNames[index];
                    }
                    return "    ";
                case "dddd":
                    if (hasTime)
                    {
                        index = (int)CalendarRenderer.GetDayOfWeek(time1);
                        if (StringHelpers.IsNonEmpty(dayNames1[index]))
                        {
                            return dayNames1[index];
                        }
                        return DefaultDayNames[index];
                    }
                    return "    ";
                case "M":
                    if (hasTime)
                        return time1.Month.ToString();
                    return "  ";
                case "MM":
                    if (hasTime)
                        return time1.Month.ToString("00");
                    return "  ";
                case "MMM":
                    if (hasTime)
                    {
                        // Month 1 to 12 becomes array index 0 to 11.
                        index = time1.Month - 1;
                        if (StringHelpers.IsNonEmpty(shortMonthNames1[index]))
                        {
                            return shortMonthNames1[index];
                        }
                        return DefaultShortMonthNames[index];
                    }
                    return "   ";
                case "MMMM":
                    if (hasTime)
                    {
                        index = time1.Month - 1;
                        if (StringHelpers.IsNonEmpty(monthNames1[index]))
                        {
                            return monthNames1[index];
                        }
                        return DefaultMonthNames[index];
                    }
                    return "    ";
                case "y":
                    // Keeps only the last digit, so 2024 gives "4".
                    if (hasTime)
                        return (time1.Year % 10).ToString();
                    return " ";
                case "yy":
                    // Two digits with a leading zero, so 2005 gives "05".
                    if (hasTime)
                        return (time1.Year % 100).ToString("00");
                    return "  ";
                case "yyyy":
                    if (hasTime)
                        return time1.Year.ToString("0000");
                    return "    ";
                case "h":
                    // Uses the 12-hour value, so 13:00 gives "1" and midnight gives "12".
                    if (hasTime)
                        return this.ToTwelveHour(time1.Hour).ToString();
                    return "  ";
                case "hh":
                    if (hasTime)
                        return this.ToTwelveHour(time1.Hour).ToString("00");
                    return "  ";
                case "H":
                    if (hasTime)
                        return time1.Hour.ToString();
                    return "  ";
                case "HH":
                    if (hasTime)
                        return time1.Hour.ToString("00");
                    return "  ";
                case "m":
                    if (hasTime)
                        return time1.Minute.ToString();
                    return "  ";
                case "mm":
                    if (hasTime)
                        return time1.Minute.ToString("00");
                    return "  ";
                case "s":
                    if (hasTime)
                        return time1.Second.ToString();
                    return "  ";
                case "ss":
                    if (hasTime)
                        return time1.Second.ToString("00");
                    return "  ";
                case "tt":
                    if (hasTime)
                    {
                        // Hours 0 to 11 use the AM designator and 12 to 23 the PM designator.
                        if (time1.Hour < 12)
                            return amDesignator1;
                        return pmDesignator1;
                    }
                    return "  ";
                default:
                    return format1;
            }
        }


        /// <summary>
        /// Fixed two-letter names used only by DayNameFormat.Shortest, Sunday first.
        /// </summary>
        static string[] ShortestDayNames = new string[] {
            "Su","Mo","Tu","We","Th","Fr","Sa"
        };
        /// <summary>
        /// English fallbacks are indexed like the caller arrays: days from Sunday, months from
        /// January.
        /// </summary>
        static string[] DefaultShortDayNames = new string[] {
            "Sun","Mon","Tue","Wed","Thu","Fri","Sat"
        };
        static string[] DefaultDayNames = new string[] {
            "Sunday","Monday","Tuesday","Wednesday","Thursday","Friday","Saturday"
        };
        static string[] DefaultShortMonthNames = new string[] {
            "Jan","Feb","Mar","Apr","May","Jun","Jul","Aug","Sep","Oct","Nov","Dec"
        };
        static string[] DefaultMonthNames = new string[] {
            "January","February","March","April","May","June","July","August","September","October","November","December"
        };

        private int ToTwelveHour(int hour)
        {
            // Maps 0 to 23 onto 1 to 12: 0 becomes 12, 12 stays 12, 13 becomes 1.
            hour = hour % 12;
            if (hour == 0) hour = 12;
            return hour;
        }
        #endregion
    }
}
