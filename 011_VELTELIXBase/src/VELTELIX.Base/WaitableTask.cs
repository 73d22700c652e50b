using System;
using System.Collections.Generic;
using System.Threading;

namespace VELTELIX.Base
{
    /// <summary>
    /// An operation that completes later: with a result, an error or by being canceled.
    /// Callers can wait for it or have an action run when it is done.
    /// </summary>
    public class WaitableTask : IDisposable
    {
        private static int lastId;

        private int id;

        private ManualResetEvent doneEvent = new ManualResetEvent(false);

        private bool isDone;

        private bool isCanceled;

        private object result;

        private Exception exception;

        private List<Action> doneActions = new List<Action>();

        public WaitableTask()
        {
            id = Interlocked.Increment(ref lastId);
        }

        /// <summary>Gets the unique id of the task.</summary>
        public int ID
        {
            get
            {
                return id;
            }
        }

        /// <summary>Gets whether the task has completed, failed or been canceled.</summary>
        public bool IsDone
        {
            get
            {
                return isDone;
            }
        }

        /// <summary>Gets whether the task was canceled.</summary>
        public bool IsCanceled
        {
            get
            {
                return isCanceled;
            }
        }

        /// <summary>Gets the result of the task.</summary>
        public object Result
        {
            get
            {
                return result;
            }
        }

        /// <summary>Gets the error the task failed with, or null.</summary>
        public Exception Exception
        {
            get
            {
                return exception;
            }
        }

        /// <summary>Occurs once, when the task is done.</summary>
        public event EventHandler Done;

        /// <summary>Completes the task with the given result.</summary>
        public void SetResult(object value)
        {
            Complete(value, null, false);
        }

        /// <summary>Fails the task with the given error.</summary>
        public void SetException(Exception error)
        {
            Complete(null, error, false);
        }

        /// <summary>Cancels the task.</summary>
        public void SetCanceled()
        {
            Complete(null, null, true);
        }

        /// <summary>Waits until the task is done.</summary>
        public bool WaitOne()
        {
            return WaitOne(Timeout.Infinite);
        }

        /// <summary>Waits until the task is done or the timeout (ms) passes; false on timeout.</summary>
        public bool WaitOne(int timeout)
        {
            return doneEvent.WaitOne(timeout);
        }

        /// <summary>
        /// Runs the action when the task is done (right away when it already is).
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="runInline">Whether the action may run on the calling thread; there is no owner
        /// thread to post it to, so it runs on the thread that completes the task, or right away.</param>
        public void OnDone(Action action, bool runInline)
        {
            lock (this)
            {
                if (!isDone)
                {
                    doneActions.Add(action);
                    return;
                }
            }
            action();
        }

        private void Complete(object value, Exception error, bool canceled)
        {
            Action[] actions;
            lock (this)
            {
                if (isDone)
                {
                    return;
                }
                result = value;
                exception = error;
                isCanceled = canceled;
                isDone = true;
                actions = doneActions.ToArray();
                doneActions.Clear();
            }
            OnDone();
            doneEvent.Set();
            Done?.Invoke(this, EventArgs.Empty);
            foreach (Action action in actions)
            {
                action();
            }
        }

        /// <summary>Called when the task is done, before waiters are released.</summary>
        protected virtual void OnDone()
        {
        }

        /// <summary>Releases the wait handle.</summary>
        public void Dispose()
        {
            doneEvent.Close();
        }
    }
}
