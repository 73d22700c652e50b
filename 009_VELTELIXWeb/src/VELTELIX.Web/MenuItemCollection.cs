using System;
using System.ComponentModel.Design;

#pragma warning disable 1591

namespace VELTELIX.Web
{
	/// <summary>
	/// MenuItemCollection is a collection of MenuItem objects.  It is used by Items property on MenuItem and Menu object.
	/// </summary>
	public class MenuItemCollection:  NavigationItemCollection
	{
		internal MenuItemCollection(MenuItem owner) :base(owner)
		{	
		}
		
		internal override NavigationItem CreateItem()
		{
			return new MenuItem();
		}

		/// <summary>
		/// Gets the item by index.
		/// </summary>
		public new MenuItem this[int index]
		{
			get
			{
				return (MenuItem)((System.Collections.IList)this)[index];
			}
		}

		/// <summary>
		/// Inserts the given object at given index in the collection.
		/// </summary>
		public void Insert(int index, MenuItem value)
		{
			((System.Collections.IList)this).Insert(index, value);
		}

		/// <summary>
		/// Removes the given object from the collection.
		/// </summary>
		public void Remove(MenuItem value)
		{
			((System.Collections.IList)this).Remove(value);
		}

		/// <summary>
		/// Determines whether the given object is in the collection.
		/// </summary>
		public bool Contains(MenuItem value){
			return ((System.Collections.IList)this).Contains(value);
		}

		/// <summary>
		/// Returns the index of the given object in the collection, or -1 if the object is not in the collection.
		/// </summary>
		public int IndexOf(MenuItem value){
			return ((System.Collections.IList)this).IndexOf(value);
		}

		/// <summary>
		/// Adds the specified item to the end of this collection.
		/// </summary>
		public int Add(MenuItem item)
		{
			return ((System.Collections.IList)this).Add(item);
		}


		/// <summary>
		/// Adds a new MenuItem to this collection that displays the given html text.
		/// </summary>
		public MenuItem Add(string itemHtml)
		{
			return (MenuItem)AddItemWithId(itemHtml);
		}
		/// <summary>
		/// Adds a new MenuItem to this collection that uses the given look and displays the given html text.
		/// </summary>
		public MenuItem Add(string lookId, string itemHtml)
		{
			return (MenuItem)AddItemWithLookAndId(lookId, itemHtml);
		}

		/// <summary>
		/// Adds a new MenuItem to this collection that uses look defined by lookId,
		/// and displays given html text and left icon.  If the look referenced by
		/// lookId cannot be found, default look will be used.
		/// </summary>
		public MenuItem Add(string lookId, string itemHtml, string leftIconUrl)
		{
			MenuItem item=Add(lookId, itemHtml);
			item.LeftIcon.Url = leftIconUrl;
			return item;
		}
	}
}
