using System;
using System.Collections;
using System.Web.UI.WebControls;

namespace VELTELIX.Web
{
    /// <summary>Members of the Grid the FileExplorer uses.</summary>
    public partial class Grid
    {
        private static readonly object InternalCommandKey = new object();
        private bool fullRowMode;

        /// <summary>Whether a click anywhere on a row selects the row (the FileExplorer's file list).</summary>
        public bool FullRowMode
        {
            get { return fullRowMode; }
            set { fullRowMode = value; }
        }

        /// <summary>Commands of the control that owns the grid (the FileExplorer: "update", "delete_gridview", ...).</summary>
        public event CommandEventHandler InternalCommand
        {
            add { Events.AddHandler(InternalCommandKey, value); }
            remove { Events.RemoveHandler(InternalCommandKey, value); }
        }

        /// <summary>Raises InternalCommand.</summary>
        internal void OnInternalCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)Events[InternalCommandKey];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>The column with the name, or null.</summary>
        public GridColumn FindColumn(string name)
        {
            int index = Columns.GetColumnIndex(name, false);
            return index < 0 ? null : Columns[index];
        }

        /// <summary>The items whose cell of the check box column is checked.</summary>
        public GridItem[] GetCheckedItems(CheckBoxColumn column)
        {
            ArrayList result = new ArrayList();
            int index = Columns.IndexOf(column);
            if (index >= 0)
            {
                foreach (GridItem item in Items)
                {
                    object value = item.Cells[index].Value;
                    if (value != null && Convert.ToBoolean(value))
                        result.Add(item);
                }
            }
            return (GridItem[])result.ToArray(typeof(GridItem));
        }
    }
}
