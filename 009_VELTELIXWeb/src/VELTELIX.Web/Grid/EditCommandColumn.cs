/*
 * Defines a grid column for edit commands, with three captions (edit, update and cancel) and a
 * button style kept in the column's state bag. The style is stored in slot 23 and the captions in
 * slots 25, 26 and 27, each falling back to its constant default. CopyFrom copies the style and
 * all three captions, MergeStyle fills an empty button style from another column, and RenderCell
 * renders the edit caption as a link through the base RenderLink.
 */
using System.Web.UI;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.WebControls;
namespace VELTELIX.Web
{
    public class EditCommandColumn : GridColumn
    {
        const string DefaultEditText = "Edit";
        const string DefaultUpdateText = "Update";
        const string DefaultCancelText = "Cancel";
        public EditCommandColumn():base(App.Internal.Level2.Level5,false)
        {
        }

        #region EditCommandColumn specific properties

        [Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets or sets the styles for the button.")]
        public ElementStyle ButtonStyle
        {
            get
            {
                // The style is created on first read, so callers such as MergeStyle can test
                // IsEmpty without a null check.
                return App.Internal.StateNode.GetOrCreateElementStyle(this, this.WriteBag(true), 23);
            }
            set
            {
                // Assign copies the given style's values into this column's own style object; the
                // object passed in is not stored.
                ButtonStyle.Assign(value);
            }
        }

        [DefaultValue(DefaultEditText)]
        [Description("Gets or sets the editing button text.")]
        public string EditText
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(this.WriteBag(true),25,DefaultEditText);
            }
            set
            {
                this.WriteBag(false).SetString(25, value, DefaultEditText);
            }
        }

        [DefaultValue(DefaultUpdateText)]
        [Description("Gets or set the update button text.")]
        public string UpdateText
        {
            get
            {
                // Slot 26 is separate from EditText's slot 25, so each caption keeps its own value
                // and default.
                return App.Internal.SerializableStateBag.GetString(this.WriteBag(true),26,DefaultUpdateText);
            }
            set
            {
                this.WriteBag(false).SetString(26, value, DefaultUpdateText);
            }
        }

        [DefaultValue(DefaultCancelText)]
        [Description("Gets or set the cancel button text.")]
        public string CancelText
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(this.WriteBag(true),27,DefaultCancelText);
            }
            set
            {
                this.WriteBag(false).SetString(27, value, DefaultCancelText);
            } 
        }

        #endregion

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            EditCommandColumn sourceColumn = (EditCommandColumn)source;
            // This goes through the setter, which writes into this column's own style through
            // Assign, so the two columns do not end up holding one style object.
            this.ButtonStyle = sourceColumn.ButtonStyle;
            this.EditText = sourceColumn.EditText;
            this.UpdateText = sourceColumn.UpdateText;
            this.CancelText = sourceColumn.CancelText;
        }

        internal override bool MergeStyle(GridColumn other)
        {
            EditCommandColumn otherColumn = ((EditCommandColumn)other);
            base.MergeStyle(other);
            // A non-empty style on this column is kept, and the method returns true whatever the
            // styles were.
            if (this.ButtonStyle.IsEmpty) this.ButtonStyle.Assign(otherColumn.ButtonStyle);

            return true;
        }

        protected internal override void RenderCell(HtmlTextWriter writer, GridItem item)
        {
            // Only the edit caption and its default are passed here; the update and cancel
            // captions do not take part in this call.
            this.RenderLink(item, writer, this.EditText, DefaultEditText, this.ButtonStyle);
        }
    }
}
