using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using VELTELIX.Base;

namespace Host.Internal
{
    /// <summary>
    /// The debug monitor (<see cref="DebugMonitorLauncher"/>): from <see cref="Run"/> to <see cref="Shutdown"/> it saves
    /// the logs of the processes that serve a log pipe (<see cref="DiagnosticHelper.GetPipeProcesses"/>) as they grow,
    /// each second, into the session's file: AppData/(storage path)/Diagnostics/(date)/(session name).
    /// </summary>
    internal abstract class MonitorBase
    {
        public enum MonitorState
        {
            Created,
            Running,
            Stopped,
        }

        private string sessionName;
        private string fileName;
        private MonitorState state;
        private ManualResetEvent stopped = new ManualResetEvent(false);
        private Dictionary<int, int> savedLines = new Dictionary<int, int>();

        protected MonitorBase(string sessionName)
        {
            this.sessionName = sessionName;
        }

        public MonitorState CurrentState
        {
            get { return state; }
        }

        /// <summary>The version of the program the monitor watches: that of this process.</summary>
        public static string GetTargetAppVersion()
        {
            return IpcNaming.GetVersionString();
        }

        /// <summary>The product folder under AppData.</summary>
        protected virtual string GetStoragePath()
        {
            return "VELTELIX";
        }

        /// <summary>Called each second while the monitor runs.</summary>
        public abstract void RunLoop();

        public abstract void LogMessage(string message);

        /// <summary>Starts saving the logs in the background.</summary>
        public void Run()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GetStoragePath(), "Diagnostics", DateTime.Today.ToString("yyyy-MM-dd"));
            Directory.CreateDirectory(folder);
            fileName = Path.Combine(folder, sessionName);
            state = MonitorState.Running;
            LogMessage("Saving the logs to " + fileName);
            Thread thread = new Thread(Monitor);
            thread.IsBackground = true;
            thread.Start();
        }

        public virtual void Shutdown()
        {
            state = MonitorState.Stopped;
            stopped.Set();
        }

        private void Monitor()
        {
            do
            {
                SafeInvoker.InvokeSafely(SaveLogs);
                RunLoop();
            }
            while (!stopped.WaitOne(1000));
        }

        /// <summary>Appends the lines each process logged since the last round (this process's log is read in place).</summary>
        private void SaveLogs()
        {
            int currentId = System.Diagnostics.Process.GetCurrentProcess().Id;
            foreach (DiagnosticHelper.ProcessInfo process in DiagnosticHelper.GetPipeProcesses())
            {
                string log = process.ProcessId == currentId ? Runtime.GetLogs()
                    : Encoding.UTF8.GetString(DiagnosticHelper.ReadDumpBytes(IpcNaming.BuildLogName(process.ProcessId, process.ProcessName)));
                string[] lines = log.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                int saved;
                savedLines.TryGetValue(process.ProcessId, out saved);
                if (lines.Length > saved)
                {
                    File.AppendAllLines(fileName, new ArraySegment<string>(lines, saved, lines.Length - saved));
                    savedLines[process.ProcessId] = lines.Length;
                }
            }
        }
    }
}
