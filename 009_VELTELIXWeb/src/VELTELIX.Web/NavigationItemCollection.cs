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
        private ManagedStateList itemv;

        internal abstract NavigationItem CreateItem();
        StateNode IPartProvider.GetPart() { return ((IPartProvider)this.itemv).GetPart(); }

        private void OnItemAdded(int aes, NavigationItem aet) {
            this.AttachItem(aet);
            this.UpdateIndexes();
            if (aet.Selected) {
                aet.OnFlagChanged(NavigationStyle.Bit16, true);
            }
            if (aet.Expanded) {
                aet.OnFlagChanged(NavigationStyle.Bit20, true);
            }
        }

        private void OnItemReplacing(int aeu, NavigationItem aev) {
            this.DetachItem(aev);
        }

        private void OnItemRemoving(int aew) {
            this.UpdateIndexes();
        }
    
        private void OnCleared() {
            for (int i = 0; i < this.itemv.Count2; i++) {
                this.DetachItem((NavigationItem)this.itemv[i]);
            }
        }
    

        /// <exclude/>
        public NavigationItemCollection() {Control.ThrowConstructorNotSupported();}

        internal NavigationItemCollection(NavigationItem ael) {
            this.itemv = new NavigationItemCollectionAdapter(this);
            if (ael == null) {
                throw new ArgumentException();
            }
            this.parentItem = ael;
        }
        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator() {
            return this.itemv.GetEnumerator();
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
            this.itemv.Add3((IPartProvider)value);
            return this.itemv.Count2 - 1;
        }
        /// <summary>
        /// Determines the index of a specific item in the IList.
        /// </summary>
        /// <param name="value">The object to locate in the IList.</param>
        /// <returns>The index of the item if found in the IList; otherwise, -1.</returns>
        int IList.IndexOf(object value) {
            return this.itemv.IndexOfItem(value);
        }

        object IList.this[int index]
        {
            get
            {
                return this.itemv[index];
            }
            set
            {
                throw new System.NotSupportedException();
            }

        }
        internal NavigationItem GetItem(int aey) {
            return (NavigationItem)this.itemv[aey];
        }

        
        /// <summary>
        /// Removes the IList item at the specified index.
        /// </summary>
        /// <param name="index">Index of the item to remove.</param>
        public void RemoveAt(int index) {
            this.itemv.RemoveItemAt(index);
        }

        void IList.Insert(int index, object value) {
            this.itemv.InsertItem(index, (IPartProvider)value);
        }

        void IList.Remove(object value) {
            this.itemv.RemoveItem(value);
        }
        /// <summary>
        /// Determines whether the IList contains a specific value.
        /// </summary>
        /// <param name="value">The object to locate in the IList.</param>
        /// <returns>True if the Object is found in the IList; otherwise, false.</returns>
        bool IList.Contains(object value) {
            return (this.itemv.IndexOfItem(value) >= 0);
        }

        /// <summary>
        /// Removes all items from the IList.
        /// </summary>
        public void Clear() {
            this.itemv.ClearItems();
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
                return this.itemv.Count2;
            }
        }

        /// <summary>
        /// Copies the ICollection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the values copied from ICollection.</param>
        /// <param name="index">The index of array at which copying begins.</param>
        public void CopyTo(Array array, int index) {
            this.itemv.CopyItemsTo(array, index);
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
            for (int i = 0; i < this.itemv.Count2; i++) {
                NavigationItem mt = (NavigationItem)this.itemv[i];
                mt.index = i;
            }
        }
        private void AttachItem(NavigationItem aez) {
            aez.parentItem = this.parentItem;
            if (aez.navigator != null) {
                string txt = aez.ItemID;
                if (txt != null) txt += " ";
                throw new Exception(string.Format("Command item {0}already belongs to a control.", txt));
            }
            if (this.parentItem.navigator != null) {
                aez.SetNavigator(parentItem.navigator, false);
            }
        }
        private void DetachItem(NavigationItem afa) {
            afa.SetNavigator(null, true);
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
                    this.itemv.Add3(mt);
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
            NavigationItemCollection mmmm;
            public NavigationItemCollectionAdapter(NavigationItemCollection mmm) { this.mmmm = mmm;}
            protected override IPartProvider CreateItem(string eoi) {
                var tvoo = this.mmmm.CreateItem();
                return tvoo;
            }
            protected override void OnItemAdded(int epe, IPartProvider epf) {
                this.mmmm.OnItemAdded(epe, (NavigationItem)epf);
            }
            protected override void OnItemReplacing(int eps, IPartProvider ept) {
                this.mmmm.OnItemReplacing(eps, (NavigationItem)ept);
            }
            protected override void OnItemRemoving(int epu) {
                this.mmmm.OnItemRemoving(epu);
            }
            protected override void OnCleared() {
                this.mmmm.OnCleared();
            }
        }
    }
        
}
