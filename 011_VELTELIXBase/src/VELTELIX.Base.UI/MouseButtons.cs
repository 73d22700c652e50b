/*
 * Declares a mouse event delegate and a flags enum of buttons whose bits combine, e.g. Left |
 * Right is 0x00300000.
 */
using System;

namespace VELTELIX.Base.UI
{
    /// <exclude/>
    public delegate void MouseEventHandler(object sender, VELTELIX.Base.UI.MouseEventArgs e);

    /// <exclude/>
    [Flags]
    public enum MouseButtons
    {
        None = 0,
        Left = 0x00100000,
        Right = 0x00200000,
        Middle = 0x00400000,
        XButton1 = 0x00800000,
        XButton2 = 0x01000000,
    }
}
