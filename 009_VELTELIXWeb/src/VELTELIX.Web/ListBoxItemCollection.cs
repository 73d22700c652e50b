/*
 * Wraps a ListBox's item list, giving read access and, unless built read-only, Add, RemoveAt and
 * Clear that keep each item's owner and index in step with the list. Each change also calls the
 * ListBox to bind, remove or clear the matching item controls. Removal is refused while the
 * ListBox reports loaded items.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace VELTELIX.Web
{
	public sealed class ListBoxItemCollection : ICollection {
		ListBox _listBox;
		List<ListBoxItem> _items;
		bool _readonly;
		
		internal ListBoxItemCollection(ListBox listBox, List<ListBoxItem> items, bool readonl) {
			_listBox= listBox;
			_items= items;
			_readonly= readonl;
		}
		
		public void CopyTo(Array array, int index) {
			((ICollection)_items).CopyTo(array, index);
		}
		
		public int Count {
			get{ return _items.Count;}
		}
		
		public bool IsSynchronized {
			get{ return ((ICollection)_items).IsSynchronized;}
		}
		
		public object SyncRoot {
			get{ return ((ICollection)_items).SyncRoot;}
		}
		
		public IEnumerator GetEnumerator() {
			return(IEnumerator)_items.GetEnumerator();
		}
		
		public ListBoxItem this[int index]{
			get{ return _items[index];}
		}
		
		private void EnsureNotReadOnly() {
			if(_readonly) {
				throw new Exception("This collection is read only.");
			}
		}
		
		public void Add(ListBoxItem item) {
			EnsureNotReadOnly();
			item.Owner = this._listBox;
			// The new index is the count before adding, so with three items present the new item
			// gets index 3.
			item._itemIndex = _items.Count;
			item.ItemKind = System.Web.UI.WebControls.ListItemType.Item;
			_items.Add(item);
			_listBox.BindItem(item);
		}
		
		public void RemoveAt(int index) {
			EnsureNotReadOnly();
			if(_listBox.HasLoadedItems) {
				throw new Exception("You can not remove existing items while handling MoreItemsNeeded event.");
			}
			
			ListBoxItem item = this[index];
			_items.RemoveAt(index);
			_listBox.RemoveItemControl(item);
			// Renumber the items after the removed one so each index matches its position;
			// removing index 1 from four items renumbers the last two to 1 and 2.
			for(int i = index; i < _items.Count; i++) {
				_items[i]._itemIndex = i;
			}
		}
		
		public void Clear(){
			EnsureNotReadOnly();
			if(_listBox.HasLoadedItems) {
				throw new Exception("You can not remove existing items while handling MoreItemsNeeded event.");
			}
			
			_items.Clear();
			_listBox.ClearItemControls();
		}
	}
}
