using System.Diagnostics;

namespace Kredit.Diagnostics
{
    /// <summary>
    /// The Kredit log: each line goes to the trace listeners the host configures (app.config system.diagnostics).
    /// </summary>
    public static class Log
    {
        public static void AppendLine(string line)
        {
            Trace.WriteLine(line, "Kredit");
        }
    }
}
