/*
 * A [Flags] uint enum with None and one member for every bit from 0 through 31, so any mix of them
 * fits in a single 32-bit value. Members are declared out of order, so read them by value.
 */
namespace Controls.Internal {
    using System;

    [Flags]
    internal enum ElementFlags : uint {
        Bit6 = 0x40,
        Bit23 = 0x800000,
        Bit7 = 0x80,
        Bit22 = 0x400000,
        Bit8 = 0x100,
        Bit3 = 8,
        Bit0 = 1,
        Bit2 = 4,
        Bit18 = 0x40000,
        Bit4 = 0x10,
        Bit16 = 0x10000,
        Bit21 = 0x200000,
        Bit10 = 0x400,
        Bit15 = 0x8000,
        Bit17 = 0x20000,
        Bit5 = 0x20,
        Bit20 = 0x100000,
        Bit9 = 0x200,
        None = 0,
        Bit19 = 0x80000,
        Bit13 = 0x2000,
        Bit1 = 2,
        Bit14 = 0x4000,
        Bit24 = 0x1000000,
        Bit25 = 0x2000000,
        Bit26 = 0x4000000,
        Bit27 = 0x8000000,
        Bit28 = 0x10000000,
        Bit29 = 0x20000000,
        Bit30 = 0x40000000,
        /// <summary>
        /// 0x80000000 does not fit in int, which is why the underlying type is uint.
        /// </summary>
        Bit31 = 0x80000000,
        Bit12 = 0x1000,
        Bit11 = 0x800
    }
}
