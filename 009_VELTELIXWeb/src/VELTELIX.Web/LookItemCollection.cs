/*
 * Keeps an ordered, ID-keyed list of navigation items for one navigator, with an internal adapter
 * list holding the items and their state. Every add or replace goes through SetItemAt. It detaches
 * any item being replaced and attaches the new one by setting its highlight flag, owner navigator
 * and parent. Four reserved IDs (_Default, _TopGroup, _TopLevelItem, _Separator) are created on
 * demand through EnsureItem and GetOrCreateItem. The adapter sorts these reserved items ahead of
 * ordinary ones and marks the _Separator item as a separator.
 */
namespace VELTELIX.Web
{
    using App.Internal;
    using System;
    using System.Collections;
    using System.ComponentModel;

    public abstract class LookItemCollection : ICollection, IEnumerable, IPartProvider
    {
        internal BaseNavigator navigator;
        private ManagedStateList itemList;

        protected abstract NavigationItem CreateItem();
        /// <summary>
        /// The collection's state is whatever the backing list reports, so this wrapper keeps no
        /// state of its own.
        /// </summary>
        StateNode IPartProvider.GetPart()
        {
            return this.itemList.GetPart();
        }

        /// <summary>
        /// Calls ThrowConstructorNotSupported; usable instances come from the internal
        /// constructors, which set up the navigator and the list.
        /// </summary>
        protected LookItemCollection()
        {
            Control.ThrowConstructorNotSupported();
        }

        internal LookItemCollection(BaseNavigator owner)
        {
            this.navigator = owner;
            this.itemList = new ItemListAdapter(this);
        }

        /// <summary>
        /// Shares the source's list instance rather than copying it, so changes made through either
        /// wrapper show in both.
        /// </summary>
        internal LookItemCollection(LookItemCollection source)
        {
            this.navigator = source.navigator;
            this.itemList = source.itemList;
        }

        /// <summary>
        /// Returns true only when every item reports IsEmpty, so an empty collection also returns
        /// true; the first non-empty item stops the scan.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AllVisible()
        {
            for (int i = 0; i < this.itemList.Count2; i++)
            {
                if (!((IEditableNavigation) this.itemList[i]).IsEmpty)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Drops items whose ID the subclass rejects or that are empty. The counter steps back
        /// after each removal so the position just emptied is checked again rather than skipped.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveUnavailable()
        {
            for (int i = 0; i < this.itemList.Count2; i++)
            {
                IEditableNavigation navigation = (IEditableNavigation) this.itemList[i];
                if (!this.IsItemAllowed(((NavigationItem) navigation).ItemID) || navigation.IsEmpty)
                {
                    this.itemList.RemoveItemAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Subclasses override this to limit which IDs survive RemoveUnavailable and which reserved
        /// items EnsureItem(null) creates.
        /// </summary>
        protected virtual bool IsItemAllowed(string itemId)
        {
            return true;
        }

        /// <summary>
        /// A null ID creates each allowed reserved item that is missing, in the order _Default,
        /// _TopGroup, _TopLevelItem, _Separator. A non-null ID creates at most that one reserved
        /// item. Any other ID does nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EnsureItem(string itemId)
        {
            if (itemId == null)
            {
                if (this.IsItemAllowed("_Default"))
                {
                    this.EnsureItem("_Default");
                }
                if (this.IsItemAllowed("_TopGroup"))
                {
                    this.EnsureItem("_TopGroup");
                }
                if (this.IsItemAllowed("_TopLevelItem"))
                {
                    this.EnsureItem("_TopLevelItem");
                }
                if (this.IsItemAllowed("_Separator"))
                {
                    this.EnsureItem("_Separator");
                }
            }
            else
            {
                if ((itemId == "_Default") && (this.IndexOfItem("_Default") < 0))
                {
                    NavigationItem item = this.CreateItem();
                    item.ItemID = "_Default";
                    this.SetItemAt(item, -1);
                }
                if ((itemId == "_TopGroup") && (this.IndexOfItem("_TopGroup") < 0))
                {
                    NavigationItem item2 = this.CreateItem();
                    item2.ItemID = "_TopGroup";
                    this.SetItemAt(item2, -1);
                }
                if ((itemId == "_TopLevelItem") && (this.IndexOfItem("_TopLevelItem") < 0))
                {
                    NavigationItem item3 = this.CreateItem();
                    item3.ItemID = "_TopLevelItem";
                    this.SetItemAt(item3, -1);
                }
                if ((itemId == "_Separator") && (this.IndexOfItem("_Separator") < 0))
                {
                    NavigationItem item4 = this.CreateItem();
                    item4.ItemID = "_Separator";
                    this.SetItemAt(item4, -1);
                }
            }
        }

        /// <summary>
        /// Clears the target first, then adds a clone of each item made with CloneItem(true,
        /// false). The target's Add replaces by ID, so a later clone wins over an earlier one with
        /// the same ID.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CopyItemsTo(LookItemCollection target)
        {
            target.Clear();
            foreach (NavigationItem item in this)
            {
                NavigationItem item2 = (NavigationItem) item.CloneItem(true, false);
                target.Add(item2);
            }
        }

        /// <summary>
        /// Returns null for a null or empty ID, or when no item matches; the lookup is a linear
        /// scan.
        /// </summary>
        public NavigationItem GetItemByID(string id)
        {
            if ((id != null) && (id != string.Empty))
            {
                int num = this.IndexOfItem(id);
                if (num >= 0)
                {
                    return (NavigationItem) this.itemList[num];
                }
            }
            return null;
        }

        /// <summary>
        /// Runs on every add or replace and on adapter-side additions, so every stored item points
        /// at this collection's navigator and has no parent item.
        /// </summary>
        private void AttachItem(NavigationItem item)
        {
            item.SetHighlightFlag(true);
            item.navigator = this.navigator;
            item.parentItem = null;
        }

        /// <summary>
        /// Central add-or-replace. A negative index appends; otherwise the item at that index is
        /// replaced and detached. Items with an empty, "None" or "Auto" ID are not stored, and -1
        /// is returned. Storing the same object again at its own index changes nothing. Example:
        /// with "Home" at index 2, Add(newHome) detaches the old item, puts newHome at 2 and
        /// returns 2.
        /// </summary>
        private int SetItemAt(NavigationItem newItem, int index)
        {
            if (newItem == null)
            {
                throw new ArgumentException("Value can not be null.", "item");
            }
            if ((newItem.navigator != null) && (newItem.navigator != this.navigator))
            {
                throw new ArgumentException("The NavigationItem object already belongs to another control.", "item");
            }
            string itemID = newItem.ItemID;
            if ((itemID == null) || (itemID == string.Empty) || (itemID == "None") || (itemID == "Auto"))
            {
                return -1;
            }
            NavigationItem item = (index >= 0) ? ((NavigationItem) this.itemList[index]) : null;
            if (item != newItem)
            {
                if (item != null)
                {
                    item.SetHighlightFlag(false);
                    item.navigator = null;
                }
                if (index < 0)
                {
                    index = this.itemList.Add3(newItem);
                }
                else
                {
                    this.itemList.SetItem(index, newItem);
                }
                this.AttachItem(newItem);
            }
            return index;
        }

        /// <summary>
        /// Uses exact string equality and returns the first match, or -1 when none is found.
        /// </summary>
        private int IndexOfItem(string itemId)
        {
            for (int i = 0; i < this.itemList.Count2; i++)
            {
                if (((NavigationItem) this.itemList[i]).ItemID == itemId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reserved IDs are created by EnsureItem first; any other missing ID is created through
        /// Add(string). For an ID that SetItemAt refuses to store, the returned item is new and not
        /// in the collection.
        /// </summary>
        public NavigationItem GetOrCreateItem(string itemId)
        {
            this.EnsureItem(itemId);
            int index = this.IndexOfItem(itemId);
            return (index >= 0) ? ((NavigationItem) this.itemList[index]) : this.Add(itemId);
        }

        public IEnumerator GetEnumerator()
        {
            return this.itemList.GetEnumerator();
        }

        /// <summary>
        /// No locking is done here; SyncRoot is the collection itself for callers who lock
        /// externally.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return this.itemList.Count2;
            }
        }

        /// <summary>
        /// Returns a new array on each call, so changing the array does not change the collection.
        /// </summary>
        protected NavigationItem[] GetItems()
        {
            NavigationItem[] array = new NavigationItem[this.itemList.Count2];
            this.itemList.CopyItemsTo(array, 0);
            return array;
        }

        public void CopyTo(Array array, int index)
        {
            this.GetItems().CopyTo(array, index);
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Detaches every item before the list is emptied, so none of them keeps a reference to
        /// this navigator.
        /// </summary>
        public void Clear()
        {
            foreach (NavigationItem item in this.itemList)
            {
                item.SetHighlightFlag(false);
                item.navigator = null;
            }
            this.itemList.ClearItems();
        }

        /// <summary>
        /// Removing an unknown ID is a no-op; a found item is detached before removal.
        /// </summary>
        public void Remove(string id)
        {
            int index = this.IndexOfItem(id);
            if (index >= 0)
            {
                NavigationItem item = (NavigationItem) this.itemList[index];
                item.SetHighlightFlag(false);
                item.navigator = null;
                this.itemList.RemoveItemAt(index);
            }
        }

        /// <summary>
        /// Builds the item through the subclass factory and appends it without checking for an
        /// existing item with the same ID.
        /// </summary>
        protected NavigationItem Add(string lookId)
        {
            NavigationItem item = this.CreateItem();
            item.ItemID = lookId;
            this.SetItemAt(item, -1);
            return item;
        }

        /// <summary>
        /// Looks up the item's ID first, so an item whose ID is already present replaces the old
        /// one at its position instead of adding a duplicate.
        /// </summary>
        public int Add(NavigationItem item)
        {
            return this.SetItemAt(item, this.IndexOfItem(item.ItemID));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public NavigationItem[] Items
        {
            get
            {
                NavigationItem[] array = new NavigationItem[this.itemList.Count2];
                this.itemList.CopyItemsTo(array, 0);
                return array;
            }
            // Clears everything, then adds in array order. When two elements share an ID, the
            // later one replaces the earlier one.
            set
            {
                this.Clear();
                NavigationItem[] itemArray = value;
                for (int i = 0; i < itemArray.Length; i++)
                {
                    this.Add(itemArray[i]);
                }
            }
        }

        /// <summary>
        /// These reserved-item properties create their item on first read, so reading one can grow
        /// the collection.
        /// </summary>
        protected NavigationItem DefaultItem
        {
            get
            {
                return this.GetOrCreateItem("_Default");
            }
        }

        protected NavigationItem SeparatorItem
        {
            get
            {
                return this.GetOrCreateItem("_Separator");
            }
        }

        protected NavigationItem TopLevelItem2
        {
            get
            {
                return this.GetOrCreateItem("_TopLevelItem");
            }
        }

        protected NavigationItem TopGroupItem
        {
            get
            {
                return this.GetOrCreateItem("_TopGroup");
            }
        }

        /// <summary>
        /// Raw positional access with no ID check; the setter below replaces through SetItemAt, so
        /// detach and attach still happen.
        /// </summary>
        protected object _GetAt(int index)
        {
            return this.itemList[index];
        }

        protected void _SetAt(int index, NavigationItem item)
        {
            this.SetItemAt(item, index);
        }

        /// <summary>
        /// Backing list that builds new items through the owner's factory, attaches added items,
        /// filters for empty items and orders reserved items first.
        /// </summary>
        private class ItemListAdapter : ManagedStateList, IFilter, IComparer
        {
            private LookItemCollection owner;

            public ItemListAdapter(LookItemCollection collection)
            {
                this.owner = collection;
            }

            protected override IPartProvider CreateItem(string typeName)
            {
                return this.owner.CreateItem();
            }

            /// <summary>
            /// An item whose ID is _Separator is always flagged as a separator when it is added.
            /// </summary>
            protected override void OnItemAdded(int index, IPartProvider part)
            {
                NavigationItem item = (NavigationItem) part;
                if (!item.IsSeparator && (item.ItemID == "_Separator"))
                {
                    item.IsSeparator = true;
                }
                this.owner.AttachItem(item);
            }

            public bool Matches(object value)
            {
                return ((IEditableNavigation) value).IsEmpty;
            }

            /// <summary>
            /// Reserved IDs rank by their position in the order string: _TopGroup 0, _TopLevelItem
            /// 10, _Separator 24, _Default 35. Two reserved items compare by that difference. Two
            /// ordinary items compare with string.Compare. When only one is reserved, it comes
            /// first. Example: x "_Default" (35) and y "Home" (-1) give -1 - 35 = -36, so x sorts
            /// first.
            /// </summary>
            public int Compare(object x, object y)
            {
                NavigationItem item = (NavigationItem) x;
                NavigationItem item2 = (NavigationItem) y;
                int num = "_TopGroup|_TopLevelItem|_Separator|_Default|".IndexOf(item.ItemID);
                int num2 = "_TopGroup|_TopLevelItem|_Separator|_Default|".IndexOf(item2.ItemID);
                if ((num < 0) && (num2 < 0))
                {
                    return string.Compare(item.ItemID, item2.ItemID);
                }
                if ((num >= 0) && (num2 >= 0))
                {
                    return (num - num2);
                }
                return (num2 - num);
            }
        }
    }
}
