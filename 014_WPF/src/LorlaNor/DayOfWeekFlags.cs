/*
 * Each weekday's bit is 1 shifted left by its System.DayOfWeek number; for example, Wednesday (3)
 * gives 8.
 */
namespace LorlaNor {
    using System;

    [Serializable, Flags]
    public enum DayOfWeekFlags {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40,
        None = 0
    }
}
