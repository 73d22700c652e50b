/*
 * Renders an editable label as an empty div that carries its value in a data attribute, with
 * header, stylesheet and footer output from a renderer taken from the control's state node.
 * Pre-render applies both element styles, validates that renderer and asks for postback data.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design.WebControls;

namespace VELTELIX.Web
{
    /// <summary>
    /// EditableLabel.
    /// </summary>
    [ParseChildren(true),
    PersistChildren(false),
    ToolboxData("<{0}:EditableLabel runat=\"server\"></{0}:EditableLabel>"),
    System.Drawing.ToolboxBitmap(typeof(EditableLabel), "EditableLabel.bmp"),
    DefaultProperty("Value"),
    ValidationProperty("Value"),
    DefaultEvent("Changed")]
    public partial class EditableLabel : WebControl, IPostBackDataHandler, App.Internal.IMessageSink
    {
        /// <summary>
        /// The state node is built under the base part before anything else runs, so GetRenderer
        /// and the style helpers have state to read.
        /// </summary>
        public EditableLabel() : base(HtmlTextWriterTag.Div, typeof(App.Internal.IFooterRenderer))
        {
            state = new EditableLabelState(this, base.GetPart());
            MarkStateChanged();
        }

        private App.Internal.IFooterRenderer GetRenderer()
        {
            return (App.Internal.IFooterRenderer)GetState();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            OnPrepareRender(false);

            for (int i = 0; i < styleIndexes.Length; i++)
                ApplyElementStyle(styleIndexes[i]);

            GetRenderer().Validate();

            // Registering makes ASP.NET call LoadPostData on every postback, even when no form
            // field matches this control.
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void RenderBody(HtmlTextWriter writer)
        {
            GetRenderer().RenderHeader(writer);
            RenderStyleSheet(writer);
            AddIdAttribute(writer);

            // Begin and end are written back to back, so the div has no content and the text
            // travels only in the attribute.
            RenderBeginTag(writer);
            RenderEndTag(writer);

            GetRenderer().Render(writer);
            FireUnload(writer);
        }

        /// <summary>The label's element carries its text for the client script (EditableLabel.js), which shows and edits it.</summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // A null Value becomes an empty string, so the attribute is always written.
            writer.AddAttribute("data-eo-value", Value ?? string.Empty);
        }

        protected override void RegisterClientState()
        {
            base.RegisterClientState();

            GetRenderer().ResetClientScript();
        }
    }
}
