using System.Collections.Generic;
using System.Text;

namespace Host.Internal
{
    /// <summary>The remaining log entry points of <see cref="DiagnosticHelper"/>; all of them write to the trace log.</summary>
    internal partial class DiagnosticHelper
    {
        internal static void WriteLine(string message)
        {
            Log(message);
        }

        internal static void WriteLine(string format, params object[] args)
        {
            Log(format, args);
        }

        internal static void cihe(string message)
        {
            Log(message);
        }

        internal static void cihe(string format, params object[] args)
        {
            Log(format, args);
        }

        internal static void Trace(string message)
        {
            Log(message);
        }

        internal static void Trace(string format, params object[] args)
        {
            Log(format, args);
        }

        internal static void ReportWarning(string message)
        {
            Log("Warning: " + message);
        }

        /// <summary>The collected log lines.</summary>
        internal static string GetLogText()
        {
            List<LogEntry> list = new List<LogEntry>();
            logger.CopyEntriesTo(list);
            StringBuilder builder = new StringBuilder();
            foreach (LogEntry entry in list)
            {
                builder.AppendLine(entry.Text);
            }
            return builder.ToString();
        }
    }
}
