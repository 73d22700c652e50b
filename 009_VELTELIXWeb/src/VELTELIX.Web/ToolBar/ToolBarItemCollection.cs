using System;
using System.Collections;

namespace VELTELIX.Web
{
    /// <summary>The items (or item templates) of a <see cref="ToolBar"/>.</summary>
    public class ToolBarItemCollection : CollectionBase
    {
        private ToolBar owner;

        internal ToolBarItemCollection(ToolBar owner)
        {
            this.owner = owner;
        }

        public ToolBarItem this[int index]
        {
            get { return (ToolBarItem)List[index]; }
        }

        public int Add(ToolBarItem item)
        {
            return List.Add(item);
        }
    }

    /// <summary>Data of the ToolBar.ItemClick event.</summary>
    public class ToolBarEventArgs : EventArgs
    {
        private ToolBarItem item;

        public ToolBarEventArgs(ToolBarItem item)
        {
            this.item = item;
        }

        /// <summary>The clicked item.</summary>
        public ToolBarItem Item
        {
            get { return item; }
        }
    }
}
