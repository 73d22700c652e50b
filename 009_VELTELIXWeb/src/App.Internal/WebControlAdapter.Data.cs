using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>
    /// The renderer helpers the data and input controls' renderers (Grid, Calendar, ListBox, ComboBox, ...) call:
    /// element styles written as class/style attributes, images, templates, the hidden field of a control and the
    /// script header call under its several names.
    /// </summary>
    internal partial class WebControlAdapter
    {
        /// <summary>The control's own begin/end tag writer (its IPanelControl side).</summary>
        protected IPanelControl ResourceHost
        {
            get { return (IPanelControl)host; }
        }

        /// <summary>The browser family the markup is written for (no quirks-mode browser here).</summary>
        internal StepKind Browser
        {
            get { return StepKind.None; }
        }

        /// <summary>The text style (color and font) of the control, for template text rendered at design time.</summary>
        protected string Styles
        {
            get { return ((IPanelControl)host).GetContent(); }
        }

        /// <summary>The script modules the control's define call waits for: none beyond the page's modules.</summary>
        protected string GetScriptBuffer()
        {
            return null;
        }

        /// <summary>Writes the page script header and, without a licence, the trial notice; returns the licence flag.</summary>
        protected bool RenderScriptFiles(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        protected bool PrepareScripts(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        protected bool NeedsInitDiv(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        protected bool mbki(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        protected bool WriteScriptTag(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        protected bool IsIESelector(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        /// <summary>Whether the request is an ASP.NET AJAX partial postback (an UpdatePanel refresh).</summary>
        protected static bool IsInAsyncPostBack()
        {
            HttpContext context = HttpContext.Current;
            return context != null && context.Request.Headers["X-MicrosoftAjax"] == "Delta=true";
        }

        /// <summary>Element styles are written inline (WriteStyle): no per-element style sheet to write.</summary>
        internal void RenderStyleSheetForElementIfNeeded(HtmlTextWriter writer, string clientId)
        {
        }

        /// <summary>Element styles are written inline (WriteStyle): no style sheet link script to write.</summary>
        internal void RenderScriptToLinkElementStyleSheetIfNeeded(HtmlTextWriter writer)
        {
        }

        /// <summary>Nothing is buffered between the script configuration and the render in this adapter.</summary>
        protected void ResetScripts()
        {
        }

        /// <summary>Links the control's external style sheet (its CssFile) into the page.</summary>
        protected void RenderCssFile(VELTELIX.Web.WebControl control, bool inline)
        {
            if (control == null || control.Page == null || !StringHelpers.IsNonEmpty(control.CssFile))
                return;
            string url = control.ResolveClientUrl(control.CssFile);
            string link = "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" />";
            StyleHelpers.RegisterStyleBlock(control.Page, "eo_css_" + url, link, inline, null);
        }

        /// <summary>Whether the control uses one of the given (built-in) skins.</summary>
        internal static bool HasSkinId(VELTELIX.Web.WebControl control, string[] builtInSkinIds)
        {
            string skinId = control.ControlSkinID;
            if (builtInSkinIds == null || !StringHelpers.IsNonEmpty(skinId))
                return false;
            return Array.IndexOf(builtInSkinIds, skinId) >= 0;
        }

        /// <summary>Resolves the style's background image (a built-in image name or a virtual path) to its URL; false when it has none.</summary>
        protected bool ResolveBackgroundImage(ElementStyle style)
        {
            if (style == null)
                return false;
            string image = style.BackgroundImage;
            if (!StringHelpers.IsNonEmpty(image))
                return false;
            style.InlineStyle.SetBackgroundImage(GetStyleName(image));
            return true;
        }

        /// <summary>Centers a style's background image and keeps it from repeating.</summary>
        internal static void ApplyCenteredStyle(ElementStyle style)
        {
            style.InlineStyle["background-position"] = "center center";
            style.InlineStyle["background-repeat"] = "no-repeat";
        }

        /// <summary>The style as the element gets it (the control's styles carry everything already).</summary>
        protected ElementStyle MergeStyles(ElementStyle style)
        {
            return style;
        }

        /// <summary>Writes the class and style attributes of an element style into an open tag.</summary>
        internal static void WriteStyle(HtmlTextWriter writer, ElementStyle style)
        {
            WriteStyle(writer, style, true, null);
        }

        internal static void WriteStyle(HtmlTextWriter writer, ElementStyle style, bool inline, string extraClass)
        {
            string cssClass = style == null ? null : style.CssClass;
            if (StringHelpers.IsNonEmpty(extraClass))
                cssClass = StringHelpers.IsNonEmpty(cssClass) ? cssClass + " " + extraClass : extraClass;
            if (StringHelpers.IsNonEmpty(cssClass))
                writer.Write(" class=\"" + HttpUtility.HtmlAttributeEncode(cssClass) + "\"");
            // the style's CSS with the values set for this rendering (ApplyBackgroundImage's image URL), if any
            string cssText = style == null ? null : style.CssText;
            if (StringHelpers.IsNonEmpty(cssText) && style.InlineStyle.HasImportant())
                cssText = style.InlineStyle.GetCssText();
            if (inline && StringHelpers.IsNonEmpty(cssText))
                writer.Write(" style=\"" + HttpUtility.HtmlAttributeEncode(cssText) + "\"");
        }

        internal static void RenderStyle(HtmlTextWriter writer, ElementStyle style)
        {
            WriteStyle(writer, style, true, null);
        }

        internal static void RenderStyle(HtmlTextWriter writer, ElementStyle style, bool inline)
        {
            WriteStyle(writer, style, inline, null);
        }

        internal static void WriteStyleAttribute(HtmlTextWriter writer, ElementStyle style)
        {
            WriteStyle(writer, style, true, null);
        }

        internal static void WriteClassAttribute(HtmlTextWriter writer, ElementStyle style)
        {
            WriteStyle(writer, style, false, null);
        }

        /// <summary>Writes an element style; at design time (notReal) inline, else as its class and style.</summary>
        protected void WriteElementStyleInCSS(HtmlTextWriter writer, ElementStyle style, bool designTime)
        {
            WriteStyle(writer, style, true, null);
        }

        /// <summary>CSS declarations of a border (inside an open style attribute).</summary>
        protected static void RenderBorder(HtmlTextWriter writer, Color color, Unit width, System.Web.UI.WebControls.BorderStyle style)
        {
            if (!color.IsEmpty)
                writer.Write("border-color:" + InlineStyle.ColorToString(color) + ";");
            if (!width.IsEmpty)
                writer.Write("border-width:" + width.ToString() + ";");
            if (style != System.Web.UI.WebControls.BorderStyle.NotSet)
                writer.Write("border-style:" + style.ToString().ToLowerInvariant() + ";");
        }

        /// <summary>A style attribute with the font settings of a control (nothing when none are set).</summary>
        protected static void RenderFont(HtmlTextWriter writer, System.Web.UI.WebControls.FontInfo font)
        {
            StringBuilder css = new StringBuilder();
            if (StringHelpers.IsNonEmpty(font.Name))
                css.Append("font-family:" + font.Name + ";");
            if (!font.Size.IsEmpty)
                css.Append("font-size:" + font.Size.ToString() + ";");
            if (font.Bold)
                css.Append("font-weight:bold;");
            if (font.Italic)
                css.Append("font-style:italic;");
            if (css.Length > 0)
                writer.Write(" style=\"" + css + "\"");
        }

        /// <summary>Opens a div with the given id and class; the caller writes its style and closes the tag.</summary>
        protected static void RenderDivBegin(HtmlTextWriter writer, string id, string cssClass, bool fullHeight, bool hideOverflow)
        {
            writer.Write("<div");
            if (StringHelpers.IsNonEmpty(id))
                writer.Write(" id=\"" + id + "\"");
            if (StringHelpers.IsNonEmpty(cssClass))
                writer.Write(" class=\"" + cssClass + "\"");
            if (fullHeight || hideOverflow)
                writer.Write(" eo_div=\"" + (fullHeight ? "h" : string.Empty) + (hideOverflow ? "o" : string.Empty) + "\"");
            writer.Write(" ");
        }

        /// <summary>Writes an image (a built-in image name or a URL).</summary>
        protected void RenderImage(bool fullRender, HtmlTextWriter writer, string url, int width, int height, string id)
        {
            if (!StringHelpers.IsNonEmpty(url))
                return;
            writer.Write("<img src=\"" + HttpUtility.HtmlAttributeEncode(GetStyleName(url)) + "\"");
            if (StringHelpers.IsNonEmpty(id))
                writer.Write(" id=\"" + id + "\"");
            if (width != int.MinValue && width > 0)
                writer.Write(" width=\"" + width + "\"");
            if (height != int.MinValue && height > 0)
                writer.Write(" height=\"" + height + "\"");
            writer.Write(" alt=\"\" style=\"border:0px\" />");
        }

        /// <summary>
        /// The hidden field the control's value posts back in: named by the UniqueID of a control that takes post data
        /// (MaskedEdit), else by UniqueID + "$value" - a field named by the UniqueID of a control that only handles
        /// postback events (Calendar, DatePicker) makes the page raise that control's event instead of the posted one.
        /// </summary>
        protected void RenderHiddenField(HtmlTextWriter writer)
        {
            IPostedValueSource source = host as IPostedValueSource;
            string value = source == null ? string.Empty : source.GetPostedValue();
            writer.Write(string.Format("<input type=\"hidden\" id=\"{0}_hidden\" name=\"{1}\" value=\"{2}\" />",
                host.ClientID, host is IPostBackDataHandler ? host.UniqueID : host.UniqueID + "$value", HttpUtility.HtmlAttributeEncode(value)));
        }

        /// <summary>The text of a client template, or the default text when the template is empty.</summary>
        internal static string GetTemplateText(ClientTemplate template, string defaultText)
        {
            if (template != null && StringHelpers.IsNonEmpty(template.Text))
                return template.Text;
            return defaultText;
        }

        /// <summary>Writes a client template (or the default text); false when there is nothing to write.</summary>
        protected bool RenderTemplate(HtmlTextWriter writer, bool fullRender, ClientTemplate template, string defaultText)
        {
            string text = GetTemplateText(template, defaultText);
            if (!StringHelpers.IsNonEmpty(text))
                return false;
            writer.Write(text);
            return true;
        }

        internal static System.Web.UI.Control CreateLiteral(string text)
        {
            return new LiteralControl(text);
        }

        internal static System.Web.UI.Control CreatePlaceHolder(string id)
        {
            PlaceHolder placeHolder = new PlaceHolder();
            placeHolder.ID = id;
            return placeHolder;
        }

        internal static System.Web.UI.Control CreateClientTemplate(ClientTemplate template)
        {
            return new LiteralControl(GetTemplateText(template, string.Empty));
        }


        internal static bool ScrollsVertically(VELTELIX.Web.ScrollBars scrollBars)
        {
            return scrollBars == VELTELIX.Web.ScrollBars.Vertical || scrollBars == VELTELIX.Web.ScrollBars.Both || scrollBars == VELTELIX.Web.ScrollBars.Auto;
        }

        internal static bool ScrollsHorizontally(VELTELIX.Web.ScrollBars scrollBars)
        {
            return scrollBars == VELTELIX.Web.ScrollBars.Horizontal || scrollBars == VELTELIX.Web.ScrollBars.Both || scrollBars == VELTELIX.Web.ScrollBars.Auto;
        }

        /// <summary>The HTML of each part of a grid pager (the client rebuilds the pager from them).</summary>
        internal string[] GetPagerPartsHtml(System.Web.UI.Control pager, bool designMode)
        {
            string[] parts = new string[pager.Controls.Count];
            for (int i = 0; i < parts.Length; i++)
            {
                StringWriter text = new StringWriter();
                HtmlTextWriter writer = new HtmlTextWriter(text);
                System.Web.UI.Control part = pager.Controls[i];
                if (part is LiteralControl)
                    writer.Write(((LiteralControl)part).Text);
                else if (part is PlaceHolder)
                    writer.Write(part.ID);
                else
                    part.RenderControl(writer);
                writer.Flush();
                parts[i] = text.ToString();
            }
            return parts;
        }
    }

    /// <summary>A control whose value posts back in the hidden field its renderer writes (RenderHiddenField).</summary>
    internal interface IPostedValueSource
    {
        string GetPostedValue();
    }
}
