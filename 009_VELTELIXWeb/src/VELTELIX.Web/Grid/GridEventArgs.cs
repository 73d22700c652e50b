using System;

namespace VELTELIX.Web
{
    /// <summary>Arguments of the Grid's item events (ItemChanged, ItemAdded, ItemDeleted).</summary>
    public class GridItemEventArgs : EventArgs
    {
        private GridItem item;

        public GridItemEventArgs(GridItem item)
        {
            this.item = item;
        }

        /// <summary>The item the event is about.</summary>
        public GridItem Item
        {
            get { return item; }
        }
    }

    /// <summary>Arguments of the Grid's ItemCommand event: the item and the command name of the clicked button.</summary>
    public class GridCommandEventArgs : GridItemEventArgs
    {
        private string commandName;

        public GridCommandEventArgs(GridItem item, string commandName)
            : base(item)
        {
            this.commandName = commandName;
        }

        public string CommandName
        {
            get { return commandName; }
        }
    }

    /// <summary>Arguments of the Grid's column events (ColumnSort).</summary>
    public class GridColumnEventArgs : EventArgs
    {
        private GridColumn column;

        public GridColumnEventArgs(GridColumn column)
        {
            this.column = column;
        }

        public GridColumn Column
        {
            get { return column; }
        }
    }
}
