/*
 * Declares what a date control exposes: minimum and maximum dates, disabled weekdays, and a
 * get-only range collection.
 */
using System;
using System.Windows;

namespace LorlaNor
{
    interface IDateRangeControl
    {
        System.DateTime MinDate { get; set; }
        System.DateTime MaxDate { get; set; }
        DayOfWeekFlags DisabledDaysOfWeek { get; set; }
        DateRangeCollection DateRanges { get; }
    }
}
