/*
 * Holds an ordered list of items that each expose a StateNode, and logs every insert, set, remove
 * and clear so the list can be rebuilt after a round trip. The nested ListStateNode is the node
 * handed out by GetPart, and it forwards each call to the owning list. On save, committed log
 * entries become one comma-separated string in slot 0 and each item's own node state fills the
 * following slots. On load, the log is replayed first, rebuilding items through the subclass's
 * CreateItem with the recorded key, and then each item's saved state is loaded into the item at
 * the same index.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace App.Internal
{
	internal abstract class ManagedStateList : IPartProvider, IEnumerable
	{
		private StateNode node;
		/// <summary>
		/// Copied into each new change record as its committed flag and pushed to every item node
		/// by SetTracking; records made while it is false are left out of SaveState until
		/// CommitChanges marks them.
		/// </summary>
		private bool trackingEnabled;
		private ArrayList items = new ArrayList();
		/// <summary>
		/// Kept in call order because LoadItems replays it in that order, so each record's index
		/// refers to the list as the earlier records left it.
		/// </summary>
		private ArrayList changes = new ArrayList();

		protected abstract IPartProvider CreateItem(string key);

		public ManagedStateList()
		{
			node = new ListStateNode(this);
		}

		public StateNode GetPart()
		{
			return node;
		}

		private SerializableStateBag GetState()
		{
			// A subclass that also implements IFilter can blank out items: a matching item is
			// stored as null in its slot, so bag indexes still line up with list indexes.
			IFilter filter = this as IFilter;
			SerializableStateBag bag = new SerializableStateBag(items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				object item = items[i];
				if (item != null && filter != null && filter.Matches(item))
					item = null;
				bag[i] = item;
			}
			return bag;
		}

		private void CommitChanges()
		{
			for (int i = 0; i < changes.Count; i++)
				((ChangeRecord)changes[i]).IsCommitted = true;
			for (int i = 0; i < items.Count; i++)
				((IPartProvider)items[i]).GetPart().CommitChanges();
		}

		private void SetTracking(bool enabled)
		{
			trackingEnabled = enabled;
			for (int i = 0; i < items.Count; i++)
			{
				StateNode itemNode = ((IPartProvider)items[i]).GetPart();
				if (itemNode != null)
					itemNode.SetTracking(enabled);
			}
		}

		private object SaveState()
		{
			// Slot 0 holds the change log and slot i+1 holds item i's state, so three items give
			// an array of four.
			object[] result = new object[items.Count + 1];
			bool hasData = false;

			if (changes.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				int written = 0;
				for (int i = 0; i < changes.Count; i++)
				{
					ChangeRecord record = (ChangeRecord)changes[i];
					if (record.IsCommitted)
					{
						if (written > 0)
							sb.Append(",");
						// Each record is written as kind:index or kind:index:key; inserting an
						// item keyed "a" at index 2 after a clear gives "3:0,0:2:a".
						sb.Append((int)record.Kind);
						sb.Append(":");
						sb.Append(record.Index);
						if (record.Value != null)
							sb.Append(":" + record.Value);
						written++;
					}
				}
				if (written > 0)
				{
					result[0] = sb.ToString();
					hasData = true;
				}
			}

			for (int i = 0; i < items.Count; i++)
			{
				StateNode itemNode = ((IPartProvider)items[i]).GetPart();
				if (itemNode != null)
					result[i + 1] = itemNode.SaveState();
				if (result[i + 1] != null)
					hasData = true;
			}

			if (!hasData)
				return null;
			return result;
		}

		protected virtual void LoadItems(object savedState)
		{
			object[] states = (object[])savedState;
			if (states == null)
				return;

			// The log is replayed before any item state is loaded, so items exist at the indexes
			// the saved item states refer to.
			if (states[0] != null)
			{
				string[] records = ((string)states[0]).Split(new char[] { ',' });
				for (int i = 0; i < records.Length; i++)
				{
					string[] parts = records[i].Split(new char[] { ':' });
					ChangeKind kind = (ChangeKind)int.Parse(parts[0], CultureInfo.InvariantCulture);
					int index = int.Parse(parts[1], CultureInfo.InvariantCulture);
					string key = null;
					if (parts.Length > 2)
						key = parts[2];

					if (kind == ChangeKind.Insert)
						InsertItem(index, CreateTrackedItem(key));
					else if (kind == ChangeKind.Set)
						SetItem(index, CreateTrackedItem(key));
					else if (kind == ChangeKind.Remove)
						RemoveItemAt(index);
					else if (kind == ChangeKind.Clear)
						ClearItems();
				}
			}

			// Saved slots beyond the current item count, and slots whose item is null, are
			// skipped.
			for (int i = 0; i < states.Length - 1; i++)
			{
				if (states[i + 1] != null && items.Count > i && this[i] != null)
				{
					IPartProvider item = (IPartProvider)this[i];
					StateNode itemNode = item.GetPart();
					if (itemNode != null)
						itemNode.LoadState(states[i + 1]);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			// If a subclass implements IComparer, enumeration runs over a sorted copy and leaves
			// the stored order and the indexes used by the change log unchanged; otherwise it runs
			// over the live list.
			IComparer comparer = this as IComparer;
			if (comparer == null)
				return items.GetEnumerator();

			object[] sorted = new object[items.Count];
			items.CopyTo(sorted, 0);
			Array.Sort(sorted, comparer);
			return sorted.GetEnumerator();
		}

		private IPartProvider CreateTrackedItem(string key)
		{
			// Items rebuilt during load while tracking is on get tracking before InsertItem or
			// SetItem add them.
			IPartProvider item = CreateItem(key);
			if (trackingEnabled)
			{
				StateNode itemNode = item.GetPart();
				if (itemNode != null)
					itemNode.SetTracking(true);
			}
			return item;
		}

		protected virtual void OnItemAdded(int index, IPartProvider item)
		{
		}

		protected virtual void OnItemReplacing(int index, IPartProvider item)
		{
		}

		protected virtual void OnItemRemoving(int index)
		{
		}

		protected virtual void OnCleared()
		{
		}

		public object this[int index]
		{
			get
			{
				return items[index];
			}
		}

		public int Count2
		{
			get
			{
				return items.Count;
			}
		}

		public int IndexOfItem(object item)
		{
			return items.IndexOf(item);
		}

		public void CopyItemsTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		public int Add3(IPartProvider item)
		{
			int index = Count2;
			InsertItem(index, item);
			return index;
		}

		public void InsertItem(int index, IPartProvider item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			items.Insert(index, item);
			// A new item under tracking is committed at once, so all of its current state, not
			// only later edits, goes into the next SaveState.
			if (trackingEnabled)
			{
				StateNode itemNode = item.GetPart();
				if (itemNode != null)
				{
					itemNode.SetTracking(true);
					itemNode.CommitChanges();
				}
			}
			OnItemAdded(index, item);

			// The key is recorded so LoadItems can pass it back to CreateItem; items without
			// IStateKeyed are rebuilt with a null key.
			string key = null;
			if (item is IStateKeyed)
				key = ((IStateKeyed)item).GetKey();
			changes.Add(new ChangeRecord(ChangeKind.Insert, index, trackingEnabled, key));
		}

		public void SetItem(int index, IPartProvider item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// OnItemReplacing receives the old item before it is overwritten, then OnItemRemoving
			// and OnItemAdded run for the same index.
			OnItemReplacing(index, (IPartProvider)items[index]);
			OnItemRemoving(index);
			items[index] = item;
			if (trackingEnabled)
			{
				StateNode itemNode = item.GetPart();
				if (itemNode != null)
				{
					itemNode.SetTracking(true);
					itemNode.CommitChanges();
				}
			}
			OnItemAdded(index, item);

			string key = null;
			if (item is IStateKeyed)
				key = ((IStateKeyed)item).GetKey();
			changes.Add(new ChangeRecord(ChangeKind.Set, index, trackingEnabled, key));
		}

		public void ClearItems()
		{
			if (items.Count != 0)
			{
				OnCleared();
				items.Clear();
				// Under tracking, earlier records are dropped because the clear makes them
				// irrelevant, and the saved log then starts with "3:0"; without tracking they
				// stay, and the clear record stays uncommitted.
				if (trackingEnabled)
					changes.Clear();
				changes.Add(new ChangeRecord(ChangeKind.Clear, 0, trackingEnabled, null));
			}
		}

		public void RemoveItemAt(int index)
		{
			// OnItemReplacing sees the item while it is still in the list; OnItemRemoving runs
			// after it is gone.
			OnItemReplacing(index, (IPartProvider)items[index]);
			items.RemoveAt(index);
			OnItemRemoving(index);
			changes.Add(new ChangeRecord(ChangeKind.Remove, index, trackingEnabled, null));
		}

		public void RemoveItem(object item)
		{
			int index = IndexOfItem(item);
			if (index >= 0)
				RemoveItemAt(index);
		}

		private class ChangeRecord
		{
			private int index;
			private bool isCommitted;
			private ChangeKind kind;
			private string value;

			public ChangeRecord(ChangeKind kind, int index, bool isCommitted, string value)
			{
				this.kind = kind;
				this.index = index;
				this.isCommitted = isCommitted;
				this.value = value;
			}

			public int Index
			{
				get
				{
					return index;
				}
			}

			public string Value
			{
				get
				{
					return value;
				}
			}

			public bool IsCommitted
			{
				get
				{
					return isCommitted;
				}
				set
				{
					isCommitted = value;
				}
			}

			public ChangeKind Kind
			{
				get
				{
					return kind;
				}
			}
		}

		private class ListStateNode : StateNode
		{
			private ManagedStateList owner;

			public ListStateNode(ManagedStateList owner) : base(0, 0)
			{
				this.owner = owner;
			}

			public override void CommitChanges()
			{
				owner.CommitChanges();
			}

			public override bool IsTrackingEnabled
			{
				get
				{
					return owner.trackingEnabled;
				}
			}

			public override void SetTracking(bool enabled)
			{
				owner.SetTracking(enabled);
			}

			public override object SaveState()
			{
				return owner.SaveState();
			}

			public override void LoadState(object savedState)
			{
				owner.LoadItems(savedState);
			}

			public override SerializableStateBag GetState()
			{
				return owner.GetState();
			}
		}

		private enum ChangeKind : int
		{
			Insert = 0,
			Remove = 1,
			Set = 2,
			Clear = 3,
		}

		internal interface IStateKeyed
		{
			string GetKey();
		}
	}
}
