using System;
using System.Collections;
using System.Runtime.CompilerServices;
 

namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a collection of GridItem objects.
	/// </summary>
	public class GridItemCollection : IEnumerable, IList, ICollection
	{
		#region C ...
		public GridItemCollection() 
		{
			Control.ThrowConstructorNotSupported();
		}
		#endregion
		
		#region i ...
		Grid grid;
		ArrayList items;
		#endregion

		#region C ...
		
		internal GridItemCollection(Grid grid)
		{
			this.grid = grid;
			items = new ArrayList();
		}
		#endregion

		#region N Reindex ...
		
		void Reindex()
		{
			for(int i = 0; i < items.Count; i++)
				this[i].index = i;
			grid.OnItemsChanged();
		}
		#endregion

		#region N GetEnumerator ...
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		#endregion

		#region R IsReadOnly ...
		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly
		 
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region N IList.Add ...
		int IList.Add(object value)
		{
			return Add((GridItem)value);
		}
		#endregion

		#region N CheckItem ...
		
		void CheckItem(GridItem item, bool checkAdded)
		{
			if(item.grid != grid)
				throw new ArgumentException(
					"The item to be added belongs to another Grid. "+
					"Please use Grid.CreateItem to create an item "+
					"that belongs to this Grid.");
			if(checkAdded && item.index >= 0)
				throw new ArgumentException(
					"The item to be added is already in the collection.");
		}
		#endregion

		#region N Detach ...
		
		void Detach(GridItem item) { item.index = -1; }
		#endregion

		#region N Add ...
		/// <summary>
		/// Adds the specified item to the collection.
		/// </summary>
		/// <param name="item">The item to add.</param>
		public int Add(GridItem item) { return this.AddInternal (item, true); }
		#endregion

		#region N AddInternal ...
		
		internal int AddInternal(GridItem item, bool validate)
		{
			CheckItem(item, validate);
			int index;
			index = items.Add(item);
			if(validate)
				Reindex();
			grid.OnItemsChanged();
			return index;
		}
		#endregion

		#region N IList.IndexOf ...
		int IList.IndexOf (object value) { return items.IndexOf (value); }
		#endregion

		#region N IndexOf ...
		/// <summary>
		/// Gets the index of the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public int IndexOf (GridItem item) { return items.IndexOf (item); }
		#endregion

		#region R IList.this ...
		object IList.this[int index]
		{
			get
			{
				return items[index];
			}
			set
			{
				throw new NotSupportedException ();
			}
		}
		#endregion

		#region N RemoveAt ...
		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			Detach(this[index]);
			items.RemoveAt(index);
			Reindex();
		}
		#endregion

		#region N IList.Insert ...
		void IList.Insert(int index, object value)
		{
			CheckItem((GridItem)value, true);
			items.Insert(index, (GridItem)value);	
			Reindex();
		}
		#endregion

		#region N Insert ...
		/// <summary>
		/// Inserts the item at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert(int index, GridItem item)
		{
			CheckItem(item, true);
			items.Insert(index, item);	
			Reindex();
		}
		#endregion

		#region N IList.Remove ...
		void IList.Remove(object value)
		{
			Detach((GridItem)value);
			items.Remove(value);
			Reindex();
		}
		#endregion

		#region N Remove ...
		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Remove(GridItem item)
		{
			Detach(item);
			items.Remove(item);
			Reindex();
		}
		#endregion

		#region N IList.Contains ...
		bool IList.Contains(object value) { return items.IndexOf(value)>=0; }
		#endregion

		#region N Contains ...
		/// <summary>
		/// Determines whether the specified item is in the collection.
		/// </summary>
		/// <param name="item">The item.</param>
		public bool Contains(GridItem item) { return items.IndexOf(item)>=0;}
		#endregion

		#region N Clear ...
		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		public void Clear()
		{
			foreach(GridItem item in items)
				Detach(item);
			items.Clear();	
		}
		#endregion

		#region R IsFixedSize ...
		/// <summary>
		/// Gets a value indicating whether the collection has a fixed size. 
		/// </summary>
		public bool IsFixedSize { get { return false; }}
		#endregion

		#region R IsSynchronized ...
		/// <summary>
		/// Gets a value indicating whether access to the collection is
		/// synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized { get { return false;}}
		#endregion

		#region R Count ...
		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count { get { return items.Count;}}
		#endregion

		#region N CopyTo ...
		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional 
		/// Array, starting at the specified index of the target array. 
		/// </summary>
		public void CopyTo(Array array,int index) { items.CopyTo(array,index); }
		#endregion

		#region R SyncRoot ...
		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot { get { return this;}}
		#endregion

		#region N AddRange ...
		/// <summary>
		/// Adds the items in the specified collection to this collection.
		/// </summary>
		/// <param name="c">The collection.</param>
		public void AddRange(ICollection c)
		{
			foreach(GridItem item in c)
			{
				CheckItem(item, true);
				items.Add(item);	
			}
			Reindex();
		}
		#endregion

        [System.ComponentModel.Description("Returns the GridItem object at the given index.")]
        public GridItem this [int index] { get { return (GridItem)items [index]; } }
	}
}
