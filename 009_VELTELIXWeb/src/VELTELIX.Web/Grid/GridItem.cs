/*
 * Represents one row of a Grid, kept as a shared object array in which slot 0 holds the key, slot
 * 1 the style set ID and slot 2 the deleted marker. Instances can only be built through the
 * internal constructor, because the public one always throws. Cells are exposed through a
 * collection that is created on first use.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
namespace VELTELIX.Web
{
    public class GridItem
    {
        internal Grid grid;
        internal object[] values;
        internal string[] styleSetIds;
        internal bool[] flags;
        /// <summary>
        /// Stays -1 only if an item is built without the internal constructor, which the public
        /// constructor prevents by throwing.
        /// </summary>
        internal int index=-1;
        private App.Internal.NamingContainerControl namingContainer;

        internal GridItem(Grid grid, int index, object[] values, string[] styleSetIds, App.Internal.NamingContainerControl namingContainer)
        {
            this.grid = grid;
            this.index = index;
            this.values=values;
            this.styleSetIds=styleSetIds;
            this.namingContainer=namingContainer;
        }

        public GridItem()
        {
            throw new Exception("Please use Grid.CreateItem to create a new GridItem object.");
        }

        [Browsable(false)]
        [Description("Returns the Grid controls that owns this item.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Grid Grid { get { return this.grid; } }

        [Browsable(false)]
        [Description("Returns the zero based index of this item.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Index { get { return this.index; } }

        [Browsable(false)]
        [Description("Gets or sets the key data for this item.")]
        public object Key
        {
            // Reads and writes the array directly, so a values array shorter than three slots
            // throws IndexOutOfRangeException.
            get { return values[0]; }
            set { values[0] = value; }
        }


        [Description("Gets or sets the style set ID for this item.")]
        public string StyleSetID
        {
            // A null slot returns null, while a non-string value makes the cast throw.
            get { return (string)values[1]; }
            set { values[1] = value; }
        }

        [Description("Gets or sets a value indicating whether this item has been deleted.")]
        public bool Deleted
        {
            // Any non-null value counts as deleted, not just the "1" written by the setter.
            get { return values[2]!=null ; }
            set { values[2] = value?"1":null; }
        }

        private GridCellCollection cells;

        /// <summary>
        /// Gets a collection of GridCell objects that represents the cells of this GridItem.
        /// </summary>
        [Description("Gets a collection of GridCell objects that represents the cells of this GridItem.")]
        public GridCellCollection Cells
        {
            get
            {
                // Built once and then reused for every later access.
                if (this.cells == null) this.cells = new GridCellCollection(this);
                return cells;
            }
        }
    }
}
