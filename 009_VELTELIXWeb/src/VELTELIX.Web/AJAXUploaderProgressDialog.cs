/*
 * Builds the upload progress dialog from a dialog base, hiding the inherited HTML content and
 * footer properties and supplying its own default content template. The template holds a progress
 * bar, a text placeholder and a Cancel button. The dialog keeps its one extra setting, the
 * progress text format, in a state node chained onto the base's node and returns that node from
 * GetPart. At render time it fills the placeholder with either the format text or an empty
 * client-side div.
 */
using System.Data;
using System.Xml.Serialization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using VELTELIX;
using App.Internal;


namespace VELTELIX.Web {
    [ParseChildren(true)]
    [PersistChildren(false)]
    [TypeConverter(typeof(BorderImagesConverter))]
    [ToolboxData("<{0}:AJAXUploaderProgressDialog runat=\"server\" Width=\"200px\" Height=\"150px\">\r\n\t<ContentTemplate>\r\n\t\t<p>&nbsp;</p>\r\n\t\t<eo:ProgressBar runat=\"server\" ControlSkinID=\"Windows_XP\" id=\"ProgressBar\"></eo:ProgressBar>\r\n\t\t<p>\r\n\t\t<asp:PlaceHolder runat=\"server\" id=\"ProgressTextPlaceHolder\"/>\r\n\t\t</p>\r\n\t\t<div style=\"text-align:center\">\r\n\t\t\t<asp:Button runat=\"server\" ID=\"CancelButton\" Text=\"Cancel\"></asp:Button>\r\n\t\t</div>\r\n\t</ContentTemplate>\r\n</{0}:AJAXUploaderProgressDialog>")]
    [Description("Represents a Dialog that contains a ProgressBar and is used to display AJAXUploader uploading progress.")]
    [ToolboxBitmap(typeof(AJAXUploaderProgressDialog), "AJAXUploaderProgressDialog.bmp")]
    public class AJAXUploaderProgressDialog : Dialog, INamingContainer {
        /// <summary>
        /// Created in the constructor on top of the base's part, so this node and the base state
        /// travel together through GetPart.
        /// </summary>
        PairedStateNode stateNode;

        SerializableStateBag GetStateBag() {
            return this.stateNode.State;
        }

        SerializableStateBag GetEnsuredStateBag() {
            return this.stateNode.EnsuredState;
        }

        /// <summary>
        /// Overrides the base's part so state saving and loading go through the chained node that
        /// also holds ProgressTextFormat.
        /// </summary>
        protected override PairedStateNode GetPart() {
            return this.stateNode;
        }

		///<summary>
		/// Initializes a new instance of the AJAXUploaderProgressDialog class.
		///</summary>
        public AJAXUploaderProgressDialog() {
            // base.GetPart() is called before this override can return anything, so the chain
            // wraps the base's own node rather than null.
            this.stateNode = new PairedStateNode(base.GetPart(), 0, 1);
        }

        /// <summary>
        /// Always reads as null and drops assignments, and is hidden from the property grid; the
        /// dialog body comes from the template instead.
        /// </summary>
        [Browsable(false)]
        public override string ContentHtml {
            get {
                return null;
            }
            set {
                // Do nothing
            }
        }

        /// <summary>
        /// Same as ContentHtml: the footer reads as null and ignores assignments.
        /// </summary>
        [Browsable(false)]
        public override string FooterHtml {
            get {
                return null;
            }
            set {
            }
        }

        ///<summary>
		/// Gets or sets the default progress text format.
        ///<para>
        /// By default, the ProgressTextFormat is "Uploading...{transferred} bytes of {total} bytes ({percentage}%) done.". You can also set the ProgressTextFormat to HTML to customize the layout.
        ///</para>
		///</summary>
        [DefaultValue("Uploading...{transferred} bytes of {total} bytes ({percentage}%) done.")]
        [Editor(typeof(TextDialogEditor), typeof(UITypeEditor))]
        public string ProgressTextFormat {
            get {
                // Reads slot 0 of the chained bag, passing the default format as the fallback, so
                // an unset value still yields the standard text.
                return SerializableStateBag.GetString(this.GetStateBag(), 0, "Uploading...{transferred} bytes of {total} bytes ({percentage}%) done.");
            }
            set {
                // Writing needs the ensured bag, which is created on first use, while reading
                // works on the possibly empty bag.
                this.GetEnsuredStateBag().SetString(0, value, "Uploading...{transferred} bytes of {total} bytes ({percentage}%) done.");
            }
        }

        /// <summary>
        /// Off and Default share the value 0, so the two names are interchangeable.
        /// </summary>
        enum ProgressDialogFlag : int {
            Off = 0,
            Default = 0,
            On = 1,
        }

        internal override string ResolveValue(string name) {
            // Only "ContentTemplate" has a built-in value, the same three parts as the toolbox
            // markup; every other name returns null.
            if (name == "ContentTemplate") {
                StringBuilder sb = new StringBuilder();
                sb.Append("\r\n\t\t<p>&nbsp;</p>\r\n\t\t<p>\r\n\t\t\t<eo:ProgressBar runat=\"server\" id=\"ProgressBar\" ControlSkinID=\"Windows_XP\" />\r\n\t\t</p>\r\n\t\t<p>&nbsp;\r\n\t\t</p>\r\n\t\t");
                sb.Append("\r\n\t\t<p>\r\n\t\t\t<asp:PlaceHolder runat=\"server\" id=\"ProgressTextPlaceHolder\">\r\n\t\t\tProgress Text Place Holder\r\n\t\t\t</asp:PlaceHolder>\r\n\t\t</p>\r\n\t\t<p>&nbsp;\r\n\t\t</p>");
                sb.Append("\r\n\t\t<div style=\"text-align:center\">\r\n\t\t\t<asp:Button runat=\"server\" id=\"CancelButton\" Text=\"Cancel\" />\r\n\t\t</div>");
                return sb.ToString();
            }
            return null;
        }

        protected override void OnRenderContent(System.Web.UI.Control container, HtmlTextWriter writer) {
            // Looked up by the ID used in the default template; a custom template without that ID
            // leaves the content unchanged.
            System.Web.UI.Control ctl = container.FindControl("ProgressTextPlaceHolder");
            if (ctl != null) {
                ctl.Controls.Clear();
                LiteralControl literalCtl = new LiteralControl();
                // Any earlier children are cleared first so repeated renders do not stack
                // literals.
                if (this.HasState()) {
                    literalCtl.Text = this.ProgressTextFormat;
                } else {
                    // Example: ClientID "Dlg1" renders an empty div with id "Dlg1_pt", which the
                    // page can locate by that id.
                    literalCtl.Text = string.Format("<div id=\"{0}_pt\"></div>", this.ClientID);
                }
                ctl.Controls.Add(literalCtl);
            }
        }
    }
}
