/*
 * Holds a grid's columns as an IList backed by a ManagedStateList, whose overridden hooks keep
 * each column's Owner, its ordinal and the owning grid in step as columns are added, replaced,
 * removed or cleared. Unless grid updates are suppressed, those hooks tell the grid to reset
 * column data, register a new column or drop a removed one. Ordinals are renumbered to list
 * positions through UpdateOrdinals. Loading saved state recreates columns by type name and binds
 * each one to the grid. The collection can also produce a copy of itself with cloned columns for
 * styling.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Collections;
namespace VELTELIX.Web
{
    public class GridColumnCollection : IList,App.Internal.IPartProvider,App.Internal.IStyleProvider
    {
        /// <summary>
        /// Turns the backing list's hooks into column bookkeeping; suppressGridUpdate is fixed at
        /// construction and turns off the ResetColumnData, OnColumnAdded and OnColumnRemoved calls,
        /// while Owner and ordinal updates still happen.
        /// </summary>
        private class ColumnCollectionBacking : App.Internal.ManagedStateList
        {
            bool suppressGridUpdate;
            private GridColumnCollection owner;

            public ColumnCollectionBacking(GridColumnCollection owner,bool suppressGridUpdate)
            {
                this.suppressGridUpdate=suppressGridUpdate;
                this.owner=owner;
            }

            protected override App.Internal.IPartProvider CreateItem(string typeName)
            {
                // Columns restored from state are built from their stored type name.
                return GridColumn.CreateByName(typeName);
            }

            protected override void OnItemAdded(int index,App.Internal.IPartProvider item)
            {
                // The grid's data for this index is reset before the item is stored, and the grid
                // hears of the new column only after its Owner is set.
                if(!suppressGridUpdate){if(owner.grid!=null){owner.grid.ResetColumnData(index);}}
                base.OnItemAdded(index,item);
                GridColumn column=(GridColumn)item;
                column.Owner=owner;
                if(!suppressGridUpdate){if(owner.grid!=null){owner.grid.OnColumnAdded(column);}}
                // Every column is renumbered because an insert shifts all that follow; inserting
                // at 1 into [A, B] gives A=0, the new column 1 and B=2.
                owner.UpdateOrdinals();
            }

            protected override void OnItemReplacing(int index,App.Internal.IPartProvider item)
            {
                GridColumn column=(GridColumn)item;
                if(!suppressGridUpdate){if(owner.grid!=null){owner.grid.ResetColumnData(index);}}
                // The outgoing column is detached: it gets no owner and ordinal -1, so it no
                // longer reports a position here.
                column.Owner=null;
                column.ordinal=-1;
                base.OnItemReplacing(index,item);
            }

            protected override void OnCleared()
            {
                // Clearing is handled as replacing each column in turn, so every column is
                // detached, and the grid reset per index, before the list empties.
                for (int i = 0; i < base.Count2; ++i)OnItemReplacing(i, base[i] as App.Internal.IPartProvider);
                base.OnCleared();
            }

            protected override void OnItemRemoving(int index)
            {
                if(!suppressGridUpdate){if(owner.grid!=null){owner.grid.OnColumnRemoved(index);}}
                owner.UpdateOrdinals();
                base.OnItemRemoving(index);
            }

            protected override void LoadItems(object state)
            {
                base.LoadItems(state);
                // Each loaded column is bound to the owner's grid, which is null for a collection
                // made with the public constructor.
                foreach(GridColumn c in owner)c.BindGrid(owner.grid);
            }
        }
        /// <summary>
        /// Exposes the backing list's state node as this collection's part.
        /// </summary>
        App.Internal.StateNode App.Internal.IPartProvider.GetPart()
        {
            return ((App.Internal.IPartProvider)this.items).GetPart();
        }
        /// <summary>
        /// A column's ordinal equals its index in this collection.
        /// </summary>
        private void UpdateOrdinals()
        {
            for (int i = 0; i < this.Count; ++i)
            {
                this[i].ordinal = i;
            }
        }

        App.Internal.ManagedStateList items;
        public GridColumnCollection()
        {
            this.items = new ColumnCollectionBacking(this, false);
        }
        
        /// <summary>
        /// The backing list is built before grid is checked, and a null grid throws
        /// ArgumentException; the public constructor instead leaves grid null, so grid callbacks
        /// are skipped.
        /// </summary>
        internal GridColumnCollection(Grid grid,bool suppressGridUpdate)
        {
            this.items = new ColumnCollectionBacking(this, suppressGridUpdate);
            if (grid == null) throw new ArgumentException();
            this.grid = grid;
        }

        #region ICollection Members



        private Grid  grid;
        [Browsable(false)]
        [Description("Gets the Grid control this column belongs to.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Grid Grid { get { return this.grid; } }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        #region IList Members

        public bool IsReadOnly
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            // The cast throws InvalidCastException when the value is not a part provider; the
            // index reported is Count - 1 after adding, e.g. 2 when two columns were already
            // present.
            this.items.Add3((App.Internal.IPartProvider)value);
            return this.items.Count2 - 1;
        }

        public int Add(GridColumn column)
        {
            return ((IList)this).Add(column);
        }

        int IList.IndexOf(object value)
        {
            return this.items.IndexOfItem(value);
        }

        public int IndexOf(GridColumn column)
        {
            return ((IList)this).IndexOf(column);
        }

        /// <summary>The index of the column with the given name; -1 (or an exception when required) if there is none.</summary>
        public int GetColumnIndex(string name, bool required)
        {
            // Only Name is compared, with case-sensitive ordinal string equality, and the first
            // match wins, so a later column of the same name is never returned.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name == name)
                    return i;
            }
            if (required)
                throw new ArgumentException("The grid has no column named '" + name + "'.");
            return -1;
        }

        object IList.this[int index]
        {
            get
            {
                return this.items[index];
            }
            set
            {
                // Columns cannot be swapped by index; replacing one takes a RemoveAt followed by
                // an Insert.
                throw new NotSupportedException();
            }
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveItemAt(index);
        }

        void IList.Insert(int index, object value)
        {
            this.items.InsertItem(index,(App.Internal.IPartProvider)value);
        }

        public void Insert(int index, GridColumn column)
        {
            ((IList)this).Insert(index, column);
        }

        void IList.Remove(object value)
        {
            this.items.RemoveItem(value);
        }

        public void Remove(GridColumn column)
        {
            ((IList)this).Remove(column);
        }

        bool IList.Contains(object value)
        {
            return items.IndexOfItem(value) >= 0;
        }

        public bool Contains(GridColumn column)
        {
            return ((IList)this).Contains(column);
        }

        public void Clear()
        {
            this.items.ClearItems();
        }

        public bool IsFixedSize
        {
            get { return false; }
        }
        #endregion

        #region ICollection Members

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            get
            {
                return this.items.Count2;
            }
        }

        public void CopyTo(System.Array array, int index)
        {
            this.items.CopyItemsTo(array, index);
        }

        public object SyncRoot
        {
            get { return this; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Each element is cast to GridColumn as it is reached, so an element of another type
        /// throws partway, after the earlier columns have already been added.
        /// </summary>
        public void AddRange(ICollection c)
        {
            foreach (object o in c)
            {
                GridColumn column=(GridColumn)o;
                this.items.Add3(column);
            }
        }
        #region IList Members

        public GridColumn this[int index]
        {
            // The indexer is read-only, matching the IList setter that throws.
            get { return (GridColumn)((IList)this)[index]; }
        }

        #endregion
        /// <summary>
        /// Searches in two passes, Name across all columns first and then DataField, so a Name
        /// match anywhere beats an earlier DataField match; with a column of DataField "Id"
        /// followed by a column named "Id", the result is 1.
        /// </summary>
        internal int FindColumnIndex(string column,bool throwIfMissing)
        {
            GridColumn[] cols=new GridColumn[this.Count];
            this.CopyTo(cols,0);
            for (int i = 0; i < cols.Length; ++i)
                if (cols[i].Name == column) return i;
            for (int i = 0; i < cols.Length; ++i)
                if (cols[i].DataField == column) return i;
            // A missing column here throws IndexOutOfRangeException, where GetColumnIndex throws
            // ArgumentException.
            if(throwIfMissing)throw new IndexOutOfRangeException(string.Format("Column '{0}' does not exist.",column));
            return -1;
        }

        object App.Internal.IStyleProvider.GetStyle()
        {
            // The copy uses the public constructor, so it has no grid and notifies none, and each
            // column is cloned so the two collections share no column objects.
            GridColumnCollection newColumns = new GridColumnCollection();

            foreach (GridColumn c in this)
            {
                GridColumn newColumn = c.Clone();
                newColumns.Add(newColumn);
            }

            return newColumns;
        }
    }
}
