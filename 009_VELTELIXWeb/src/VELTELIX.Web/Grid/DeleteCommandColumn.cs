/*
 * Defines a grid column that renders a delete link in each cell, with its caption and button style
 * kept in the column's state bag. ButtonStyle is stored in slot 23 and DeleteText in slot 25,
 * which defaults to "Delete". CopyFrom copies both values, MergeStyle adopts the other column's
 * style only when this one's is empty, and RenderCell hands the caption, its default and the style
 * to the base RenderLink.
 */
using System.Web.UI;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.WebControls;

namespace VELTELIX.Web
{
    public class DeleteCommandColumn : GridColumn
    {
        const string DefaultDeleteText = "Delete";
        public DeleteCommandColumn():base(App.Internal.Level2.Level6,false)
        {
        }

        #region DeleteCommandColumn specific properties

        [Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ElementStyle ButtonStyle
        {
            get
            {
                // The getter creates the style on first read, so it does not return null; the
                // setter copies values into that instance through Assign instead of replacing it.
                return App.Internal.StateNode.GetOrCreateElementStyle(this, this.WriteBag(true), 23);
            }
            set
            {
                ButtonStyle.Assign(value);
            }
        }

        [DefaultValue(DefaultDeleteText)]
        [Description("Gets or sets the delete button text.")]
        public string DeleteText
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(this.WriteBag(true),25,DefaultDeleteText);
            }
            set
            {
                this.WriteBag(false).SetString(25, value, DefaultDeleteText);
            }
        }

        #endregion

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            DeleteCommandColumn sourceColumn = (DeleteCommandColumn)source;
            this.ButtonStyle.Assign(sourceColumn.ButtonStyle);
            this.DeleteText = sourceColumn.DeleteText;
        }

        internal override bool MergeStyle(GridColumn other)
        {
            DeleteCommandColumn otherColumn = ((DeleteCommandColumn)other);
            base.MergeStyle(other);
            // Only an empty style is filled; a style already set on this column wins over the
            // other column's.
            if (this.ButtonStyle.IsEmpty) this.ButtonStyle.Assign(otherColumn.ButtonStyle);
            
            return true;
        }

        protected internal override void RenderCell(HtmlTextWriter writer, GridItem item)
        {
            // RenderLink receives both the configured caption and the constant default.
            this.RenderLink(item, writer, this.DeleteText, DefaultDeleteText, this.ButtonStyle);
        }
    }
}
