/*
 * Runs a delegate on a new, started thread and lets callers wait for it or check whether they are
 * on it. Run enters SuppressionScope, calls the delegate, and sets doneEvent even if the delegate
 * throws. CreateForCurrentThread instead wraps the calling thread and sets neither delegate nor
 * event.
 */
using System.Threading;

namespace Host.Internal
{
    internal class WorkerThread
    {
        public WorkerThread(ThreadStart threadStart, bool isBackground = true, ApartmentState? apartmentState = null, string name = null)
        {
            this.thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
            this.threadStart = threadStart;
            if (isBackground)
            {
                this.thread.IsBackground = true;
            }
            if (apartmentState != null)
            {
                this.thread.SetApartmentState(apartmentState.Value);
            }
            if (name != null)
            {
                this.thread.Name = name;
            }
            // Created before Start, since Run may set it as soon as the thread begins.
            this.doneEvent = new System.Threading.ManualResetEvent(false);
            this.thread.Start();
        }
        private WorkerThread()
        {
            this.thread = System.Threading.Thread.CurrentThread;
        }
        private void Run()
        {
            SuppressionScope.Enter();
            try
            {
                this.threadStart();
            }
            finally
            {
                this.doneEvent.Set();
            }
        }
        public bool CalledFromOwnerThread()
        {
            return this.thread == System.Threading.Thread.CurrentThread;
        }
        public static Host.Internal.WorkerThread CreateForCurrentThread()
        {
            return new Host.Internal.WorkerThread();
        }
        /// <summary>
        /// Waits in one-second slices. If the thread dies without setting the event, the loop ends
        /// after at most one more timeout.
        /// </summary>
        public void WaitForExit()
        {
            do
            {
                if (this.doneEvent.WaitOne(1000))
                {
                    return;
                }
            }
            while (this.thread.IsAlive);
        }
        private System.Threading.Thread thread;
        private System.Threading.ThreadStart threadStart;
        private System.Threading.ManualResetEvent doneEvent;
    }
}
