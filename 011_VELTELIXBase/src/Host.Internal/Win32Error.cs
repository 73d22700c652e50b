/*
 * Exposes the calling thread's last Win32 error code from kernel32's GetLastError.
 */
using System.Runtime.InteropServices;

namespace Host.Internal
{
    internal class Win32Error
    {
        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        public static int ReadLastError()
        {
            return GetLastError();
        }
    }
}
