/*
 * Defines the abstract base for navigation controls. Each control keeps a tree of navigation items
 * under one root item, plus a collection of look items, all held through a custom state node with
 * fixed numeric slots. Most public properties read and write those slots or delegate to the root
 * group's style and data settings. At PreRender the control binds data if needed, picks and merges
 * a skin by ControlSkinID, applies styles and builds scroll buttons; RenderBody then auto-selects
 * the item matching the current request before the renderer writes markup. Data binding fills the
 * tree from an XML file, a hierarchical data source or the root group's own binding, while
 * CustomItem controls are kept in a hidden host whose view state is saved per item path. Postbacks
 * carry an item path, which is looked up to validate, click and raise ItemClick.
 */
namespace VELTELIX.Web {
	using System;
	using System.Drawing;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.IO;
	using System.ComponentModel;
	using System.Xml;
	using System.Collections;
	using System.Text;
	using App.Internal;
	using System.Web;
	using System.Collections.Specialized;
	using System.Threading;

	/// <summary>
	/// Base class of all navigation controls.
	/// </summary>
	[Designer(typeof(NavigatorDesigner))]
	public abstract class BaseNavigator : DataBoundControl, IPostBackEventHandler, IPostBackDataHandler, INavigationBuilder {

		/// <summary>
		/// Root of the item tree; its Group2 is the top-level group that the appearance and data
		/// properties delegate to. Set once in the constructor by CreateRootItems and also stored
		/// in state slot 3.
		/// </summary>
		private NavigationItem rootItem;
		/// <summary>
		/// Named look items that items can reference by ID; merged with a skin's looks by ItemID in
		/// MergeFrom and stored in state slot 4.
		/// </summary>
		private LookItemCollection looks;

		/// <summary>
		/// Skin picked from SkinCatalog in OnPreRender when ControlSkinID is set and the control
		/// isn't dirty; while it is null, RegisterClientState skips the skin merge.
		/// </summary>
		private BaseNavigator skin;

		/// <summary>
		/// Only read and written on a skin instance, under a lock in ApplySkin, so a skin's own
		/// styles are applied once no matter how many navigators use it.
		/// </summary>
		private bool skinApplied;

		/// <summary>
		/// Scroll buttons, created fresh by ApplyStyles(false) only while EnableScrolling is true;
		/// they stay null until then, so callers check them before use.
		/// </summary>
		private MenuItem upScroller;
		private MenuItem downScroller;

		/// <summary>
		/// Cached base navigator type; Unknown means it has not been computed yet.
		/// </summary>
		private NavigatorType navigatorType;
		/// <summary>
		/// Set by MarkDirty and copied from another navigator by PropagateDirty.
		/// </summary>
		private bool stateDirty;
		/// <summary>
		/// When a derived class sets this, Height reads as Unit.Empty and ignores assignments.
		/// </summary>
		protected bool HeightIgnored;
		/// <summary>
		/// Guards AutoSelect so it runs at most once per instance.
		/// </summary>
		private bool autoSelected;

		/// <summary>
		/// Built lazily in GetViewStateTypes.
		/// </summary>
		private EnumRegistry viewStateTypes;
		/// <summary>
		/// Created in the constructor before anything touches state; every ReadState and WriteState
		/// call goes through it.
		/// </summary>
		private PairedStateNode stateNode;

		/// <summary>
		/// Hidden container for CustomItem controls; null until the first custom item is
		/// registered, and the two maps below are created together with it.
		/// </summary>
		private BaseNavigator.ViewStateHost customItemHost;

		/// <summary>
		/// Maps a custom item's ClientID to the item, used by FindCustomItemByClientId.
		/// </summary>
		private Hashtable customItemsByClientId;

		/// <summary>
		/// Maps NavigationItem.Path to its custom item; its keys are also the keys of the saved
		/// custom view state.
		/// </summary>
		private Hashtable customItemsByPath;

		/// <summary>
		/// Backing fields for the four events, updated with the compare-exchange loops in the event
		/// accessors.
		/// </summary>
		private NavigationItemEventHandler itemClick;
		private NavigationItemEventHandler itemCreated;
		private NavigationItemEventHandler customItemCreated;
		private NavigationItemEventHandler itemDataBound;

		/// <summary>
		/// Derived classes create the root item and look collection here. It is called from the
		/// base constructor, so it runs before any derived constructor body; both outputs are
		/// written into state right afterwards.
		/// </summary>
		protected abstract void CreateRootItems(out NavigationItem rootItem, out LookItemCollection looks);

		/// <summary>
		/// Getters pass this bag to static SerializableStateBag helpers that supply a default,
		/// while setters go through WriteState and its EnsuredState.
		/// </summary>
		private SerializableStateBag ReadState() {
			return this.stateNode.State;
		}

		private SerializableStateBag WriteState() {
			return this.stateNode.EnsuredState;
		}

		/// <summary>
		/// Returns the custom node so the base class reaches state through CustomStateStore, which
		/// wraps the base part.
		/// </summary>
		protected override PairedStateNode GetPart() {
			return this.stateNode;
		}

		private PairedStateNode CreateStateNode() {
			return new CustomStateStore(this, base.GetPart());
		}

		/// <summary>
		/// Writes values computed at read time into the bag each time CustomStateStore.GetState
		/// runs. Slot 0 (DefaultSlot) gets the concrete navigator type, and slots 21 and 22
		/// (UpScroller, DownScroller) get the scroll buttons only while scrolling is on. These raw
		/// numbers must stay in step with NavigatorStateKey.
		/// </summary>
		private void FillState(SerializableStateBag state)
		{
			state[0] = ControlKindResolver.GetNavigatorType(this);
			if (this.EnableScrolling) {
				state[21] = this.upScroller;
				state[22] = this.downScroller;
			}

			// When the MultiPage control is found in the naming container, its ClientID replaces
			// the server ID in slot 16, the same slot MultiPageID reads, so the property returns
			// the client ID afterwards; if the control isn't found the slot is left as set.
			string id = this.MultiPageID;
			if (StringHelpers.IsNonEmpty(id))
			{
				System.Web.UI.Control c = this.NamingContainer.FindControl(id);
				if (c != null)
				{
					id = c.ClientID;
					state[16] = id;
				}
			}
		}

		/// <summary>
		/// Null until a custom item has been registered.
		/// </summary>
		internal System.Web.UI.Control GetHostControl()
		{
			return this.customItemHost;
		}

		/// <summary>
		/// Saves each custom item's base view state in a Hashtable keyed by item path, or returns
		/// null when no host exists. Called through ViewStateHost.SaveViewState.
		/// </summary>
		private object SaveCustomItemsState()
		{
			if (this.customItemHost != null)
			{
				Hashtable hashs = new Hashtable();
				foreach (DictionaryEntry de in this.customItemsByPath)
				{
					CustomItem c = (CustomItem)de.Value;
					hashs[de.Key] = c.SaveBaseViewState();
				}
				return hashs;
			}
			return null;
		}

		/// <summary>
		/// Restores view state by path, so the custom items must already be registered under the
		/// same paths they had when the state was saved; entries with a null value are skipped.
		/// </summary>
		private void LoadCustomItemsState(object savedState)
		{
			if (savedState != null)
			{
				if (this.customItemsByPath != null)
				{
					Hashtable hashs = (Hashtable)savedState;
					foreach (DictionaryEntry de in hashs)
					{
						if (de.Value != null)
						{
							CustomItem c = (CustomItem)this.customItemsByPath[de.Key];
							c.LoadBaseViewState(de.Value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the host and both maps on first use and adds the host to this control's
		/// children, so custom items join the page's control tree and view state. The item is then
		/// indexed by ClientID and by Path; a repeated path or ClientID overwrites the earlier
		/// entry.
		/// </summary>
		private void RegisterCustomItem(NavigationItem item)
		{
			if (this.customItemHost == null)
			{
				this.customItemHost = new ViewStateHost();
				this.customItemsByClientId = new Hashtable();
				this.customItemsByPath = new Hashtable();
				this.Controls.Add(this.customItemHost);
			}

			CustomItem c = item.CustomItemInstance;
			// Added to the host before ClientID is read, so the ID reflects the host's naming
			// container.
			this.customItemHost.Controls.Add(c);
			this.customItemsByClientId[c.ClientID] = c;
			this.customItemsByPath[item.Path] = c;
		}

		/// <summary>
		/// Returns null when no custom item was ever registered or the ClientID is unknown, since a
		/// Hashtable returns null for a missing key.
		/// </summary>
		internal CustomItem FindCustomItemByClientId(string clientId) {
			if (this.customItemHost == null)
				return null;
			return (CustomItem)this.customItemsByClientId[clientId];
		}

		/// <summary>
		/// Removes the item's custom control from the host and from both maps; does nothing when
		/// there is no host or the item has no custom instance.
		/// </summary>
		internal void UnregisterCustomItem(NavigationItem item)
		{
			if (this.customItemHost != null)
			{
				CustomItem c = item.CustomItemInstance;
				if (c != null)
				{
					this.customItemHost.Controls.Remove(c);
					if (c.ClientID != null)
						this.customItemsByClientId.Remove(c.ClientID);
					this.customItemsByPath.Remove(item.Path);
				}
			}
		}

		/// <summary>
		/// Reports whether the top-level group has content.
		/// </summary>
		bool INavigationBuilder.IsEnabled()
		{
			return this.RootGroup2.HasContent();
		}

		/// <summary>
		/// Order matters: the state node must exist before WriteState is used, and CreateRootItems
		/// must run before RootItem is touched. Afterwards the root group's CssText is cleared, and
		/// the last two setters write explicit False onto the root item, so RaisesServerEvent and
		/// CausesValidation start as false rather than unset.
		/// </summary>
		public BaseNavigator()
			: base(HtmlTextWriterTag.Div, typeof(INavigatorRenderer))
		{
			this.MarkStateChanged();

			this.stateNode = CreateStateNode();
			this.CreateRootItems(out this.rootItem, out this.looks);
			this.WriteState()[(int)NavigatorStateKey.RootItemSlot] = this.rootItem;
			this.WriteState()[(int)NavigatorStateKey.LooksSlot] = this.looks;

			this.RootItem.Group2.Style.CssText = null;
			this.RaisesServerEvent = false;
			this.CausesValidation = false;
		}

		/// <summary>
		/// The state object is cast to the renderer interface given to the base constructor; the
		/// cast throws if GetState returns anything else.
		/// </summary>
		protected INavigatorRenderer GetLifecycle()
		{
			return (INavigatorRenderer)this.GetState();
		}

		/// <summary>
		/// Auto is replaced by the virtual default, which is Horizontal unless a derived class
		/// overrides GetDefaultOrientation; explicit values pass through unchanged.
		/// </summary>
		protected internal Orientation GetEffectiveOrientation()
		{
			if (this.Orientation == Orientation.Auto)
			{
				return this.GetDefaultOrientation();
			}
			else
				return this.Orientation;
		}

		protected virtual Orientation GetDefaultOrientation() {
			return Orientation.Horizontal;
		}

		/// <summary>
		/// For Right alignment a 99% wide empty cell goes before the items and pushes them right.
		/// AddTrailingSpacer adds the same cell after the items for Left, so any other alignment
		/// gets no spacer. Called from RenderItems.
		/// </summary>
		protected virtual string AddLeadingSpacer(string html)
		{
			if (this.TopLevelItemAlign == TopLevelItemAlign.Right)
			{
				html += "<td width='99%'></td>";
			}
			return html;
		}

		protected virtual string AddTrailingSpacer(string html)
		{
			if (this.TopLevelItemAlign == TopLevelItemAlign.Left)
			{
				html += "<td width='99%'></td>";
			}
			return html;
		}

		/// <summary>
		/// The name of the client side JavaScript function to be executed when a navigation item is clicked.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("The name of the client side JavaScript function to be executed when a navigation item is clicked.")]
		public string ClientSideOnItemClick
		{
			// Each ClientSideOn property stores a JavaScript function name in its own state slot;
			// nothing here checks that the function exists.
			get
			{
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ClientSideOnItemClick2);
			}
			set
			{
				this.WriteState()[(int)NavigatorStateKey.ClientSideOnItemClick2] = value;
			}
		}
		/// <summary>
		/// The name of the client side JavaScript function to be executed when user clicks the mouse on a navigation item.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("The name of the client side JavaScript function to be executed when user clicks the mouse on a navigation item.")]
		public string ClientSideOnItemMouseDown {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ClientSideOnItemMouseDown2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.ClientSideOnItemMouseDown2] = value;
			}
		}
		/// <summary>
		/// The name of the client side JavaScript function to be executed when the mouse cursor moves over a navigation item.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("The name of the client side JavaScript function to be executed when the mouse cursor moves over a navigation item.")]
		public string ClientSideOnItemMouseOver {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ClientSideOnItemMouseOver2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.ClientSideOnItemMouseOver2] = value;
			}
		}
		/// <summary>
		/// The name of the client side JavaScript function to be executed when the mouse cursor leaves a navigation item.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("The name of the client side JavaScript function to be executed when the mouse cursor leaves a navigation item.")]
		public string ClientSideOnItemMouseOut {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ClientSideOnItemMouseOut2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.ClientSideOnItemMouseOut2] = value;
			}
		}
		/// <summary>
		/// The name of the client side JavaScript function to be executed when the mouse cursor leaves the control.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("The name of the client side JavaScript function to be executed when the mouse cursor leaves the control.")]
		public string ClientSideOnMouseOut {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ClientSideOnMouseOut2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.ClientSideOnMouseOut2] = value;
			}
		}
		/// <summary>
		/// The name of the client side JavaScript function to be executed when a navigation group is about to expand.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("The name of the client side JavaScript function to be executed when a navigation group is about to expand.")]
		[DesignMarker]
		public string ClientSideOnGroupExpand {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ClientSideOnGroupExpand2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.ClientSideOnGroupExpand2] = value;
			}
		}
		/// <summary>
		/// The name of the client side JavaScript function to be executed when a group has just collapsed.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("The name of the client side JavaScript function to be executed when a group has just collapsed.")]
		[DesignMarker]
		public string ClientSideOnGroupCollapsed {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ClientSideOnGroupCollapsed2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.ClientSideOnGroupCollapsed2] = value;
			}
		}
		/// <summary>
		/// Like the other appearance overrides below, this reads and writes the root group's style
		/// instead of the WebControl style, which is why designer serialization is hidden.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(System.Drawing.Color), "")]
		[Description("Specifies back color of the control.")]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Color BackColor {
			get {
				return this.RootGroup2.Style.BackColor;
			}
			set {
				this.RootGroup2.Style.BackColor = value;
			}
		}
		/// <summary>
		/// Specifies border color of the top level group.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(System.Drawing.Color), "")]
		[Browsable(true)]
		[Description("Specifies border color of the top level group.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public override Color BorderColor {
			get {
				return this.RootGroup2.Style.BorderColor;
			}
			set {
				this.RootGroup2.Style.BorderColor = value;
			}
		}
		/// <summary>
		/// Specifies border style of the control. 
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(System.Web.UI.WebControls.BorderStyle.NotSet)]
		[Browsable(true)]
		[Description("Specifies border style of the control. ")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public override System.Web.UI.WebControls.BorderStyle BorderStyle {
			get {
				return this.RootGroup2.Style.BorderStyle;
			}
			set {
				this.RootGroup2.Style.BorderStyle = value;
			}
		}
		/// <summary>
		/// Specifies border width (in pixel) of top level group.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Unit), "")]
		[Browsable(true)]
		[Description("Specifies border width (in pixel) of top level group.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public override Unit BorderWidth {
			// int.MinValue in the group style means no border width and is reported as Unit.Empty;
			// any other value is returned as a pixel Unit.
			get {
				int w = this.RootGroup2.Style.BorderWidth;
				if (w == int.MinValue)
					return Unit.Empty;
				else
					return new Unit(this.RootGroup2.Style.BorderWidth);
			}
			// Only pixel units are accepted, so a value such as 50% throws. A fractional pixel
			// count is truncated by the int cast, so 2.7px is stored as 2.
			set {
				if (value.Type != UnitType.Pixel)
					throw new Exception("Only pixel unit type is supported.");
				this.RootGroup2.Style.BorderWidth = (int)value.Value;
			}
		}
		/// <summary>
		/// Specifies the foreground color of top level group.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(System.Drawing.Color), "")]
		[Description("Specifies the foreground color of top level group.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public override Color ForeColor {
			get {
				return this.RootGroup2.Style.ForeColor;
			}
			set {
				this.RootGroup2.Style.ForeColor = value;
			}
		}
		/// <summary>
		/// Specifies the CSS class name applied to top level group. 
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("Specifies the CSS class name applied to top level group. ")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public override string CssClass {
			get {
				return this.RootGroup2.Style.CssClass;
			}
			set {
				this.RootGroup2.Style.CssClass = value;
			}
		}
		/// <summary>
		/// Gets or sets the value indicating whether scrolling is enabled.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets the value indicating whether scrolling is enabled.")]
		public bool EnableScrolling {
			// When IsScrollingSupported returns false, the getter is always false and the setter
			// discards the value; otherwise the flag is stored as 1 or 0.
			get {
				return this.IsScrollingSupported() && SerializableStateBag.GetInt(this.ReadState(), (int)NavigatorStateKey.EnableScrolling2, 0) != 0;
			}
			set {
				if (this.IsScrollingSupported()) {
					this.WriteState().SetInt((int)NavigatorStateKey.EnableScrolling2, value ? 1 : 0, 0);
				}
			}
		}
		protected virtual bool IsScrollingSupported() {
			return true;
		}
		/// <summary>
		/// Specifies a scroll speed ranging from 1 to 100. The default speed is 6.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(int.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		[Description("Specifies a scroll speed ranging from 1 to 100. The default speed is 6.")]
		public int ScrollSpeed
		{
			// int.MinValue means unset and is stored as is; any other value is clamped to 0..100,
			// so 150 becomes 100 and -5 becomes 0.
			get
			{
				return SerializableStateBag.GetInt(this.ReadState(), (int)NavigatorStateKey.ScrollSpeed2);
			}
			set
			{
				if (value != int.MinValue)
				{
					if (value < 0)
						value = 0;
					if (value > 100)
						value = 100;
				}
				this.WriteState()[(int)NavigatorStateKey.ScrollSpeed2] = value;
			}
		}
		/// <summary>
		/// Gets or sets the look ID for upper scroller.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("Gets or sets the look ID for upper scroller.")]
		[Editor(typeof(NavigationItemIdEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string ScrollUpLookID
		{
			get
			{
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ScrollUpLookId);
			}
			set
			{
				this.WriteState()[(int)NavigatorStateKey.ScrollUpLookId] = value;
			}
		}
		/// <summary>
		/// Gets or sets the look ID for down scroller.
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets the look ID for down scroller.")]
		[DefaultValue(null)]
		[Editor(typeof(NavigationItemIdEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string ScrollDownLookID
		{
			get
			{
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.ScrollDownLookId);
			}
			set
			{
				this.WriteState()[(int)NavigatorStateKey.ScrollDownLookId] = value;
			}
		}
		/// <summary>
		/// Gets or sets the value indicating whether control state should be saved across pages.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets the value indicating whether control state should be saved across pages.")]
		public bool SaveStateCrossPages {
			get {
				return SerializableStateBag.GetInt(this.ReadState(), (int)NavigatorStateKey.SaveStateCrossPages2, 0) != 0;
			}
			set {
				this.WriteState().SetInt((int)NavigatorStateKey.SaveStateCrossPages2, value ? 1 : 0, 0);
			}
		}
		/// <summary>
		/// Gets or sets the name of the cookie that is used to save control state across pages.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("Gets or sets the name of the cookie that is used to save control state across pages.")]
		public string StateCookieName
		{
			get
			{
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.StateCookieName2, null);
			}
			set
			{
				this.WriteState().SetString((int)NavigatorStateKey.StateCookieName2, value, null);
			}
		}
		/// <summary>
		/// Gets or sets the character used to delimit the path of a item in a navigation control.
		/// </summary>
		[Category("Data")]
		[DefaultValue('/')]
		[Description("Gets or sets the character used to delimit the path of a item in a navigation control.")]
		public char PathSeparator
		{
			// The separator is stored as a one-character string with "/" as the default; an empty
			// stored string also yields '/', and only the first character is used.
			get {
				string c = SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.PathSeparator2, "/");
				if (StringHelpers.IsNonEmpty(c))
					return c[0]; else
					return '/';
			}
			set {
				this.WriteState().SetString((int)NavigatorStateKey.PathSeparator2, value.ToString(), "/");
			}
		}
		/// <summary>
		/// Gets or sets the ID of the associated MultiPage control.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("Gets or sets the ID of the associated MultiPage control.")]
		[Editor(typeof(PageNameListEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string MultiPageID {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.MultiPageId);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.MultiPageId] = value;
			}
		}

		/// <summary>
		/// Specifies the url of the image when a navigation item's Checked property is true. 
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("Specifies the url of the image when a navigation item's Checked property is true. ")]
		[Editor(typeof(ImagePreviewEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignMarker]
		public string CheckIconUrl
		{
			get
			{
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.CheckIconUrl2);
			}
			set
			{
				this.WriteState()[(int)NavigatorStateKey.CheckIconUrl2] = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating to hide or disable navigation items based on roles.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets a value indicating to hide or disable navigation items based on roles.")]
		[DesignMarker]
		public bool HideRoleDisabledItems {
			get {
				return SerializableStateBag.GetInt(this.ReadState(), (int)NavigatorStateKey.HideRoleDisabledItems2, 0) != 0;
			}
			set {
				this.WriteState().SetInt((int)NavigatorStateKey.HideRoleDisabledItems2, value ? 1 : 0, 0);
			}
		}
		/// <summary>
		/// Specifies how navigation control automatically selects navigation items. 
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(NavigatorAutoSelectSource.Auto)]
		[Description("Specifies how navigation control automatically selects navigation items. ")]
		[Editor(typeof(AutoSelectSourceEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignMarker]
		public NavigatorAutoSelectSource AutoSelectSource
		{
			get
			{
				return (NavigatorAutoSelectSource)SerializableStateBag.GetInt(this.ReadState(), (int)NavigatorStateKey.AutoSelectSource2, (int)NavigatorAutoSelectSource.Auto);
			}
			set
			{
				this.WriteState().SetInt((int)NavigatorStateKey.AutoSelectSource2, (int)value, (int)NavigatorAutoSelectSource.Auto);
			}
		}
		/// <summary>
		/// Specifies options on how to highlight a navigation item which points to currently browsing page.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(NavigatorAutoSelectTarget.Item)]
		[Description("Specifies options on how to highlight a navigation item which points to currently browsing page.")]
		[DesignMarker]
		public NavigatorAutoSelectTarget AutoSelectTarget
		{
			get
			{
				return (NavigatorAutoSelectTarget)SerializableStateBag.GetInt(this.ReadState(), (int)NavigatorStateKey.AutoSelectTarget2, (int)NavigatorAutoSelectTarget.Item);
			}
			set
			{
				this.WriteState().SetInt((int)NavigatorStateKey.AutoSelectTarget2, (int)value, (int)NavigatorAutoSelectTarget.Item);
			}
		}
		/// <summary>
		/// Specifies the orientation of top level group.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(Orientation.Auto)]
		[Description("Specifies the orientation of top level group.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public Orientation Orientation {
			// Only a root group that is a BaseMenuItemGroup carries an orientation; for other
			// groups the getter reports Auto and the setter does nothing.
			get {
				NavigationItemGroup g = this.RootGroup2;
				if (g is BaseMenuItemGroup)
					return ((BaseMenuItemGroup)g).Orientation;
				return Orientation.Auto;
			}
			set {
				NavigationItemGroup g = this.RootGroup2;
				if (g is BaseMenuItemGroup)
					((BaseMenuItemGroup)g).Orientation = value;
			}
		}
		/// <summary>
		/// Gets or sets a boolean indicates if a server side ItemClick event should be raised when an item is clicked.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets a boolean indicates if a server side ItemClick event should be raised when an item is clicked.")]
		public bool RaisesServerEvent
		{
			// True only when the root item holds NullableBool.True, so an unset value reads as
			// false.
			get
			{
				return RootItem.RaisesServerEvent == NullableBool.True;
			}
			set
			{
				RootItem.RaisesServerEvent = value ? NullableBool.True : NullableBool.False;
			}
		}
		/// <summary>
		/// Gets or sets a boolean indicates if clicking an item causes validation to be performed on any controls that require validation. 
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets a boolean indicates if clicking an item causes validation to be performed on any controls that require validation. ")]
		[DesignMarker]
		public bool CausesValidation
		{
			// Stored on the root item like RaisesServerEvent; RaisePostBackEvent reads this
			// control-level value only when the posted path matches no item.
			get
			{
				return RootItem.CausesValidation == NullableBool.True;
			}
			set
			{
				RootItem.CausesValidation = value ? NullableBool.True : NullableBool.False;
			}
		}
		/// <summary>
		/// Gets or sets the value to specify how navigation items in top level horizontal group are aligned.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(TopLevelItemAlign.Left)]
		[Description("Gets or sets the value to specify how navigation items in top level horizontal group are aligned.")]
		public TopLevelItemAlign TopLevelItemAlign
		{
			// Stored as an int slot, with Left as the default.
			get
			{
				return (TopLevelItemAlign)SerializableStateBag.GetInt(this.ReadState(), (int)NavigatorStateKey.TopLevelItemAlign2, (int)TopLevelItemAlign.Left);
			}
			set
			{
				this.WriteState().SetInt((int)NavigatorStateKey.TopLevelItemAlign2, (int)value, (int)TopLevelItemAlign.Left);
			}
		}
		/// <summary>
		/// Gets or sets the target window to display NavigateUrl.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("Gets or sets the target window to display NavigateUrl.")]
		public string TargetWindow {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.TargetWindow2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.TargetWindow2] = value;
			}
		}
		/// <summary>
		/// Looks up a nabvigation item.
		/// </summary>
		public NavigationItem FindItem(string path) 
		{
			// The path is made to start with the separator and then split on it; the leading empty
			// segment is why the group search starts at index 1. For example "File/Open" becomes
			// "/File/Open", which splits to "", "File", "Open". An empty string becomes "/" and
			// returns the root item itself.
			if (path != null && (path.Length == 0 || path[0] != this.PathSeparator)) {
				path = this.PathSeparator + path;
			}
			if (path == this.PathSeparator.ToString())
				return this.RootItem;
			string[] a = path.Split(this.PathSeparator);
			return this.RootGroup2.FindItemByPath(a, 1);
		}

		/// <summary>
		/// Search within item text/value or id for a given string. Use NavigationItemSearchOptions.Multiple to indicate that you are expecting multiple items in the collection, and exclude the Exact flag if you want partial matches.
		/// </summary>
		public NavigationItem[] SearchItems(string s, NavigationItemSearchOptions options) 
		{
			// SearchText and SearchValue are mutually exclusive; with neither flag set, the search
			// runs over ItemID.
			if ((options & NavigationItemSearchOptions.SearchText) != 0 && (options & NavigationItemSearchOptions.SearchValue) != 0)
				throw new ArgumentException("NavigationItemSearchOptions.SearchText and NavigationItemSearchOptions.SearchValue can not be applied at the same time.", "options");

			// The root item itself is tested too, and results come back in depth-first pre-order.
			ArrayList a = new ArrayList();
			this.SearchRecursive(this.RootItem, a, s, options);
			return (NavigationItem[])a.ToArray(typeof(NavigationItem));
		}

		/// <summary>
		/// With no options the match is a case-sensitive substring test on ItemID.
		/// </summary>
		public NavigationItem[] SearchItems(string itemId)
		{
			return this.SearchItems(itemId, NavigationItemSearchOptions.None);
		}

		/// <summary>
		/// Occurs when a navigation item is clicked. The event argument contains the object that caused the event.
		/// </summary>
		[Description("Occurs when a navigation item is clicked. The event argument contains the object that caused the event.")]
		public event NavigationItemEventHandler ItemClick
		{
			// Lock-free add: combine with the current delegate and retry if another thread
			// replaced the field between the read and CompareExchange. The remove accessor and the
			// other three events follow the same pattern.
			add
			{
				NavigationItemEventHandler h = itemClick;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Combine(old, value);
					h = Interlocked.CompareExchange(ref itemClick, nh, old);
				} while (h != old);
			}
			remove
			{
				NavigationItemEventHandler h = itemClick;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Remove(old, value);
					h = Interlocked.CompareExchange(ref itemClick, nh, old);
				} while (h != old);
			}
		}
		/// <summary>
		/// Occurs when a navigation item is created during data binding.
		/// </summary>
		[Description("Occurs when a navigation item is created during data binding.")]
		public event NavigationItemEventHandler ItemCreated
		{
			add
			{
				NavigationItemEventHandler h = itemCreated;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Combine(old, value);
					h = Interlocked.CompareExchange(ref itemCreated, nh, old);
				} while (h != old);
			}
			remove
			{
				NavigationItemEventHandler h = itemCreated;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Remove(old, value);
					h = Interlocked.CompareExchange(ref itemCreated, nh, old);
				} while (h != old);
			}
		}
		/// <summary>
		/// Occurs when a CustomItem is created during data binding.
		/// </summary>
		[Description("Occurs when a CustomItem is created during data binding.")]
		public event NavigationItemEventHandler CustomItemCreated
		{
			add
			{
				NavigationItemEventHandler h = customItemCreated;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Combine(old, value);
					h = Interlocked.CompareExchange(ref customItemCreated, nh, old);
				} while (h != old);
			}
			remove
			{
				NavigationItemEventHandler h = customItemCreated;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Remove(old, value);
					h = Interlocked.CompareExchange(ref customItemCreated, nh, old);
				} while (h != old);
			}
		}
		/// <summary>
		/// Occurs after a navigation item is initialized from a data source.
		/// </summary>
		[Description("Occurs after a navigation item is initialized from a data source.")]
		public event NavigationItemEventHandler ItemDataBound
		{
			add
			{
				NavigationItemEventHandler h = itemDataBound;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Combine(old, value);
					h = Interlocked.CompareExchange(ref itemDataBound, nh, old);
				} while (h != old);
			}
			remove
			{
				NavigationItemEventHandler h = itemDataBound;
				NavigationItemEventHandler old;
				do
				{
					old = h;
					NavigationItemEventHandler nh = (NavigationItemEventHandler)Delegate.Remove(old, value);
					h = Interlocked.CompareExchange(ref itemDataBound, nh, old);
				} while (h != old);
			}
		}

		/// <summary>
		/// Raised after the item's own OnClick in RaisePostBackEvent.
		/// </summary>
		protected virtual void OnItemClick(NavigationItem item) {
			if (this.itemClick != null)
				this.itemClick(this, new NavigationItemEventArgs(item));
		}

		internal void RaiseItemCreated(NavigationItem item) {
			if (this.itemCreated != null)
				this.itemCreated(this, new NavigationItemEventArgs(item));
		}

		/// <summary>
		/// The item is registered in the custom item host before handlers run, so handlers can
		/// already find its custom control by ClientID.
		/// </summary>
		internal void RaiseCustomItemCreated(NavigationItem item) {
			this.RegisterCustomItem(item);
			if (this.customItemCreated != null)
				this.customItemCreated(this, new NavigationItemEventArgs(item));
		}

		internal void RaiseItemDataBound(NavigationItem item) {
			if (this.itemDataBound != null)
				this.itemDataBound(this, new NavigationItemEventArgs(item));
		}

		[Browsable(false)]
		public override string AccessKey {
			get {
				return base.AccessKey;
			}
			set {
				base.AccessKey = value;
			}
		}

		/// <summary>
		/// Gated by the protected HeightIgnored flag, which only derived classes set; the property
		/// is also hidden from the property grid.
		/// </summary>
		[Browsable(false)]
		public override Unit Height
		{
			get
			{
				if (!this.HeightIgnored)
					return base.Height;
				return Unit.Empty;
			}
			set
			{
				if (!this.HeightIgnored)
					base.Height = value;
			}
		}

		[Browsable(false)]
		public override System.Web.UI.WebControls.FontInfo Font
		{
			get
			{
				return base.Font;
			}
		}

		/// <summary>
		/// Supplies the collection type used for this control's children, including the custom item
		/// host.
		/// </summary>
		protected override ControlCollection CreateControlCollection()
		{
			return new NavigatorControlCollection(this);
		}

		NavigationItemGroup INavigationBuilder.RootGroup {
			get { return this.RootGroup2; }
		}

		/// <summary>
		/// Shortcut to the root item's group, which holds the style, data source and bindings that
		/// the public properties delegate to.
		/// </summary>
		internal NavigationItemGroup RootGroup2 {
			get { return this.rootItem.Group2; }
		}

		LookItemCollection INavigationBuilder.Looks {
			get { return this.Looks2; }
		}

		internal LookItemCollection Looks2 {
			get { return this.looks; }
		}

		NavigationItemCollection INavigationBuilder.Items3 {
			get { return this.NavigationItems; }
		}
		/// <summary>
		/// The top-level items are the root item's sub items.
		/// </summary>
		internal NavigationItemCollection NavigationItems {
			get { return this.RootItem.SubItems2; }
		}

		/// <summary>
		/// Computed once from the concrete control and cached; later calls return the cached base
		/// type.
		/// </summary>
		NavigatorType INavigationBuilder.GetNavigatorType()
		{
			if (this.navigatorType == NavigatorType.Unknown)
				this.navigatorType = ControlKindResolver.GetBaseType(ControlKindResolver.GetNavigatorType(this));
			return this.navigatorType;
		}


		internal NavigationItem RootItem {
			get { return this.rootItem; }
		}

		/// <summary>
		/// The parent control must be a BaseNavigator; its full state, item tree and looks are
		/// copied into this one.
		/// </summary>
		protected override void OnAttached()
		{
			BaseNavigator o = (BaseNavigator)this.ParentControl;
			ApplyState(o, true);
			this.rootItem.CopyFrom(o.rootItem, true, true);
			o.Looks2.CopyItemsTo(this.looks);
		}

		void INavigationBuilder.ApplyState(BaseNavigator source, bool full)
		{
			ApplyState(source, full);
		}

		/// <summary>
		/// Copies appearance, layout, selection, scrolling and design options from source. With
		/// full set it also copies image and CSS settings, the client-side handler names, Shortcut,
		/// ForceSSL, HideRoleDisabledItems, XmlFile, Visible and MultiPageID; without it those are
		/// left as they are.
		/// </summary>
		protected virtual void ApplyState(BaseNavigator source, bool full)
		{
			this.ForeColor = source.ForeColor;
			this.BackColor = source.BackColor;
			this.BorderWidth = source.BorderWidth;
			this.BorderStyle = source.BorderStyle;
			this.BorderColor = source.BorderColor;
			this.Width = source.Width;
			this.TopLevelItemAlign = source.TopLevelItemAlign;

			this.CopyBorderImages(source, full);

			// Assigns the source root group style over the individual colour and border values set
			// above, then copies the group's own settings.
			this.RootGroup2.Style.Assign(source.RootGroup2.Style);
			this.RootGroup2.CopyFrom(source.RootGroup2, false, false);
			this.CheckIconUrl = source.CheckIconUrl;


			if (full)
			{
				this.ImageBaseDirectory = source.ImageBaseDirectory;
				this.CssFile = source.CssFile;
				this.CssBlock = source.CssBlock;

				this.ClientSideOnItemClick = source.ClientSideOnItemClick;
				this.ClientSideOnItemMouseDown = source.ClientSideOnItemMouseDown;
				this.ClientSideOnItemMouseOut = source.ClientSideOnItemMouseOut;
				this.ClientSideOnItemMouseOver = source.ClientSideOnItemMouseOver;
				this.ClientSideOnMouseOut = source.ClientSideOnMouseOut;
				this.ClientSideOnGroupExpand = source.ClientSideOnGroupExpand;
				this.ClientSideOnGroupCollapsed = source.ClientSideOnGroupCollapsed;

				this.Shortcut = source.Shortcut;
				this.ForceSSL = source.ForceSSL;
				this.HideRoleDisabledItems = source.HideRoleDisabledItems;
				this.XmlFile = source.XmlFile;
				this.Visible = source.Visible;
				this.MultiPageID = source.MultiPageID;
			}
			
			this.Enabled = source.Enabled;
			this.EnableViewState = source.EnableViewState;
			this.ControlSkinID = source.ControlSkinID;
			this.Orientation = source.Orientation;

			this.PathSeparator = source.PathSeparator;
			this.TabIndex = source.TabIndex;
			this.RightToLeft = source.RightToLeft;
			this.EnableKeyboardNavigation = source.EnableKeyboardNavigation;

			this.AutoSelectSource = source.AutoSelectSource;
			this.AutoSelectTarget = source.AutoSelectTarget;
			this.SaveStateCrossPages = source.SaveStateCrossPages;
			this.StateCookieName = source.StateCookieName;

			// EnableScrolling's setter does nothing on controls that don't support scrolling, so
			// there the flag is not copied.
			this.EnableScrolling = source.EnableScrolling;
			this.ScrollSpeed = source.ScrollSpeed;
			this.ScrollUpLookID = source.ScrollUpLookID;
			this.ScrollDownLookID = source.ScrollDownLookID;

			this.DesignOptions.CopyFrom(source.DesignOptions, full);
		}

		/// <summary>
		/// Pairs each source item with the item at the same tree position in this control.
		/// </summary>
		Hashtable INavigationBuilder.BuildMap(BaseNavigator source)
		{
			Hashtable hashtable = new Hashtable();
			this.BuildMapRecursive(hashtable, this.RootItem, source.RootItem);
			return hashtable;
		}

		/// <summary>
		/// Walks both trees in parallel by index, driven by this tree's child counts, so the source
		/// tree needs at least as many sub items at every level.
		/// </summary>
		private void BuildMapRecursive(Hashtable map, NavigationItem item, NavigationItem sourceItem)
		{
			map[sourceItem] = item;
			if (item.HasSubItems())
			{
				for (int i = 0; i < item.Group2.Items2.Count; i++)
				{
					this.BuildMapRecursive(map, item.Group2.Items2.GetItem(i), sourceItem.Group2.Items2.GetItem(i));
				}
			}
		}

		/// <summary>
		/// Copies full state and looks, then drops the looks that RemoveUnavailable filters out.
		/// When a map is given, it clears the current top-level items and rebuilds the item tree
		/// from source via CopyTree.
		/// </summary>
		void INavigationBuilder.Attach(BaseNavigator source, Hashtable map)
		{
			this.ApplyState(source, true);

			source.Looks2.CopyItemsTo(this.Looks2);
			this.Looks2.RemoveUnavailable();

			if (map != null)
			{
				this.RootItem.SubItems2.Clear();
				this.RootItem.CopyTree(source.RootItem, map);
			}
		}

		/// <summary>
		/// ContextMenu renders without the id and CSS text wrapper; every other navigator writes
		/// both.
		/// </summary>
		private bool RendersWrapper()
		{
			return !(this is ContextMenu);
		}

		/// <summary>
		/// Builds design-time HTML into a string: an optional id, the attributes from
		/// RenderControlContent in design mode, a DIV holding the RenderItems table, then optional
		/// CSS text. The renderer is registered with the property filter host first.
		/// </summary>
		protected internal override string GetFallbackContent()
		{
			this.UpdateDesignMode();
			DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)this.GetState());

			StringBuilder sb = new StringBuilder();
			System.IO.StringWriter sw = new System.IO.StringWriter(sb);
			HtmlTextWriter html = new HtmlTextWriter(sw);
			if (this.RendersWrapper())
				html.Write(this.GetLifecycle().GetId());
			this.RenderControlContent(html, true);
			html.RenderBeginTag("DIV");
			this.RenderItems(html);
			html.RenderEndTag();
			if (this.RendersWrapper())
				html.Write(this.GetLifecycle().GetCssText());

			html.Flush();
			sw.Flush();
			string s = sb.ToString();
			return s;
		}

		/// <summary>
		/// Outside design mode the Style stays empty. In design mode it starts from Tahoma 11px and
		/// a 1px solid silver border, then takes any border colour, style or width set on the
		/// control and any font name or size set on the root group.
		/// </summary>
		protected override void RenderControlContent(HtmlTextWriter writer, bool designMode)
		{
			System.Web.UI.WebControls.Style t = new System.Web.UI.WebControls.Style();
			if (designMode)
			{
				System.Web.UI.WebControls.FontInfo o = t.Font;
				o.Name = "Tahoma";
				o.Size = new FontUnit("11px");

				t.BackColor = this.BackColor;
				if (this.BorderColor != Color.Empty)
					t.BorderColor = this.BorderColor; else
					t.BorderColor = Color.Silver;
				if (this.BorderStyle != System.Web.UI.WebControls.BorderStyle.NotSet)
					t.BorderStyle = this.BorderStyle; else
					t.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
				if (this.BorderWidth != Unit.Empty)
					t.BorderWidth = this.BorderWidth; else
					t.BorderWidth = new Unit(1);

				FontInfo fo = this.RootGroup2.Style.Font;

				if (StringHelpers.IsNonEmpty(fo.Name)) {
					o.Name = fo.Name;
				}

				if (fo.Size != FontUnit.Empty) {
					o.Size = fo.Size;
				}

				// Font flags are copied unconditionally, unlike the font name and size.
				o.Italic = fo.Italic;
				o.Overline = fo.Overline;
				o.Strikeout = fo.Strikeout;
				o.Underline = fo.Underline;

				// An empty control gets padding so the placeholder text doesn't touch the border.
				if (this.RootGroup2.Items2.Count == 0) {
					writer.AddStyleAttribute("padding", "4px");
				}

				if (this is TreeView)
					t.Height = this.Height;

				t.Width = this.Width;
			}
			t.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Used by GetFallbackContent to draw a preview. It shows a placeholder when the top-level
		/// group has no items, otherwise a table of the top-level items' text. Horizontal layout
		/// puts all cells in one row between the alignment spacers; vertical layout opens a row per
		/// item.
		/// </summary>
		protected virtual void RenderItems(HtmlTextWriter writer)
		{
			if (this.RootGroup2.Items2.Count == 0)
			{
				writer.Write("<div style=\"width:150px\">");
				writer.Write("Right click to edit "+ControlKindResolver.GetNavigatorType(this).ToString());
				writer.Write("</div>");
				return;
			}
			
			bool bIsHori = this.GetEffectiveOrientation() == Orientation.Horizontal;

			string sFontName = this.RootGroup2.Style.Font.Name;
			if (!StringHelpers.IsNonEmpty(sFontName))
			{
				sFontName = "Tahoma";
			}

			// Falls back to Tahoma when the root group has no font name.
			string s = string.Format("<table style='font-family:{0};font-size:100%;width:100%'>", sFontName);
			if (bIsHori)
			{
				s += "<tr>";
				s = this.AddLeadingSpacer(s);
			}

			if (this.RootItem.SubItems2.Count > 0)
			{
				foreach (NavigationItem c in this.RootItem.SubItems2)
				{
					if (!bIsHori)
					{
						s += "<tr>";
					}
					
					// Separators draw a 1px gray line: vertical in a horizontal layout and
					// horizontal in a vertical one.
					if (c.IsSeparator)
					{
						if (bIsHori)
							s += "<td nowrap style='padding-left:5px;padding-right:5px;padding-top:2px;padding-bottom:2px'><div style='height:100%;width:1px;background-color:gray'></div></td>";
						else
							s += "<td nowrap style='padding-left:5px;padding-right:5px;padding-top:2px;padding-bottom:2px'><table style='width:100%;height:1px;background-color:gray' border=0 cellspacing=0 cellPadding=0><tr><td></td></tr></table></td>";
					}
					else
						s += string.Format("<td nowrap style='padding-left:5px;padding-right:5px;padding-top:2px;padding-bottom:2px'>{0}</td>", ((IEditableNavigation)c).Text3);
					
					if (!bIsHori)
					{
						s += "<tr>";
					}
				}
			}
			else
			{
				if (!bIsHori)
				{
					s += "<tr>";
				}
				s += "<td nowrap>VELTELIX.Web " + this.GetType().Name + "</td>";
				if (!bIsHori)
				{
					s += "<tr>";
				}
			}
			if (bIsHori)
			{
				s = this.AddTrailingSpacer(s);
				s += "</tr>";
			}

			s += "</table>";
			writer.Write(s);
		}

		/// <summary>
		/// Picks the field to compare from the options, treating null as empty, and IgnoreCase
		/// uppercases both strings. Without ExactMatch any substring counts, so an empty search
		/// text matches every item. For example "file" with IgnoreCase matches ItemID "FileMenu"
		/// because "FILEMENU" contains "FILE".
		/// </summary>
		private void SearchRecursive(NavigationItem item, ArrayList results, string text, NavigationItemSearchOptions options)
		{
			string t = item.ItemID;
			if ((options & NavigationItemSearchOptions.SearchValue) != 0)
				t = item.Value; else
					if ((options & NavigationItemSearchOptions.SearchText) != 0)
					t = ((IEditableNavigation)item).Text3;

			if (t == null)
				t = string.Empty;

			if ((options & NavigationItemSearchOptions.IgnoreCase) != 0)
			{
				text = text.ToUpper();
				t = t.ToUpper();
			}

			if ((options & NavigationItemSearchOptions.ExactMatch) != 0)
			{
				if (t == text)
					results.Add(item);
			} else if (t.IndexOf(text) >= 0)
				results.Add(item);

			foreach (NavigationItem c in item.SubItems2)
			{
				this.SearchRecursive(c, results, text, options);
			}
		}

		/// <summary>
		/// Maps the virtual path with the current HttpContext, so it needs a request. The XML is
		/// turned into a control by the property filter host, and that control's base navigator
		/// type must equal the expected base type or an exception is thrown.
		/// </summary>
		internal static BaseNavigator LoadFromFile(string path, NavigatorType expectedType)
		{
			expectedType = ControlKindResolver.GetBaseType(expectedType);
			string skinFile = HttpContext.Current.Server.MapPath(path);

			using (StreamReader sr = new StreamReader(skinFile))
			{
				string xml = sr.ReadToEnd();
				BaseNavigator n = (BaseNavigator)DesignerServices.PropertyFilterHost.FindControl(xml);
				NavigatorType j = ControlKindResolver.GetNavigatorType(n);
				j = ControlKindResolver.GetBaseType(j);
				if (expectedType != j)
					throw new Exception(string.Format("Please use {0}.Load{1}/LoadCustomSkin to load this control.", ControlKindResolver.GetBaseType(expectedType)));
				return n;
			}
		}

		/// <summary>
		/// Finds the source item paired with target position index. An empty group defers to its
		/// owner's parent group at the owner's index. Otherwise the index is clamped to the last
		/// item and moved backwards to the nearest item whose IsSeparator equals separator. For
		/// items A, separator, B: index 5 non-separator yields B, index 1 non-separator yields A,
		/// and index 0 separator yields null.
		/// </summary>
		private NavigationItem FindMatchingItem(NavigationItemGroup group, int index, bool separator)
		{
			if (group.Items2.Count == 0)
			{
				NavigationItem item = group.Owner;
				if (item.ParentNavigationItem != null)
				{
					return this.FindMatchingItem(item.ParentNavigationItem.Group2, item.Index, separator);
				}
				return null;
			}

			if (index >= group.Items2.Count)
				index = group.Items2.Count - 1;

			while (index >= 0 && group.Items2.GetItem(index).IsSeparator != separator)
				index--;

			if (index >= 0)
				return group.Items2.GetItem(index);
			return null;
		}

		/// <summary>
		/// Unless childrenOnly is set, the group's own settings are merged first. Each target item
		/// then calls Insert with its matched source item and NavigationMode.Mode0, and target
		/// items that have children recurse.
		/// </summary>
		void INavigationBuilder.MergeGroups(NavigationItemGroup target, NavigationItemGroup source, bool childrenOnly)
		{
			if (!childrenOnly)
				target.MergeFrom(source, false);

			for (int i = 0; i < target.Items2.Count; i++)
			{
				NavigationItem c = target.Items2.GetItem(i);
				NavigationItem match = this.FindMatchingItem(source, i, c.IsSeparator);
				if (match != null)
				{
					c.Insert(match, NavigationMode.Mode0);
				}
				if (c.HasSubItems())
				{
					// The child source group is the matched item's group when it has one.
					// Otherwise the loop keeps the last source item that has children, and when no
					// source item has children the same source group is reused.
					NavigationItemGroup g = source;
					if (match != null && match.HasSubItems())
					{
						g = match.Group2;
					}
					else
						for (int j = 0; j < source.Items2.Count; j++)
						{
							if (source.Items2.GetItem(j).HasSubItems()) {
								g = source.Items2.GetItem(j).Group2;
							}
						}
					((INavigationBuilder)this).MergeGroups(c.Group2, g, childrenOnly);
				}
			}
		}

		/// <summary>
		/// Skin merges always include the group's own settings.
		/// </summary>
		private void MergeSkinGroups(NavigationItemGroup target, NavigationItemGroup source)
		{
			((INavigationBuilder)this).MergeGroups(target, source, false);
		}

		/// <summary>
		/// Besides setting the flag, asks the renderer to sort its items.
		/// </summary>
		internal void MarkDirty()
		{
			this.stateDirty = true;
			this.GetLifecycle().SortItems();
		}

		protected void PropagateDirty(BaseNavigator source)
		{
			if (source.stateDirty)
				this.MarkDirty();
		}

		/// <summary>
		/// Derived classes return true to claim an event argument themselves, which makes
		/// RaisePostBackEvent skip the item lookup.
		/// </summary>
		protected virtual bool ShouldRaisePostBack(string eventArgument)
		{
			return false;
		}

		/// <summary>
		/// The event argument is an item path resolved through FindItem. A found item validates the
		/// page when its resolved CausesValidation is true, then runs its own OnClick, then
		/// ItemClick. An unknown path validates only when the control's CausesValidation is true.
		/// </summary>
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			if (this.ShouldRaisePostBack(eventArgument))
				return;

			NavigationItem item = this.FindItem(eventArgument);
			if (item != null)
			{
				if (item.ResolveCausesValidation())
					this.Page.Validate();
				item.OnClick();

				if (this.itemClick != null)
					this.OnItemClick(item);
			}
			else
			{
				if (this.CausesValidation)
					this.Page.Validate();
			}
		}

		/// <summary>
		/// Always reports a change, so once OnPreRender registers the control for postback,
		/// RaisePostDataChangedEvent runs on each postback and calls RaiseAllServerEvents.
		/// </summary>
		bool IPostBackDataHandler.LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
		{
			return true;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			this.RaiseAllServerEvents();
		}

		/// <summary>
		/// DataSource, Bindings and DataFields all live on the root group.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object DataSource
		{
			get
			{
				return this.RootGroup2.DataSource;
			}
			set
			{
				this.RootGroup2.DataSource = value;
			}
		}

		[Category("Data")]
		[Description("Gets a collection of bindings that map fields of the data source to navigation item properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataBindingCollection Bindings {
			get {
				return this.RootGroup2.Bindings;
			}
		}

		[Category("Data")]
		[Description("Specifies a list of fields used during data binding. Use '|' to separate multiple fields.")]
		[DefaultValue(null)]
		public string DataFields {
			get {
				return this.RootGroup2.DataFields;
			}
			set {
				this.RootGroup2.DataFields = value;
			}
		}

		/// <summary>
		/// Used to support binding the control to XML data source on .NET 1.1.
		/// </summary>
		[Category("Data")]
		[Description("Used to support binding the control to XML data source on .NET 1.1.")]
		[DefaultValue(null)]
		public string XmlFile {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.XmlFile2);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.XmlFile2] = value;
			}
		}
		/// <summary>
		/// Gets or sets the name of the data table when DataSource is a DataSet.
		/// </summary>
		[Category("Data")]
		[Description("Gets or sets the name of the data table when DataSource is a DataSet.")]
		[DefaultValue(null)]
		public string DataTable {
			get {
				return SerializableStateBag.GetString(this.ReadState(), (int)NavigatorStateKey.DataTableName);
			}
			set {
				this.WriteState()[(int)NavigatorStateKey.DataTableName] = value;
			}
		}
		/// <summary>
		/// A non-empty XmlFile counts as a data source, so it alone is enough to trigger binding.
		/// </summary>
		protected override bool HasDataSource()
		{
			return base.HasDataSource() || StringHelpers.IsNonEmpty(this.XmlFile);
		}
		/// <summary>
		/// Custom items are dropped before rebinding so the new items register from scratch; the
		/// host control itself stays in place.
		/// </summary>
		protected override void OnBeforeDataBind()
		{
			if (this.customItemHost != null)
			{
				this.customItemHost.Controls.Clear();
				this.customItemsByClientId.Clear();
				this.customItemsByPath.Clear();
			}
			
		}
		/// <summary>
		/// Binding source order: XmlFile first, then DataSourceID when no select is already
		/// running, then the root group's own DataBind. With XmlResolver set to null, the XML
		/// document doesn't fetch external resources it refers to.
		/// </summary>
		protected override void OnAfterDataBind()
		{
			if (StringHelpers.IsNonEmpty(this.XmlFile))
			{
				string ps = this.Page.Request.MapPath(this.XmlFile);
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(ps);

				XmlNodeAdapter e = new XmlNodeAdapter(doc.DocumentElement);

				// The XML root element becomes the source of level-0 parts, replacing the existing
				// top-level items.
				this.NavigationItems.Clear();
				this.BindParts(this.RootItem, e, this.Bindings, 0);
			}
			else if (!string.IsNullOrEmpty(this.DataSourceID) && !this.IsDataSourceSelecting)
			{
				// A data source control that isn't hierarchical falls through to SelectData.
				if (this.BindToHierarchicalDataSource()) return;
				this.SelectData();
			}
			else
				this.RootGroup2.DataBind();
		}

		/// <summary>
		/// Only raises DataBinding; child controls are not bound by this call.
		/// </summary>
		public override void DataBind()
		{
			this.OnDataBinding(EventArgs.Empty);
		}

		/// <summary>
		/// TreeView uses tree-node properties as its second enum; other navigators use image
		/// properties.
		/// </summary>
		internal EnumRegistry GetViewStateTypes()
		{
			if (this.viewStateTypes == null)
			{
				if (this is TreeView)
					this.viewStateTypes = new EnumRegistry(new Type[] { typeof(MenuItemProperty), typeof(TreeNodeProperty) }); else
					this.viewStateTypes = new EnumRegistry(new Type[] { typeof(MenuItemProperty), typeof(MenuItemImageProperty) });
			}
			return this.viewStateTypes;
		}

		internal void SaveGroupState(NavigationItemGroup group)
		{
			this.GetLifecycle().AddGroup(group);
		}

		internal object GetStateValue(object target, string name)
		{
			return this.GetLifecycle().GetItemValue(target, name);
		}

		/// <summary>
		/// Pipe-delimited lists of property names, extended with the names this class hides or
		/// adds.
		/// </summary>
		protected override string GetBaseFilterNames()
		{
			return base.GetBaseFilterNames() + "AccessKey|Font|";
		}

		protected override string GetExtendedFilterNames()
		{
			return base.GetExtendedFilterNames() + "Items|";
		}

		internal override string[] GetStyleClasses() 
		{
			return SkinCatalog.GetSkins(ControlKindResolver.GetNavigatorType(this)).SortedSkinIds();
		}

		/// <summary>
		/// The skin merge happens only when the control isn't dirty and OnPreRender has already
		/// picked a skin. URLs and roles are then resolved for the CSS file, the check icon, every
		/// look, the whole item tree and any scroll buttons, before client script is reset.
		/// </summary>
		protected override void RegisterClientState()
		{
			base.RegisterClientState();
			if (!((IPanelControl)this).IsDirty)
			{
				if (this.skin != null)
					this.MergeFrom(this.skin);
			}

			this.CssFile = Control.ResolveClientUrl(this, null, this.CssFile);
			this.CheckIconUrl = this.ResolveImagePath(this.CheckIconUrl);
			foreach (NavigationItem item in this.Looks2)
			{
				item.ResolveUrlsAndRoles();
			}
			this.RootItem.ResolveUrlsAndRoles();
			if (this.upScroller != null)
				this.upScroller.ResolveUrlsAndRoles();
			if (this.downScroller != null)
				this.downScroller.ResolveUrlsAndRoles();
			this.GetLifecycle().ResetClientScript();
		}

		/// <summary>
		/// Looks are merged by ItemID: a look missing here gets a clone of the skin's, and an
		/// existing one is passed the skin's look through Insert. The item tree merges only when
		/// the skin has top-level items. CssFile, CssBlock and CheckIconUrl come from the skin only
		/// when they are empty here, so the control's own values win.
		/// </summary>
		protected virtual void MergeFrom(BaseNavigator skin)
		{
			foreach (NavigationItem item2 in skin.Looks2)
			{
				NavigationItem item = this.looks.GetItemByID(item2.ItemID);
				if (item == null)
				{
					item = item2.CloneItem(true, false);
					this.looks.Add(item);
				}
				else
				{
					item.Insert(item2);
				}
			}

			if (skin.RootItem.HasSubItems())
				this.MergeSkinGroups(this.RootGroup2, skin.RootGroup2);

			this.RootItem.Styles.MergeStyle(7, skin.RootItem.Styles, false);

			if (!StringHelpers.IsNonEmpty(this.CssFile))
				this.CssFile = skin.CssFile;
			if (!StringHelpers.IsNonEmpty(this.CssBlock))
				this.CssBlock = skin.CssBlock;
			if (!StringHelpers.IsNonEmpty(this.CheckIconUrl))
				this.CheckIconUrl = skin.CheckIconUrl;

		}

		/// <summary>
		/// Data binding is skipped at design time. Registering for postback makes LoadPostData run
		/// on postbacks. The skin is chosen only while the control isn't dirty and ControlSkinID is
		/// set; it is applied once per skin object and attached before this control's styles are
		/// applied.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (this.Site == null || !this.Site.DesignMode)
			{
				this.DataBindIfNeeded();
			}

			base.OnPreRender(e);

			if (this.Page != null)
				this.Page.RegisterRequiresPostBack(this);

			string s = null;
			if (!((IPanelControl)this).IsDirty)
			{
				if (this.ControlSkinID != null)
					s = this.ControlSkinID;
			}
			NavigatorType k = ControlKindResolver.GetNavigatorType(this);
			if (s != null)
				this.skin = SkinCatalog.GetSkins(k)[s];

			if (this.skin != null)
			{
				this.ApplySkin(this.skin);
				this.GetLifecycle().AttachNavigator(this.skin, false);
			}

			this.ApplyStyles(false);
			this.OnBeforeRender();
			// ClearItems on the renderer runs last, after the OnBeforeRender hook.
			this.GetLifecycle().ClearItems();
		}

		protected virtual void OnBeforeRender() {
		}

		/// <summary>
		/// The lock and the flag make the skin's ApplyStyles run once per skin object, even when
		/// several navigators reach it at the same time.
		/// </summary>
		protected virtual void ApplySkin(BaseNavigator skin) {
			lock (skin) {
				if (!skin.skinApplied) {
					skin.skinApplied = true;
					skin.ApplyStyles(false);
				}
			}
		}

		/// <summary>
		/// Applies style modes to the looks, the scroll buttons and the item tree. With refresh
		/// false, new scroll buttons are created and styled whenever scrolling is on; with refresh
		/// true, existing buttons are left alone.
		/// </summary>
		private void ApplyStyles(bool refresh)
		{
			foreach (NavigationItem item in this.looks)
			{
				item.ApplyStyleMode(refresh);
			}

			if (this.EnableScrolling)
			{
				if (!refresh)
				{
					this.upScroller = new MenuItem(this);
					this.StyleScrollButton(this.upScroller, true);
					this.downScroller = new MenuItem(this);
					this.StyleScrollButton(this.downScroller, false);

					this.upScroller.ApplyStyleMode(false);
					this.downScroller.ApplyStyleMode(false);
				}
			}

			this.RootItem.ApplyStyleMode(refresh);
		}

		protected override void OnStyleRefresh()
		{
			this.ApplyStyles(true);
		}

		/// <summary>
		/// Default look for scroll buttons: a gray border, a darker background on hover and a
		/// height of 16, with a different image value for up and down.
		/// </summary>
		protected virtual void StyleScrollButton(MenuItem item, bool up)
		{
			item.NormalStyle.CssText = "background-color: #F1F1F1; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid;";
			item.HoverStyle.CssText = "background-color: #cccccc; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid;";
			item.Image.Url = up ? "00020000" : "00020001";
			item.Height = 16;
		}

		internal void EnsureRootItems()
		{
			this.rootItem.CreateCustomItem(true);
		}

		/// <summary>
		/// Ensuring child controls here means building the root item's custom item, without calling
		/// the base implementation.
		/// </summary>
		protected override void EnsureChildControls()
		{
			this.EnsureRootItems();
		}

		/// <summary>
		/// Auto resolves to ItemClick for TreeView and to None for every other navigator; explicit
		/// values are returned unchanged.
		/// </summary>
		internal NavigatorAutoSelectSource GetEffectiveAutoSelectSource()
		{
			NavigatorAutoSelectSource s = this.AutoSelectSource;
			if (s == NavigatorAutoSelectSource.Auto)
			{
				if (this is TreeView)
				{
					s = NavigatorAutoSelectSource.ItemClick;
					if (s != NavigatorAutoSelectSource.None)
						return s;
				}
				s = NavigatorAutoSelectSource.None;
			}
			return s;
		}

		/// <summary>
		/// Runs once per instance and stores the effective source back into AutoSelectSource.
		/// Without a current request, only the TabStrip group refresh happens. Only the two
		/// NavigateUrl sources search for the current page.
		/// </summary>
		public void AutoSelect() {
			if (this.autoSelected) return;
			this.autoSelected = true;

			NavigatorAutoSelectSource s = this.GetEffectiveAutoSelectSource();

			this.AutoSelectSource = s;
			if (System.Web.HttpContext.Current == null
				|| System.Web.HttpContext.Current.Server == null
				|| System.Web.HttpContext.Current.Request == null) {
				if (this is TabStrip) {
					TabStrip ts = (TabStrip)this;
					ts.RefreshGroups();
				}
				return;
			}

			NavigatorAutoSelectTarget expandType = this.AutoSelectTarget;

			if (s ==NavigatorAutoSelectSource.NavigateUrl || s == NavigatorAutoSelectSource.NavigateUrlExact)
			{
				bool bExact = s == NavigatorAutoSelectSource.NavigateUrlExact;

				// The current page as a resolved file URL, with the query string appended when
				// there is one; this is the same form FindItemByUrl compares against.
				string sCurPath = Control.ResolveFileUrl(this.Page.Request.PhysicalPath);
				string sQueryString = this.Page.Request.Url.Query;
				if (StringHelpers.IsNonEmpty(sQueryString))
					sCurPath += sQueryString;

				NavigationItem item = FindItemByUrl(this.RootItem, sCurPath, bExact);

				NavigationItem oldItem = item;
				if (item != null)
				{
					// A TreeView selects the matched node and makes it visible; other navigators
					// walk up through the item's ancestors while Level is not negative.
					if (this is TreeView)
					{
						TreeNode node = (TreeNode)item;
						((TreeView)this).SelectedNode = node;
						node.EnsureVisible();
					}
					else
						while (item != null && item.Level >= 0)
						{
							// The matched item is always selected. Ancestors are selected for the
							// Path target; otherwise only for TabStrip, or for SlideMenu at level
							// 0. For a SlideMenu match at level 2 with target Item, the match and
							// its level-0 ancestor are selected but not the level-1 parent.
							bool select = true;
							if (item != oldItem && expandType != NavigatorAutoSelectTarget.Path)
								select = (this is SlideMenu && item.Level == 0) || this is TabStrip;

							if (select)
								item.Selected = true;

							item = item.ParentNavigationItem;
						}
				}

			}

			if (this is TabStrip) {
				TabStrip ts = (TabStrip)this;
				ts.RefreshGroups();
			}
		}

		/// <summary>
		/// Depth-first search that returns the first item whose NavigateUrl resolves to path,
		/// compared case-insensitively. Non-exact matching drops query strings on both sides; exact
		/// matching keeps the item's query and passes path through ObjectStateUtil.StripState.
		/// </summary>
		private NavigationItem FindItemByUrl(NavigationItem item, string path, bool exact)
		{
			if (!exact)
				path = PathHelper.StripQueryString(path);
			else
			{
				path = ObjectStateUtil.StripState(path);
			}

			string sNav = item.NavigateUrl;
			if (sNav != null && sNav != string.Empty)
			{
				string sArg = string.Empty;

				// Splits at the first question mark, but only when it isn't the first character.
				int p = sNav.IndexOf("?");
				if (p > 0)
				{
					sArg = sNav.Substring(p);
					sNav = sNav.Substring(0, p);
				}

				if (!exact)
					sArg = string.Empty;

				string s = sNav;

				if (PathHelper.IsAbsoluteUrlOrPath(sNav))
				{
					HttpRequest request = HttpContext.Current.Request;

					// Full URLs on the same port, scheme and host (host compared
					// case-insensitively) are reduced to their path, then made relative to the
					// application path.
					if (((sNav.IndexOf("://") > 0) || (sNav.IndexOf(":\\\\") > 0)))
					{
						Uri uri = new Uri(sNav);
						if (uri.Port == request.Url.Port)
						{
							if (uri.Scheme == request.Url.Scheme)
							{
								if (string.Compare(uri.Host, request.Url.Host, true) == 0)
								{
									sNav = uri.AbsolutePath;
								}
							}
						}
					}

					string sApp = HttpContext.Current.Request.ApplicationPath;
					sApp = Control.ResolveFileUrl(sApp);

					sNav = PathHelper.MakeAppRelative(sNav, sApp);
				}

				// Relative URLs are mapped to physical paths with the query re-appended; if
				// MapPath throws, s keeps the URL as split.
				if (!PathHelper.IsRooted(sNav))
				{
					if (!PathHelper.IsAbsoluteUrlOrPath(sNav))
					{
						try
						{
							s = this.Page.Server.MapPath(sNav);
							s += sArg;
						}
						catch
						{
						}
					}
				}

				if (string.Compare(Control.ResolveFileUrl(s), path, true) == 0)
					return item;
			}

			if (item.HasSubItems())
			{
				foreach (NavigationItem c in item.SubItems2)
				{
					NavigationItem found = this.FindItemByUrl(c, path, exact);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>
		/// AutoSelect runs before any item markup, so the selection it sets is rendered. SlideMenu
		/// expands selected top-level items and, with SingleExpand, collapses their siblings;
		/// TabStrip rebuilds its selection chain before the renderer writes attributes and items.
		/// </summary>
		protected override void RenderBody(HtmlTextWriter writer)
		{
			this.GetLifecycle().RenderHeader(writer);
			this.RenderStyleSheet(writer);

			if (this.RendersWrapper())
				writer.Write(GetLifecycle().GetId());


			this.AutoSelect();

			if (this is SlideMenu)
			{
				SlideMenu m = (SlideMenu)this;
				foreach (MenuItem item in m.Items)
				{
					if (item.Selected)
						item.Expanded = true;
				}
				if (m.SingleExpand)
					((MenuItem)this.RootItem).CollapseSiblings(null);
			}
			if (this is TabStrip)
				((TabItem)this.RootItem).UpdateSelectionChain(null, true);

			this.AddIdAttribute(writer);

			this.GetLifecycle().RenderOptional(writer, (this is TreeView));

			base.RenderContents(writer);

			this.GetLifecycle().RenderAttributes(writer);

			if (this.RendersWrapper())
				writer.Write(GetLifecycle().GetCssText());

			this.GetLifecycle().RenderItems(writer);

			this.FireUnload(writer);
		}

		/// <summary>
		/// The scroll buttons are null when scrolling is off or styles haven't been applied yet.
		/// </summary>
		NavigationItem[] INavigationBuilder.GetItems()
		{
			return new NavigationItem[] { this.rootItem, this.upScroller, this.downScroller };
		}

		/// <summary>
		/// Gets or sets the ID of this navigation control's data source object.
		/// </summary>
		[DefaultValue("")]
		[IDReferenceProperty(typeof(HierarchicalDataSourceControl))]
		[Category("Data")]
		[Description("Gets or sets the ID of this navigation control's data source object.")]
		[TypeConverter(typeof(System.Web.UI.Design.WebControls.DataSourceIDConverter))]
		public override string DataSourceID {
			get {
				return base.DataSourceID;
			}
			set {
				base.DataSourceID = value;
			}
		}

		/// <summary>
		/// Returns false when the data source control isn't hierarchical, leaving flat selection to
		/// the caller.
		/// </summary>
		private bool BindToHierarchicalDataSource()
		{
			System.Web.UI.Control c = this.FindDataSourceControl();
			IHierarchicalDataSource ds = c as IHierarchicalDataSource;
			if (ds == null)
				return false;

			this.BindHierarchicalNodes(this.RootItem, ds, null, this.Bindings, 0);
			return true;
		}

		void INavigationBuilder.BindItem(NavigationItem item, IHierarchicalDataSource dataSource, IHierarchicalEnumerable enumerable, DataBindingCollection bindings, int level)
		{
			BindHierarchicalNodes(item, dataSource, enumerable, bindings, level);
		}

		/// <summary>
		/// With no enumerable, the data source's root view is selected, and a null view throws. The
		/// item's sub items are cleared even when the selection returns nothing.
		/// </summary>
		internal void BindHierarchicalNodes(NavigationItem item, IHierarchicalDataSource dataSource, IHierarchicalEnumerable enumerable, DataBindingCollection bindings, int level)
		{
			if (enumerable == null)
			{
				System.Web.UI.HierarchicalDataSourceView view = dataSource.GetHierarchicalView(null);

				if (view == null)
				{
					throw new HttpException(string.Format("The IHierarchicalDataSource that is the data source for {0} '{1}' returned a null view for the given view path.", this.GetType().Name, this.ID));
				}

				enumerable = view.Select();
			}

			item.SubItems2.Clear();
			if (enumerable != null)
				this.BindParts(item, new HierarchicalEnumerableAdapter(enumerable), bindings, level);
		}

		/// <summary>
		/// Creates one item per part under parent. Values from an XmlElement's title, url,
		/// description, roles and target attributes, or from a SiteMapNode, fill only properties
		/// the bindings left empty. Children are bound only for parts whose IsDefault is true and
		/// while the parent's Level is below 100.
		/// </summary>
		private void BindParts(NavigationItem parent, IPartSource source, DataBindingCollection bindings, int level)
		{
			foreach (object current in source)
			{
				IPart part = source.GetPart(current);
				this.dataItem = part.Value;

				string sTitle = null;
				string sNavUrl = null;
				string sDesc = null;
				string sRoles = null;
				string sTarget = null;
				bool bExpand = true;

				XmlNode node = this.dataItem as XmlNode;
				if (node != null)
				{
					XmlElement e = node as XmlElement;
					if (e != null)
					{
						XmlAttribute attr = e.Attributes["title"];
						if (attr != null)
							sTitle = attr.Value;
						// An element without a title attribute, or with an empty one, uses its
						// element name.
						if (!StringHelpers.IsNonEmpty(sTitle))
							sTitle = e.Name;

						attr = e.Attributes["url"];
						if (attr != null)
							sNavUrl = attr.Value;

						attr = e.Attributes["description"];
						if (attr != null)
							sDesc = attr.Value;

						attr = e.Attributes["roles"];
						if (attr != null)
							sRoles = attr.Value;

						attr = e.Attributes["target"];
						if (attr != null)
							sTarget = attr.Value;
					}
					else
					{
						sTitle = node.Value;
					}
				}

				SiteMapNode smn = this.dataItem as SiteMapNode;
				if (smn != null)
				{
					sTitle = smn.Title;
					sNavUrl = smn.Url;
					sDesc = smn.Description;
					// String roles are joined with '|', so roles "Admin" and "Editors" become
					// "Admin|Editors"; non-string entries are skipped.
					string s2 = string.Empty;
					if (smn.Roles != null) {
						foreach (object o in smn.Roles) {
							if (o is string) {
								if (s2 != string.Empty)
									s2 += "|";
								s2 += o.ToString();
							}
						}
					}

					if (s2 != string.Empty)
						sRoles = s2;

					// A site map node whose visible attribute is "false" produces a hidden item.
					if (smn["visible"] == "false")
						bExpand = false;
				}

				INavigationSource items = parent.Group2;
				NavigationItem item = items.CreateItem(this.dataItem, sTitle, bindings, level);

				if (StringHelpers.IsNonEmpty(sNavUrl))
				{
					if (!StringHelpers.IsNonEmpty(item.NavigateUrl))
						item.NavigateUrl = sNavUrl;
				}
				if (StringHelpers.IsNonEmpty(sDesc))
				{
					if (!StringHelpers.IsNonEmpty(item.ToolTip))
						item.ToolTip = sDesc;
				}
				if (StringHelpers.IsNonEmpty(sTarget))
				{
					if (!StringHelpers.IsNonEmpty(item.TargetWindow))
						item.TargetWindow = sTarget;
				}
				if (StringHelpers.IsNonEmpty(sRoles))
				{
					if (!StringHelpers.IsNonEmpty(item.AllowRoles))
						item.AllowRoles = sRoles;
				}
				if (!bExpand)
					item.Visible = false;

				items.AddItem(item);

				if (parent.Level < 100)
				{
					if (part.IsDefault)
					{
						IPartSource childEnumerator = part.GetChildren();
						if (childEnumerator != null)
						{
							this.BindParts(item, childEnumerator, bindings, level + 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// The item tree's state is reset right after the base restores view state.
		/// </summary>
		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			this.RootItem.ResetTreeState();
		}

		/// <summary>
		/// State node for the navigator, constructed with DataTableName (-4) and SlotCount (25)
		/// from NavigatorStateKey, with the root item and the looks as child providers. GetState
		/// refreshes the computed slots through FillState on each call.
		/// </summary>
		private class CustomStateStore : PairedStateNode
		{
			private BaseNavigator navigator;

			public CustomStateStore(BaseNavigator navigator, PairedStateNode baseState)
				: base(baseState, (int)NavigatorStateKey.DataTableName, (int)NavigatorStateKey.SlotCount)
			{
				this.navigator = navigator;
			}

			public override SerializableStateBag GetState()
			{
				SerializableStateBag state = this.EnsuredState;
				this.navigator.FillState(state);
				return state;
			}

			protected override IPartProvider[] GetChildren()
			{
				return new IPartProvider[] { this.navigator.rootItem, this.navigator.looks };
			}
		}

		/// <summary>
		/// Hidden DIV that holds the custom items and routes its own view state to the navigator,
		/// which stores it per item path. It must be a child of a BaseNavigator, as
		/// RegisterCustomItem makes it.
		/// </summary>
		[ToolboxItem(false)]
		private class ViewStateHost : System.Web.UI.WebControls.WebControl, IStateOwner, INamingContainer
		{
			public ViewStateHost()
				: base("DIV")
			{
				this.Style["display"] = "none";
			}

			private BaseNavigator Navigator
			{
				get
				{
					return (BaseNavigator)this.Parent;
				}
			}

			protected override void LoadViewState(object savedState)
			{
				this.Navigator.LoadCustomItemsState(savedState);
			}

			protected override object SaveViewState()
			{
				return this.Navigator.SaveCustomItemsState();
			}
		}

		/// <summary>
		/// Keys of the state slots, using negative values and 0 to 24. DataTable2 and DataTableName
		/// share -4, and SlotCount is passed to CustomStateStore rather than used as a slot.
		/// </summary>
		private enum NavigatorStateKey
		{
			DataTable2 = -4,
			DataTableName = -4,
			DataSourceMarker = -3,
			XmlFile2 = -2,
			HideRoleDisabledItems2 = -1,
			DefaultSlot = 0,
			AutoSelectSource2 = 1,
			AutoSelectTarget2 = 2,
			RootItemSlot = 3,
			LooksSlot = 4,
			TopLevelItemAlign2 = 5,
			ClientSideOnItemClick2 = 6,
			ClientSideOnItemMouseOver2 = 7,
			ClientSideOnItemMouseDown2 = 8,
			ClientSideOnItemMouseOut2 = 9,
			ClientSideOnGroupExpand2 = 10,
			ClientSideOnGroupCollapsed2 = 11,
			ClientSideOnMouseOut2 = 12,
			PathSeparator2 = 13,
			CheckIconUrl2 = 14,
			TargetWindow2 = 15,
			MultiPageId = 16,
			EnableScrolling2 = 17,
			ScrollSpeed2 = 18,
			ScrollUpLookId = 19,
			ScrollDownLookId = 20,
			UpScroller = 21,
			DownScroller = 22,
			SaveStateCrossPages2 = 23,
			StateCookieName2 = 24,
			SlotCount = 25,
		}
	}
}
