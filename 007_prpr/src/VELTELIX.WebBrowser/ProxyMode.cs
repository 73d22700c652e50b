using System;
using App.Internal;

namespace VELTELIX.WebBrowser
{
    /// <summary>
    /// Defines the modifier keys and mouse buttons that were down when an event was triggered.
    /// </summary>
    [Flags]
    public enum EventFlags
    {
        /// <summary>
        /// Not used.
        /// </summary>
        None = 0,

        /// <summary>
        /// True if the Caps Lock key is on.
        /// </summary>
        CapsLockOn = 1 << 0,

        /// <summary>
        /// True if the Shift key is pressed.
        /// </summary>
        ShiftDown = 1 << 1,

        /// <summary>
        /// True if the Ctrl key is pressed.
        /// </summary>
        ControlDown = 1 << 2,

        /// <summary>
        /// True if the Alt key is pressed.
        /// </summary>
        AltDown = 1 << 3,


        /// <summary>
        /// True if the left mouse button is pressed.
        /// </summary>
        LeftMouseDown = 1 << 4,

        /// <summary>
        /// True if the middle mouse button is pressed.
        /// </summary>
        MiddleMouseDown = 1 << 5,

        /// <summary>
        /// True if the right mouse button is pressed.
        /// </summary>
        RightMouseDown = 1 << 6,
    }
}

namespace App.Internal
{
    internal enum ProxyMode
    {
        Direct = 0,
        Manual = 1,
        Automatic = 2,
    }
}
