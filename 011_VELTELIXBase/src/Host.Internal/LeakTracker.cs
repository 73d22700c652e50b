/*
 * Records objects through weak references, each with a key and the stack trace captured when it
 * was registered, so that objects still alive later can be listed along with where they were
 * tracked. Track adds an entry, and each time the list has grown by 100 since the last sweep it
 * calls BuildReport without producing text, just to drop entries whose targets were collected.
 * GetReport runs the same sweep and also returns the survivors' keys and stack traces. The static
 * list and lastCount are shared by all callers and only touched under a lock on the LeakTracker
 * type.
 */
namespace Host.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    using System.Text;
    using VELTELIX.Base;
    using Microsoft.Win32.SafeHandles;

    public class LeakTracker
    {
        /// <summary>
        /// Shared by every thread; Track and BuildReport both take the type lock before touching
        /// it.
        /// </summary>
        private static List<TrackedEntry> entries = new System.Collections.Generic.List<TrackedEntry>();
        /// <summary>
        /// Entry count left after the most recent sweep, used as the base for the next one: if a
        /// sweep leaves 30 entries, the next automatic sweep runs when Track brings the count to
        /// 130.
        /// </summary>
        private static int lastCount = 0;

        private class TrackedEntry
        {
            public long Key;
            /// <summary>
            /// Held weakly so that being tracked does not keep the object alive, which is what lets
            /// a sweep tell collected objects from live ones.
            /// </summary>
            public System.WeakReference Target;
            public string StackTrace;
        }


        public static void Track(long key, object obj)
        {
            TrackedEntry entry;
            entry = new TrackedEntry();
            entry.Target = new System.WeakReference(obj);
            entry.Key = key;
            // Captured on every Track call, so each registration pays for building the full stack
            // trace string.
            entry.StackTrace = System.Environment.StackTrace;
            lock (typeof(LeakTracker))
            {
                entries.Add(entry);
                if ((entries.Count >= (lastCount + 100)))
                {
                    BuildReport(((bool)(false)));
                }
            }
        }

        public static void Track(SafeWaitHandle key, object obj)
        {
            // The raw numeric value of the handle becomes the key.
            Track(((long)(key.DangerousGetHandle().ToInt64())), obj);
        }
        
        public static void Track(object obj)
        {
            // Objects tracked without a key are all reported under key 0.
            Track(((long)(0L)), obj);
        }

        private static string BuildReport(bool includeEntries)
        {
            int count;
            System.Text.StringBuilder report;
            report = null;
            count = 0;
            lock (typeof(LeakTracker))
            {
                for (int index = 0; (index < entries.Count);index++ )
                {
                    TrackedEntry entry = entries[index];
                    if ((!entry.Target.IsAlive))
                    {
                        // Decrementing the index after removal keeps the loop from skipping the
                        // entry that shifts into this slot.
                        entries.RemoveAt(index);
                        index--;
                        continue;
                    }
                    if ((includeEntries))
                    {
                        if ((report == null))
                        {
                            report = new System.Text.StringBuilder();
                        }
                        report.AppendFormat("Key: {0}", entry.Key);
                        report.AppendLine();
                        report.AppendLine(entry.StackTrace);
                        report.AppendLine();
                        report.AppendLine();
                        count++;
                    }
                }
                // Resetting the base to the survivor count means sweeps are paced by growth since
                // the last cleanup, not by total registrations.
                lastCount = entries.Count;
            }
            // Stays null when entries were not requested or no tracked object is still alive, so
            // GetReport returns null rather than a text with a zero total.
            if ((report != null))
            {
                report.AppendFormat("Total: {0}", count);
                return report.ToString();
            }
            return null;
        }

        public static string GetReport()
        {
            return BuildReport(((bool)(true)));
        }
    }
}
