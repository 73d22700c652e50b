/*
 * Holds process-wide switches and a configuration name as static fields behind plain get/set
 * properties. Nothing here validates, locks or announces a change, so a value set on one thread is
 * simply visible to later readers, and every assignment replaces the previous one outright.
 */
namespace Host.Internal
{
    using VELTELIX.Base;

    public class RuntimeSettings
    {
        /// <summary>
        /// Every switch starts as false until something assigns it.
        /// </summary>
        private static bool logEnabled;
        private static bool traceEnabled;
        private static bool debugEnabled;
        private static bool verboseEnabled;
        private static bool runAsCustomTest;
        private static bool strictMode;
        /// <summary>
        /// Starts as null until assigned; nothing here rejects null or an empty name.
        /// </summary>
        private static string configName;

        public static bool LogEnabled
        {
            get
            {
                return logEnabled;
            }
            set
            {
                logEnabled = value;
            }
        }

        public static bool TraceEnabled
        {
            get
            {
                return traceEnabled;
            }
            set
            {
                traceEnabled = value;
            }
        }

        public static bool DebugEnabled
        {
            get
            {
                return debugEnabled;
            }
            set
            {
                debugEnabled = value;
            }
        }

        public static bool VerboseEnabled
        {
            get
            {
                return verboseEnabled;
            }
            set
            {
                verboseEnabled = value;
            }
        }

        public static bool RunAsCustomTest
        {
            get
            {
                return runAsCustomTest;
            }
            set
            {
                runAsCustomTest = value;
            }
        }

        public static bool StrictMode
        {
            get
            {
                return strictMode;
            }
            set
            {
                strictMode = value;
            }
        }

        public static string ConfigName
        {
            get
            {
                return configName;
            }
            set
            {
                configName = value;
            }
        }
    }
}
