/*
 * Joins several observable collections, in the order they were added, into one flat index space,
 * and mirrors that sequence into an optional sink. Each source gets an entry that listens to its
 * CollectionChanged event and keeps a cached item count. The entry turns the source's local
 * indices into sink indices by adding an offset, which is the sum of the cached counts of all
 * earlier entries. Reads through the indexer, IndexOf and RemoveAt go to the sources directly. The
 * sink learns of changes only through the event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Collections.Specialized;

namespace Controls.Internal
{
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class CompositeCollection<T> where T : new()
    {
        private IIndexedCollection<T> sink;
        /// <summary>
        /// The order of this list sets the flat order. Each entry's sink offset depends on the
        /// cached counts of the entries before it.
        /// </summary>
        private List<SourceEntry> entries = new List<SourceEntry>();
        public CompositeCollection()
        {
        }
        public void AddSource(ObservableCollection<T> source)
        {
            // Adding the same collection twice creates two entries, so its items show up twice.
            entries.Add(new SourceEntry(this, source));
        }
        public void RemoveSource(ObservableCollection<T> source)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                SourceEntry entry = entries[i];
                if (entry.Source == source)
                {
                    // The entry leaves the list before Detach runs, and Detach uses its stored
                    // offset rather than recomputing it. Only the first entry for a source is
                    // removed.
                    entries.RemoveAt(i);
                    entry.Detach();
                    break;
                }
            }
        }
        public IIndexedCollection<T> Sink
        {
            get
            {
                return this.sink;
            }
            set
            {
                // Setting the old sink clears it so it no longer shows these items. The new sink
                // is cleared so that each entry, attaching in list order, appends at the current
                // sink count starting from 0. Anything already in the new sink is discarded.
                if (sink != value)
                {
                    if (this.sink != null)
                    {
                        this.sink.Clear();
                    }
                    this.sink = value;
                    if (value != null)
                    {
                        this.sink.Clear();
                        foreach (CompositeCollection<T>.SourceEntry current in this.entries)
                        {
                            current.Attach();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sums the cached counts rather than the live source counts. It therefore matches what the
        /// sink holds, even while a source is in the middle of raising a change.
        /// </summary>
        public int Count
        {
            get
            {
                int num = 0;
                foreach (CompositeCollection<T>.SourceEntry current in this.entries)
                {
                    num += current.Count;
                }
                return num;
            }
        }
        /// <summary>
        /// Walks the entries and subtracts each count until the index falls inside one. With counts
        /// 3 and 4, index 5 becomes 2 in the second source. An index past the end returns
        /// default(T) instead of throwing.
        /// </summary>
        public T this[int index]
        {
            get
            {
                foreach (CompositeCollection<T>.SourceEntry current in this.entries)
                {
                    if (index < current.Count)
                    {
                        return current.Source[index];
                    }
                    index -= current.Count;
                }
                return default(T);
            }
        }
        /// <summary>
        /// Returns the flat position of the first match in source order. For the item at local
        /// index 1 of the second source, after a first source of 3, this gives 4.
        /// </summary>
        public int IndexOf(T item)
        {
            int num = 0;
            foreach (CompositeCollection<T>.SourceEntry current in this.entries)
            {
                int num2 = current.Source.IndexOf(item);
                if (num2 >= 0)
                {
                    return num + num2;
                }
                num += current.Count;
            }
            return -1;
        }
        public void RemoveAt(int index)
        {
            foreach (CompositeCollection<T>.SourceEntry current in this.entries)
            {
                if (index < current.Count)
                {
                    // The sink is not touched here. The source's Remove event moves the change
                    // into the sink.
                    current.Source.RemoveAt(index);
                    return;
                }
                index -= current.Count;
            }
        }
        private class SourceEntry
        {
            private CompositeCollection<T> owner;
            private System.Collections.ObjectModel.ObservableCollection<T> source;
            /// <summary>
            /// This is the item count as last mirrored. It lags the live source until the change
            /// handler runs, which is what lets removals find the old range in the sink.
            /// </summary>
            private int count;
            /// <summary>
            /// -1 means not placed in a sink.
            /// </summary>
            private int offset = -1;
            public SourceEntry(CompositeCollection<T> owner, System.Collections.ObjectModel.ObservableCollection<T> source)
            {
                this.owner = owner;
                this.source = source;
                this.count = this.source.Count;
                // The new entry is appended after this constructor returns, so appending at the
                // end of the sink matches its place at the end of the list.
                if (this.owner.sink != null)
                {
                    this.Attach();
                }
                this.source.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnSourceCollectionChanged);
            }
            public System.Collections.ObjectModel.ObservableCollection<T> Source
            {
                get
                {
                    return this.source;
                }
            }
            private void OnSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                IIndexedCollection<T> target = this.owner.Sink;
                if (target != null)
                {
                    // The offset is recomputed on every event because earlier sources may have
                    // grown or shrunk since this entry was attached.
                    this.offset = this.ComputeOffset();
                }
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                        // Replace is handled as remove-then-insert. Each RemoveItem at the same
                        // index shifts the next old item down into that slot, so a fixed index
                        // removes the whole run.
                        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                        {
                            if (target != null)
                            {
                                for (int d = 0; d < e.OldItems.Count; d++)
                                {
                                    target.RemoveItem(this.offset + e.OldStartingIndex);
                                }
                            }
                            this.count -= e.OldItems.Count;
                        }
                        if (target != null)
                        {
                            int n = 0;
                            while (n < e.NewItems.Count)
                            {
                                // SetItem inserts at the position. With offset 3, an Add at local
                                // index 1 with two items goes to sink indices 4 and 5.
                                target.SetItem(this.offset + e.NewStartingIndex + n, (T)e.NewItems[n]);
                                n++;
                            }
                        }
                        this.count += e.NewItems.Count;
                        return;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        if (target != null)
                        {
                            for (int f = 0; f < e.OldItems.Count; f++)
                            {
                                target.RemoveItem(this.offset + e.OldStartingIndex);
                            }
                        }
                        this.count -= e.OldItems.Count;
                        return;
                    // The cached count stays the same. The moved items are removed from the old
                    // position and then inserted at the new one.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        if (target != null)
                        {
                            for (int g = 0; g < e.OldItems.Count; g++)
                            {
                                target.RemoveItem(this.offset + e.OldStartingIndex);
                            }
                            for (int h = 0; h < e.OldItems.Count; h++)
                            {
                                target.SetItem(this.offset + e.NewStartingIndex + h, (T)e.OldItems[h]);
                            }
                        }
                        return;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        if (target != null)
                        {
                            // Uses the cached count, because after a Reset the source may already
                            // be empty. Any new items carried by the event are inserted in their
                            // place.
                            for (int i = 0; i < this.count; i++)
                            {
                                target.RemoveItem(this.offset);
                            }
                            if (e.NewItems != null)
                            {
                                for (int j = 0; j < e.NewItems.Count; j++)
                                {
                                    target.SetItem(this.offset + j, (T)e.NewItems[j]);
                                }
                            }
                        }
                        // When the event carries no new items, the count drops to 0.
                        if (e.NewItems != null)
                        {
                            this.count = e.NewItems.Count;
                            return;
                        }
                        this.count = 0;
                        return;
                    default:
                        return;
                }
            }
            public int Count
            {
                get
                {
                    return this.count;
                }
            }
            private int ComputeOffset()
            {
                int num = 0;
                foreach (CompositeCollection<T>.SourceEntry current in this.owner.entries)
                {
                    if (current == this)
                    {
                        break;
                    }
                    num += current.count;
                }
                return num;
            }
            public void Attach()
            {
                // Appends this source's items at the current end of the sink and records that
                // position as the offset.
                this.offset = this.owner.sink.Count;
                for (int i = 0; i < this.count; i++)
                {
                    this.owner.sink.SetItem(this.offset + i, this.source[i]);
                }
            }
            public void Detach()
            {
                // The subscription is removed even when no sink is set, so the source no longer
                // drives this entry.
                if (this.owner.sink != null)
                {
                    for (int i = 0; i < this.count; i++)
                    {
                        this.owner.sink.RemoveItem(this.offset);
                    }
                }
                this.source.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnSourceCollectionChanged);
                this.offset = -1;
            }
        }
    }
}
