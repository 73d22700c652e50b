/*
 * Register and Unregister queue changes in a shared pending list under the type lock and set
 * changedEvent. One worker thread, started by the first Register, loops waiting on changedEvent
 * plus every active handle. When a watched handle is signaled, its callback runs once on that
 * thread and the registration is dropped. When changedEvent is signaled, the queued additions and
 * removals are merged into the active list, which only the worker thread touches. Shutdown runs as
 * an early cleanup action, stops the loop and waits for the thread to exit.
 */
using VELTELIX.Base;
using System;
using System.Collections.Generic;
using System.Threading;
using Action = VELTELIX.Base.Action;

namespace Host.Internal
{
    /// <summary>
    /// Watches native handles on a background thread and runs the registered actions when they become signaled.
    /// </summary>
    internal class HandleDispatcher
    {
        private static bool running;

        private static WorkerThread workerThread;

        private static List<Registration> activeRegistrations = new List<Registration>();

        private static List<Registration> pendingRegistrations = new List<Registration>();

        private static ManualResetEvent changedEvent = new ManualResetEvent(initialState: false);

        /// <summary>
        /// Watch a native handle for signal until the process or the handle is closed. The action 
        /// will be called on the watching thread if the handle becomes signaled.
        /// </summary>
        /// <param name="handle">The native handle to watch. Normally it is an event.</param>
        /// <param name="action">The action to do if the handle is signaled.</param>
        public static void Register(nint handle, Action action)
        {
            // A zero handle is ignored without error.
            if (!(handle == IntPtr.Zero))
            {
                lock (typeof(HandleDispatcher))
                {
                    Registration registration = default(Registration);
                    registration.handle = handle;
                    registration.callback = action;
                    pendingRegistrations.Add(registration);
                    changedEvent.Set();
                    // After Shutdown clears running, a later Register starts a fresh worker and
                    // registers Shutdown again.
                    if (!running)
                    {
                        CleanupRegistry.CleanupActions.Register(Shutdown, CleanupRegistry.CleanupStage.Early);
                        running = true;
                        workerThread = new WorkerThread(RunLoop, true, null, null);
                    }
                }
            }
        }

        private static void RunLoop()
        {
            while (running)
            {
                WaitForSignal();
            }
        }

        private static void Shutdown()
        {
            WorkerThread thread = null;
            lock (typeof(HandleDispatcher))
            {
                if (running)
                {
                    running = false;
                    pendingRegistrations.Clear();
                    changedEvent.Set();
                    thread = workerThread;
                    workerThread = null;
                }
            }

            if (thread != null)
            {
                thread.WaitForExit();
            }
        }

        /// <summary>
        /// Stops watching the given native handle.
        /// </summary>
        public static void Unregister(nint handle)
        {
            lock (typeof(HandleDispatcher))
            {
                // A removal is queued as a registration with a null callback. Calls made on the
                // worker thread itself, such as from inside a callback, are ignored.
                if (running && !workerThread.CalledFromOwnerThread())
                {
                    Registration registration = default(Registration);
                    registration.handle = handle;
                    pendingRegistrations.Add(registration);
                    changedEvent.Set();
                }
            }
        }

        private static void WaitForSignal()
        {
            List<nint> list = new List<nint>();
            // changedEvent sits at index 0, so active registration i is at wait index i+1.
            list.Add(changedEvent.SafeWaitHandle.DangerousGetHandle());
            foreach (var item2 in activeRegistrations)
            {
                list.Add(item2.handle);
            }

            nint[] array = list.ToArray();
            // The timeout of -1 waits with no time limit. The result is the index of the signaled
            // object. For example, with two active handles a result of 2 maps to
            // activeRegistrations[1].
            int num = NativeMethods.WaitForMultipleObjects(array.Length, array, bWaitAll: false, -1);
            // A result of 0, or any code outside the handle range, falls through to the merge
            // branch.
            if (num > 0 && num <= activeRegistrations.Count)
            {
                Action action = null;
                int index = num - 1;
                action = activeRegistrations[index].callback;
                // The entry is removed before the callback runs, so each registration fires at
                // most once. Exceptions from the callback are swallowed so the loop keeps running.
                activeRegistrations.RemoveAt(index);
                if (action != null)
                {
                    try
                    {
                        action();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // On shutdown the watched handles are dropped and RunLoop exits because running is
                // false.
                if (!running)
                {
                    activeRegistrations.Clear();
                    return;
                }

                lock (typeof(HandleDispatcher))
                {
                    // Queued entries are applied in order, so registering and then unregistering a
                    // handle in one batch cancels out. A removal deletes only the first active
                    // entry with that handle.
                    foreach (Registration item in pendingRegistrations)
                    {
                        if (item.callback != null)
                        {
                            activeRegistrations.Add(item);
                            continue;
                        }

                        for (int i = 0; i < activeRegistrations.Count; i++)
                        {
                            if (activeRegistrations[i].handle == item.handle)
                            {
                                activeRegistrations.RemoveAt(i);
                                break;
                            }
                        }
                    }

                    pendingRegistrations.Clear();
                    // Resetting inside the lock means a Set from a concurrent Register cannot be
                    // lost between the merge and the reset.
                    changedEvent.Reset();
                }
            }
        }

        private struct Registration
        {
            public nint handle;

            public Action callback;
        }
    }
}
