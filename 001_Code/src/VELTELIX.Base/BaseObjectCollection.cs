/*
 * Holds BaseObject items and keeps each item's owner and position index in step with its place in
 * the list. Inserting sets the item's owner to this collection's owner, renumbers from the
 * insertion point, then calls the inserted hook. Removing and clearing call the removing hook and
 * then detach the owner. Insert, remove and clear first check a read-only flag, and replacing by
 * index always throws.
 */
using Pdf.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
namespace VELTELIX.Base
{
	public class BaseObjectCollection<T> : System.Collections.ObjectModel.Collection<T>, ITreeNode, IItemContainer, IList, ICollection, IEnumerable where T : BaseObject
	{
		public BaseObjectCollection(BaseObject ds)
		{
			this.owner = ds;
		}

		protected BaseObject Owner
		{
			get
			{
				return this.owner;
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			foreach (T t in items)
			{
				base.Add(t);
			}
		}

		protected virtual void OnItemRemoving(object emk)
		{
		}

		protected virtual void OnItemInserted(object emr)
		{
		}

		protected override void ClearItems()
		{
			this.CheckWritable();
			// Items are detached while still in the list. No renumbering follows because the list
			// ends empty.
			foreach (T t in this)
			{
				this.OnItemRemoving(t);
				t.SetOwner(null);
			}
			base.ClearItems();
		}

		private void UpdateIndexes(int dt)
		{
			for (int i = dt; i < base.Count; i++)
			{
				base[i].SetItemIndex(i);
			}
		}

		protected override void RemoveItem(int index)
		{
			this.CheckWritable();
			T t = base[index];
			this.OnItemRemoving(t);
			t.SetOwner(null);
			base.RemoveItem(index);
			// Later items shift down, so removing index 1 of four renumbers the items now at 1 and
			// 2.
			this.UpdateIndexes(index);
		}

		protected override void InsertItem(int index, T item)
		{
			this.CheckWritable();
			item.SetOwner(this.owner);
			base.InsertItem(index, item);
			// Renumbers the new item and every item pushed after it.
			this.UpdateIndexes(index);
			this.OnItemInserted(item);
		}

		protected override void SetItem(int index, T item)
		{
			throw new NotSupportedException();
		}

		ITreeNode ITreeNode.Parent2
		{
			get
			{
				return this.owner;
			}
		}

		ITreeNode[] ITreeNode.Children
		{
			get
			{
				return ArrayHelper.ToTypedArray<ITreeNode>(this);
			}
		}

		[Browsable(false)]
		public int Count
		{
			get
			{
				return base.Count;
			}
		}

		internal void SetReadOnly(bool du)
		{
			this.readOnly = du;
		}

		private void CheckWritable()
		{
			if (this.readOnly)
			{
				// Raised by insert, remove and clear after SetReadOnly(true).
				throw new Exception("This collection is readonly.");
			}
		}

		private BaseObject owner;

		private bool readOnly;
	}
}
