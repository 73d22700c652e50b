using System.Runtime.InteropServices;

namespace Host.Internal
{
    /// <summary>Start-up of the base runtime.</summary>
    internal class BaseLoader
    {
        /// <summary>Starts the log writer (it opens the configured log file) so that logging is ready.</summary>
        public static void Initialize()
        {
            DiagnosticHelper.LogWriter.FlushLog();
        }

        /// <summary>Formats an error message with an error code; -1 takes the last Win32 error.</summary>
        public static string FormatError(string message, int errorCode)
        {
            if (errorCode == -1)
            {
                errorCode = Marshal.GetLastWin32Error();
            }
            return string.Format("{0}, error code = {1}", message, errorCode);
        }
    }
}
