using System;
using System.Collections;
using System.Collections.Generic;

namespace VELTELIX.Web
{
	/// <summary>
    /// Represents a collection of <see cref="TabItem"/> objects.
	/// </summary>
    public class TabItemCollection : NavigationItemCollection
	{

        internal TabItemCollection(NavigationItem owner) : base(owner)
        {
        }
        internal override NavigationItem CreateItem()
        {
            return new TabItem();
        }
        #region Public API
        /// <summary>
        /// Gets the <see cref="TabItem"/> object in the collection
        /// at the specified index.
        /// </summary>
        public TabItem this[int index]
		{
			get 
			{
                return  (TabItem)((IList)this)[index];
			}
        }

		/// <summary>
		/// Inserts the specified item at the specified position.
		/// </summary>
		public void Insert(int index, TabItem value)
		{
			((IList)this).Insert(index, value);
		}


		
		/// <summary>
		/// Removes an item from the collection.
		/// </summary>
		public void Remove(TabItem value)
		{
			((IList)this).Remove(value);
		}
		/// <summary>
		/// Returns whether the collection contains the specified item.
		/// </summary>
		public bool Contains(TabItem value)
		{
			return ((IList)this).Contains(value);
		}
		/// <summary>
		/// Returns the index of the specified item in the collection.
		/// </summary>
		public int IndexOf(TabItem value)
		{
			return ((IList)this).IndexOf(value);
		}

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		public int Add(TabItem item)
		{
			return ((IList)this).Add(item);
		}
        /// <summary>
        /// Creates an item with the specified html, and adds it to
        /// the end of the collection.
        /// </summary>
        public TabItem Add(string itemHtml)
        {
            return (TabItem)this.AddItemWithId(itemHtml);
        }
        /// <summary>
        /// Creates an item with the specified html and look,
        /// and adds it to the end of the collection.
        /// </summary>
        public TabItem Add(string lookId, string itemHtml)
        {
            return (TabItem)this.AddItemWithLookAndId(lookId, itemHtml);
        }
        /// <summary>
        /// Creates an item with the specified html/look/left icon URL,
        /// and adds it to the end of the collection.
        /// </summary>
        public TabItem Add(string lookId, string itemHtml, string leftIconUrl)
        {
            TabItem it = Add(lookId, itemHtml);
            it.LeftIcon.Url = leftIconUrl;
            return it;
        }
        #endregion
    }

}
