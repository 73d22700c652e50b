/*
 * Maps keys to values through weak references, so cached values can still be garbage collected.
 * Reads return null for missing or collected entries, and writes periodically sweep out dead
 * entries.
 */
using System;
using System.Collections.Generic;

namespace Host.Internal
{
    /// <summary>
    /// 弱引用的集合。
    /// </summary>
    internal class WeakCache<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// How many entries beyond the last sweep's survivor count must exist before another sweep
        /// runs.
        /// </summary>
        const int CleanupThreshold = 100;

        int lastCount;

        Dictionary<TKey, WeakReference> entries = new Dictionary<TKey, WeakReference>();

        public TValue this[TKey key]
        {
            get
            {
                // Locks on the type object, so all instances with the same type arguments share
                // one lock.
                lock (typeof(WeakCache<TKey, TValue>))
                {
                    WeakReference weak;
                    if (entries.TryGetValue(key, out weak))
                    {
                        if (weak.IsAlive)
                            return (TValue)weak.Target;
                    }
                }

                return null;
            }
            set
            {
                lock (typeof(WeakCache<TKey, TValue>))
                {
                    if (value == null)
                    {
                        entries.Remove(key);
                        return;
                    }
                    entries[key] = new WeakReference(value);
                    // For example, with lastCount at 0 the sweep runs once there are 101 entries;
                    // if 40 survive, the next sweep waits for 141 entries.
                    if (entries.Count > lastCount + CleanupThreshold)
                    {
                        // Dead keys are gathered first because the dictionary cannot be changed
                        // while it is being enumerated.
                        List<TKey> closed = null;
                        foreach (KeyValuePair<TKey, WeakReference> item in entries)
                        {
                            if (!item.Value.IsAlive)
                            {
                                if (closed == null)
                                    closed = new List<TKey>();
                                closed.Add(item.Key);
                            }
                        }
                        if (closed != null)
                        {
                            foreach (TKey key2 in closed)
                            {
                                entries.Remove(key2);
                            }
                        }
                        lastCount = entries.Count;
                    }
                }
            }
        }
    }
}
