/*
 * Holds an ordered list of DataBinding objects and keeps them in a private ManagedStateList
 * subclass, whose serialized part is exposed through IPartProvider. The typed members and the
 * explicit IList members both forward to that same list, so either route sees the same items.
 * CopyFrom rebuilds the list from another collection using fresh DataBinding copies.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// A collection of DataBinding objects.
	/// </summary>
	[Editor(typeof(System.ComponentModel.Design.CollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public class DataBindingCollection : System.Collections.ICollection, System.Collections.IEnumerable,
		System.Collections.IList, IPartProvider
	{
		internal object owner;

		StateNode IPartProvider.GetPart()
		{
			return m_tcCache.GetPart();
		}

		/// <summary>
		/// Add a binding to the end of the collection
		/// </summary>
		/// <param name="binding"></param>
		/// <returns>The index of the added binding.</returns>
		public int Add(DataBinding binding)
		{
			// Unlike IList.Add, this does not set the binding's ownerCollection.
			return m_tcCache.Add3(binding);
		}

		/// <summary>
		/// Index access binding
		/// </summary>
		public DataBinding this[int index]
		{
			get
			{
				return (DataBinding)m_tcCache[index];
			}
		}

		/// <summary>
		/// Remove a binding to the specific object, 
		/// </summary>
		public void Remove(DataBinding binding)
		{
			m_tcCache.RemoveItem(binding);
		}

		/// <summary>
		/// Remove the binding at the specific index.
		/// </summary>
		public void RemoveAt(int index)
		{
			m_tcCache.RemoveItemAt(index);
		}
		#region IList interfaces
		/// <summary>
		/// Copy properties from another instance
		/// </summary>
		/// <param name="source"></param>
		internal void CopyFrom(DataBindingCollection source)
		{
			// Clearing first makes this a replace, not an append: a source with 2 bindings copied
			// into a collection of 5 leaves 2 new bindings. Each is a new DataBinding, so the two
			// collections share no instances. Passing this collection as its own source leaves it
			// empty, because the clear runs before Count2 is read.
			m_tcCache.ClearItems();
			for (int i = 0; i < source.m_tcCache.Count2; i++)
			{
				DataBinding db = new DataBinding();
				DataBinding newBinding = (DataBinding)source.m_tcCache[i];
				db.CopyFrom(newBinding);
				m_tcCache.Add3(db);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}
		

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Count
		{
			get
			{
				return m_tcCache.Count2;
			}
		}

		public void CopyTo(Array array, int index)
		{
			m_tcCache.CopyItemsTo(array, index);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_tcCache.GetEnumerator();
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object IList.this[int index]{
			get
			{
				return this[index];
			}
			set
			{
				// Replacing an item by index is not supported; use RemoveAt and then Insert
				// instead.
				throw new NotSupportedException();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		void IList.Insert(int index, object value)
		{
			// The cast throws InvalidCastException for a non-null value that is not a DataBinding,
			// and ownerCollection is not set here.
			m_tcCache.InsertItem(index, (DataBinding)value);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		void IList.Remove(object value)
		{
			m_tcCache.RemoveItem((DataBinding)value);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		bool IList.Contains(object value)
		{
			// Unlike IList.IndexOf below, the value is passed on without a cast to DataBinding.
			return m_tcCache.IndexOfItem(value) >= 0;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		void IList.Clear()
		{
			m_tcCache.ClearItems();
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		int IList.IndexOf(object value)
		{
			return m_tcCache.IndexOfItem((DataBinding)value);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		int IList.Add(object value)
		{
			DataBinding db = (DataBinding)value;
			// Records this collection as the binding's owner before adding; the typed Add and
			// Insert do not.
			db.ownerCollection = this;
			return m_tcCache.Add3(db);
		}
		#endregion

		private ManagedStateList m_tcCache = 
			new DataBindingFactory();

		/// <summary>
		/// CreateItem ignores the key and returns a new empty DataBinding, so every item the list
		/// creates itself is a DataBinding, which the casts in this class rely on.
		/// </summary>
		private class DataBindingFactory : ManagedStateList
		{
			protected override IPartProvider CreateItem(string strDataKey)
			{
				return new DataBinding();
			}
		}
	}
}
