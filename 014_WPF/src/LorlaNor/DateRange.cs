using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace LorlaNor
{
    /// <summary>
    /// A range of whole days from <see cref="Start"/> to <see cref="End"/> (both included).
    /// Text form: "2024-05-01" for one day, "2024-05-01..2024-05-07" for a range.
    /// </summary>
    public struct DateRange : IEquatable<DateRange>
    {
        const string Separator = "..";

        public DateRange(DateTime start, DateTime end)
        {
            if (end < start)
                throw new ArgumentException("The end of a date range must not be before its start.");
            Start = start.Date;
            End = end.Date;
        }

        public DateRange(DateTime day) : this(day, day) { }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        /// <summary>Gets whether the day of the given date lies in the range.</summary>
        public bool Contains(DateTime date)
        {
            return date.Date >= Start && date.Date <= End;
        }

        public static DateRange Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new FormatException("A date range can't be empty.");
            int index = text.IndexOf(Separator, StringComparison.Ordinal);
            if (index < 0)
                return new DateRange(DateTime.Parse(text.Trim(), CultureInfo.InvariantCulture));
            return new DateRange(DateTime.Parse(text.Substring(0, index).Trim(), CultureInfo.InvariantCulture),
                DateTime.Parse(text.Substring(index + Separator.Length).Trim(), CultureInfo.InvariantCulture));
        }

        public bool Equals(DateRange other) { return Start == other.Start && End == other.End; }

        public override bool Equals(object obj) { return obj is DateRange && Equals((DateRange)obj); }

        public override int GetHashCode() { return Start.GetHashCode() ^ End.GetHashCode(); }

        public override string ToString()
        {
            string start = Start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return Start == End ? start : start + Separator + End.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A list of date ranges, e.g. the disabled dates of a Calendar or DatePicker. In XAML:
    /// "2024-12-24..2024-12-26, 2024-12-31".
    /// </summary>
    [TypeConverter(typeof(DateRangeCollectionConverter))]
    public class DateRangeCollection : ObservableCollection<DateRange>
    {
        public DateRangeCollection() { }

        public DateRangeCollection(List<DateRange> ranges) : base(ranges) { }

        /// <summary>Gets whether any range contains the day of the given date.</summary>
        public bool Contains(DateTime date)
        {
            foreach (DateRange range in this)
                if (range.Contains(date))
                    return true;
            return false;
        }
    }
}
