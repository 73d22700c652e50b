using System;
using System.Web;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>Members the renderers of the tool bar, tool tip, containers and AJAX controls call.</summary>
    internal partial class WebControlAdapter
    {
        private const string PrerenderKey = "eo_RenderHookManager";

        /// <summary>Whether the control's client script is to be written (= PrepareRender).</summary>
        protected bool IsDesignerMode(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        /// <summary>Same as IsDesignerMode.</summary>
        protected bool NeedClientSide(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        /// <summary>Same as IsDesignerMode.</summary>
        protected bool ShouldRenderInline(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        /// <summary>Writes an element style's class and style attributes into the open tag of an item.</summary>
        protected void RenderINPUTTag(HtmlTextWriter writer, ElementStyle style, bool designMode)
        {
            WriteStyle(writer, style, true, null);
        }

        /// <summary>Renders a control as a plain web control: its tag around its children.</summary>
        internal static void RenderWebControl(System.Web.UI.WebControls.WebControl control, HtmlTextWriter writer, bool designMode)
        {
            control.RenderBeginTag(writer);
            IContainerControl container = control as IContainerControl;
            if (container != null)
                container.RenderContent(writer);
            else
                foreach (System.Web.UI.Control child in control.Controls)
                    child.RenderControl(writer);
            control.RenderEndTag(writer);
        }

        /// <summary>
        /// The page's output hook (callback responses, ASPXToPDF) for the current request's page, or null. It is
        /// made by <see cref="Prerender"/>: a callback control (or ASPXToPDF) registers with it at load.
        /// </summary>
        internal static RenderHookManager GetPrerenderHandler()
        {
            HttpContext context = HttpContext.Current;
            return context == null ? null : (RenderHookManager)context.Items[PrerenderKey];
        }

        /// <summary>The page's output hook, made on first use; registers the control with it.</summary>
        internal RenderHookManager Prerender
        {
            get
            {
                RenderHookManager manager = GetPrerenderHandler();
                if (manager == null && HttpContext.Current != null && HostControl.Page != null)
                {
                    manager = new RenderHookManager(HostControl.Page);
                    HttpContext.Current.Items[PrerenderKey] = manager;
                }
                if (manager != null)
                {
                    manager.RegisterControl(HostControl);
                    if (HostControl is ICallbackControl)
                        manager.GetRenderSettings(true);
                }
                return manager;
            }
        }

        /// <summary>Writes an element style (class and inline style, with an extra class) into an open tag.</summary>
        internal static void WriteStyleAttribute(HtmlTextWriter writer, ElementStyle style, bool designMode)
        {
            WriteStyle(writer, style, true, null);
        }

        internal static void WriteStyleAttribute(HtmlTextWriter writer, ElementStyle style, bool designMode, string extraStyle)
        {
            WriteStyle(writer, style, true, null);
        }

        internal static void WriteStyleAttribute(HtmlTextWriter writer, ElementStyle style, bool designMode, string extraStyle, string extraClass)
        {
            WriteStyle(writer, style, true, extraClass);
        }

        /// <summary>The text a renderer writes before its element (= GetId: nothing here).</summary>
        protected string mbly(bool runtime, bool withStyles)
        {
            return GetId();
        }

        private static readonly byte[] ticketKey = NewTicketKey();

        private static byte[] NewTicketKey()
        {
            byte[] key = new byte[32];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(key);
            return key;
        }

        /// <summary>A download ticket: the text, signed with this application's key (HMAC-SHA256), in URL-safe base64.</summary>
        internal static string EncryptTicket(string text)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
            byte[] mac;
            using (System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(ticketKey))
                mac = hmac.ComputeHash(data);
            byte[] all = new byte[mac.Length + data.Length];
            Buffer.BlockCopy(mac, 0, all, 0, mac.Length);
            Buffer.BlockCopy(data, 0, all, mac.Length, data.Length);
            return Convert.ToBase64String(all).Replace('+', '-').Replace('/', '_');
        }

        /// <summary>The text of a ticket made by EncryptTicket; throws when the ticket was not made here.</summary>
        internal static string DecryptTicket(string ticket)
        {
            byte[] all = Convert.FromBase64String(ticket.Replace('-', '+').Replace('_', '/'));
            if (all.Length < 32)
                throw new HttpException(403, "Invalid download ticket.");
            byte[] data = new byte[all.Length - 32];
            Buffer.BlockCopy(all, 32, data, 0, data.Length);
            byte[] mac;
            using (System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(ticketKey))
                mac = hmac.ComputeHash(data);
            int diff = 0;
            for (int i = 0; i < 32; i++)
                diff |= mac[i] ^ all[i];
            if (diff != 0)
                throw new HttpException(403, "Invalid download ticket.");
            return System.Text.Encoding.UTF8.GetString(data);
        }

        /// <summary>A file download ticket's file path and save-as name ("path|name").</summary>
        internal static void SplitTicket(string ticket, out string path, out string fileName)
        {
            string text = DecryptTicket(ticket);
            int bar = text.IndexOf('|');
            path = bar < 0 ? text : text.Substring(0, bar);
            fileName = bar < 0 || bar == text.Length - 1 ? null : text.Substring(bar + 1);
        }

        private static DynamicDownloadHandler downloadHandler;

        /// <summary>The download handler ("dl" virtual URL), registered on first use.</summary>
        internal static DynamicDownloadHandler DownloadHandler
        {
            get
            {
                lock (typeof(DynamicDownloadHandler))
                {
                    if (downloadHandler == null)
                        downloadHandler = new DynamicDownloadHandler(null);
                    return downloadHandler;
                }
            }
        }

        private static AjaxUploadHandler uploadHandler;

        /// <summary>The AJAXUploader's handler ("upload" virtual URL), registered on first use.</summary>
        internal static AjaxUploadHandler UploadHandler
        {
            get
            {
                lock (typeof(AjaxUploadHandler))
                {
                    if (uploadHandler == null)
                        uploadHandler = new AjaxUploadHandler();
                    return uploadHandler;
                }
            }
        }

        /// <summary>Same as IsDesignerMode (the Editor's and FileExplorer's renderers).</summary>
        protected bool RenderScriptIncludes(HtmlTextWriter writer)
        {
            return PrepareRender(writer);
        }

        /// <summary>The first style that is set, else the last one.</summary>
        protected static ElementStyle FirstNonEmptyStyle(ElementStyle[] styles)
        {
            foreach (ElementStyle style in styles)
            {
                if (style != null && !style.IsEmpty)
                    return style;
            }
            return styles[styles.Length - 1];
        }

        /// <summary>Writes an element style's class and style attributes into an open tag.</summary>
        internal static void WriteStyle(HtmlTextWriter writer, ElementStyle style, bool designMode)
        {
            WriteStyle(writer, style, true, null);
        }

        /// <summary>
        /// Writes the hidden field "{id}_hidden" carrying the control's value (IPostedValueSource), named UniqueID + "$value":
        /// a field named the UniqueID of a control that handles post back events (the Editor) would make the page raise
        /// that control's event instead of the one the post back is for.
        /// </summary>
        protected void RenderValueField(HtmlTextWriter writer)
        {
            IPostedValueSource source = HostControl as IPostedValueSource;
            string value = source == null ? string.Empty : source.GetPostedValue();
            writer.Write(string.Format("<input type=\"hidden\" id=\"{0}_hidden\" name=\"{1}$value\" value=\"{2}\" />",
                HostControl.ClientID, HostControl.UniqueID, HttpUtility.HtmlAttributeEncode(value)));
        }

        /// <summary>The value the control's hidden field (RenderValueField) posted back.</summary>
        protected string GetHiddenFieldValue()
        {
            HttpContext context = HttpContext.Current;
            return context == null ? null : context.Request.Form[HostControl.UniqueID + "$value"];
        }
    }
}
