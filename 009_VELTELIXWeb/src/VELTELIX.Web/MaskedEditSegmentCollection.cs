using System;
using System.Drawing.Design;
using System.Collections;
using App.Internal;
using System.Web.UI;

namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a collection of segments of a MaskedEdit control.
	/// </summary>
	public class MaskedEditSegmentCollection : IEnumerable, IList, ICollection, IPartProvider, IStyleProvider
	{
		private class SegmentList : ManagedStateList
		{
			private MaskedEditSegmentCollection collection;
			public SegmentList (MaskedEditSegmentCollection collection)
			{
				this.collection = collection;
			}
			protected override IPartProvider CreateItem (string key)
			{
				return new MaskedEditSegment();
			}
			protected override void OnItemAdded (int index, IPartProvider item)
			{
				base.OnItemAdded(index, item);
				MaskedEditSegment maskedEditSegment = (MaskedEditSegment)item;
				maskedEditSegment.ownerCollection = collection;
			}
			protected override void OnItemReplacing (int index, IPartProvider item)
			{
				MaskedEditSegment maskedEditSegment = (MaskedEditSegment)item;
				maskedEditSegment.ownerCollection = null;
				base.OnItemReplacing(index, item);
			}
		}

		private MaskedEdit owner;
		private ManagedStateList items;

		StateNode IPartProvider.GetPart ()
		{
			return ((IPartProvider)this.items).GetPart();
		}

		/// <summary>
		/// Initializes a new instance of the MaskedEditSegmentCollection class.
		/// </summary>
		public MaskedEditSegmentCollection()
		{
			this.items = new MaskedEditSegmentCollection.SegmentList(this);
		}

		internal MaskedEditSegmentCollection(MaskedEdit owner)
		{
			this.items = new MaskedEditSegmentCollection.SegmentList(this);
			if (owner == null)
			{
				throw new ArgumentException();
			}
			this.owner = owner;
		}

		internal MaskedEdit Owner
		{
			get
			{
				return this.owner;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		int System.Collections.IList.Add (object value)
		{
			items.Add3((IPartProvider)value);
			return items.Count2 - 1;
		}

		/// <summary>
		/// Adds a segment to the collection.
		/// </summary>
		/// <param name="segment">
		/// The segment to add to the collection.
		/// </param>
		/// <returns>
		/// The zero-based index at which segment has been added.
		/// </returns>
		public int Add(MaskedEditSegment segment)
		{
			return ((IList)this).Add(segment);
		}

		int System.Collections.IList.IndexOf (object value)
		{
			return items.IndexOfItem(value);
		}

		/// <summary>
		/// Returns the zero-based index of the specified segment in the collection.
		/// </summary>
		/// <param name="segment">
		/// The segment for which the index is returned.
		/// </param>
		/// <returns>
		/// The zero-based index of the specified item in the collection.
		/// </returns>
		public int IndexOf(MaskedEditSegment segment)
		{
			return ((IList)this).IndexOf(segment);
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return items[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Removes the segment item at the specified index.
		/// </summary>
		/// <param name="index">
		/// The index of the segment to remove.
		/// </param>
		public void RemoveAt(int index)
		{
			items.RemoveItemAt(index);
		}

		void System.Collections.IList.Insert (int index, object value)
		{
			items.InsertItem(index, (IPartProvider)value);
		}

		/// <summary>
		/// Inserts a item to the collection.
		/// </summary>
		/// <param name="index">
		/// The zero-based index where the segment item should be located.
		/// </param>
		/// <param name="segment">
		/// The segment to add.
		/// </param>
		public void Insert(int index, MaskedEditSegment segment)
		{
			((IList)this).Insert(index, (object)segment);
		}

		void System.Collections.IList.Remove (object value)
		{
			items.RemoveItem(value);
		}

		/// <summary>
		/// Removes the specified segment.
		/// </summary>
		/// <param name="segment">
		/// The segment to remove.
		/// </param>
		public void Remove(MaskedEditSegment segment)
		{
			((IList)this).Remove(segment);
		}

		bool System.Collections.IList.Contains (object value)
		{
			return items.IndexOfItem(value) >= 0;
		}

		/// <summary>
		/// Gets a value indicating whether the IList contains a specified segment.
		/// </summary>
		/// <param name="segment">
		/// The segment to check.
		/// </param>
		/// <returns>
		/// true if the collection contains the specified segment; otherwise, false.
		/// </returns>
		public bool Contains(MaskedEditSegment segment)
		{
			return ((IList)this).Contains(segment);
		}

		/// <summary>
		/// Removes all segments.
		/// </summary>
		public void Clear()
		{
			items.ClearItems();
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the number of segments in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count2;
			}
		}

		public void CopyTo(Array array, int index)
		{
			items.CopyItemsTo(array, index);
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Adds the segments of the specified collection.
		/// </summary>
		/// <param name="c">
		/// The collection whose segments should be added to end of the current collection.
		/// </param>
		public void AddRange(ICollection c)
		{
			IEnumerator enumerator = c.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MaskedEditSegment segment = (MaskedEditSegment)((IEnumerator)enumerator).Current;
					items.Add3((IPartProvider)segment);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public MaskedEditSegment this[int index]
		{
			get
			{
				return (MaskedEditSegment)((IList)this)[index];
			}
		}

		object IStyleProvider.GetStyle()
		{
			MaskedEditSegmentCollection maskedEditSegmentCollection = new MaskedEditSegmentCollection();
			IEnumerator enumerator = this.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MaskedEditSegment maskedEditSegment = (MaskedEditSegment)((IEnumerator)enumerator).Current;
					MaskedEditSegment maskedEditSegment2 = maskedEditSegment.Clone();
					maskedEditSegmentCollection.Add(maskedEditSegment2);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return maskedEditSegmentCollection;
		}
	}
}
