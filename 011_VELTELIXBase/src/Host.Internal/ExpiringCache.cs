/*
 * Holds values per main key, either in one single-value slot or under sub-keys, with a sliding
 * lifetime that every Set and every Get that finds the key resets. All dictionary access goes
 * through lock(this). Expired entries are swept only inside Set, once the count has grown by more
 * than CleanupThreshold since the last sweep or defaultSeconds have passed. Removing an entry
 * calls Release on stored values that implement IReleasable. SequencedCache adds integer keys from
 * a counter, so a caller stores a value and gets its key back.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace Host.Internal
{
    /// <summary>
    /// 用于缓存值的类。
    /// </summary>
    internal class ExpiringCache<TKey, TSubKey>
    {
        /// <summary>
        /// 默认的保留时间（秒）。
        /// </summary>
        public const int DefaultExpirySeconds = 30;

        /// <summary>
        /// The single value and the sub-key values share one lastAccess and one expirySeconds, so
        /// they expire together.
        /// </summary>
        class Entry
        {
            public DateTime lastAccess = DateTime.Now; //最近一次访问的时间
            public TKey key; //主键

            public object value; //值
            public Dictionary<TSubKey, object> valueset;

            /// <summary>
            /// Set overwrites this every time, so the latest call decides the lifetime of all the
            /// entry's values; lastAccess 10:00:00 with 30 gives Expiry 10:00:30.
            /// </summary>
            public int expirySeconds; //缓存时长（秒）

            /// <summary>
            /// 到期时间。
            /// </summary>
            public DateTime Expiry { get { return lastAccess.AddSeconds(expirySeconds); } }
        }

        const int CleanupThreshold = 100;//自动清理垃圾，条件是至少这么多项目

        int defaultSeconds; //默认的保持时间。
        int lastCount; //上一次垃圾清理后的剩余项

        /// <summary>
        /// Starts at DateTime.MinValue, so with a non-negative defaultSeconds the first Set runs a
        /// sweep.
        /// </summary>
        DateTime lastCleanup;

        Dictionary<TKey, Entry> entries = new Dictionary<TKey, Entry>();

        /// <summary>
        /// 实例化对象。
        /// </summary>
        public ExpiringCache(int maxsec = DefaultExpirySeconds)
        {
            this.defaultSeconds = maxsec;
        }

        public void Set(TKey key, TSubKey key2, object val, int? maxsec = null)
        {
            lock (this)
            {
                Entry value = null;
                if (!entries.TryGetValue(key, out value))
                {
                    value = new Entry();
                    value.key = key;
                    value.valueset = new Dictionary<TSubKey, object>();
                    entries[key] = value;
                }
                value.lastAccess = DateTime.Now;
                // A sub-key equal to default(TSubKey) selects the single-value slot, so in
                // IntValueCache a sub-key of 0 never lands in valueset.
                if (System.Collections.Generic.EqualityComparer<TSubKey>.Default.Equals(key2, default(TSubKey)))
                {
                    value.value = val;
                }
                else
                {
                    value.valueset[key2] = val;
                }
                if (maxsec != null)
                    value.expirySeconds = maxsec.Value;
                else
                    value.expirySeconds = defaultSeconds;

                // Example: after a sweep that left 20 entries, the next sweep is forced at 121
                // entries, or earlier once defaultSeconds have passed.
                if (entries.Count > lastCount + CleanupThreshold ||
                    lastCleanup.AddSeconds(defaultSeconds) < DateTime.Now)
                {
                    // Keys are collected first because removing from a Dictionary while
                    // enumerating it throws.
                    List<TKey> closed = null;

                    DateTime now = DateTime.Now;
                    // 找到需要清理数据
                    foreach (KeyValuePair<TKey, Entry> item in entries)
                    {
                        if (item.Value.Expiry < now)
                        {
                            if (closed == null)
                                closed = new List<TKey>();
                            closed.Add(item.Key);
                        }
                    }

                    if (closed != null)
                    {
                        foreach (TKey key3 in closed)
                        {
                            // Remove locks this again; Monitor locks are re-entrant, so the nested
                            // call proceeds, and any Release calls run while the lock is held.
                            Remove(key3);
                        }
                    }
                    lastCount = entries.Count;
                    lastCleanup = DateTime.Now;
                }
            }
        }

        public void Set(TKey key, object val, DateTime? exp = null)
        {
            this.Set(key, default(TSubKey), val, default(int?));
        }

        /// <summary>
        /// Returns default(T) when the key, the sub-key or the single value is missing, and throws
        /// InvalidCastException for a value of another type. Expiry is not checked here, so an
        /// expired entry stays readable until a sweep in Set removes it.
        /// </summary>
        public T Get<T>(TKey key, TSubKey key2 = default(TSubKey))
        {
            lock (this)
            {
                Entry value;
                if (entries.TryGetValue(key, out value))
                {
                    value.lastAccess = DateTime.Now;
                    if (System.Collections.Generic.EqualityComparer<TSubKey>.Default.Equals(key2, default(TSubKey)))
                    {
                        if (value.value != null)
                            return (T)value.value;
                    }
                    else if (value.valueset != null)
                    {
                        object value2;

                        if (value.valueset.TryGetValue(key2, out value2))
                        {
                            return (T)value2;
                        }
                    }
                }
                return default(T);
            }
        }

        public void Remove(TKey key)
        {
            Entry value = null;
            lock (this)
            {
                entries.TryGetValue(key, out value);
            }
            if (value != null)
            {
                if (value.value != null)
                {
                    VisitValue(value.value);
                }
                if (value.valueset != null)
                {
                    foreach (object v in value.valueset.Values)
                    {
                        VisitValue(v);
                    }
                }
            }

            lock (this)
            {
                entries.Remove(key);
            }
        }

        /// <summary>
        /// Values that do not implement IReleasable are dropped with no further call.
        /// </summary>
        private void VisitValue(object value)
        {
            IReleasable dispos = value as IReleasable;
            if (dispos != null)
            {
                dispos.Release();
            }
        }
    }

    internal class IntValueCache<TKey> : ExpiringCache<TKey, int>
    {

        public IntValueCache(int maxsec = DefaultExpirySeconds) : base(maxsec)
        {
        }
    }

    internal class SequencedCache : IntValueCache<int>
    {
        /// <summary>
        /// Starts at 0, so the first id is 1; Interlocked.Increment gives concurrent callers
        /// distinct ids.
        /// </summary>
        int lastId;

        public SequencedCache(int maxsec = DefaultExpirySeconds) : base(maxsec)
        {
        }

        /// <summary>
        /// 获取下一个编号。
        /// </summary>
        public int NextId()
        {
            return Interlocked.Increment(ref lastId);
        }

        /// <summary>
        /// 新存储一个值。
        /// </summary>
        public int Add(object value)
        {
            int key = NextId();
            this.Set(key, value);
            return key;
        }
    }
}
