/*
 * Adds a byte offset to a pointer, using 32- or 64-bit arithmetic to match the process's pointer
 * size.
 */
#pragma warning disable CS1591 // Suppress warning for missing XML doc comments in internal code

using System;

namespace App.Internal
{
    class PointerMath
    {
        public static IntPtr     AddOffset(IntPtr     pointer,    int     offset)
        {
            // Example: a pointer of 0x1000 with an offset of 16 gives 0x1010; a negative offset
            // moves the pointer backward.
            if (IntPtr.Size == 4)
                return new IntPtr(pointer.ToInt32() + offset);
            else
                return new IntPtr(pointer.ToInt64() + offset);
        }
    }
}
