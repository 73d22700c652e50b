using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// Defines values that specify strategies for using week numbers in the calendar.
    /// </summary>
    [Obfuscation(Feature="rename",Exclude=false,ApplyToMembers=true)]
    public enum WeekNumberFormat
    {
        /// <summary>
        /// The first full calendar week of the month is the day which falls within the month and belongs to the first week number of the year.
        /// </summary>
        Monthly,

        /// <summary>
        /// The first full calendar week of the year is the week in which the first Thursday of the year falls. 
        /// This follows the ISO 8601 standard.
        /// </summary>
        Yearly,
    }
}
