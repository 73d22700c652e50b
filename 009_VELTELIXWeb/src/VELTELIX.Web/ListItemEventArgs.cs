/*
 * Carries one ListBoxItem to handlers of an item-related event.
 */
using System;

namespace VELTELIX.Web
{
	public class ListItemEventArgs : EventArgs {
		private ListBoxItem _item;
		public ListItemEventArgs(ListBoxItem item) {
			_item = item;
		}
		public ListBoxItem Item{
			get{ return _item;}
		}
	}
}
