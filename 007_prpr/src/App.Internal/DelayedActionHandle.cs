/*
 * Runs callbacks on the thread pool, each with its own deadline, and calls a per-action expiry
 * hook when a callback has not finished in time. Create registers each item in a shared static
 * table and, the first time, starts a background watchdog thread. Schedule queues the callback.
 * Every second the watchdog checks each item's state, drops finished items and expires timed-out
 * ones. The global lock on the DelayedActionHandle type guards the table, and each item's own lock
 * guards its state.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using VELTELIX.Base;
namespace App.Internal
{
    /// <summary>
    /// Wraps the delegate that the pool thread runs. Subclasses override OnExpire to react when a
    /// run misses its deadline or never starts.
    /// </summary>
    internal abstract class ScheduledAction
    {
        public ScheduledAction(VELTELIX.Base.Action action)
        {
            this.action = action;
        }

        public void Run()
        {
            this.action();
        }

        /// <summary>
        /// Called at most once per item, from ScheduledItem.Expire, outside any lock.
        /// </summary>
        public virtual void OnExpire()
        {
        }

        private VELTELIX.Base.Action action;
    }

    internal class DelayedActionHandle
    {
        private DelayedActionHandle(ScheduledItem item)
        {
            this.item = item;
        }

        /// <summary>
        /// Wraps the action in a new tracked item, but nothing runs until Schedule is called on the
        /// returned handle.
        /// </summary>
        public static DelayedActionHandle Create(ScheduledAction action)
        {
            lock (typeof(DelayedActionHandle))
            {
                if (DelayedActionHandle.watchdogThread == null)
                {
                    // The watchdog starts only if the exit registration returns true. If it
                    // returns false, the thread field stays null, so a later Create tries again.
                    if (ExitHook.aqqp(new VELTELIX.Base.Action(DelayedActionHandle.OnProcessExit), RegistrationKind.Shutdown))
                    {
                        DelayedActionHandle.watchdogThread = new Thread(new ThreadStart(DelayedActionHandle.WatchdogLoop));
                        DelayedActionHandle.watchdogThread.IsBackground = true;
                        DelayedActionHandle.watchdogThread.Start();
                    }
                }
                ScheduledItem item = new ScheduledItem(action);
                // The dictionary serves as a set of live items. Its string values are never read.
                DelayedActionHandle.items.Add(item, string.Empty);
                return new DelayedActionHandle(item);
            }
        }

        /// <summary>
        /// Only the first call on a handle has effect, and its seconds value sets the deadline.
        /// </summary>
        public void Schedule(int seconds)
        {
            this.item.Schedule(seconds);
        }

        private static void OnProcessExit()
        {
            DelayedActionHandle.exiting = true;
        }

        public void Expire()
        {
            this.item.Expire();
        }

        /// <summary>
        /// Polls once a second until the exit hook sets the flag. Because the thread is a
        /// background thread, it does not keep the process alive.
        /// </summary>
        private static void WatchdogLoop()
        {
            while (!DelayedActionHandle.exiting)
            {
                Thread.Sleep(1000);
                List<ScheduledItem> timedOut = null;
                lock (typeof(DelayedActionHandle))
                {
                    List<ScheduledItem> finished = null;
                    foreach (KeyValuePair<ScheduledItem, string> pair in DelayedActionHandle.items)
                    {
                        // GetState can itself change Pending or Running to TimedOut, so simply
                        // reading the state here is what detects a timeout.
                        switch (pair.Key.GetState())
                        {
                            case ItemState.TimedOut:
                                if (timedOut == null)
                                {
                                    timedOut = new List<ScheduledItem>();
                                }
                                timedOut.Add(pair.Key);
                                break;
                            case ItemState.Completed:
                            case ItemState.Expired:
                                if (finished == null)
                                {
                                    finished = new List<ScheduledItem>();
                                }
                                finished.Add(pair.Key);
                                break;
                            case ItemState.Pending:
                                break;
                            case ItemState.Running:
                                break;
                        }
                    }
                    if (finished != null)
                    {
                        foreach (ScheduledItem finishedItem in finished)
                        {
                            // Removal is deferred to this loop because changing the dictionary
                            // while enumerating it throws.
                            DelayedActionHandle.items.Remove(finishedItem);
                        }
                    }
                }
                // Timed-out items are expired after the global lock is released, so a slow
                // OnExpire does not block Create or Unregister.
                if (timedOut != null)
                {
                    foreach (ScheduledItem timedOutItem in timedOut)
                    {
                        timedOutItem.Expire();
                    }
                }
            }
        }

        private ScheduledItem item;

        private static Thread watchdogThread;

        private static bool exiting;

        private static Dictionary<ScheduledItem, string> items = new Dictionary<ScheduledItem, string>();

        /// <summary>
        /// Moves through Pending, then Running, then Completed when a run finishes in time. When
        /// time runs out the path is TimedOut, then Expiring, then Expired. Each state change
        /// happens under lock(this).
        /// </summary>
        private class ScheduledItem
        {
            public ScheduledItem(ScheduledAction action)
            {
                this.action = action;
                this.createdTime = DateTime.Now;
            }

            public void Schedule(int seconds)
            {
                lock (this)
                {
                    if (this.callback != null)
                    {
                        return;
                    }
                    // For example, Schedule(10) sets a deadline ten seconds after the call. Once
                    // that passes, GetState reports TimedOut.
                    this.deadline = DateTime.Now.AddSeconds((double)seconds);
                    this.callback = new WaitCallback(ScheduledItem.OnThreadPoolCallback);
                    // The pool receives only a weak reference. The callback runs the item only if
                    // the item is still reachable.
                    ThreadPool.QueueUserWorkItem(this.callback, new WeakReference(this));
                }
            }

            /// <summary>
            /// A Pending item times out 3 minutes after creation, even if Schedule was never
            /// called. In any other state, the item times out once the current time passes its
            /// deadline.
            /// </summary>
            public ItemState GetState()
            {
                lock (this)
                {
                    if (this.state == ItemState.Pending)
                    {
                        if (this.createdTime.AddMinutes(3.0) < DateTime.Now)
                        {
                            this.state = ItemState.TimedOut;
                        }
                    }
                    else
                    {
                        if (DateTime.Now > this.deadline)
                        {
                            this.state = ItemState.TimedOut;
                        }
                    }
                    return this.state;
                }
            }

            /// <summary>
            /// Has effect only on an item already marked TimedOut by GetState; otherwise it does
            /// nothing. The Expiring state keeps OnExpire from running twice when two callers race
            /// here.
            /// </summary>
            public void Expire()
            {
                bool notify = false;
                lock (this)
                {
                    if (this.state == ItemState.TimedOut)
                    {
                        this.state = ItemState.Expiring;
                        notify = true;
                    }
                }
                if (notify)
                {
                    this.action.OnExpire();
                }
                bool remove = false;
                lock (this)
                {
                    if (this.state == ItemState.Expiring)
                    {
                        this.state = ItemState.Expired;
                        remove = true;
                    }
                }
                if (remove)
                {
                    this.Unregister();
                }
            }

            private static void OnThreadPoolCallback(object state)
            {
                WeakReference weakReference = (WeakReference)state;
                ScheduledItem item = weakReference.Target as ScheduledItem;
                if (item != null)
                {
                    item.Execute();
                }
            }

            private void Execute()
            {
                lock (this)
                {
                    // Runs the action only if the item is still Pending, so a callback that
                    // arrives after a timeout does nothing.
                    if (this.state != ItemState.Pending)
                    {
                        return;
                    }
                    this.state = ItemState.Running;
                }
                try
                {
                    // Exceptions from the action are swallowed, so they never reach the pool
                    // thread.
                    this.action.Run();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception)
                {
                }
                finally
                {
                    lock (this)
                    {
                        // If the watchdog marked the run TimedOut meanwhile, that state is kept,
                        // so the item is still expired even if the run finishes late.
                        if (this.state == ItemState.Running)
                        {
                            this.state = ItemState.Completed;
                        }
                    }
                }
                this.Unregister();
            }

            /// <summary>
            /// Always called after the item's lock is released. The watchdog takes the global lock
            /// and then an item lock, so taking them in the reverse order here could deadlock.
            /// </summary>
            private void Unregister()
            {
                lock (typeof(DelayedActionHandle))
                {
                    if (DelayedActionHandle.items.ContainsKey(this))
                    {
                        DelayedActionHandle.items.Remove(this);
                    }
                }
            }

            private ItemState state;

            private DateTime createdTime;

            private DateTime deadline;

            private ScheduledAction action;

            private WaitCallback callback;
        }

        private enum ItemState
        {
            Pending = 0,
            Running = 1,
            Completed = 2,
            TimedOut = 3,
            Expiring = 4,
            Expired = 5
        }
    }
}
