using System.Diagnostics;

namespace Host.Internal
{
    /// <summary>Waits for a process to exit and reports its exit code.</summary>
    internal class ProcessExitWatcher
    {
        private int processId;

        public ProcessExitWatcher(int processId)
        {
            this.processId = processId;
        }

        public int ProcessId
        {
            get
            {
                return processId;
            }
        }

        /// <summary>Blocks until the process exits, then calls <see cref="OnExit"/>.</summary>
        public void Run()
        {
            using (Process process = Process.GetProcessById(processId))
            {
                process.WaitForExit();
                OnExit((uint)process.ExitCode);
            }
        }

        protected virtual void OnExit(uint exitCode)
        {
        }
    }
}
