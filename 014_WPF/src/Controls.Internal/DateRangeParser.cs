using System;
using System.Linq;
using System.Globalization;
using System.Windows;

using LorlaNor;
using System.Reflection;

namespace Controls.Internal
{
    /// <summary>
    /// Parses a comma separated list of date ranges.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = false,ApplyToMembers=true)]
    internal class DateRangeParser
    {
        /// <summary>
        /// Parses the given string into a DateRangeCollection.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="culture">The CultureInfo to use as the current culture.</param>
        /// <param name="value">The parsed date ranges.</param>
        internal static void ParseDateRanges(string s, CultureInfo culture, out DateRangeCollection value)
        {
            string[] resultArray = s.Trim().ToLower().Split(new char[] { ',' });
            value=new DateRangeCollection(resultArray.Select(o=>DateRange.Parse(o)).ToList());
        }
    }
}
