using System;
using System.Collections.Generic;
using System.Threading;

namespace VELTELIX.Base
{
    /// <summary>
    /// Runs posted work in order on a thread of its own (SingleThread) or on pool threads (MultiThread).
    /// </summary>
    internal class ThreadRunnerBase
    {
        internal enum ThreadRunnerMode
        {
            SingleThread,
            MultiThread
        }

        private readonly ThreadRunnerMode mode;
        private readonly Queue<System.Action> queue = new Queue<System.Action>();
        private readonly Thread thread;
        private bool stopping;

        /// <summary>
        /// name (optional, a string) names the thread.
        /// </summary>
        public ThreadRunnerBase(ThreadRunnerMode mode, object name)
        {
            this.mode = mode;
            if (mode == ThreadRunnerMode.SingleThread)
            {
                thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Name = name as string ?? "ThreadRunner";
                thread.Start();
            }
        }

        public void Post(System.Action work)
        {
            if (work == null) throw new ArgumentNullException("work");
            if (mode == ThreadRunnerMode.MultiThread)
            {
                ThreadPool.QueueUserWorkItem(delegate { work(); });
                return;
            }
            lock (queue)
            {
                if (stopping) throw new InvalidOperationException("The thread runner is stopped.");
                queue.Enqueue(work);
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// Stops the thread once the work posted so far has run; wait blocks until then.
        /// </summary>
        public void Stop(bool wait)
        {
            lock (queue)
            {
                stopping = true;
                Monitor.Pulse(queue);
            }
            if (wait && thread != null && Thread.CurrentThread != thread) thread.Join();
        }

        private void Run()
        {
            while (true)
            {
                System.Action work;
                lock (queue)
                {
                    while (queue.Count == 0 && !stopping) Monitor.Wait(queue);
                    if (queue.Count == 0) return;
                    work = queue.Dequeue();
                }
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    Host.Internal.Logger.Log("ThreadRunner: " + ex);
                }
            }
        }
    }
}
