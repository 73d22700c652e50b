/*
 * Eight single-bit ushort values, one for each bit from 0 through 7.
 */
namespace Controls.Internal {
    internal enum CellFlags : ushort {
        Bit3 = 8,
        Bit7 = 0x80,
        Bit4 = 0x10,
        Bit0 = 1,
        Bit5 = 0x20,
        Bit2 = 4,
        Bit1 = 2,
        Bit6 = 0x40
    }
}
