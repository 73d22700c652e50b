/*
 * Serves as the common base for web controls that pair ASP.NET view state with a numbered
 * client-state bag and a separate renderer object built for the concrete type. The constructor
 * creates both; OnInit, OnLoad and OnPreRender forward to the renderer's BeginRender, EndRender
 * and BindHandler. Render wraps the control's own body between the renderer's body and content
 * output. Through IContainerControl the control can be attached to another control, after which it
 * takes that control's ID, Site and Page. Client state such as the unique ID, postback reference
 * and attributes is written once, through EnsureClientStateRegistered, either from the renderer's
 * handler or from EnsureReady. Server events are queued and raised later by name.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Serialization;
using VELTELIX;
using App.Internal;

namespace VELTELIX.Web {
    ///<summary>
    /// Base class for web controls.
    ///</summary>
	public abstract class WebControlBase : System.Web.UI.WebControls.WebControl, IComponent, IDisposable, IPartProvider, IContainerControl {
        /// <summary>
        /// Set only through MarkStateChanged; it makes SaveViewState return a non-null marker and
        /// makes LoadViewState call the renderer's Prepare.
        /// </summary>
        bool stateChanged;
        /// <summary>
        /// loaded and preRendered record that OnLoad and OnPreRender ran, so EnsureReady does not
        /// run them a second time.
        /// </summary>
        bool loaded;
        bool preRendered;
        /// <summary>
        /// Guards RegisterClientState so it runs only once, whichever of the renderer's handler or
        /// EnsureReady comes first.
        /// </summary>
        bool clientStateRegistered;
        ArrayList serverEvents;
        NameValueCollection attributes;
        PairedStateNode stateNode;
        /// <summary>
        /// Non-null once AddChild attaches this control; Page and HasChildren both depend on it.
        /// </summary>
        System.Web.UI.Control parentControl;
        /// <summary>
        /// Held as object and cast to IStyledRenderer on each GetLifecycle call; a renderer not
        /// implementing it throws InvalidCastException there.
        /// </summary>
        object lifecycle;
        bool designMode;

        PairedStateNode CreateStateNode() {
            // Uses ClientIdStateManager so the bag's slot 0 always carries the current ClientID
            // when the state is read.
            return new ClientIdStateManager(this);
        }

        SerializableStateBag GetStateBag() {
            return this.stateNode.State;
        }

        SerializableStateBag GetEnsuredStateBag() {
            return this.stateNode.EnsuredState;
        }

        StateNode IPartProvider.GetPart() {
            return this.GetPart();
        }

        protected virtual PairedStateNode GetPart() {
            return this.stateNode;
        }

        ///<summary>
        /// Marks the state of the control as changed.
        ///</summary>
        protected void MarkStateChanged() {
            this.stateChanged = true;
        }

        protected override void TrackViewState() {
            base.TrackViewState();
            // State changes are tracked only after tracking starts, which matches how ASP.NET view
            // state records dirty values.
            this.GetPart().SetTracking(true);
        }

        protected override object SaveViewState() {
            object savedState = base.SaveViewState();
            object ownerState = this.GetPart().SaveState();
            // A Pair is produced when either side has data, and LoadViewState unpacks the same
            // First and Second order.
            if ((savedState) != null || (ownerState) != null) {
                return new Pair(savedState, ownerState);
            }
            if (this.stateChanged) {
                // An empty string, rather than null, keeps a view-state entry for a changed
                // control with no data; LoadViewState ignores it because it is not a Pair.
                return string.Empty;
            }
            return null;
        }

        ///<summary>
        /// Gets or sets the name of the JavaScript function to call when the control is loaded on the client side.
        ///</summary>
        [Category("Behavior")]
        [DefaultValue((string)null)]
        [Description("Gets or sets the name of the JavaScript function that is called when the control is loaded on the client side.")]
        public string ClientSideOnLoad {
            get {
                // Reads slot 5, which ClientStateKey names OnLoadScript; slots 6 to 8 below follow
                // the same enum.
                return SerializableStateBag.GetString(this.GetStateBag(), 5);
            }
            set {
                // Setters use the ensured bag so the first assignment creates storage; getters
                // read the plain bag.
                this.GetEnsuredStateBag()[5] = value;
            }
        }

        ///<summary>
        /// Gets or sets the name of the JavaScript function to call when the control is unloaded on the client side.
        ///</summary>
        [Category("Behavior")]
        [DefaultValue((string)null)]
        [Description("Gets or sets the name of the JavaScript function that is called when the control is unloaded on the client side.")]
        public string ClientSideOnUnload {
            get {
                return SerializableStateBag.GetString(this.GetStateBag(), 6);
            }
            set {
                this.GetEnsuredStateBag()[6] = value;
            }
        }

        ///<summary>
        /// Gets or sets the name of the JavaScript function to call when there is an error on the client side.
        ///</summary>
        [Category("Behavior")]
        [DefaultValue((string)null)]
        [Description("Gets or sets the name of the JavaScript function that is called when there is an error on client side.")]
        public string ClientSideOnError {
            get {
                return SerializableStateBag.GetString(this.GetStateBag(), 7);
            }
            set {
                this.GetEnsuredStateBag()[7] = value;
            }
        }

        ///<summary>
        /// Gets or sets the name of the JavaScript function to call when the control display a message on the client side.
        ///</summary>
        [Category("Behavior")]
        [DefaultValue((string)null)]
        [Description("Gets or sets the name of the JavaScript function that is called when the control displays a message.")]
        public string ClientSideOnMessage {
            get {
                return SerializableStateBag.GetString(this.GetStateBag(), 8);
            }
            set {
                this.GetEnsuredStateBag()[8] = value;
            }
        }

        NameValueCollection IContainerControl.Attributes {
            get {
                // Created lazily; RegisterClientState copies it into slot 10 only if it was ever
                // requested.
                if ((this.attributes) == null) {
                    this.attributes = new NameValueCollection();
                }
                return this.attributes;
            }
        }

        protected override void LoadViewState(object savedState) {
            if (savedState is Pair) {
                Pair p = (Pair)savedState;
                base.LoadViewState(p.First);
                this.GetPart().LoadState(p.Second);
            }
            // Prepare runs whether or not a Pair arrived, as long as MarkStateChanged was called
            // before state loading.
            if (this.stateChanged) {
                this.GetLifecycle().Prepare();
            }
        }

        bool IContainerControl.HasChildren {
            get {
                // Reports whether this control has been attached through AddChild, not whether it
                // has child controls.
                return this.parentControl != null;
            }
        }

        void IContainerControl.AddChild(System.Web.UI.Control control) {
            // Adopting the host's ID and Site makes this control appear as the host; OnAttached
            // lets subclasses react afterwards.
            this.parentControl = control;
            this.ID = control.ID;
            this.Site = control.Site;
            this.OnAttached();
        }

        void IContainerControl.SetText(string text) {
            // Text accumulates in slot 4 (ContentHtml): existing "A" plus "B" becomes "A\r\nB";
            // the first call stores the text as is.
            string v = SerializableStateBag.GetString(this.GetStateBag(), 4);
            if ((v) == null) {
                v = text;
            }
            else {
                v = v + "\r\n";
                v = v + text;
            }
            this.GetEnsuredStateBag()[4] = v;
        }

        void IContainerControl.SetId(string id) {
            // Stored in slot 1, named SkinId in ClientStateKey.
            this.GetEnsuredStateBag()[1] = id;
        }

        object IContainerControl.GetState() {
            return this.GetState();
        }

        void IContainerControl.Refresh() {
            // Sets slot 11, named Enabled in ClientStateKey, to true.
            this.GetEnsuredStateBag()[11] = true;
        }

        void IContainerControl.RenderContent(HtmlTextWriter writer) {
            this.RenderChildren(writer);
        }

        ///<summary>
        /// Gets the parent control that this control is attached to.
        ///</summary>
        protected System.Web.UI.Control ParentControl {
            get {
                return this.parentControl;
            }
        }

        protected virtual void OnAttached() {
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override Page Page {
            get {
                // When attached, the host's page wins and assignments are ignored, so Page follows
                // the host.
                if ((this.parentControl) != null) {
                    return this.parentControl.Page;
                }
                return base.Page;
            }
            set {
                if ((this.parentControl) == null) {
                    base.Page = value;
                }
            }
        }

        internal object GetState() {
            return this.lifecycle;
        }

        protected IStyledRenderer GetLifecycle() {
            return (IStyledRenderer)this.lifecycle;
        }

        protected void UpdateDesignMode() {
            // Recomputed before each use instead of cached, because the attach state can change
            // between lifecycle steps.
            this.designMode = DesignerServices.PropertyFilterHost.IsAttached(this);
        }

        protected internal bool HasState() {
            return this.designMode;
        }

        bool IContainerControl.HasState() {
            return this.designMode;
        }

        bool IContainerControl.IsSelected {
            get {
                // Maps directly onto ChildControlsCreated, so setting it false lets
                // EnsureChildControls build children again.
                return this.ChildControlsCreated;
            }
            set {
                this.ChildControlsCreated = value;
            }
        }

        protected override void OnLoad(EventArgs e) {
            // Flag set before the base call, so code running inside base.OnLoad already sees the
            // control as loaded.
            this.loaded = true;
            base.OnLoad(e);
            this.GetLifecycle().EndRender();
        }

        protected override void OnInit(EventArgs e) {
            // Forced before base.OnInit so IDs are fixed before the renderer's BeginRender sees
            // the control.
            ClientIdModeHelper.ForceAutoClientIdMode(this);
            base.OnInit(e);
            this.GetLifecycle().BeginRender();
        }

        protected override void OnPreRender(EventArgs e) {
            this.preRendered = true;
            this.UpdateDesignMode();
            base.OnPreRender(e);
            // The renderer gets the one-time registration callback together with the changed flag.
            this.GetLifecycle().BindHandler(new EventHandler(this.EnsureClientStateRegistered), this.stateChanged);
            // Runs after BindHandler so descendants added during pre-render also get auto client
            // IDs.
            this.ApplyClientIdModes();
        }

        void ApplyClientIdModes() {
            if (!this.HasControls()) {
                return;
            }
            // Skipped while designMode is set, leaving child ID modes unchanged there.
            if (this.HasState()) {
                return;
            }
            this.ApplyClientIdModes(this.Controls);
        }

        void ApplyClientIdModes(ControlCollection controls) {
            foreach (System.Web.UI.Control c in controls) {
                ClientIdModeHelper.ForceAutoClientIdMode(c);
                if (c.HasControls()) {
                    this.ApplyClientIdModes(c.Controls);
                }
            }
        }

		///<summary>
		/// Ensures that the control has run its load and pre-render steps, created its child controls and registered its client state.
		///</summary>
        protected void EnsureReady() {
            this.UpdateDesignMode();
            // Exits early only when designMode is set and no runtime render host with output is
            // active.
            if ((this.designMode == true) && (IsRuntimeActive() == false)) {
                return;
            }
            if (this.loaded == false) {
                this.OnLoad(EventArgs.Empty);
            }
            if (this.preRendered == false) {
                this.OnPreRender(EventArgs.Empty);
            }
            // Child controls and client state are ensured after load and pre-render, matching the
            // normal page order.
            this.EnsureChildControls();
            this.EnsureClientStateRegistered(null, null);
        }

        internal static bool IsRuntimeActive() {
            // True only when an active render host exists and has an output.
            return (DesignerServices.ActiveRenderHost != null) && (DesignerServices.ActiveRenderHost.Output != null);
        }

        internal bool CheckRuntime() {
            return DesignerServices.PropertyFilterHost.IsDesignMode();
        }

        protected internal virtual string GetFallbackContent() {
            return string.Empty;
        }

        protected override void Render(HtmlTextWriter writer) {
            this.UpdateDesignMode();
            if (this.designMode) {
                if (IsRuntimeActive() == false) {
                    ControlDesignerBase.EnsureServices();
                    // The default fallback is an empty string, so subclasses override
                    // GetFallbackContent to show anything in this mode.
                    string result = this.GetFallbackContent();
                    writer.Write(result);
                    return;
                }
            }
            ((IContainerControl)this).RenderChildren2(writer);
        }

        void IContainerControl.RenderChildren2(HtmlTextWriter writer) {
            this.UpdateDesignMode();
            writer.WriteLine();
            // Order matters: renderer body output, then the control's own tag via RenderBody, then
            // renderer content.
            this.GetLifecycle().RenderBody(writer);
            this.RenderBody(writer);
            this.GetLifecycle().RenderContent(writer);
        }

        void IContainerControl.ClearControls() {
            this.EnsureChildControls();
        }

        void IContainerControl.ClearState() {
            this.ApplyClientIdModes();
        }

        protected void AddIdAttribute(System.Web.UI.HtmlTextWriter writer) {
            if ((this.ID) == null) {
                // Covers a control without a server ID, so its element still gets an id matching
                // ClientID.
                writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, this.ClientID);
            }
        }

        protected virtual void RenderBody(HtmlTextWriter writer) {
            // Base WebControl.Render writes the tag, attributes and child controls.
            base.Render(writer);
        }

        void EnsureClientStateRegistered(object sender, EventArgs e) {
            if (this.clientStateRegistered == false) {
                this.clientStateRegistered = true;
                // The flag is set before the call, so a re-entrant call during registration does
                // nothing.
                this.RegisterClientState();
            }
        }

        string GetPostBackReference() {
            // Needs a non-null Page; the event argument is the literal "_eo_arg_".
            return this.Page.ClientScript.GetPostBackEventReference(this, "_eo_arg_");
        }

        protected virtual void RegisterClientState() {
            System.Web.UI.Control c = this.Parent;
            while ((c) != null) {
                // Only the nearest CustomItem ancestor counts; with none, slot 3 stays unset.
                if (c is CustomItem) {
                    this.GetEnsuredStateBag()[3] = ((CustomItem)c).ClientID;
                    break;
                }
                c = c.Parent;
            }
            this.GetEnsuredStateBag()[2] = this.UniqueID;
            this.GetEnsuredStateBag()[9] = this.GetPostBackReference();
            if ((this.attributes) != null) {
                string[] keys = this.attributes.AllKeys;
                string[] values = new string[keys.Length];
                // keys and values are parallel arrays: values[i] is the value stored for keys[i].
                for (int i = 0; i < keys.Length; i++) {
                    values[i] = (string)(this.attributes[keys[i]]);
                }
                this.GetEnsuredStateBag()[10] = new object[][]{keys,values};
            }
        }

		///<summary>
		/// Queues a server event to be raised later by <see cref="RaiseServerEvents(string)" />.
		///</summary>
        ///<param name="eventName">The name of the event.</param>
        ///<param name="eventArguments">The arguments for the event.</param>
        protected void AddServerEvent(string eventName, EventArgs eventArguments) {
            // Entries are kept in the order added and stay queued after raising, so raising twice
            // runs them twice.
            if ((this.serverEvents) == null) {
                this.serverEvents = new ArrayList();
            }
            ServerEventEntry ps = new ServerEventEntry();
            ps.eventName = eventName;
            ps.eventArguments = eventArguments;
            this.serverEvents.Add(ps);
        }

        /// <summary>
        /// Default does nothing; subclasses dispatch each queued name here.
        /// </summary>
        protected virtual void RaiseServerEvent(string eventName, EventArgs eventArguments) {
        }

		///<summary>
		/// Raises all queued server events.
		///</summary>
        protected void RaiseAllServerEvents() {
            this.RaiseServerEvents(null);
        }

        protected void RaiseServerEvents(string eventName) {
            if ((this.serverEvents) != null) {
                foreach (ServerEventEntry ps in this.serverEvents) {
                    // A null name matches every entry; otherwise only entries whose name is
                    // exactly equal, including case, are raised.
                    if (eventName != null) {
                        if (eventName != ps.eventName) {
                            continue;
                        }
                    }
                    this.RaiseServerEvent(ps.eventName, ps.eventArguments);
                }
            }
        }

        protected WebControlBase(HtmlTextWriterTag tag, Type implType)
            : base(tag) {
            // The state node is created before the renderer so ApplyControl can already use the
            // control's state.
            this.stateNode = CreateStateNode();
            Control.CheckRuntimeVersion();
            DesignerServices.RuntimeConfig.EnsureStarted(false, null);
            // implType selects the renderer; GetLifecycle then casts it on every call.
            this.lifecycle = DesignerServices.CreateRenderer(implType);
            this.GetLifecycle().ApplyControl(this);
        }

        protected void CopyStyleAndId(WebControl source, WebControl target) {
            string styleValue = source.Attributes["style"];
            // Only non-empty values are copied, so a target keeps its own style or ID when the
            // source has none.
            if (StringHelpers.IsNonEmpty(styleValue)) {
                target.Attributes["style"] = styleValue;
            }
            string idValue = source.ID;
            if (StringHelpers.IsNonEmpty(idValue)) {
                target.ID = idValue;
            }
        }

        protected T GetProp<T>(string name, T defValue) where T : struct
        {
            object vt = this.ViewState[name];
            if ((vt) != null) {
                // The stored value must unbox to exactly T; a value of another type throws
                // InvalidCastException.
                return (T)vt;
            }
            return defValue;
        }

        protected T GetProp<T>(string name) where T : struct
        {
            // Example: GetProp<int>("Count") with nothing stored returns 0.
            return this.GetProp<T>(name, default(T));
        }

        event EventHandler System.ComponentModel.IComponent.Disposed {
            add {
                this.Disposed += value;
            }
            remove {
                this.Disposed -= value;
            }
        }

        ISite System.ComponentModel.IComponent.Site {
            get {
                return this.Site;
            }
            set {
                this.Site = value;
                // Only a design-mode site is passed to SiteHelper; a null or runtime site is just
                // stored.
                if (((value) != null) && (value.DesignMode == true)) {
                    SiteHelper.AttachSite(value);
                }
            }
        }

        void IDisposable.Dispose() {
            base.Dispose();
        }

        /// <summary>
        /// Names the slot numbers used with the client-state bag above, for example 2 for UniqueID
        /// and 9 for the postback reference.
        /// </summary>
        enum ClientStateKey : int {
            ClientId = 0,
            SkinId = 1,
            UniqueId = 2,
            ParentClientId = 3,
            ContentHtml = 4,
            OnLoadScript = 5,
            OnUnloadScript = 6,
            OnErrorScript = 7,
            OnMessageScript = 8,
            PostBackReference = 9,
            Attributes = 10,
            Enabled = 11,
            Extra = 12,
        }

        class ClientIdStateManager : PairedStateNode {
            System.Web.UI.Control owner;

            public ClientIdStateManager(System.Web.UI.Control ownerControl)
                : base(null, 0, 12) {
                this.owner = ownerControl;
            }

            /// <summary>
            /// Always goes through EnsuredState, so GetState never returns null and slot 0 holds
            /// the owner's ClientID at the time of the call.
            /// </summary>
            public override SerializableStateBag GetState() {
                SerializableStateBag vt = this.EnsuredState;
                vt[0] = owner.ClientID;
                return vt;
            }
        }

        /// <summary>
        /// One queued call to RaiseServerEvent, holding the event name and its arguments.
        /// </summary>
        class ServerEventEntry {
            public string eventName;
            public EventArgs eventArguments;
        }
    }
}
