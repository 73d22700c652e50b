/*
 * Turns a Monitor lock into an IDisposable so callers can hold it with a using block. EnterLock
 * acquires the monitor at once, and disposing the returned object releases it.
 */
using System;
using System.Threading;

namespace Host.Internal
{
    internal class ScopedLock
    {
        public static System.IDisposable EnterLock(object lockObject)
        {
            return new Host.Internal.ScopedLock.LockReleaser(lockObject);
        }

        private static void Acquire(object lockObject)
        {
            Monitor.Enter(lockObject);
        }

        private static void Release(object lockObject)
        {
            Monitor.Exit(lockObject);
        }
        private class LockReleaser : IDisposable
        {
            public LockReleaser(object lockObject)
            {
                this.lockObject = lockObject;
                // The lock is taken here, so it is already held when EnterLock returns.
                Host.Internal.ScopedLock.Acquire(lockObject);
            }
            public void Dispose()
            {
                // Monitor.Exit needs the thread that entered, so Dispose must run on that same
                // thread.
                Host.Internal.ScopedLock.Release(this.lockObject);
            }
            private object lockObject;
        }
    }
}
