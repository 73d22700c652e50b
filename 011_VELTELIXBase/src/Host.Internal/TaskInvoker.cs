/*
 * Runs actions on the thread that owns a given window. Attach records the window, its thread id
 * and an optional host, and subscribes to the host's IdleChanged. EnqueueOrRun either runs the
 * action at once on that thread or queues it and posts a registered wake message. OnWindowMessage,
 * fed from the window procedure, then drains the queue. Draining happens only while there is no
 * host or the host is idle. After Detach, queued items that carry a task are cancelled rather than
 * run. All shared fields are read and written under lock(this).
 */
using System;
using System.Collections.Generic;

namespace Host.Internal
{
    internal class TaskInvoker
    {
        /// <summary>
        /// RegisterWindowMessage returns the same id for the same name, so every instance posts and
        /// recognises one shared message id.
        /// </summary>
        static TaskInvoker()
        {
            TaskInvoker.wakeMessage = NativeMethods.RegisterWindowMessage("eo.base.ui.taskinvoker");
        }
        public TaskInvoker()
        {
        }
        /// <summary>
        /// Until Attach has set a nonzero threadId, EnqueueOrRun refuses to queue anything.
        /// </summary>
        public void Attach(System.IntPtr hWnd, Host.Internal.TaskHost host)
        {
            if (hWnd == System.IntPtr.Zero)
            {
                throw new System.ArgumentException("hWnd can not be null");
            }
            lock (this)
            {
                this.windowHandle = hWnd;
                uint num;
                // Records the thread that created the window, which need not be the calling
                // thread.
                this.threadId = NativeMethods.GetWindowThreadProcessId(hWnd, out num);
                DiagnosticHelper.WriteLine(string.Format("TaskInvoker.Attach, hWnd = {0}, m_nThreadId = {1}, nProcessId = {2}", hWnd, this.threadId, num));
                this.host = host;
                if (this.host != null)
                {
                    this.host.IdleChanged += new System.EventHandler(this.OnHostIdleChanged);
                }
            }
        }
        private void OnHostIdleChanged(object sender, System.EventArgs e)
        {
            this.PostWakeMessage();
        }
        /// <summary>
        /// If the window is already destroyed, GetWindowThreadProcessId yields 0, so the check
        /// falls back to the calling thread's id.
        /// </summary>
        public void Detach()
        {
            lock (this)
            {
                if (this.threadId != 0u)
                {
                    uint num;
                    uint num2 = NativeMethods.GetWindowThreadProcessId(this.windowHandle, out num);
                    DiagnosticHelper.WriteLine(string.Format("TaskInvoker.Detach, hWnd = {0}, nThreadId = {1}, nProcessId = {2}", this.windowHandle, num2, num));
                    if (num2 == 0u)
                    {
                        num2 = NativeMethods.GetCurrentThreadId();
                    }
                    if (num2 != 0u && num2 != this.threadId)
                    {
                        throw new System.InvalidOperationException("Detach must be called in the same thread as Attach.");
                    }
                }
                // A zero threadId marks the invoker as detached: later enqueues return false and
                // drained items with a task are cancelled.
                this.windowHandle = System.IntPtr.Zero;
                this.threadId = 0u;
                if (this.host != null)
                {
                    this.host.IdleChanged -= new System.EventHandler(this.OnHostIdleChanged);
                }
            }
        }
        /// <summary>
        /// Returns false once detached, because threadId is then 0.
        /// </summary>
        public bool IsOwnerThread()
        {
            bool result;
            lock (this)
            {
                result = (NativeMethods.GetCurrentThreadId() == this.threadId);
            }
            return result;
        }
        /// <summary>
        /// Returns true if the action ran inline or was queued, and false only when detached. The
        /// task may be null.
        /// </summary>
        internal bool EnqueueOrRun(VELTELIX.Base.Action action, bool runInline, VELTELIX.Base.WaitableTask task)
        {
            if (runInline && this.IsOwnerThread())
            {
                action.Invoke();
                return true;
            }
            bool flag = false;
            lock (this)
            {
                if (this.threadId != 0u)
                {
                    this.pending.Add(new TaskInvoker.PendingInvoke
                    {
                        action = action,
                        task = task
                    });
                    flag = true;
                }
            }
            // The message is posted outside the lock.
            if (flag)
            {
                this.PostWakeMessage();
            }
            return flag;
        }
        /// <summary>
        /// Runs inline when called on the owner thread, and otherwise queues without a task.
        /// </summary>
        internal bool Enqueue(VELTELIX.Base.Action action)
        {
            return this.EnqueueOrRun(action, true, null);
        }
        /// <summary>
        /// While the host is busy no message is posted. Its IdleChanged event posts one later.
        /// </summary>
        public void PostWakeMessage()
        {
            if (this.host == null || this.host.IsIdle)
            {
                NativeMethods.PostMessage(this.windowHandle, TaskInvoker.wakeMessage, System.IntPtr.Zero, System.IntPtr.Zero);
            }
        }
        /// <summary>
        /// A detached item with a task is cancelled. An item without a task still runs its action.
        /// </summary>
        private void RunPending(TaskInvoker.PendingInvoke item)
        {
            bool detached;
            lock (this)
            {
                detached = (this.threadId == 0u);
            }
            if (!detached || item.task == null)
            {
                item.action();
                return;
            }
            if (item.task != null)
            {
                item.task.SetCanceled();
            }
        }
        public void OnWindowMessage(int message, System.IntPtr lParam)
        {
            // Any other message is ignored, and so is a wake message with a nonzero lParam.
            if (message != (long)TaskInvoker.wakeMessage)
            {
                return;
            }
            if (lParam == System.IntPtr.Zero)
            {
                this.DrainQueue();
            }
        }
        /// <summary>
        /// Takes a snapshot of the queue under the lock and runs it outside the lock, so actions
        /// may enqueue more work. The draining flag stops a nested call, for example from an action
        /// that pumps messages, from running items twice. For example, if an action queues one more
        /// item, Count is 1 after the pass and the loop takes another snapshot.
        /// </summary>
        public void DrainQueue()
        {
            while (true)
            {
                Host.Internal.TaskInvoker.PendingInvoke[] array = null;
                lock (this)
                {
                    if (this.draining || (this.host != null && !this.host.IsIdle))
                    {
                        // Exits the whole loop, leaving items queued until the next wake message.
                        break;
                    }
                    this.draining = true;
                    array = this.pending.ToArray();
                    this.pending.Clear();
                }
                try
                {
                    if (array != null)
                    {
                        Host.Internal.TaskInvoker.PendingInvoke[] array2 = array;
                        for (int i = 0; i < array2.Length; i++)
                        {
                            Host.Internal.TaskInvoker.PendingInvoke item = array2[i];
                            this.RunPending(item);
                        }
                    }
                }
                finally
                {
                    lock (this)
                    {
                        this.draining = false;
                    }
                }
                lock (this)
                {
                    this.draining = false;
                    if (this.pending.Count == 0)
                    {
                        break;
                    }
                }
            }
        }
        private static uint wakeMessage;
        private System.IntPtr windowHandle;
        private uint threadId;
        private Host.Internal.TaskHost host;
        private bool draining;
        private List<Host.Internal.TaskInvoker.PendingInvoke> pending = new List<Host.Internal.TaskInvoker.PendingInvoke>();
        /// <summary>
        /// Pairs an action with the task to cancel if the invoker is detached before the action
        /// runs.
        /// </summary>
        private class PendingInvoke
        {
            public VELTELIX.Base.Action action;
            public VELTELIX.Base.WaitableTask task;
        }
    }
}
