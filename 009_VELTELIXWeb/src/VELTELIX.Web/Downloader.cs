/*
 * Provides a modal message-box control with its button description, and a download control with
 * its event arguments and a base class for content generated at request time. Downloader keeps
 * every setting in numbered slots of one state node. On postback it parses the argument, raises
 * Download, takes any dynamic URL the handler produced, fills the direct-link label and hides the
 * trigger button. WriteClientState then puts resolved client IDs, the frame id and the final URL
 * into the same slots before Render writes a container div and an optional hidden iframe.
 * DynamicDownloadContent subclasses are handed the response through Render; Reset then calls
 * GenerateContent, writes headers on the first Write and ends the response, so Render must run
 * before Reset.
 */
namespace VELTELIX.Web
{
   #region VELTELIX.Web.MsgBox
    [System.Drawing.ToolboxBitmap(typeof(VELTELIX.Web.MsgBox),"MsgBox.bmp")]
    [System.ComponentModel.Designer(typeof(App.Internal.MsgBoxDesigner))]
    [System.ComponentModel.Description("Displays a modal message box.")]
    public class MsgBox : VELTELIX.Web.Dialog , System.Web.UI.IPostBackEventHandler
    {
        /// <summary>
        /// Backing delegate for ButtonClick; stays null until a handler is added, and
        /// RaisePostBackEvent checks for that before invoking it.
        /// </summary>
        private System.Web.UI.WebControls.CommandEventHandler buttonClick;

        public  MsgBox() { }
        /// <summary>
        /// The MsgBox properties are aliases over inherited Dialog members; this one reads and
        /// writes ButtonType directly.
        /// </summary>
        [System.ComponentModel.DefaultValue(VELTELIX.Web.MsgBoxButtonType.PushButton)]
        public VELTELIX.Web.MsgBoxButtonType MsgBoxButtonType { get { return ButtonType; } set { ButtonType = value; } }
        /// <summary>
        /// The getter hands out the inherited BackdropStyle object itself; the setter calls Assign
        /// on that object instead of replacing the reference. The text, button and hover style
        /// properties below follow the same pattern over BodyStyle, ButtonStyle and
        /// ButtonStyleDisabled.
        /// </summary>
        [System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.ComponentModel.NotifyParentProperty(true)]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.Repaint)]
        [System.ComponentModel.Editor(typeof(App.Internal.StyleEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Gets or sets the style of the message box icon.")]
        public VELTELIX.Web.ElementStyle MsgBoxIconStyle { get { return BackdropStyle; } set { BackdropStyle.Assign(value); } }
        [System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.ComponentModel.NotifyParentProperty(true)]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.Repaint)]
        [System.ComponentModel.Editor(typeof(App.Internal.StyleEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Gets or sets the style of the message box text.")]
        public VELTELIX.Web.ElementStyle MsgBoxTextStyle { get { return BodyStyle; } set { BodyStyle.Assign(value); } }
        [System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.ComponentModel.NotifyParentProperty(true)]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.Repaint)]
        [System.ComponentModel.Editor(typeof(App.Internal.StyleEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Gets or sets the style of the message box buttons.")]
        public VELTELIX.Web.ElementStyle MsgBoxButtonStyle { get { return ButtonStyle; } set { ButtonStyle.Assign(value); } }
        [System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.ComponentModel.NotifyParentProperty(true)]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.Repaint)]
        [System.ComponentModel.Editor(typeof(App.Internal.StyleEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Gets or sets the style of the message box buttons when mouse hovers over the button.")]
        public VELTELIX.Web.ElementStyle MsgBoxButtonHoverStyle { get { return ButtonStyleDisabled; } set { ButtonStyleDisabled.Assign(value); } }
        /// <summary>
        /// Stored in the inherited ContentPadding member; the designer default is 5.
        /// </summary>
        [System.ComponentModel.DefaultValue(5)]
        [System.ComponentModel.Description("Gets or sets the spacing in pixel between message box buttons.")]
        public int MsgBoxButtonSpacing { get { return ContentPadding; } set { ContentPadding = value; } }
        /// <summary>
        /// Packs the arguments into a MessageBoxSpec for SetMsgBoxButtons, then sets InitialState
        /// to Visible. Because buttons is a params array, a call with no buttons passes an empty
        /// array.
        /// </summary>
        public void Show(string title, string message, string icon, params VELTELIX.Web.MsgBoxButton[] buttons)
        {
            SetMsgBoxButtons(new App.Internal.MessageBoxSpec(title, message, icon, buttons));
            InitialState = DialogState.Visible;
        }
        public event System.Web.UI.WebControls.CommandEventHandler ButtonClick { add { buttonClick += value; } remove { buttonClick -= value; } }
        /// <summary>
        /// The postback argument becomes the CommandName of the CommandEventArgs, and
        /// CommandArgument is null. With no ButtonClick handler attached, the postback does
        /// nothing.
        /// </summary>
        void System.Web.UI.IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (buttonClick != null)
                buttonClick(this, new System.Web.UI.WebControls.CommandEventArgs(eventArgument, null));
        }
    }
    #endregion VELTELIX.Web.MsgBox
    #region VELTELIX.Web.MsgBoxButton
    /// <summary>
    /// Holds the text, client-side handler name and command name of one message-box button. The
    /// shorter constructors chain to the full one, leaving the omitted values null.
    /// </summary>
    public class MsgBoxButton
    {
        private string text;
        private string clientSideHandler;
        private string commandName;

        public MsgBoxButton(string text) : this(text, null, null) { }
        public MsgBoxButton(string text, string clientSideHandler) : this(text, clientSideHandler, null) { }
        public MsgBoxButton(string text, string clientSideHandler, string commandName)
        {
            this.text = text;
            this.clientSideHandler = clientSideHandler;
            this.commandName = commandName;
        }
        public string Text { get { return text; } set { text = value; } }
        public string ClientSideHandler { get { return clientSideHandler; } set { clientSideHandler = value; } }
        public string CommandName { get { return commandName; } set { commandName = value; } }
    }
    #endregion VELTELIX.Web.MsgBoxButton
   #region VELTELIX.Web.Downloader
    [System.Web.UI.ToolboxData("<{0}:Downloader runat=\"server\" ></{0}:Downloader>")]
    [System.Drawing.ToolboxBitmap(typeof(VELTELIX.Web.Floater),"Downloader.bmp")]
    [System.ComponentModel.Description("VELTELIX.Web Downloader offers a fast and convenient way to add download functionalities.")]
    [System.ComponentModel.DefaultEvent("Download")]
    public class Downloader : VELTELIX.Web.Control , System.Web.UI.IPostBackEventHandler
    {
        /// <summary>
        /// The {0} placeholder receives the download URL. This constant is both the getter fallback
        /// and the SetString default of DirectLinkLabelFormat, and it must stay identical to the
        /// DefaultValue attribute on that property.
        /// </summary>
        internal const string DefaultDirectLinkFormat = "Your download should start shortly. If it does not start automatically, click <a href=\"{0}\">here</a> to start download manually.";

        /// <summary>
        /// State node holding all settings. The constructor sizes it for the range FilePathSlot
        /// (-4) to ReservedSlot (10), and every property and client-state write indexes it through
        /// SettingSlot.
        /// </summary>
        private App.Internal.PairedStateNode parts;
        /// <summary>
        /// Starts as None. RaisePostBackEvent can set Direct, and WriteClientState sets Frame when
        /// no Download handler is attached; Render chooses the iframe source from it.
        /// </summary>
        private DeliveryMode deliveryMode;
        /// <summary>
        /// Assigned only in WriteClientState when the mode is Frame, and used by Render as the
        /// iframe id.
        /// </summary>
        private string frameId;
        /// <summary>
        /// Set only after a Download handler has run during the postback. WriteClientState combines
        /// it with an empty dynamicUrl to set DynamicFlagSlot.
        /// </summary>
        private bool downloadHandled;
        /// <summary>
        /// URL produced by a Download handler through DownloadEventArgs.DynamicDownload. It takes
        /// first priority in GetDownloadUrl.
        /// </summary>
        private string dynamicUrl;
        private VELTELIX.Web.DownloadEventHandler download;

        /// <summary>
        /// Getters read through parts.State; setters use parts.EnsuredState from StateForWrite.
        /// </summary>
        private App.Internal.SerializableStateBag StateForRead()
        {
            return parts.State;
        }

        private App.Internal.SerializableStateBag StateForWrite()
        {
            return parts.EnsuredState;
        }

        /// <summary>
        /// Overrides the base accessor so base-class state handling works on this control's own
        /// node, not the one the base created.
        /// </summary>
        protected override App.Internal.PairedStateNode GetPart()
        {
            return parts;
        }

        public  Downloader() : base(typeof(App.Internal.DownloaderRenderer))
        {
            // The node is chained to the base part. The slot bounds come from SettingSlot, so
            // adding a slot outside -4..10 means widening these arguments.
            parts = new App.Internal.PairedStateNode(base.GetPart(), (int)SettingSlot.FilePathSlot, (int)SettingSlot.ReservedSlot);
            MarkViewStateChanged();
        }
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Gets or sets whether the contents to be downloaded is generated dynamically.")]
        public bool DynamicContent
        {
            // Booleans are stored as integers. For example, setting true writes 1, and an unset
            // slot reads as the default 0, which gives false.
            get { return App.Internal.SerializableStateBag.GetInt(StateForRead(), (int)SettingSlot.DynamicContentSlot, 0) != 0; }
            set { StateForWrite().SetInt((int)SettingSlot.DynamicContentSlot, value ? 1 : 0, 0); }
        }
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Gets or sets the ID of the button control that triggers the download.")]
        [System.ComponentModel.Editor(typeof(VELTELIX.Web.Downloader.DownloadButtonIdProvider), typeof(System.Drawing.Design.UITypeEditor))]
        public string DownloadButtonID
        {
            get { return App.Internal.SerializableStateBag.GetString(StateForRead(), (int)SettingSlot.ButtonIdSlot); }
            set { StateForWrite()[(int)SettingSlot.ButtonIdSlot] = value; }
        }
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Gets or sets a value indicating whether the Downloader automatically hides the download button after user has clicked it.")]
        public bool AutoHideDownloadButton
        {
            // The default passed here is 1, so an unset slot reads as true, matching the
            // DefaultValue attribute.
            get { return App.Internal.SerializableStateBag.GetInt(StateForRead(), (int)SettingSlot.AutoHideSlot, 1) != 0; }
            set { StateForWrite().SetInt((int)SettingSlot.AutoHideSlot, value ? 1 : 0, 1); }
        }
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Gets or sets the URL of the file to be downloaded.")]
        public string Url
        {
            get { return App.Internal.SerializableStateBag.GetString(StateForRead(), (int)SettingSlot.UrlSlot); }
            set { StateForWrite()[(int)SettingSlot.UrlSlot] = value; }
        }
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Gets or sets the full path of the file to be downloaded.")]
        public string FilePath
        {
            get { return App.Internal.SerializableStateBag.GetString(StateForRead(), (int)SettingSlot.FilePathSlot); }
            set { StateForWrite()[(int)SettingSlot.FilePathSlot] = value; }
        }
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Gets or sets the default file name for the download.")]
        public string SaveAsFileName
        {
            get { return App.Internal.SerializableStateBag.GetString(StateForRead(), (int)SettingSlot.SaveAsSlot); }
            set { StateForWrite()[(int)SettingSlot.SaveAsSlot] = value; }
        }
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Gets or sets the ID of the Label control used to display a direct download link.")]
        [System.ComponentModel.Editor(typeof(VELTELIX.Web.Downloader.DirectLinkLabelIdProvider), typeof(System.Drawing.Design.UITypeEditor))]
        public string DirectLinkLabelID
        {
            get { return App.Internal.SerializableStateBag.GetString(StateForRead(), (int)SettingSlot.LabelIdSlot); }
            set { StateForWrite()[(int)SettingSlot.LabelIdSlot] = value; }
        }
        [System.ComponentModel.DefaultValue("Your download should start shortly. If it does not start automatically, click <a href=\"{0}\">here</a> to start download manually.")]
        [System.ComponentModel.Description("Gets or sets the format string used to format the Label control specified by DirectLinkLabelID.")]
        public string DirectLinkLabelFormat
        {
            // When nothing is stored, DefaultDirectLinkFormat is returned.
            get { return App.Internal.SerializableStateBag.GetString(StateForRead(), (int)SettingSlot.LabelFormatSlot, DefaultDirectLinkFormat); }
            set { StateForWrite().SetString((int)SettingSlot.LabelFormatSlot, value, DefaultDirectLinkFormat); }
        }
        [System.ComponentModel.Description("Gets or sets a value indicating whether validation is performed when the progress bar triggers RunTask event.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool CausesValidation
        {
            // Same 0/1 encoding as AutoHideDownloadButton, with a default of 1.
            get { return App.Internal.SerializableStateBag.GetInt(StateForRead(), (int)SettingSlot.ValidationSlot, 1) != 0; }
            set { StateForWrite().SetInt((int)SettingSlot.ValidationSlot, value ? 1 : 0, 1); }
        }
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Gets or sets the name of the client side JavaScript function to be called when user starts a download.")]
        public string ClientSideOnDownload
        {
            get { return App.Internal.SerializableStateBag.GetString(StateForRead(), (int)SettingSlot.ClientHandlerSlot); }
            set { StateForWrite().SetString((int)SettingSlot.ClientHandlerSlot, value, null); }
        }

        /// <summary>
        /// Picks the first source that passes IsNonEmpty: the handler-produced dynamicUrl, then
        /// Url, then FilePath converted by BuildScript with SaveAsFileName. If none passes, it
        /// returns null. For example, with Url "files/a.zip" and FilePath also set, "files/a.zip"
        /// wins and FilePath is ignored.
        /// </summary>
        private string GetDownloadUrl()
        {
            if (App.Internal.StringHelpers.IsNonEmpty(dynamicUrl))
                return dynamicUrl;

            string url = Url;
            if (App.Internal.StringHelpers.IsNonEmpty(url))
                return url;

            string filePath = FilePath;
            if (App.Internal.StringHelpers.IsNonEmpty(filePath))
                return GetImplementationState().BuildScript(this, filePath, SaveAsFileName);

            return null;
        }

        public event VELTELIX.Web.DownloadEventHandler Download { add { download += value; } remove { download -= value; } }
        void System.Web.UI.IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // The argument is expected as "directFlag|downloadId" with at least two parts. For
            // example, "1|" gives direct = true and Guid.Empty, while "0|<guid text>" parses the
            // id. Guid text that will not parse throws FormatException from the Guid constructor.
            string[] parameters = eventArgument.Split('|');
            bool direct = parameters[0] == "1";
            System.Guid downloadId = System.Guid.Empty;
            if (parameters[1].Trim() != string.Empty)
                downloadId = new System.Guid(parameters[1]);

            // The args carry the parsed id and the current SaveAsFileName. DynamicUrl stays null
            // unless the handler called DynamicDownload.
            if (download != null)
            {
                DownloadEventArgs args = new DownloadEventArgs(this, downloadId, SaveAsFileName);
                download(this, args);
                downloadHandled = true;
                dynamicUrl = args.DynamicUrl;
            }

            // A postback that carried a download id but got no dynamic URL from the handler stops
            // here. The label, the button visibility and the delivery mode stay untouched.
            if (downloadId != System.Guid.Empty && !App.Internal.StringHelpers.IsNonEmpty(dynamicUrl))
                return;

            System.Web.UI.WebControls.Label label = FindDirectLinkLabel();
            if (label != null)
            {
                string format = DirectLinkLabelFormat;
                // The label receives the format with the URL from GetDownloadUrl, which is the
                // dynamic URL when the handler produced one.
                if (App.Internal.StringHelpers.IsNonEmpty(format))
                    label.Text = string.Format(DirectLinkLabelFormat, GetDownloadUrl());
            }

            System.Web.UI.Control button = FindDownloadButton();
            if (AutoHideDownloadButton && button != null)
                button.Visible = false;

            // Direct mode makes Render use the download URL itself as the iframe source.
            if (direct)
                deliveryMode = DeliveryMode.Direct;
        }

        /// <summary>
        /// Looks up the ID in the Downloader's NamingContainer. It returns null when no ID is set,
        /// and throws when the ID is set but the control is missing or is not a Label.
        /// </summary>
        private System.Web.UI.WebControls.Label FindDirectLinkLabel()
        {
            string labelId = DirectLinkLabelID;
            if (App.Internal.StringHelpers.IsNonEmpty(labelId))
            {
                System.Web.UI.WebControls.Label label = NamingContainer.FindControl(labelId) as System.Web.UI.WebControls.Label;
                if (label == null)
                    throw new System.Exception(string.Format("DirectLinkLabelID is set to '{0}', but it either does not exist or is not a Label control.", labelId));
                return label;
            }
            return null;
        }

        /// <summary>
        /// Returns null both when no ID is set and when the ID matches no control, unlike
        /// FindDirectLinkLabel, which throws on a missing control. It throws only when the control
        /// exists but is not a Button, ImageButton or LinkButton.
        /// </summary>
        private System.Web.UI.Control FindDownloadButton()
        {
            string buttonId = DownloadButtonID;
            if (App.Internal.StringHelpers.IsNonEmpty(buttonId))
            {
                System.Web.UI.Control button = NamingContainer.FindControl(buttonId);
                if (button != null)
                {
                    if (button is System.Web.UI.WebControls.Button ||
                        button is System.Web.UI.WebControls.ImageButton ||
                        button is System.Web.UI.WebControls.LinkButton)
                        return button;

                    throw new System.Exception("DownloadButtonID must point to a Button, ImageButton or LinkButton in the same NamingContainer as the Downloader control.");
                }
            }
            return null;
        }

        /// <summary>
        /// Runs after the base state is written and fills the client slots. With no Download
        /// handler and no mode chosen on postback, Frame mode is used; for example, ClientID "dl1"
        /// gives frame id "dl1_df".
        /// </summary>
        protected override void WriteClientState()
        {
            base.WriteClientState();

            if (download == null && deliveryMode == DeliveryMode.None)
                deliveryMode = DeliveryMode.Frame;

            if (deliveryMode == DeliveryMode.Frame)
            {
                frameId = ClientID + "_df";
                StateForWrite()[(int)SettingSlot.FrameIdSlot] = frameId;
            }

            // The button and label slots are overwritten with the controls' ClientIDs. After this,
            // DownloadButtonID and DirectLinkLabelID return client IDs rather than the server IDs
            // the page set.
            System.Web.UI.Control control = FindDownloadButton();
            if (control != null)
                StateForWrite()[(int)SettingSlot.ButtonIdSlot] = control.ClientID;

            control = FindDirectLinkLabel();
            if (control != null)
                StateForWrite()[(int)SettingSlot.LabelIdSlot] = control.ClientID;

            string url = null;
            // Dynamic mode requires a Download handler. Each call mints a new Guid, and UrlSlot
            // gets a download script built for that id with no content type, file name or
            // arguments. DynamicFlagSlot is set to 1 when a handler ran on this postback but
            // produced no URL.
            if (DynamicContent)
            {
                if (download == null)
                    throw new System.Exception("You must handle the Downloader's Download event when DynamicContents is set to true.");

                System.Guid downloadId = System.Guid.NewGuid();
                StateForWrite()[(int)SettingSlot.DownloadIdSlot] = downloadId.ToString();
                StateForWrite()[(int)SettingSlot.UrlSlot] = GetImplementationState().BuildDownloadScript(this, downloadId, null, null, null);
                if (downloadHandled && !App.Internal.StringHelpers.IsNonEmpty(dynamicUrl))
                    StateForWrite()[(int)SettingSlot.DynamicFlagSlot] = 1;
            }
            else
            {
                // Static mode needs Url or FilePath to yield a URL; otherwise it throws, naming
                // the control ID.
                url = GetDownloadUrl();
                if (!App.Internal.StringHelpers.IsNonEmpty(url))
                    throw new System.Exception(string.Format("Either 'File' property or 'Url' property must be set for Downloader '{0}' when DynamicContents is set to false.", ID));
                StateForWrite()[(int)SettingSlot.UrlSlot] = url;
            }

            // url is still null in dynamic mode, so the formatted link text is stored only for
            // static downloads.
            string format = DirectLinkLabelFormat;
            if (App.Internal.StringHelpers.IsNonEmpty(format) && App.Internal.StringHelpers.IsNonEmpty(url))
                StateForWrite()[(int)SettingSlot.LinkTextSlot] = string.Format(format, url);
        }

        /// <summary>
        /// Writes output only when HasState returns false. With a delivery mode chosen, it adds a
        /// hidden zero-size iframe whose source is the download URL in Direct mode and GetTagName
        /// otherwise.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            UpdateDesignModeFlag();
            if (!HasState())
            {
                GetImplementationState().RenderHeader(writer);
                writer.Write("<div id=\"{0}\">", ClientID);
                if (deliveryMode != DeliveryMode.None)
                {
                    string source = deliveryMode == DeliveryMode.Direct ? GetDownloadUrl() : GetImplementationState().GetTagName();
                    writer.Write(string.Format("<iframe id=\"{0}\" width=\"0%\" height=\"0%\" style=\"display:none\" src=\"{1}\" ></iframe>", frameId, source));
                }
                writer.Write("</div>");
                GetImplementationState().RenderScripts(writer);
            }
        }

        #region VELTELIX.Web.Downloader.DownloadButtonIdProvider
        /// <summary>
        /// Designer drop-down listing the IDs of Button, LinkButton and ImageButtonInfo controls in
        /// the Downloader's naming container. It adds nothing when the edited component is not a
        /// Downloader.
        /// </summary>
        internal sealed class DownloadButtonIdProvider : App.Internal.SortedDropDownEditor
        {
            public  DownloadButtonIdProvider() { }
            protected override void PopulateItems(App.Internal.TypeEditContext context, System.Collections.ArrayList items)
            {
                Downloader downloader = context.Component as Downloader;
                if (downloader == null)
                    return;

                System.Web.UI.Control container = downloader.NamingContainer;
                System.Collections.ArrayList controls = new System.Collections.ArrayList();
                controls.AddRange((System.Collections.ICollection)App.Internal.ControlSearch.FindControlsOfType(container, typeof(System.Web.UI.WebControls.Button)));
                controls.AddRange((System.Collections.ICollection)App.Internal.ControlSearch.FindControlsOfType(container, typeof(System.Web.UI.WebControls.LinkButton)));
                controls.AddRange((System.Collections.ICollection)App.Internal.ControlSearch.FindControlsOfType(container, typeof(ImageButtonInfo)));
                foreach (System.Web.UI.Control control in controls)
                    items.Add(control.ID);
            }
        }

        #endregion VELTELIX.Web.Downloader.DownloadButtonIdProvider
        #region VELTELIX.Web.Downloader.DirectLinkLabelIdProvider
        /// <summary>
        /// Designer drop-down listing the IDs of Label controls in the Downloader's naming
        /// container. The list stays empty when the component is not a Downloader.
        /// </summary>
        internal sealed class DirectLinkLabelIdProvider : App.Internal.SortedDropDownEditor
        {
            public  DirectLinkLabelIdProvider() { }
            protected override void PopulateItems(App.Internal.TypeEditContext context, System.Collections.ArrayList items)
            {
                Downloader downloader = context.Component as Downloader;
                if (downloader == null)
                    return;

                System.Web.UI.Control container = downloader.NamingContainer;
                System.Collections.ArrayList controls = new System.Collections.ArrayList();
                controls.AddRange((System.Collections.ICollection)App.Internal.ControlSearch.FindControlsOfType(container, typeof(System.Web.UI.WebControls.Label)));
                foreach (System.Web.UI.Control control in controls)
                    items.Add(control.ID);
            }
        }

        #endregion VELTELIX.Web.Downloader.DirectLinkLabelIdProvider
        #region VELTELIX.Web.Downloader.SettingSlot
        /// <summary>
        /// Indexes into the state node. FirstSlot shares the value -4 with FilePathSlot.
        /// FrameIdSlot, LinkTextSlot, DownloadIdSlot and DynamicFlagSlot are written only by
        /// WriteClientState, while ButtonIdSlot, LabelIdSlot and UrlSlot are shared between a
        /// public property and client state.
        /// </summary>
        enum SettingSlot
        {
            FilePathSlot = -4,
            FirstSlot = -4,
            DynamicContentSlot = -3,
            SaveAsSlot = -2,
            LabelFormatSlot = -1,
            ButtonIdSlot = 0,
            UrlSlot = 1,
            FrameIdSlot = 2,
            LabelIdSlot = 3,
            LinkTextSlot = 4,
            ClientHandlerSlot = 5,
            AutoHideSlot = 6,
            DownloadIdSlot = 7,
            DynamicFlagSlot = 8,
            ValidationSlot = 9,
            ReservedSlot = 10,
        }

        #endregion VELTELIX.Web.Downloader.SettingSlot
        #region VELTELIX.Web.Downloader.DeliveryMode
        /// <summary>
        /// How Render delivers the file. None adds no iframe, Frame uses the frame id and tag name,
        /// and Direct uses the download URL as the iframe source.
        /// </summary>
        enum DeliveryMode
        {
            None,
            Frame,
            Direct,
        }

        #endregion VELTELIX.Web.Downloader.DeliveryMode
    }
    #endregion VELTELIX.Web.Downloader
    #region VELTELIX.Web.DownloadEventArgs
    /// <summary>
    /// Created once per postback by RaisePostBackEvent. The handler may call DynamicDownload, and
    /// the Downloader reads DynamicUrl back after the handler returns.
    /// </summary>
    public class DownloadEventArgs : System.EventArgs
    {
        private Downloader downloader;
        private System.Guid downloadId;
        private string dynamicUrl;
        private string saveAsFileName;

        internal DownloadEventArgs(Downloader downloader, System.Guid downloadId, string saveAsFileName)
        {
            this.downloader = downloader;
            this.downloadId = downloadId;
            this.saveAsFileName = saveAsFileName;
        }

        internal  string DynamicUrl { get { return dynamicUrl; } }
        /// <summary>
        /// Requires the Downloader's DynamicContent to be true and dynamicContentClass to be a
        /// strict subclass of DynamicDownloadContent; the abstract base type itself is rejected.
        /// The URL is built for the download id from the postback, using the Downloader's current
        /// SaveAsFileName rather than the file name stored in these args.
        /// </summary>
        public void DynamicDownload(System.Type dynamicContentClass, System.Collections.Specialized.NameValueCollection args)
        {
            if (!downloader.DynamicContent)
                throw new System.Exception("DynamicContent must be set to true in order to use this feature.");

            if (!typeof(DynamicDownloadContent).IsAssignableFrom(dynamicContentClass) || dynamicContentClass == typeof(DynamicDownloadContent))
                throw new System.ArgumentException("dynamicContentClass must be a class that derives from VELTELIX.Web.DynamicDownoadContent.");

            // The cast throws InvalidCastException if the Downloader's state object does not
            // implement IStyledRenderer.
            App.Internal.IStyledRenderer renderer = (App.Internal.IStyledRenderer)downloader.GetState();
            dynamicUrl = renderer.BuildDownloadScript(downloader, downloadId, dynamicContentClass, downloader.SaveAsFileName, args);
        }
    }
    #endregion VELTELIX.Web.DownloadEventArgs
    #region VELTELIX.Web.DynamicDownloadContent
    /// <summary>
    /// Base for content produced during a download request. Subclasses implement GenerateContent
    /// and emit bytes through Write, WriteFile or the stream returned by InitOutputStream.
    /// </summary>
    public abstract class DynamicDownloadContent : App.Internal.IStateRenderer
    {
        private System.IO.Stream outputStream;
        private object context;
        private System.Web.HttpResponse response;
        private string fileName;
        private int contentLength;
        private bool headerWritten;
        private string sourceUrl;
        private System.Collections.Specialized.NameValueCollection arguments = new System.Collections.Specialized.NameValueCollection();

        protected  DynamicDownloadContent() { }
        protected abstract void GenerateContent();
        /// <summary>
        /// Stores the context, response and initial file name for the later Reset call. The
        /// "_dbg_reqUrl" entry is routed to SourceUrl, which is added to the missing-file-name
        /// error in Write.
        /// </summary>
        void App.Internal.IStateRenderer.Render(object context, System.Web.HttpResponse response, string fileName, System.Collections.Specialized.NameValueCollection args)
        {
            this.context = context;
            this.response = response;
            this.fileName = fileName;
            foreach (string key in args.Keys)
            {
                string value = args[key];
                if (key == "_dbg_reqUrl")
                    sourceUrl = value;
                else
                    arguments[key] = value;
            }
            arguments = args;
            outputStream = response.OutputStream;
        }
        /// <summary>
        /// Runs GenerateContent, then Write(null, 0, 0), so headers are sent even when the subclass
        /// wrote nothing, or the file-name exception is thrown. Finally it ends the response.
        /// </summary>
        void App.Internal.IStateRenderer.Reset()
        {
            GenerateContent();
            Write(null, 0, 0);
            response.End();
        }
        public string SourceUrl { get { return sourceUrl; } }
        public System.Collections.Specialized.NameValueCollection Arguments { get { return arguments; } }
        /// <summary>
        /// Must be called before the first Write, because headers are sent only once. A
        /// contentLength of zero or less suppresses the Content-Length header.
        /// </summary>
        public void SetFileName(string saveAsFileName, int contentLength)
        {
            fileName = saveAsFileName;
            this.contentLength = contentLength;
        }
        /// <summary>
        /// The file name comes from saveAsFileName, else the name already set, else the file's own
        /// name; for example, "C:\data\r.pdf" with neither set gives "r.pdf". The length is taken
        /// from the file, and the copy runs in 51200-byte chunks until Read returns 0.
        /// </summary>
        public void WriteFile(string filePath, string saveAsFileName)
        {
            byte[] buffer = new byte[51200];
            using (System.IO.FileStream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                if (App.Internal.StringHelpers.IsNonEmpty(saveAsFileName))
                    fileName = saveAsFileName;
                else if (!App.Internal.StringHelpers.IsNonEmpty(fileName))
                    fileName = System.IO.Path.GetFileName(filePath);

                contentLength = (int)stream.Length;
                while (true)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                        return;
                    Write(buffer, 0, read);
                }
            }
        }
        public void WriteFile(string filePath)
        {
            WriteFile(filePath, null);
        }
        /// <summary>
        /// The first call sends headers: it throws if there is no file name, sets the download
        /// headers, adds Content-Length only when positive, then flushes. A null buffer sends
        /// headers only, and later calls just copy bytes.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (!headerWritten)
            {
                if (!App.Internal.StringHelpers.IsNonEmpty(fileName))
                {
                    string message = "Please either set the Downloader's SaveAsFileName or call DynamicDownloadContent.SetFileName to set the download file name.";
                    if (!string.IsNullOrEmpty(sourceUrl))
                        message = string.Format("{0}, SourceUrl={1}", message, sourceUrl);
                    throw new System.Exception(message);
                }
                App.Internal.DesignerServices.RuntimeConfig.SetDownloadHeaders(context, response, fileName);
                if (contentLength > 0)
                    response.AddHeader("Content-Length", contentLength.ToString());
                headerWritten = true;
                Flush();
            }
            if (buffer != null)
                outputStream.Write(buffer, offset, count);
        }
        /// <summary>
        /// Checks only for a null file name; an empty name passes here and is then rejected by
        /// Write. The call forces the headers out before returning the raw response stream for
        /// direct writing.
        /// </summary>
        public System.IO.Stream InitOutputStream()
        {
            if (fileName == null)
                throw new System.Exception("You must call SetFileName to set the output file name before calling this function.");
            Write(null, 0, 0);
            return outputStream;
        }
        /// <summary>
        /// Flushes the response first, then the underlying output stream.
        /// </summary>
        public void Flush()
        {
            response.Flush();
            outputStream.Flush();
        }
    }
    #endregion VELTELIX.Web.DynamicDownloadContent
}
