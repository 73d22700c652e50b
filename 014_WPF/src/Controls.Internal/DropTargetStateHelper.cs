using System.Runtime.InteropServices;

namespace Controls.Internal
{
    /// <summary>
    /// Reads the mouse pointer's screen position (Win32 GetCursorPos).
    /// </summary>
    internal static class DropTargetStateHelper
    {
        [DllImport("user32.dll")]
        internal static extern bool GetCursorPos(ref IntPoint point);

        internal static bool GetCursorPosition(ref IntPoint point)
        {
            return GetCursorPos(ref point);
        }
    }
}
