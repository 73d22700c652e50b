/*
 * Defines a grid column edited through an HTML text input, password input or textarea whose markup
 * it writes itself. Its settings are kept in the column's state bag, each with a default: style in
 * slot 23 and max length, rows, mode and width in slots 25 to 28. CopyFrom copies every setting.
 * MergeStyle refuses to merge columns of different modes and otherwise fills an empty style.
 * RenderContent writes the opening tag, an id built from the grid's client ID and the column
 * index, an optional maxLength and the style, then closes the element to match the mode.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web;
using System.Web.UI.HtmlControls;
namespace VELTELIX.Web
{
    public class TextBoxColumn : GridColumn
    {
        public TextBoxColumn():base(App.Internal.Level2.Level4,true)
        {
        }
        #region TextBox-specific Properties

        [DefaultValue(0)]
        [Description("Gets or sets the maximum length allowed by the text box.")]
        public int TextBoxMaxLength
        {
            get
            {
                // The default 0 means no limit is written, since RenderContent emits maxLength
                // only when the value is not 0.
                return App.Internal.SerializableStateBag.GetInt(this.WriteBag(true),25,0);
            }
            set
            {
                this.WriteBag(false).SetInt(25,value,0);
            }
        }

        [DefaultValue(0)]
        [Description("Gets or sets the number of rows allowed with the textbox.")]
        public int TextBoxRows
        {
            get
            {
                // Rows are written only in MultiLine mode and only when greater than 0; the
                // default 0 writes no rows attribute.
                return App.Internal.SerializableStateBag.GetInt(this.WriteBag(true),26,0);
            }
            set
            {
                this.WriteBag(false).SetInt(26, value, 0);
            }
        }

        [DefaultValue(TextBoxMode.SingleLine)]
        [Description("Gets or sets the text box mode.")]
        public TextBoxMode TextBoxMode
        {
            get
            {
                // The mode is stored as its integer value; 0 is TextBoxMode.SingleLine, the
                // default.
                return (TextBoxMode)App.Internal.SerializableStateBag.GetInt(this.WriteBag(true),27,0);
            }
            set
            {
                this.WriteBag(false).SetInt(27, (int)value,0);
            }
        }

        [Description("Gets or sets the style of the text box.")]
        [Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ElementStyle TextBoxStyle
        {
            get
            {
                return App.Internal.StateNode.GetOrCreateElementStyle(this, this.WriteBag(true), 23);
            }
            set
            {
                TextBoxStyle.Assign(value);
            }
        }

        [DefaultValue(-1)]
        [Description("Gets or sets the width of the text box.")]
        public int TextBoxWidth
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(this.WriteBag(true),28,-1);
            }
            set
            {
                // Values below -1 are clamped to the default -1; setting -5 stores -1.
                if(value<-1)value=-1 ;
                this.WriteBag(false).SetInt(28, value,-1);
            }
        }

        #endregion

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            TextBoxColumn sourceColumn = (TextBoxColumn)source;
            this.TextBoxMaxLength = sourceColumn.TextBoxMaxLength;
            this.TextBoxMode = sourceColumn.TextBoxMode;
            this.TextBoxRows = sourceColumn.TextBoxRows;
            this.TextBoxWidth = sourceColumn.TextBoxWidth;
            // The style is copied into this column's own style object through Assign instead of
            // sharing the source's object.
            this.TextBoxStyle.Assign(sourceColumn.TextBoxStyle);
        }

        internal override bool MergeStyle(GridColumn other)
        {
            TextBoxColumn otherColumn = ((TextBoxColumn)other);
            // Columns of different modes cannot merge, and the early return comes before
            // base.MergeStyle, so this column is left unchanged.
            if (this.TextBoxMode != otherColumn.TextBoxMode) return false;
            base.MergeStyle(other);
            if (this.TextBoxStyle.IsEmpty) this.TextBoxStyle.Assign(otherColumn.TextBoxStyle);
            return true;
        }

        protected internal override void RenderContent(HtmlTextWriter writer)
        {
            bool isMultiLine = false;
            // SingleLine and Password open an input element, and MultiLine opens a textarea and
            // marks the element for an explicit closing tag.
            switch (this.TextBoxMode)
            {
                case TextBoxMode.SingleLine:
                    writer.Write("<input type=\"text\" ");
                    break;
                case TextBoxMode.Password:
                    writer.Write("<input type=\"password\" ");
                    break;
                case TextBoxMode.MultiLine:
                    isMultiLine = true;
                    writer.Write("<textarea ");
                    if (this.TextBoxRows > 0)
                        writer.Write("rows=\"{0}\" ", this.TextBoxRows);
                    break;
            }
            // With grid client ID "Grid1" and column index 2 the id is "Grid1_c2_edit_tb"; the
            // format string starts with a space to separate it from the opening tag.
            writer.Write(string.Format(" id=\"{0}_c{1}_edit_tb\"", this.Grid.ClientID, this.Index));
            if (this.TextBoxMaxLength != 0)
                writer.Write("maxLength=\"{0}\" ", this.TextBoxMaxLength);
            ((App.Internal.IStyledRenderer)this.Grid.GetLifecycle()).ApplyElementStyle(writer, this.TextBoxStyle);
            // A textarea needs an explicit closing tag, while input elements close themselves.
            if (isMultiLine)
                writer.Write("></textarea>");
            else
                writer.Write("/>");
        }
    }
}
