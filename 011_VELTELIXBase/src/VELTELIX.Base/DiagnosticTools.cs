using Host.Internal;

using System;
using System.Collections.Generic;
using System.Text;

namespace VELTELIX.Base
{
    /// <summary>
    /// Provides diagnostic logging, custom tests, debug monitoring and dump capture.
    /// </summary>
    public class DiagnosticTools
    {
        private static string sessionName;

        internal static List<string> diagnosticLines;

        internal static void AddLine(string line)
        {
            lock (typeof(DiagnosticTools))
            {
                if (diagnosticLines != null)
                {
                    diagnosticLines.Add(line);
                }
            }
        }

        /// <summary>
        /// Starts collecting diagnostic log lines.
        /// </summary>
        /// <param name="name"> The optional file name or stream name used to save the log.</param>
        public static void StartDiagnosticLog(string name = null)
        {
            lock (typeof(DiagnosticTools))
            {
                sessionName = name;
                diagnosticLines = new List<string>();
            }
        }

        /// <summary>
        /// Stops collecting diagnostic log lines and saves the collected log.
        /// </summary>
        /// <param name="fileName"> Null to save to the EOData stream.</param>
        /// <returns> 0 means success, otherwise StreamErr.</returns>
        public static int StopAndSaveDiagnosticLog(string fileName = null)
        {
            if (diagnosticLines == null)
            {
                throw new Exception("StartDiagnosticLog must be called first.");
            }

            string name = null;
            StringBuilder stringBuilder = new StringBuilder();
            lock (typeof(DiagnosticTools))
            {
                foreach (string item in diagnosticLines)
                {
                    stringBuilder.AppendLine(item);
                }

                name = sessionName;
                diagnosticLines = null;
                sessionName = null;
            }

            string text = stringBuilder.ToString();
            if (fileName != null)
            {
                text = CrashReport.Encode(text);
                System.IO.File.WriteAllText(fileName, text);
                return 0;
            }

            return CustomTestRunner.SubmitResult("VELTELIX.DiagnosticTools", name, null, text, null);
        }

        /// <summary>
        /// Runs a test that is marked by the test number.
        /// </summary>
        /// <param name="testNo">A number like "OpenChrome-0005".</param>
        /// <param name="args">Optional test parameters.</param>
        /// <param name="name">An optional name for the process.</param>
        /// <returns> 0 means success. Other value means error.</returns>
        public static int RunCustomTest(string testNo, string args = null, string name = null)
        {
            return CustomTestRunner.RunOnlineTest(testNo, args, name, null);
        }

        /// <summary>
        /// Starts an external monitor that saves the loder and essential runtime logs in real time.
        /// </summary>
        /// <param name="sessionName">The file name of the log file. The path is always the 
        /// diagnostic folder (AppData/(product folder)/Diagnostics/(date)).</param>
        public static void StartDebugMonitor(string sessionName)
        {
            DebugMonitorLauncher.Start(true, sessionName, null);
        }

        /// <summary>
        /// Captures a live CPU dump. The program does not crash. Requires .NET Framework 4.
        /// </summary>
        /// <param name="fileName"> The file name of the output dump file.</param>
        public static void CaptureDump(string fileName)
        {
            string version = IpcNaming.GetVersionString();
            RequestBuilder request = new RequestBuilder(version);
            DumpFile dumpFile = DumpFile.CollectFrom(request);
            if (dumpFile.HasMissingRegions)
            {
                throw new Exception("Can not capture some debug information due to insuficient permission.");
            }

            dumpFile.Save(fileName);
        }
    }
}
