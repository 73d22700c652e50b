using System;

namespace Host.Internal
{
    /// <summary>
    /// The owner of a <see cref="TaskInvoker"/>'s thread: queued tasks run only while it is idle,
    /// and becoming idle again wakes the invoker.
    /// </summary>
    internal class TaskHost
    {
        private bool isIdle = true;

        public bool IsIdle
        {
            get
            {
                return isIdle;
            }
            set
            {
                if (isIdle != value)
                {
                    isIdle = value;
                    IdleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IdleChanged;
    }
}
