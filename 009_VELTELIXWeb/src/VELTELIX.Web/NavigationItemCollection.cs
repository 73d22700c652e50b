namespace VELTELIX.Web {
    using System;
    using System.Collections;
    using System.Drawing.Design;
    using System.Web.UI;
    using App.Internal;

    /// <summary>
	/// Provides a collection of NavigationItem class. 
    /// </summary>

    public abstract class NavigationItemCollection : System.Collections.IEnumerable, IList, System.Collections.ICollection, IPartProvider {

        private NavigationItem parentItem;
        private ManagedStateList items;

        internal abstract NavigationItem CreateItem();
        StateNode IPartProvider.GetPart() { return ((IPartProvider)this.items).GetPart(); }

        private void OnItemAdded(int index, NavigationItem item) {
            this.AttachItem(item);
            this.UpdateIndexes();
            if (item.Selected) {
                item.OnFlagChanged(NavigationStyle.Bit16, true);
            }
            if (item.Expanded) {
                item.OnFlagChanged(NavigationStyle.Bit20, true);
            }
        }

        private void OnItemReplacing(int index, NavigationItem item) {
            this.DetachItem(item);
        }

        private void OnItemRemoving(int index) {
            this.UpdateIndexes();
        }
    
        private void OnCleared() {
            for (int i = 0; i < this.items.Count2; i++) {
                this.DetachItem((NavigationItem)this.items[i]);
            }
        }
    

        /// <exclude/>
        public NavigationItemCollection() {Control.ThrowConstructorNotSupported();}

        internal NavigationItemCollection(NavigationItem parent) {
            this.items = new NavigationItemCollectionAdapter(this);
            if (parent == null) {
                throw new ArgumentException();
            }
            this.parentItem = parent;
        }
        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator() {
            return this.items.GetEnumerator();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Gets a value indicating whether the IList is read-only.
        /// </summary>
        /// <value>True if the IList is read-only; otherwise, false.</value>
        public bool IsReadOnly {
            get {
                return false;
            }
        }

        int IList.Add(object value) {
            this.items.Add3((IPartProvider)value);
            return this.items.Count2 - 1;
        }
        /// <summary>
        /// Determines the index of a specific item in the IList.
        /// </summary>
        /// <param name="value">The object to locate in the IList.</param>
        /// <returns>The index of the item if found in the IList; otherwise, -1.</returns>
        int IList.IndexOf(object value) {
            return this.items.IndexOfItem(value);
        }

        object IList.this[int index]
        {
            get
            {
                return this.items[index];
            }
            set
            {
                throw new System.NotSupportedException();
            }

        }
        internal NavigationItem GetItem(int index) {
            return (NavigationItem)this.items[index];
        }

        
        /// <summary>
        /// Removes the IList item at the specified index.
        /// </summary>
        /// <param name="index">Index of the item to remove.</param>
        public void RemoveAt(int index) {
            this.items.RemoveItemAt(index);
        }

        void IList.Insert(int index, object value) {
            this.items.InsertItem(index, (IPartProvider)value);
        }

        void IList.Remove(object value) {
            this.items.RemoveItem(value);
        }
        /// <summary>
        /// Determines whether the IList contains a specific value.
        /// </summary>
        /// <param name="value">The object to locate in the IList.</param>
        /// <returns>True if the Object is found in the IList; otherwise, false.</returns>
        bool IList.Contains(object value) {
            return (this.items.IndexOfItem(value) >= 0);
        }

        /// <summary>
        /// Removes all items from the IList.
        /// </summary>
        public void Clear() {
            this.items.ClearItems();
        }
        #endregion

        #region ICollection Members
        /// <summary>
        /// Gets a value indicating whether the IList has a fixed size.
        /// </summary>
        /// <value>True if the IList has a fixed size; otherwise, false.</value>
        public bool IsFixedSize {
            get {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ICollection is synchronized.
        /// </summary>
        /// <value>True if the ICollection is synchronized; otherwise, false.</value>
        public bool IsSynchronized {
            get {
                return false;
            }
        }

        /// <summary>
        /// Gets the number of items in the ICollection.
        /// </summary>
        public int Count {
            get {
                return this.items.Count2;
            }
        }

        /// <summary>
        /// Copies the ICollection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the values copied from ICollection.</param>
        /// <param name="index">The index of array at which copying begins.</param>
        public void CopyTo(Array array, int index) {
            this.items.CopyItemsTo(array, index);
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the ICollection.
        /// </summary>
        /// <value>An object that can be used to synchronize access to the ICollection.</value>
        public object SyncRoot {
            get {
                return (this);
            }
        }
        #endregion
        void UpdateIndexes() {
            for (int i = 0; i < this.items.Count2; i++) {
                NavigationItem mt = (NavigationItem)this.items[i];
                mt.index = i;
            }
        }
        private void AttachItem(NavigationItem item) {
            item.parentItem = this.parentItem;
            if (item.navigator != null) {
                string txt = item.ItemID;
                if (txt != null) txt += " ";
                throw new Exception(string.Format("Command item {0}already belongs to a control.", txt));
            }
            if (this.parentItem.navigator != null) {
                item.SetNavigator(parentItem.navigator, false);
            }
        }
        private void DetachItem(NavigationItem item) {
            item.SetNavigator(null, true);
        }
        /// <summary>
        /// Adds a range of items to the end of current collection.
        /// </summary>
        /// <param name="c">A collection of items to add.</param>
        /// <remarks>All the elements of c must be compatible with the current collection.</remarks>
        public void AddRange(ICollection c) {
            IEnumerator en = c.GetEnumerator();
            try {
                while (en.MoveNext()) {
                    NavigationItem mt = (NavigationItem)en.Current;
                    this.items.Add3(mt);
                }
            } finally {
                IDisposable disposable = en as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a separator item.
        /// </summary>
        public NavigationItem CreateSeparator() {
            NavigationItem nt = this.CreateItem();
            nt.IsSeparator = true;
            return nt;
        }
        public NavigationItem AddSeparator() {
            NavigationItem nt = this.CreateSeparator();
            ((IList)this).Add(nt);
            return nt;
        }
        /// <exclude/>
        protected NavigationItem AddItemWithId(string afb) {
            NavigationItem nt = this.CreateItem();
            ((IEditableNavigation)nt).Text3 = afb;
            ((IList)this).Add(nt);
            return nt;
        }
        /// <exclude/>
        protected NavigationItem AddItemWithLookAndId(string afc, string afd) {
            NavigationItem nt = this.AddItemWithId(afd);
            if (afc == null)
                afc = "Auto";
            nt.LookID = afc;
            return nt;
        }
        
        private class NavigationItemCollectionAdapter : ManagedStateList {
            NavigationItemCollection owner;
            public NavigationItemCollectionAdapter(NavigationItemCollection owner) { this.owner = owner;}
            protected override IPartProvider CreateItem(string key) {
                return this.owner.CreateItem();
            }
            protected override void OnItemAdded(int index, IPartProvider item) {
                this.owner.OnItemAdded(index, (NavigationItem)item);
            }
            protected override void OnItemReplacing(int index, IPartProvider item) {
                this.owner.OnItemReplacing(index, (NavigationItem)item);
            }
            protected override void OnItemRemoving(int index) {
                this.owner.OnItemRemoving(index);
            }
            protected override void OnCleared() {
                this.owner.OnCleared();
            }
        }
    }
        
}
