using System.Runtime.InteropServices;

namespace Controls.Internal
{
    /// <summary>
    /// Registers window messages shared between processes (Win32 RegisterWindowMessage).
    /// </summary>
    internal static class MessageRegistry
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int RegisterWindowMessage(string name);

        internal static int RegisterMessage(string name)
        {
            return RegisterWindowMessage(name);
        }
    }
}
