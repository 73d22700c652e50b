using System;

class BuildInfo
{
    /// <summary>
    /// Build date
    /// </summary>
    public static DateTime Build_Date = new DateTime(
        2014, // Year
        1, // Month
        31, // Day
        15, // Hours
        17, // Minutes
        12 // Seconds
        );
}
