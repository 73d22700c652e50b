using System.Runtime.InteropServices;

namespace Host.Internal
{
    /// <summary>Start-up of the base runtime.</summary>
    internal class BaseLoader
    {
        private static BaseLoader instance = new BaseLoader();

        /// <summary>The loader of this process.</summary>
        public static BaseLoader GetInstance()
        {
            return instance;
        }

        /// <summary>Starts the base runtime of this process: the log writer and its log pipe.</summary>
        public void Start()
        {
            Initialize();
        }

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
