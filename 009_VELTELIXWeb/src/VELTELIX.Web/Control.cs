/*
 * Implements an abstract base for server controls that keeps a second, slot-indexed state store
 * alongside ASP.NET view state. The store holds client-side settings such as script function
 * names, IDs, the postback reference and extra attributes, which a renderer object created in the
 * constructor consumes. OnInit, OnLoad and OnPreRender forward to that renderer's BeginRender,
 * EndRender and BindHandler. WriteClientState fills the store at most once, either through the
 * handler bound at pre-render or directly from EnsureRendered. Render chooses between design-time
 * HTML and the renderer's output, and explicit IContainerControl members let a wrapping control
 * supply this one's Page, ID and Site. Static helpers serve designers: loading a companion design
 * assembly, showing edit dialogs, detecting duplicate loaded assemblies and measuring images.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Xml.Serialization;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Net;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using App.Internal;

namespace VELTELIX.Web {
	/// <summary>Control is the base class for all ASP.NET server controls in VELTELIX.Web.</summary>
	/// <remarks>
	/// <para>This class serves no public purpose. It's documented here for completion.</para>
	/// </remarks>
	public abstract class Control : System.Web.UI.Control, IComponent, IContainerControl, IPartProvider
	{
		// Property 'Trackers'
		private PairedStateNode _trackers_;
		/// <summary>
		/// Creates the node held in _trackers_; ClientIdStateStore refreshes slot 0 with the
		/// control's ClientID on each GetState call.
		/// </summary>
		private PairedStateNode _new_trackers() {
			return new ClientIdStateStore(this);
		}
		/// <summary>
		/// Getters read through State, while setters below write through EnsuredState.
		/// </summary>
		private SerializableStateBag _trackers_by_name() {
			return _trackers_.State;
		}
		private SerializableStateBag _trackers_by_index() {
			return _trackers_.EnsuredState;
		}
		StateNode IPartProvider.GetPart() {
			return GetPart();
		}
		/// <summary>
		/// Tracking, saving and loading all go through this virtual method rather than the field,
		/// so an override changes which node is persisted.
		/// </summary>
		protected virtual PairedStateNode GetPart() {
			return _trackers_;
		}
		bool initialized;
		bool page_loaded;
		bool page_pre_rendered;
		bool _doneProcessClientSideStrategy;
		NameValueCollection _delayed_js;
		System.Web.UI.Control _host_control;
		object _cached_impl;
		bool _design_mode;
		/// <summary>
		/// The order matters: the store exists before anything else runs, the version check can
		/// abort construction, and the renderer built from implType must be an IStyledRenderer or
		/// the cast in GetImplementationState throws InvalidCastException at ApplyControl.
		/// </summary>
		protected Control(Type implType) {
			_trackers_ = _new_trackers();
			CheckRuntimeVersion();
			DesignerServices.RuntimeConfig.EnsureStarted(false, null);
			_cached_impl = DesignerServices.CreateRenderer(implType);
			GetImplementationState().ApplyControl(this);
		}
		/// <summary>Mark this item as being initialized so we can allow tracker initialization.</summary>
		protected void MarkViewStateChanged() {
			// The flag changes three things: SaveViewState returns an empty string instead of
			// null, LoadViewState calls Prepare, and BindHandler receives true.
			initialized = true;
		}
		protected override void TrackViewState() {
			// The store starts tracking only after base tracking, so changes made from here on are
			// saved with it.
			base.TrackViewState();
			GetPart().SetTracking(true);
		}
		protected override object SaveViewState() {
			object resultBaseState = base.SaveViewState();
			object resultOurState = GetPart().SaveState();
			// A Pair is produced if either side has state, so Pair(null, storeState) is possible;
			// LoadViewState unpacks both halves.
			if(resultBaseState != null || resultOurState != null) {
				return new Pair(resultBaseState, resultOurState);
			}
			// With nothing to save, an initialized control still returns a non-null value;
			// LoadViewState skips it because it is not a Pair, but still calls Prepare.
			if(initialized)
				return string.Empty;
			return null;
		}
		/// <summary>Gets or sets the name of the JavaScript function that is called when the control is loaded on the client side.</summary>
		[Category("Behavior"), DefaultValue(null)]
		[Description("Gets or sets the name of the JavaScript function that is called when the control is loaded on the client side.")]
		public string ClientSideOnLoad {
			// Kept in slot 5 of the store; the unload, error and message handler names below use
			// slots 6, 7 and 8 in the same way.
			get {
				return SerializableStateBag.GetString(_trackers_by_name(), 5);
			}
			set {
				_trackers_by_index()[5] = value;
			}
		}
		/// <summary>Gets or sets the name of the JavaScript function that is called when the control is unloaded on the client side.</summary>
		[Category("Behavior"), DefaultValue(null)]
		[Description("Gets or sets the name of the JavaScript function that is called when the control is unloaded on the client side.")]
		public string ClientSideOnUnload{
			get {
				return SerializableStateBag.GetString(_trackers_by_name(), 6);
			}
			set {
				_trackers_by_index()[6] = value;
			}
		}
		/// <summary>Gets or sets the name of the JavaScript function that is called when there is an error on client side.</summary>
		[Category("Behavior"), DefaultValue(null)]
		[Description("Gets or sets the name of the JavaScript function that is called when there is an error on client side.")]
		public string ClientSideOnError{
			get {
				return SerializableStateBag.GetString(_trackers_by_name(), 7);
			}
			set {
				_trackers_by_index()[7] = value;
			}
		}
		/// <summary>Gets or sets the name of the JavaScript function that is called when the control displays a message.</summary>
		[Category("Behavior"), DefaultValue(null)]
		[Description("Gets or sets the name of the JavaScript function that is called when the control displays a message.")]
		public string ClientSideOnMessage{
			get {
				return SerializableStateBag.GetString(_trackers_by_name(), 8);
			}
			set {
				_trackers_by_index()[8] = value;
			}
		}
		NameValueCollection IContainerControl.Attributes {
			get {
				// Created on first access; WriteClientState copies it into slot 10, and entries
				// added after that write are not copied again because of the once-only flag.
				if(_delayed_js == null) {
					_delayed_js = new NameValueCollection();
				}
				return _delayed_js;
			}
		}
		protected override void LoadViewState(object savedState) {
			// Only a Pair is unpacked, so the empty-string marker or null skips both base and
			// store loading.
			if(savedState is Pair) {
				Pair myPair = (Pair)savedState;
				base.LoadViewState(myPair.First);
				GetPart().LoadState(myPair.Second);
			}
			if(initialized) {
				GetImplementationState().Prepare();
			}
		}
		bool IContainerControl.HasChildren {
			get {
				return _host_control != null;
			}
		}
		void IContainerControl.AddChild(System.Web.UI.Control val) {
			// After attaching, the Page getter returns the host's page and the Page setter is
			// ignored; ID and Site are copied from the host.
			_host_control = val;
			ID = val.ID;
			Site = val.Site;
			OnWrappedControlAttached();
		}
		void IContainerControl.SetText(string val) {
			// Appends to slot 4 with CRLF separators: SetText("a") then SetText("b") leaves
			// "a\r\nb".
			string delayed_js = SerializableStateBag.GetString(_trackers_by_name(), 4);
			if(delayed_js == null) {
				delayed_js = val;
			} else {
				delayed_js += "\r\n";
				delayed_js += val;
			}
			_trackers_by_index()[4] = delayed_js;
		}
		void IContainerControl.SetId(string val) {
			_trackers_by_index()[1] = val;
		}
		object IContainerControl.GetState() {
			return GetState();
		}
		void IContainerControl.Refresh() {
			// Sets slot 11 to true; nothing in this class resets it.
			_trackers_by_index()[11] = true;
		}
		void IContainerControl.RenderContent(System.Web.UI.HtmlTextWriter writer) {
			RenderChildren(writer);
		}
		protected System.Web.UI.Control WrappedControl {
			get {
				return _host_control;
			}
		}
		protected virtual void OnWrappedControlAttached() {
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Page Page {
			get {
				// A wrapped control always reports its host's Page, falling back to the base value
				// only when unwrapped.
				if(_host_control != null) {
					return _host_control.Page;
				}
				return base.Page;
			}
			set {
				if(_host_control == null) {
					base.Page = value;
				}
			}
		}
		internal object GetState() {
			return _cached_impl;
		}
		protected IStyledRenderer GetImplementationState() {
			return (IStyledRenderer)_cached_impl;
		}
		protected void UpdateDesignModeFlag() {
			// Recomputed at pre-render, render, RenderChildren2 and EnsureRendered; both HasState
			// methods return this cached value.
			_design_mode = DesignerServices.PropertyFilterHost.IsAttached(this);
		}
		protected internal bool HasState() {
			return _design_mode;
		}
		bool IContainerControl.HasState() {
			return _design_mode;
		}
		bool IContainerControl.IsSelected {
			get {
				return ChildControlsCreated;
			}
			set {
				// Maps to ChildControlsCreated, so setting false makes the next
				// EnsureChildControls call CreateChildControls again.
				ChildControlsCreated = value;
			}
		}
		protected override void OnLoad(EventArgs e) {
			// Set before base load handlers run, so EnsureRendered will not replay OnLoad;
			// EndRender runs after those handlers.
			page_loaded = true;
			base.OnLoad(e);
			GetImplementationState().EndRender();
		}
		protected override void OnInit(EventArgs e) {
			// Client ID mode is forced before base init; the renderer's BeginRender follows the
			// Init event.
			ClientIdModeHelper.ForceAutoClientIdMode(this);
			base.OnInit(e);
			GetImplementationState().BeginRender();
		}
		protected override void OnPreRender(EventArgs e) {
			page_pre_rendered = true;
			UpdateDesignModeFlag();
			base.OnPreRender(e);
			// When the renderer invokes the bound handler, WriteClientState runs unless
			// EnsureRendered already ran it.
			GetImplementationState().BindHandler(new EventHandler(_optimizeOnPreRender), initialized);
			_processChildClientSideInitialize();
		}
		private void _processChildClientSideInitialize() {
			// Skipped when there are no children or in design mode; otherwise every descendant is
			// forced into auto client ID mode.
			if(!HasControls() || HasState()) {
				return;
			}
			_optimizeChildViewState(Controls);
		}
		private void _optimizeChildViewState(System.Web.UI.ControlCollection controls) {
			foreach(System.Web.UI.Control ctl in controls) {
				ClientIdModeHelper.ForceAutoClientIdMode(ctl);
				if(ctl.HasControls()) {
					_optimizeChildViewState(ctl.Controls);
				}
			}
		}
		/// <summary>
		/// Lets a control render outside the normal page lifecycle: it replays missed OnLoad and
		/// OnPreRender, builds children and writes client state, but returns early in design mode
		/// when no design host has output.
		/// </summary>
		protected void EnsureRendered() {
			UpdateDesignModeFlag();
			if(_design_mode && !HasDesignHost()) {
				return;
			}
			if(!page_loaded) {
				OnLoad(EventArgs.Empty);
			}
			if(!page_pre_rendered) {
				OnPreRender(EventArgs.Empty);
			}
			EnsureChildControls();
			_optimizeOnPreRender(null, null);
		}
		internal static bool HasDesignHost() {
			// True only when both the active host and its Output are non-null.
			return DesignerServices.ActiveRenderHost != null && DesignerServices.ActiveRenderHost.Output != null;
		}
		internal bool IsDesignTimeMode() {
			return DesignerServices.PropertyFilterHost.IsDesignMode();
		}
		/// <summary>Returns the HTML that is written in place of the control at design time.</summary>
		/// <returns>The design time HTML.</returns>
		protected internal virtual string GetDesignTimeHtml() {
			return string.Empty;
		}
		/// <summary>Renders the control to the specified HTML writer object.</summary>
		/// <param name="writer">An object that represents the output stream to render HTML content on the client.</param>
		protected override void Render(System.Web.UI.HtmlTextWriter writer) {
			UpdateDesignModeFlag();
			// Design-time HTML is written only when the design-mode flag is set and the runtime is
			// not active.
			if(HasState() && !WebControlBase.IsRuntimeActive()) {
				ControlDesignerBase.EnsureServices();
				string str = GetDesignTimeHtml();
				writer.Write(str);
			} else {
				((IContainerControl)this).RenderChildren2(writer);
			}
		}
		void IContainerControl.RenderChildren2(System.Web.UI.HtmlTextWriter output) {
			UpdateDesignModeFlag();
			// Output order is a newline, then the renderer's body, then this control's RenderBody
			// (its children by default), then the renderer's content.
			output.WriteLine();
			GetImplementationState().RenderBody(output);
			RenderBody(output);
			GetImplementationState().RenderContent(output);
		}
		void IContainerControl.ClearControls() {
			// Only ensures child controls exist; nothing is cleared here.
			EnsureChildControls();
		}
		void IContainerControl.ClearState(){
			// Reruns the client ID mode pass over the child tree.
			_processChildClientSideInitialize();
		}
		protected void AddClientIdAttribute(HtmlTextWriter writer) {
			// Writes ClientID as the id attribute only when no server ID is set.
			if(ID == null) {
				writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			}
		}
		protected virtual void RenderBody(System.Web.UI.HtmlTextWriter output) {
			base.Render(output);
		}
		private void _optimizeOnPreRender(object sender, EventArgs e) {
			// The flag makes WriteClientState run at most once per instance, whichever of
			// pre-render or EnsureRendered reaches it first.
			if(!_doneProcessClientSideStrategy) {
				_doneProcessClientSideStrategy = true;
				WriteClientState();
			}
		}
		private string _getPostBackEventReference() {
			// Uses Page.ClientScript, so Page must be non-null when client state is written.
			return Page.ClientScript.GetPostBackEventReference(this, "_eo_arg_");
		}
		protected virtual void WriteClientState() {
			System.Web.UI.Control p = this.Parent;
			// Stores the ClientID of the nearest CustomItem ancestor in slot 3; if none exists,
			// slot 3 is left as it was.
			while(p != null) {
				if(p is CustomItem) {
					_trackers_by_index()[3] = ((CustomItem)p).ClientID;
					break;
				}
				p = p.Parent;
			}

			_trackers_by_index()[2] = this.UniqueID;
			_trackers_by_index()[9] = _getPostBackEventReference();
			if(_delayed_js != null) {
				// The indexer joins repeated keys: Add("a","1") and Add("a","2") give keys ["a"]
				// and values ["1,2"] in slot 10.
				string[] keys = _delayed_js.AllKeys;
				string[] vals = new string[keys.Length];
				for(int i = 0; i < keys.Length; ++i) {
					vals[i] = _delayed_js[keys[i]];
				}
				_trackers_by_index()[10] = new object[][] {
															  keys, vals
														  };
			}
		}
		System.Collections.ArrayList _handlers;
		protected void QueuePendingEvent(string eventName, System.EventArgs eventArgs) {
			// Events keep their queue order; nothing in this class removes them, so raising twice
			// raises them again.
			if(_handlers == null) {
				_handlers = new System.Collections.ArrayList();
			}
			PendingEvent pending = new PendingEvent();
			pending.eventName = eventName;
			pending.eventArgs = eventArgs;
			_handlers.Add(pending);
		}
		/// <summary>
		/// Hook for derived classes; the default does nothing with the event.
		/// </summary>
		protected virtual void RaisePendingEvent(string eventName, System.EventArgs eventArgs) {
		}
		protected void RaisePendingEvents() {
			RaisePendingEventsFor(null);
		}
		/// <summary>Raises the queued events, or only those with the given event name.</summary>
		/// <param name="deferredKeys">The event name to raise; null raises all queued events.</param>
		protected void RaisePendingEventsFor(string deferredKeys) {
			// A null name raises every queued event in order; otherwise only events whose name
			// equals it exactly are raised, and an empty queue raises nothing.
			if(_handlers != null) {
				foreach(PendingEvent pending in _handlers) {
					if(deferredKeys != null && deferredKeys != pending.eventName) {
						continue;
					}
					RaisePendingEvent(pending.eventName, pending.eventArgs);
				}
			}
		}
		internal static void CheckRuntimeVersion() {
			// Called from the constructor, so a CLR older than version 2 fails construction.
			if(Environment.Version.Major < 2) {
				throw new System.Exception("This version of VELTELIX.Web.dll is built for ASP.NET 2.0 and above. " +
					"Please use the .NET 1.1 build to run on ASP.NET 1.1.");
			}
		}
		internal static IDesignerEditor CreateDesignerHelper() {
			// Keeps the full assembly identity and swaps only the name, so version and key must
			// match; Assembly.Load throws if the design assembly is missing.
			string asmToLoad = typeof(Control).Assembly.GetName().ToString();
			asmToLoad = asmToLoad.Replace("VELTELIX.Web", "VELTELIX.Web.Design");
			Assembly webDesignAsm = Assembly.Load(new AssemblyName(asmToLoad));
			// Find type in webDesignAsm that is IDesignerEditor
			Type initType = typeof(IDesignerEditor);
			System.Type[] designTypes = webDesignAsm.GetTypes();
			// The first type assignable to IDesignerEditor is created with its parameterless
			// constructor; null means none was found.
			foreach(Type anyType in designTypes) {
				if(!initType.IsAssignableFrom(anyType)) {
					continue;
				}
				IDesignerEditor initializer = (IDesignerEditor)Activator.CreateInstance(anyType);
				return initializer;
			}
			return null;
		}
		internal static bool HasDuplicateAssemblies(string errMsg) {
			int cnt = 0;
			// Counts loaded assemblies with this library's name, case-insensitively, ignoring
			// those without a file location; a message box is shown only when more than one is
			// found.
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			foreach(Assembly asm in asms) {
				AssemblyName asmName = asm.GetName();
				string name = asmName.Name.ToLower();
				if(name != "VELTELIX.Web".ToLower()) {
					continue;
				}
				if(asm.Location == null ||
					asm.Location == string.Empty) {
					continue;
				}
				cnt++;
			}
			if(cnt > 1) {
				// Write warnings only if there are more than one instance.
				System.Windows.Forms.MessageBox.Show(string.Format("Can not access {0} because multiple instances of VELTELIX.Web.dlls are loaded by Visual Studio.NET. This usually happens when you have multiple Web Forms from different projects opening in design view at the same time. Please close them, then restart Visual Studio.NET and try again.", errMsg),
					errMsg,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);
			}
			return cnt > 1;
		}
		internal static void ValidateVirtualPath(string argName, string str) {
			// Null or empty paths pass; any other value must be app-relative.
			if(StringHelpers.IsNonEmpty(str)) {
				if(!PathHelper.IsAppRelative(str))
					throw new System.ArgumentException(argName + " must begin with '~' or '~/'.");
			}
		}
		internal static System.Web.UI.Control FindInNamingContainer(System.Web.UI.Control namingContainer, string id) {
			// Searches only the naming container above the given control's own container level,
			// and returns null when there is none.
			if(namingContainer.NamingContainer != null) {
				System.Web.UI.Control result = namingContainer.NamingContainer.FindControl(id);
				return result;
			}
			return null;
		}
		internal static System.Web.UI.Control FindAncestorControl(System.Web.UI.Control parent, string id) {
			// Walks up the naming-container chain, searching each container above; the first match
			// wins and null means none matched.
			while(parent != null) {
				if(parent.NamingContainer != null) {
					System.Web.UI.Control result = parent.NamingContainer.FindControl(id);
					if(result != null) {
						return result;
					}
				}
				parent = parent.NamingContainer;
			}
			return null;
		}
		internal static string ResolveClientUrl(System.Web.UI.Control ctl, string basePath, string absoluteVirtualPath) {
			// A null path is returned unchanged.
			if(absoluteVirtualPath != null) {
				absoluteVirtualPath = PathHelper.ResolveClientUrl(ctl, basePath, absoluteVirtualPath);
			}
			return absoluteVirtualPath;
		}
		internal static string ResolveFileUrl(string absPath) {
			return PathHelper.NormalizePath(absPath);
		}
		internal static void ThrowConstructorNotSupported() {
			throw new System.NotSupportedException("This constructor should not be called.");
		}
		internal static bool ShowEditDialog(ControlDesigner designer, bool useBorderImages) {
			return ShowEditDialogWithContext(designer, useBorderImages, null);
		}
		internal static bool ShowEditDialogWithContext(ControlDesigner designer, bool useBorderImages, object context) {
			// Returns false for a component that is not a server control; the border-images flag
			// is set only for the edit call and reset in finally.
			System.Web.UI.Control ctl = designer.Component as System.Web.UI.Control;
			if(ctl == null) {
				return false;
			}
			string title = "Edit " + ctl.GetType().Name;
			try {
				bool changed = false;
				BorderImagesConverter.EditingBorderImages = useBorderImages;
				changed = DesignerServices.DesignerEditor.CanAcceptValue(ctl, context);
				// A true result from CanAcceptValue counts as a change: the designer is notified
				// and its design-time HTML is refreshed.
				if(changed) {
					if(designer is ControlDesignerBase) {
						((ControlDesignerBase)designer).NotifyComponentChanged();
					} else if(designer is ControlFrameDesigner) {
						((ControlFrameDesigner)designer).NotifyComponentChanged();
					}
					designer.UpdateDesignTimeHtml();
				}
				return changed;
			} catch(App.Internal.LicenseException) {
				System.Windows.Forms.MessageBox.Show(null,
					string.Format("VELTELIX.Web.dll found in the applicaton's bin directory does not match the one that the current installed {0} is linked with. This usually happens after you upgraded to a newer version but did not update VELTELIX.Web.dll in your existing applications' bin folder. Please manually copy VELTELIX.Web.dll from the install folder (Default is 'Program Files\\Fabrikam Studio') to your bin folder.\nEO.Web demo project keeps an extra copy of VELTELIX.Web.dll on the Web application's root folder. Please update that one as well.", title),
					"Version Mismatch",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);
				return false;
			} catch(System.TypeLoadException ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message, title);
				return false;
			} catch(System.Exception ex) {
				// A generic failure is shown and reported as false unless duplicate assemblies are
				// detected, in which case HasDuplicateAssemblies has already shown a message and
				// the exception propagates.
				if(!HasDuplicateAssemblies(title)) {
					System.Windows.Forms.MessageBox.Show(ex.Message, title);
					return false;
				}
				throw ex;
			} finally {
				BorderImagesConverter.EditingBorderImages = false;
			}
		}
		internal static Size GetImageSize(IStyledRenderer renderer, string url) {
			if(url == null) {
				return Size.Empty;
			}
			try {
				Stream stream;
				// A dot after the first character selects a web fetch: "a.gif" is fetched, while
				// ".gif" or "arrow" is opened as a resource; any failure yields Size.Empty.
				if(url.IndexOf(".") > 0) {
					url = renderer.GetStyleName(url);
					WebRequest request = WebRequest.Create(url);
					using(WebResponse response = request.GetResponse()) {
						stream = response.GetResponseStream();
						return GetBitmapSize(stream);
					}
				}
				stream = DesignerServices.StringResolver.OpenResource(url);
				return GetBitmapSize(stream);
			} catch {
				return Size.Empty;
			}
		}
		private static Size GetBitmapSize(Stream stream) {
			// The bitmap is disposed after its size is read.
			using(Bitmap bitmap = new Bitmap(stream)) {
				return bitmap.Size;
			}
		}
		/// <summary>
		/// Built with StateKey.StateVersion as its last base argument; each GetState call writes
		/// the control's current ClientID into slot 0 before returning the bag.
		/// </summary>
		private class ClientIdStateStore : PairedStateNode {
			private System.Web.UI.Control _ctl_;
			public ClientIdStateStore(System.Web.UI.Control ctl):base(null, 0, (int)StateKey.StateVersion) {
				_ctl_ = ctl;
			}
			public override SerializableStateBag GetState() {
				SerializableStateBag state = EnsuredState;
				state[0] = _ctl_.ClientID;
				return state;
			}
		}
		private class PendingEvent {
			public string eventName;
			public System.EventArgs eventArgs;
			public PendingEvent() {
			}
		}
		/// <summary>
		/// Slot numbers for the store; StateVersion is passed to the store's base constructor.
		/// </summary>
		private enum StateKey {
			ControlId = 0,
			ElementText = 1,
			UniqueId = 2,
			ParentClientId = 3,
			ErrorScript = 4,
			OnLoadScript = 5,
			OnUnloadScript = 6,
			OnErrorScript = 7,
			OnMessageScript = 8,
			PostBackReference = 9,
			ExtraAttributeNames = 10,
			ClientStateFlag = 11,
			StateVersion = 12
		}
		event EventHandler IComponent.Disposed {
			// Forwards subscriptions to the base control's Disposed event.
			add { this.Disposed += value; }
			remove { this.Disposed -= value; }
		}
		ISite IComponent.Site {
			get { return base.Site; }
			set {
				// After assigning the site, a design-mode site is also attached through
				// SiteHelper.
				Site = value;
				if(value != null && value.DesignMode) {
					SiteHelper.AttachSite(value);
				}
			}
		}
		void IDisposable.Dispose() {
			// Forwards to the base control's Dispose.
			base.Dispose();
		}
	}
}
