using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>
    /// Server-side renderer ("adapter") of a VELTELIX.Web control: the control forwards its life cycle
    /// (init, load, pre-render, render) to it. The base class registers the client script modules the
    /// control needs, writes the page-wide script header once, the licence flag of the control and,
    /// when the control runs without a licence, the trial notice. Renderers of the single controls derive
    /// from it (the DesignerServices engine picks the one named by the control, see DesignerServices.CreateRenderer).
    /// </summary>
    internal partial class WebControlAdapter : IStyledRenderer
    {
        /// <summary>Script module every client-side control uses (Init, see JSInit.cs).</summary>
        internal const string InitModuleId = "32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6";

        internal const string TrialNoticeText = "VELTELIX.Web Controls - Trial Version";

        private System.Web.UI.Control host;
        private ArrayList scriptFeatures;
        private string cssBlock;
        private bool headerRendered;
        private bool modulesRegistered;
        private bool? trialEligible;
        private bool scriptsConfigured;

        /// <summary>Gets the control this adapter renders.</summary>
        public System.Web.UI.Control HostControl
        {
            get { return host; }
        }

        /// <summary>Turns a client ID into a name usable in a script identifier.</summary>
        public static string SanitizeId(string clientId)
        {
            if (clientId == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(clientId.Length);
            foreach (char c in clientId)
                sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            return sb.ToString();
        }

        /// <summary>Adds a client script module (by the GUID JSInit.cs lists) the control needs.</summary>
        protected void AddScriptFeature(string moduleId)
        {
            if (scriptFeatures == null)
                scriptFeatures = new ArrayList();
            if (!scriptFeatures.Contains(moduleId))
                scriptFeatures.Add(moduleId);
        }

        /// <summary>Whether the control is inside an ASP.NET AJAX UpdatePanel (its scripts then go to a hidden field).</summary>
        public bool IsInsideUpdatePanel()
        {
            for (System.Web.UI.Control c = host == null ? null : host.Parent; c != null; c = c.Parent)
            {
                if (c.GetType().Name == "UpdatePanel")
                    return true;
            }
            return false;
        }

        /// <summary>Whether the control renders for a designer (its design-mode flag, see Control.UpdateDesignModeFlag).</summary>
        public bool IsDesignMode()
        {
            IContainerControl container = host as IContainerControl;
            return container != null && container.HasState();
        }

        /// <summary>Writes the pending generated CSS of the control (nothing pending in the base adapter).</summary>
        public virtual void FlushStyleBuilder()
        {
        }

        #region Licence

        /// <summary>
        /// Whether this control runs under the licence check: a control on a page served through the web
        /// (see App.Internal.LicenseChecker: not in design mode, not for the licence-exempt controls).
        /// </summary>
        protected bool TrialEligible
        {
            get
            {
                if (trialEligible == null)
                    trialEligible = DesignerServices.Licensing.NeedsLicense(host);
                return trialEligible.Value;
            }
        }

        /// <summary>Whether a licence covers this control; without one the control runs as a trial.</summary>
        protected bool IsLicenseValid
        {
            get { return !TrialEligible || DesignerServices.Licensing.IsLicensed(host); }
        }

        /// <summary>
        /// Writes what every control writes ahead of its markup: the page script header, the control's script
        /// modules and, for a control without a licence, the trial notice. Returns whether the control is licensed.
        /// </summary>
        protected bool PrepareRender(HtmlTextWriter writer)
        {
            bool licensed = IsLicenseValid;
            if (headerRendered)
                return licensed;
            headerRendered = true;
            if (host != null && host.Page != null)
            {
                RegisterScriptModules();
                ClientScripts.RenderScripts(host.Page, writer, true);
            }
            if (!licensed)
                RenderTrialNotice(writer);
            return licensed;
        }

        /// <summary>Registers the control's script modules with the page (before the form renders its script blocks).</summary>
        private void RegisterScriptModules()
        {
            if (modulesRegistered || host == null || host.Page == null)
                return;
            modulesRegistered = true;
            ClientScripts.EnsureEmitter();
            AddScriptFeature(InitModuleId);
            foreach (string moduleId in scriptFeatures)
                ClientScripts.RegisterControl(moduleId, host);
        }

        protected virtual void RenderTrialNotice(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "eo_trial_notice");
            writer.AddStyleAttribute("font-family", "Verdana");
            writer.AddStyleAttribute("font-size", "11px");
            writer.AddStyleAttribute("color", "#c00000");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.Write(HttpUtility.HtmlEncode(TrialNoticeText));
            writer.RenderEndTag();
        }

        #endregion

        #region IStyledRenderer

        public virtual void ApplyControl(System.Web.UI.Control control)
        {
            host = control;
        }

        public virtual void BeginRender()
        {
        }

        /// <summary>Load: on a postback, hands the control's entry of the posted client states to ApplyPostback.</summary>
        public virtual void EndRender()
        {
            ApplyPostedState();
        }

        private bool postedStateApplied;

        /// <summary>
        /// Applies the control's posted client state once: at load, or earlier when the control's own post data
        /// handling needs it (ListBox.LoadPostData runs before load).
        /// </summary>
        internal void ApplyPostedState()
        {
            if (postedStateApplied || host == null || host.Page == null || !host.Page.IsPostBack || host.Page.Request == null)
                return;
            postedStateApplied = true;
            StateEntry entry = FindPostedState(host.Page.Request.Form[PostedStatesField], host.ClientID);
            if (entry != null)
                ApplyPostback(entry);
        }

        /// <summary>Hidden field the client scripts post the control states in: a StateEntry whose children are named by client ID.</summary>
        internal const string PostedStatesField = "__eo_obj_states";

        internal static StateEntry FindPostedState(string posted, string clientId)
        {
            // the field holds the entry's bytes in base64 (as ObjectStateUtil.ParseState reads it): the length bytes
            // of the format would not survive a form post (line-break normalization, request validation)
            if (string.IsNullOrEmpty(posted))
                return null;
            byte[] bytes = Convert.FromBase64String(posted);
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)bytes[i];
            StateEntry root = StateEntry.Parse(new string(chars));
            if (root == null)
                return null;
            foreach (StateEntry child in root.Children)
            {
                if (child.Name == clientId)
                    return child;
            }
            return null;
        }

        /// <summary>Registers the script modules and style sheet of the control (once, at pre-render).</summary>
        protected virtual void ConfigureScripts()
        {
        }

        /// <summary>Applies the state the control's client script posted back.</summary>
        protected virtual void ApplyPostback(StateEntry entry)
        {
        }

        /// <summary>Whether the control's markup is rendered in full on the server (rather than built by its client script).</summary>
        internal virtual bool NeedsFullRender()
        {
            return true;
        }

        /// <summary>Pre-render: registers the control's script modules, then runs its client-state registration.</summary>
        public virtual void BindHandler(EventHandler handler, bool add)
        {
            if (!scriptsConfigured)
            {
                scriptsConfigured = true;
                ConfigureScripts();
            }
            RegisterScriptModules();
            if (handler != null)
                handler(host, EventArgs.Empty);
        }

        /// <summary>Switches the page to one combined script file (ScriptManager.CombineJSFiles).</summary>
        public virtual void ClearState()
        {
            ClientScripts.EnsureEmitter();
            ClientScripts.EnableCallbackMode();
        }

        public virtual void RenderHeader(HtmlTextWriter writer)
        {
            PrepareRender(writer);
        }

        public virtual void Prepare()
        {
        }

        public virtual string GetStyleName(string name, bool resolve)
        {
            if (!StringHelpers.IsNonEmpty(name))
                return name;
            // a pair of built-in images ("png,gif" names, Windows Vista borders): the PNG one (not a URL with a scheme)
            if (name.IndexOf(':') < 0)
                name = DesignerServices.StringResolver.GetLocalizedText(name, true);
            string resource = DesignerServices.StringResolver.ResolveText(host, name, true);
            if (resource != null)
                return resource;
            if (resolve && host != null && PathHelper.IsAppRelative(name))
                return host.ResolveClientUrl(name);
            return name;
        }

        public virtual string GetStyleName(string name, TypeEditContext context)
        {
            return GetStyleName(name, false);
        }

        public virtual string GetStyleName(string name, string defaultName, bool resolve)
        {
            return GetStyleName(StringHelpers.IsNonEmpty(name) ? name : defaultName, resolve);
        }

        public virtual string GetStyleName(string name)
        {
            return GetStyleName(name, true);
        }

        public virtual string GetStyleName(string name, string defaultName)
        {
            return GetStyleName(name, defaultName, true);
        }

        /// <summary>The URL of an image (a built-in image name or a path) as the page uses it.</summary>
        public virtual string GetClientScript(string name)
        {
            return GetStyleName(name, true);
        }

        /// <summary>Takes the control's CSS block (WebControl.CssBlock), written with the control's style sheet.</summary>
        public virtual void SetClientScript(string script)
        {
            cssBlock = script;
        }

        public virtual void ResetClientScript()
        {
            cssBlock = null;
        }

        public virtual void RenderBody(HtmlTextWriter writer)
        {
        }

        /// <summary>Writes the control's style sheet: its CSS block, into the page head when there is an eo head control.</summary>
        public virtual void RenderFooter(HtmlTextWriter writer)
        {
            if (!StringHelpers.IsNonEmpty(cssBlock))
                return;
            string css = cssBlock.TrimStart().StartsWith("<") ? cssBlock : "<style type=\"text/css\">" + cssBlock + "</style>";
            if (host == null || !HeadControl.RegisterStyle(host, host.ClientID, css))
                writer.Write(css);
        }

        public virtual void RenderContent(HtmlTextWriter writer)
        {
        }

        /// <summary>Opens the control's own element (its tag with the control's attributes) around the content a renderer writes.</summary>
        public virtual void RenderOptional(HtmlTextWriter writer, bool render)
        {
            ((IPanelControl)host).RenderHeader(writer);
        }

        /// <summary>Closes the control's own element opened by RenderOptional.</summary>
        public virtual void RenderAttributes(HtmlTextWriter writer)
        {
            ((IPanelControl)host).RenderFooter(writer);
        }

        /// <summary>Element styles are written inline where they apply (WriteStyle): nothing to register.</summary>
        public virtual void ApplyElementStyle(ElementStyle style, string name)
        {
        }

        public virtual void ApplyElementStyle(HtmlTextWriter writer, ElementStyle style)
        {
            WriteStyle(writer, style, true, null);
        }

        public virtual void ApplyElementStyle(HtmlTextWriter writer, ElementStyle style, bool inline)
        {
            WriteStyle(writer, style, true, null);
        }

        /// <summary>Pre-render check of the control's element styles: nothing to prepare (they are written inline).</summary>
        public virtual void Validate()
        {
        }

        public virtual void RenderScripts(HtmlTextWriter writer)
        {
            ClientScripts.EnsureEmitter();
            ClientScripts.RenderScripts(host.Page, writer, true);
        }

        public virtual bool HasContent()
        {
            return false;
        }

        public virtual string GetTagName()
        {
            throw new NotSupportedException("GetTagName is not implemented by this control's renderer.");
        }

        /// <summary>
        /// What a control's markup starts with ahead of its own content: the start of its image frame (the table
        /// BorderImagesTable builds from the control's BorderImages) when it has border images, else nothing.
        /// </summary>
        public virtual string GetId()
        {
            BorderImagesTable frame = GetFrame();
            return frame == null ? string.Empty : frame.Before;
        }

        /// <summary>What a control's markup ends with: the end of the image frame <see cref="GetId"/> started.</summary>
        public virtual string GetCssText()
        {
            BorderImagesTable frame = GetFrame();
            return frame == null ? string.Empty : frame.After;
        }

        private BorderImagesTable GetFrame()
        {
            VELTELIX.Web.WebControl control = host as VELTELIX.Web.WebControl;
            if (control == null || control.BorderImages.IsEmpty)
                return null;
            return new BorderImagesTable(this, control.BorderImages, false, false);
        }

        /// <summary>The client script that posts the control back with the given argument.</summary>
        public virtual string BuildScript(System.Web.UI.Control control, string name, string argument)
        {
            return control.Page.ClientScript.GetPostBackEventReference(control, argument);
        }

        /// <summary>
        /// The URL of a Downloader's dynamic download: a ticket "id&amp;type&amp;name&amp;key&amp;value..." for the download
        /// handler ("dl", DynamicDownloadHandler.SendDynamicContent). Without a type the handler waits for the
        /// content the Download event registers under the id.
        /// </summary>
        public virtual string BuildDownloadScript(Downloader downloader, Guid id, Type type, string name, NameValueCollection parameters)
        {
            StringBuilder data = new StringBuilder(id.ToString());
            data.Append('&').Append(type == null ? string.Empty : HttpUtility.UrlEncode(type.AssemblyQualifiedName));
            data.Append('&').Append(HttpUtility.UrlEncode(name ?? string.Empty));
            if (parameters != null)
            {
                foreach (string key in parameters)
                    data.Append('&').Append(HttpUtility.UrlEncode(key)).Append('&').Append(HttpUtility.UrlEncode(parameters[key]));
            }
            return DownloadHandler.CreateDynamicUrl(downloader, EncryptTicket(data.ToString()));
        }


        /// <summary>The text of a client template for the control's client script (the default text when the template is empty).</summary>
        public virtual string BuildTemplateScript(ClientTemplate template, string name)
        {
            return GetTemplateText(template, name);
        }

        /// <summary>A callback control the control adds to itself (e.g. the Captcha's image refresh).</summary>
        public virtual Callback CreateCallback()
        {
            return new ActionCallback();
        }

        public virtual string GetDisplayText(bool encode)
        {
            throw new NotSupportedException("GetDisplayText is not implemented by this control's renderer.");
        }

        public virtual bool IsRendered(System.Web.UI.WebControls.WebControl control)
        {
            throw new NotSupportedException("IsRendered is not implemented by this control's renderer.");
        }

        public virtual void Reset()
        {
            headerRendered = false;
            modulesRegistered = false;
            trialEligible = null;
            scriptsConfigured = false;
        }

        /// <summary>Reads a field of a data item (data binding).</summary>
        public virtual object ReadValue(object source, string name)
        {
            if (source == null || !StringHelpers.IsNonEmpty(name))
                return null;
            return DataBinder.Eval(source, name);
        }

        #endregion
    }
}
