/*
 * Holds one shared preview state, a host directory and a control to preview, and turns that
 * control into HTML for a designer preview. GetInstance creates the single instance on first use,
 * and the private constructor stores it in the static field. The static HostDirectory and
 * PreviewControl properties read and write through that field, so GetInstance must run before
 * either is touched. GetPreviewHtml renders the stored control through RenderPreview, which copies
 * it through the active render host, writes markup into that host's output writer and returns the
 * accumulated text. CreateScope and ApplyScope create and configure PreviewHost objects for a
 * Windows Forms owner.
 */
namespace Borders.Internal
{
    using VELTELIX.Web;
    using System;
    using System.ComponentModel.Design;
    using System.Web;
    using System.Web.UI;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    internal class PreviewService : HostServiceBase
    {
        /// <summary>
        /// Set only by the constructor; every static property dereferences it, so using them before
        /// GetInstance has run throws NullReferenceException.
        /// </summary>
        private static PreviewService instance;
        private string hostDirectory;
        private System.Web.UI.Control previewControl;

        private PreviewService()
        {
            // Registering here is what lets GetInstance discard the result of its new expression
            // and still return the object.
            instance = this;
        }

        public static PreviewService GetInstance()
        {
            // Later calls skip construction and return the same object.
            if (instance == null)
            {
                new PreviewService();
            }
            return instance;
        }

        /// <summary>
        /// Renders a copy rather than source itself, so giving it the ID "preview" leaves the
        /// designed control unchanged. With fullPage false only the control's markup is written;
        /// with true it is wrapped in an XHTML page with style sheets, an optional template, script
        /// variables and a description box. Any exception escaping the outer try returns null,
        /// while errors thrown by RenderControl itself are written into the output instead.
        /// </summary>
        private static string RenderPreview(System.Web.UI.Control source, bool fullPage)
        {
            try
            {
                System.Web.UI.Control control = App.Internal.DesignerServices.ActiveRenderHost.CreatePreviewCopy(source);
                control.ID = "preview";
                if (source is ControlBase)
                {
                    ControlBase sourceBase = (ControlBase) source;
                    if (control is ControlBase)
                    {
                        ControlBase previewBase = (ControlBase) control;
                        // Copies the source's design settings value onto the copy, so the preview
                        // uses the same settings.
                        DesignSettings settings = sourceBase.Options;
                        ((DesignSettings) previewBase.Options).Value = settings.Value;
                    }
                }
                // The writer belongs to the host's output context, and the method returns whatever
                // that context has accumulated.
                PreviewRenderContext renderContext = App.Internal.DesignerServices.ActiveRenderHost.Output;
                HtmlTextWriter writer = renderContext.HtmlWriter;
                string s = null;
                if (fullPage)
                {
                    DesignOptions options = null;
                    if (source is ControlBase)
                    {
                        options = ((ControlBase) source).Options;
                    }
                    writer.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                    writer.Write("<HTML><HEAD><style type=\"text/css\">");
                    foreach (string item in StyleSheets.GetStyleSheets())
                    {
                        writer.WriteLine(item);
                    }
                    writer.Write("</style></HEAD><BODY leftMargin=5 topMargin=5 rightMargin=5 bottomMargin=5 charset='unicode' style='font-size: 11px;font-family: Verdana;'>");
                    if (options.HTML != null)
                    {
                        // "%CONTROL%" splits the template: text before it is written ahead of the
                        // control, and the rest is held in s for after it. For "<b>%CONTROL%</b>",
                        // "<b>" comes first and "</b>" follows the control; with no marker, none
                        // of the template is written.
                        int index = options.HTML.IndexOf("%CONTROL%");
                        if (index >= 0)
                        {
                            writer.Write(options.HTML.Substring(0, index));
                            s = options.HTML.Substring(index + "%CONTROL%".Length);
                        }
                    }
                    writer.Write("<div id=\"eo_root\"></div>");
                    writer.Write("<script language='javascript' type='text/javascript'>");
                    App.Internal.ScriptLibrary.WriteNamespaceInit(writer);
                    writer.Write("var _eo_preview_mode = 1;");
                    if (options != null)
                    {
                        if (!options.BackColor.IsEmpty)
                        {
                            writer.Write(string.Format("var _eo_preview_BackColor = '{0}';", VELTELIX.Web.InlineStyle.ColorToString(options.BackColor)));
                        }
                        else
                        {
                            writer.Write("var _eo_preview_BackColor = null;");
                        }
                        // int.MinValue marks an unset position and becomes a JavaScript null; any
                        // other value, for example 12, is written as the string '12'.
                        if (options.Left != -2147483648)
                        {
                            writer.Write(string.Format("var _eo_preview_Left = '{0}';", options.Left));
                        }
                        else
                        {
                            writer.Write("var _eo_preview_Left = null;");
                        }
                        if (options.Top != -2147483648)
                        {
                            writer.Write(string.Format("var _eo_preview_Top = '{0}';", options.Top));
                        }
                        else
                        {
                            writer.Write("var _eo_preview_Top = null;");
                        }
                    }
                    writer.Write("</script>");
                    if (options != null)
                    {
                        if (options.Description != null)
                        {
                            // Shown in a bordered box above the control's markup.
                            writer.Write(string.Format("<div style='BORDER: gray 1px solid; FONT-SIZE: 13px; FONT-FAMILY: verdana; BACKGROUND-COLOR: cornsilk;margin-bottom:10px;padding:3px'>{0}</div>", options.Description));
                        }
                    }
                }
                try
                {
                    // A rendering failure doesn't end the page. Its message is HTML-encoded into
                    // the output, the trailing template text is skipped, and the closing tags are
                    // still written.
                    control.RenderControl(writer);
                    if (s != null)
                    {
                        writer.Write(s);
                    }
                }
                catch (Exception exception1)
                {
                    writer.Write(HttpUtility.HtmlEncode(exception1.Message));
                }
                if (fullPage)
                {
                    writer.Write("</BODY></HTML>");
                }
                // Flushing first makes buffered output reach the context before WrittenText is
                // read.
                writer.Flush();
                return renderContext.WrittenText;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal string GetPreviewHtml()
        {
            if (PreviewControl == null)
            {
                return "<html><body>No Data</body></html>";
            }
            // Passes false, so only the control fragment is returned, not a full page.
            return RenderPreview(PreviewControl, false);
        }

        public override IDisposable CreateScope(System.Windows.Forms.Control owner)
        {
            return new PreviewHost(owner);
        }

        /// <summary>
        /// The cast means only scopes created by CreateScope are accepted.
        /// </summary>
        public override void ApplyScope(IDisposable scope, WebControl control, object value, string rootPath)
        {
            ((PreviewHost) scope).Attach(control, value, rootPath);
        }

        public static string HostDirectory
        {
            get
            {
                return instance.hostDirectory;
            }
            set
            {
                instance.hostDirectory = value;
            }
        }

        public static System.Web.UI.Control PreviewControl
        {
            get
            {
                return instance.previewControl;
            }
            set
            {
                instance.previewControl = value;
            }
        }

        /// <summary>
        /// A fixed constant that doesn't depend on the instance or any state.
        /// </summary>
        public static string PreviewUrl
        {
            get
            {
                return "eoprv://localhost/main.html";
            }
        }
    }
}
