/*
 * Defines the abstract base for one entry in a navigation tree: its text, styles, flags, links,
 * roles, optional template content and child group. Every persisted value sits in a slotted state
 * bag reached through a PairedStateNode, while the flags field is a working copy that is written
 * back to slot 0 after each change and reloaded when the state chain completes. Child items live
 * in a NavigationItemGroup created only on first use, and tree-wide operations walk that group's
 * items. The owning navigator supplies path separators, look items, data values, custom item
 * registration and role settings, so several members need it to be set before they are called.
 */
#region Using Directives

using System;
using System.Web;
using System.Web.UI;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;

#endregion

namespace VELTELIX.Web
{
	/// <summary>
	/// This component represents an item in Navigation control
	/// </summary>
	[
	DefaultProperty("Text"),
	TypeConverter(typeof(NavigationItem.ItemSchemaDefinition)),
	RefreshProperties(RefreshProperties.Repaint)
	]
	public abstract class NavigationItem :
		 App.Internal.ITypeResolver,
		 App.Internal.IStyleProvider,
		 App.Internal.IPropertyFilter,
		 App.Internal.IPartProvider,
		 App.Internal.IComponentProvider,
		 App.Internal.IEditableNavigation
	{
		/// <summary>
		/// Set through the internal constructor or SetNavigator, and pushed down to every
		/// descendant by SetNavigator.
		/// </summary>
		internal BaseNavigator navigator;  //Reference to owner Navigator

		/// <summary>
		/// Walked upward by Level, Path and ResolveCausesValidation; SetNavigator clears it only
		/// when asked to.
		/// </summary>
		internal NavigationItem parentItem;
		/// <summary>
		/// Stays null until Group2 is first read; HasSubItems tests only this field, so it can be
		/// true while the group holds no items.
		/// </summary>
		private NavigationItemGroup group;

		internal int index=-1;

		/// <summary>
		/// When set, Path returns it as is and Level counts its separators instead of walking
		/// parents.
		/// </summary>
		internal string path;
		/// <summary>
		/// Makes the IEditableNavigation reset run at most once for this item.
		/// </summary>
		private bool resetDone;

		/// <summary>
		/// Names the state bag slots used by the properties below, counted from 0; ItemSlotCount is
		/// 17, the same slot count passed to ItemState. AllowRoles lives outside that range at slot
		/// -1.
		/// </summary>
		private enum ItemSlot
		{
			Undefined=-1,
			AllowRoles2=-1,

			Flags,
			TextSlot,
			Group,
			NavigateUrlSlot,
			ItemIdSlot,
			Value4,
			StylesSlot,
			HeightSlot,
			Width4,
			TargetWindow3,
			LookID2,
			ToolTip2,
			OnClickScript2,
			CustomItemID2,
			ShortcutSlot,
			PageViewID2,
			Status2,
			ItemSlotCount
		}

		/// <summary>
		/// Bit field holding the boolean states plus two-bit NullableBool values; bits 0-1 are
		/// RaisesServerEvent and bits 2-3 are CausesValidation.
		/// </summary>
		protected int flags;
		protected NavigationItemText text = null;
		private NavigationItemStyles styles;

		/// <summary>
		/// Template assigned by markup; CreateCustomItem turns it into customItemInstance.
		/// </summary>
		private ITemplate customItemTemplate;
		private CustomItem customItemInstance;
		/// <summary>
		/// Keeps CreateCustomItem from running twice; cleared whenever a new template is assigned.
		/// </summary>
		private bool customItemCreated;

		/// <summary>
		/// Type converter that lists the item's designer properties by name in a pipe-separated
		/// string passed to its base.
		/// </summary>
		internal class ItemSchemaDefinition : App.Internal.BorderImagesConverter
		{
			public ItemSchemaDefinition()
				:
				base(null,"ItemID|Value|LookID|LeftIcon|Text|TextMargin|ImageUrl|ExpandedImageUrl|CollapsedImageUrl|MarginImageUrl|LineImageUrl|RightIcon|Image|CustomItemID|ShowCheckBox|SubMenuIcon|Disabled|Selected|Checked|CheckState|Expanded|Height|Width|NormalStyle|HoverStyle|ExpandedStyle|SelectedStyle|SelectedHoverStyle|SelectedExpandedStyle|DisabledStyle|OnClickScript|NavigateUrl|TargetWindow|PageViewID|CausesValidation|RaisesServerEvent|PopulateOnDemand|Shortcut|ToolTip|Status|AllowRoles|Visible|")
			{
			}
		}

		/// <summary>
		/// Gives the state node to the state chain; subclasses may return a different node.
		/// </summary>
		protected virtual App.Internal.PairedStateNode GetPart() {
			return state;
		}
		App.Internal.StateNode App.Internal.IPartProvider.GetPart() {
			return GetPart();
		}
		private App.Internal.PairedStateNode state;
		/// <summary>
		/// State node for one item: it reloads the flags field when the chain completes and exposes
		/// text, styles and group as child parts.
		/// </summary>
		private class ItemState :App.Internal.PairedStateNode{
			private NavigationItem owner;
			/// <summary>
			/// 17 matches ItemSlotCount in the slot enum.
			/// </summary>
			public ItemState(NavigationItem item):base(null,-1,17){
				owner=item;
			}
			/// <summary>
			/// Slot 0 holds the persisted flags; an empty bag yields 0, meaning no flag is set.
			/// </summary>
			protected override void OnChainComplete(){
				owner.flags=App.Internal.SerializableStateBag.GetInt(owner.GetEnsuredStateBag(),0,0);
			}
			/// <summary>
			/// When the text still has its default value, its HTML is written into slot 1 so it is
			/// kept with the rest of the state.
			/// </summary>
			public override App.Internal.SerializableStateBag GetState(){
				App.Internal.SerializableStateBag result=base.GetState();
				if(owner.text.IsDefault()){
					result[1]=owner.text.Html;
				}
				return result;
			}
			/// <summary>
			/// The group entry is null until Group2 has been read.
			/// </summary>
			protected override App.Internal.IPartProvider[] GetChildren(){
				return new App.Internal.IPartProvider[]{owner.text,owner.styles,owner.group};
			}
			/// <summary>
			/// Only slot 2, the group, can be rebuilt on demand; reading Group2 also registers it
			/// in the bag and enables tracking.
			/// </summary>
			protected override App.Internal.IPartProvider CreateChild(int slot){
				if(slot==2){
					return owner.Group2;
				}
				return null;
			}
		}
		private App.Internal.PairedStateNode CreateState() {
			return new ItemState(this);
		}
		/// <summary>
		/// May return no bag when nothing has been stored yet; the static SerializableStateBag
		/// getters used below take that bag together with a default.
		/// </summary>
		private App.Internal.SerializableStateBag GetStateBag() {
			return state.State;
		}
		/// <summary>
		/// Used by every setter, so a write always has a bag to go into.
		/// </summary>
		private App.Internal.SerializableStateBag GetEnsuredStateBag() {
			return state.EnsuredState;
		}
		internal abstract NavigationItem CreateNew();
		/// <summary>
		/// The state node must exist first, because the text and styles are stored straight into
		/// its bag at slots 1 and 6.
		/// </summary>
		public NavigationItem(string itemHtml)
		{
			this.state=this.CreateState();
			this.text=new NavigationItemText(this);
			this.GetEnsuredStateBag()[1]=text;
			text.Html=itemHtml;

			this.styles=new NavigationItemStyles(this);
			this.GetEnsuredStateBag()[6]=styles;

		}
		public NavigationItem(): this((string)null)
		{

		}
		/// <summary>
		/// Used by the navigator for items it builds itself; all other setup comes from the
		/// parameterless chain.
		/// </summary>
		internal NavigationItem(BaseNavigator ownerNavigator):this(){
			this.navigator=ownerNavigator;
		}
		/// <summary>
		/// Gets a value indicating which navigation control owns this item
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public BaseNavigator Navigator
		{
			get
			{
				return this.navigator;
			}
		}
		//ParentNavigationItem can not be set directly
		/// <summary>
		/// Gets an object representing the parent navigation item
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Returns an object representing the parent navigation item.")
		]
		public NavigationItem  ParentNavigationItem
		{
			get
			{
				return this.parentItem;
			}
		}
		NavigationItem App.Internal.IEditableNavigation.SelectedItem{
			get {
				return this.ParentNavigationItem;
			}
		}
		protected abstract NavigationItemGroup CreateGroup();
		/// <summary>
		/// Routes designer text edits through the overridable GetHtml and SetHtml.
		/// </summary>
		string App.Internal.IEditableNavigation.Text3{
			get {
				return GetHtml();
			}
			set {
				SetHtml(value);
			}
		}
		/// <summary>
		/// A second call on the same item does nothing, so selection and expansion are cleared only
		/// once.
		/// </summary>
		void App.Internal.IEditableNavigation.Reset(){
			if(this.resetDone)return;
			this.resetDone=true;
			this.Reset();
		}
		/// <summary>
		/// Clears the selected and expanded state of the item.
		/// </summary>
		protected virtual void Reset()
		{
			this.Selected=false;
			this.Expanded=false;
		}
		/// <summary>
		/// The first character is read as a number counted from 'A': 'A' gives 0 and changes
		/// nothing, 'B' gives 1 and selects, 'C' gives 2 and expands, 'D' gives 3 and does both. An
		/// empty or null string is ignored.
		/// </summary>
		void App.Internal.IEditableNavigation.Select(string value){
			if(value!=null && value.Length>0){
				this.ApplyFlags(((int)value[0])-65);
			}
		}
		void App.Internal.IEditableNavigation.Commit(){
			this.Commit();
		}
		/// <summary>
		/// Applies the selected and expanded state flags.
		/// </summary>
		/// <param name="stateFlags">1 selects the item, 2 expands the item.</param>
		protected virtual void ApplyFlags(int stateFlags){
			if((stateFlags & 1)!=0){
				this.Selected=true;
			}
			if((stateFlags & 2)!=0){
				this.Expanded=true;
			}
		}
		protected virtual void Commit(){

		}
		/// <summary>
		/// Gets the raw HTML text displayed
		/// </summary>
		protected virtual string GetHtml()
		{
			return text.Html;
		}
		/// <summary>
		/// Sets the raw HTML text displayed
		/// </summary>
		/// <param name="html">The raw HTML text to display</param>
		protected virtual void SetHtml(string html)
		{
			text.Html=html;
		}

		/// <summary>
		/// Indicates whether this NavigationItem is top level
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool IsRoot
		{
			// A look item never counts as root, whatever its level.
			get
			{
				if(this.IsLookItem){
					return false;
				}
				return (this.Level==0);
			}
		}
		/// <summary>
		/// This property get whether the item is created as a look item
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool IsLookItem{
			get {
				// Bit 25 marks an item built as a look item; nothing in this class sets it.
				return (this.flags & 0x02000000)!=0;
			}
		}
		/// <summary>
		/// This property gets or sets whether this item is a separator item. Separator item can
		/// be created by Navigation.Items.AddSeparator(), or by adding item with ItemID="_Separator"
		/// </summary>
		[
		Browsable(false),
		DefaultValue(false)
		]
		public bool IsSeparator{
			get {
				return (this.flags & 0x01000000)!=0;
			}
			set {
				this.SetFlag(App.Internal.NavigationStyle.Bit24,value);
			}
		}
		/// <summary>
		/// Gets the index of this item in the parent item.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Index
		{
			get
			{
				return this.index;
			}
		}
		/// <summary>
		/// This property get the level of this item starts from 0.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Level
		{
			// A known path "a/b" with separator '/' splits into 2 parts, giving level 1. Otherwise
			// the loop counts this item and each ancestor starting from -2, so an item with a
			// single parent counts 2 and gives level 0.
			get {
				if(this.path!=null){
					return this.path.Split(new char[]{this.navigator.PathSeparator}).Length-1;
				}
				int level=-2;
				for(NavigationItem curItem=this;curItem!=null;curItem = curItem.parentItem){
					level++;
				}
				return level;
			}
		}
		/// <summary>
		/// Gets or sets wether the item is disabled.
		/// </summary>
		[
		Category("\t\t\t\tAppearance"),
		DefaultValue(false),
		Description("Gets or sets the state of the item to be disabled/enabled.")
		]
		public bool Disabled{
			// Every boolean state below reads one bit of flags and writes it through SetFlag,
			// which also stores the flags in slot 0 and runs the change hooks.
			get {
				return this.HasFlag(App.Internal.NavigationStyle.Bit17);
			}
			set {
				this.SetFlag(App.Internal.NavigationStyle.Bit17,value);
			}
		}
		/// <summary>
		/// Gets or sets whether the item is selected.
		/// </summary>
		[
		Category("\t\t\t\tAppearance"),
		DefaultValue(false),
		Description("Gets or sets or value indicating whether the item is in \"Selected\" state")
		]
		public bool Selected{
			get {
				return this.HasFlag(App.Internal.NavigationStyle.Bit16);
			}
			set {
				this.SetFlag(App.Internal.NavigationStyle.Bit16,value);
			}
		}
		protected bool IsStateFlag{
			get {
				return this.HasFlag(App.Internal.NavigationStyle.Bit19);
			}
			set {
				this.SetFlag(App.Internal.NavigationStyle.Bit19,value);
			}
		}
		/// <summary>
		/// Gets or sets whether the item is expanded.
		/// </summary>
		[
		Category("\t\t\t\tAppearance"),
		DefaultValue(false),
		Description("Gets or sets a boolean indicating if the item is expanded.")
		]
		public bool Expanded{
			get {
				return this.HasFlag(App.Internal.NavigationStyle.Bit20);
			}
			set {
				this.SetFlag(App.Internal.NavigationStyle.Bit20,value);
			}
		}
		/// <summary>
		/// Sets or get whether the item is viible.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(true),
		Description("Specifies a value that indicates whether the menuitem is visible.")
		]
		public bool Visible
		{
			// Stored inverted: the bit means hidden, so a fresh item with no flags set is visible.
			get {
				return !this.HasFlag(App.Internal.NavigationStyle.Bit18);
			}
			set {
				this.SetFlag(App.Internal.NavigationStyle.Bit18,!value);
			}
		}
		/// <summary>
		/// This property specifies the id of the look item from which the appearance info
		/// will be applied to this item.
		/// </summary>
		[
		Category("\t\t\t\tAppearance"),
		DefaultValue("Auto"),
		Editor(typeof(App.Internal.NavigationItemIdEditor),typeof(UITypeEditor)),
		Description("Gets or sets the ID of the look object from which this item applies the appearance settings.")
		]
		public string LookID{
			// Slot 10; "Auto" when unset, which Insert treats as a value it may replace.
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),10,"Auto");
			}
			set {
				this.GetEnsuredStateBag().SetString(10,value,"Auto");
			}
		}

		/// <summary>
		/// Gets or sets this Item's Height
		/// </summary>
		[
		Category("\t\tLayout"),
		DefaultValue(Int32.MinValue),
		TypeConverter(typeof(App.Internal.PixelValueConverter)),
		Description("Gets or sets the item height in pixel.")
		]
		public int Height{
			// Slot 7. Int32.MinValue counts as unset in IsEmptyItem, Insert and MergeValue.
			get {
				return App.Internal.SerializableStateBag.GetInt(this.GetStateBag(),7);
			}
			set {
				this.GetEnsuredStateBag()[7]=value;
			}
		}
		/// <summary>
		/// Gets or sets the width of the item.
		/// </summary>
		[
		Category("\t\tLayout"),
		DefaultValue(Int32.MinValue),
		TypeConverter(typeof(App.Internal.PixelValueConverter)),
		Description("Gets or sets the item width in pixel.")
		]
		public int Width{
			get {
				return App.Internal.SerializableStateBag.GetInt(this.GetStateBag(),8);
			}
			set {
				this.GetEnsuredStateBag()[8]=value;
			}
		}
		/// <summary>
		/// Gets a <see cref="VELTELIX.Web.NavigationItemStyles">NavigationItemStyles</see> object
		/// represents all styles settings
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public NavigationItemStyles Styles{
			get {
				return this.styles;
			}
		}

		/// <summary>
		/// Gets an ElementStyle object that represents the appearance of
		/// the item when the item is in Normal state
		/// </summary>
		/// <value>An ElementStyle object</value>
		[
		Category("\t\t\tStyles"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
		Description("Gets and sets the style to control menu item appearance when menu item is in \"Normal\" state.")
		]
		public ElementStyle NormalStyle{
			// The style properties below forward to the shared NavigationItemStyles object stored
			// in slot 6.
			get {
				return this.Styles.Normal;
			}
			set {
				this.Styles.Normal=value;
			}
		}

		/// <summary>
		/// Gets an ElementStyle object that represents the appearance of
		/// the item when the item is in DownMouseOver state
		/// </summary>
		/// <value>An ElementStyle object</value>
		[
		Category("\t\t\tStyles"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
		Description("Gets and sets the style to control MenuItem appearance when menu item is in \"Hover\" state, that is, when mouse is over the item.")
		]
		public ElementStyle HoverStyle{
			get {
				return this.Styles.Hover;
			}
			set {
				this.Styles.Hover=value;
			}
		}

		/// <summary>
		/// Gets an ElementStyle object that represents the
		/// style of the expanded item.
		/// </summary>
		[
		Category("\t\t\tStyles"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
		Description("Gets and sets the style to control an item's appearance when the item expands its children items.")
		]
		public ElementStyle ExpandedStyle{
			get {
				return this.Styles.Expanded;
			}
			set {
				this.Styles.Expanded=value;
			}
		}

		/// <summary>
		/// Gets an ElementStyle object that represents the
		/// style of the selected item.
		/// </summary>
		[
		Category("\t\t\tStyles"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
		Description("Gets and sets the style to control an item's appearance when the item is in \"Selected\" state.")
		]
		public ElementStyle SelectedStyle{
			get {
				return this.Styles.Selected;
			}
			set {
				this.Styles.Selected=value;
			}
		}

		/// <summary>
		/// Gets an ElementStyle object that represents the
		/// style of the selected mousedown item.
		/// </summary>
		[
		Category("\t\t\tStyles"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
		Description("Gets and sets the style to control an item's appearance when the item is in both \"Selected\" and \"Hover\" state.")
		]
		public ElementStyle SelectedHoverStyle{
			get {
				return this.Styles.SelectedHover;
			}
			set {
				this.Styles.SelectedHover=value;
			}
		}
		/// <summary>
		/// Gets or set the style to be used when item is selected and expanded
		/// </summary>
		[
		Category("\t\t\tStyles"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
		Description("Gets and sets the style to control MenuItem appearance when menu item is in \"Hover\" state, that is, when mouse is over the item.")
		]
		public ElementStyle SelectedExpandedStyle{
			get {
				return this.Styles.SelectedExpanded;
			}
			set {
				this.Styles.SelectedExpanded=value;
			}
		}
		/// <summary>
		/// Gets an ElementStyle object that represents the
		/// style of the disabled item.
		/// </summary>
		[
		Category("\t\t\tStyles"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
		Description("Gets or sets the style to control item appearance when the item is in \"Disabled\" state.")
		]
		[App.Internal.DesignMarkerAttribute]
		public ElementStyle DisabledStyle{
			get {
				return this.Styles.Disabled;
			}
			set {
				this.Styles.Disabled=value;
			}
		}
		//##########  From Template and Custom Item ##########//

		/// <summary>
		/// Gets or sets the ID of the CustomItem that is used by the
		/// item as content.
		/// </summary>
		[
		Category("\t\t\t\tAppearance"),
		DefaultValue(null),
		Editor(typeof(App.Internal.CustomItemIdEditor),typeof(UITypeEditor)),
		Description("Gets or sets the custom item ID. "),
		RefreshProperties(RefreshProperties.Repaint),
		App.Internal.DesignMarkerAttribute
		]
		public string CustomItemID{
			set {
				this.GetEnsuredStateBag()[13]=value;
			}
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),13);
			}
		}
		/// <summary>
		/// Gets or sets the template that is used by the item as
		/// content.
		/// </summary>
		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Advanced),
		DefaultValue(null),
		TemplateContainer(typeof(CustomItem)),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ITemplate CustomItem{
			get {
				return this.customItemTemplate;
			}
			// Clearing the created flag lets CreateCustomItem instantiate the new template on its
			// next run.
			set {
				this.customItemCreated=false;
				this.customItemTemplate=value;
			}
		}
		/// <summary>
		/// Gets the cutomItem instance that is used by the item as content.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CustomItem CustomItemInstance{
			// With no template the result is null. With a template but no instance yet, the
			// navigator is asked to ensure its root items, and the field is returned as it stands
			// after that call.
			get {
				if(this.customItemTemplate==null){
					return null;
				}
				if(this.customItemTemplate!=null){
					if(this.customItemInstance==null){
						this.navigator.EnsureRootItems();
					}
				}
				return this.customItemInstance;
			}
		}
		//##########  General ##########//

		/// <summary>
		/// Gets or sets the tooltip for this item.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(null),
		Description("The tooltip to be displayed when the mouse is positioned over the item.")
		]
		public string ToolTip{
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),11);
			}
			set {
				this.GetEnsuredStateBag()[11]=value;
			}
		}

		/// <summary>
		/// Gets or sets the text to be displayed at the browser's status line.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(null),
		Description("Gets or sets the text appearing at the browser status line.")
		]
		public string Status{
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),16);
			}
			set {
				this.GetEnsuredStateBag()[16]=value;
			}
		}
		/// <summary>
		/// Gets or sets whether this item will cause server event upon clicking.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(typeof(NullableBool),"Null"),
		Description("Gets or sets a value indicating whether the server side event should be raised when this item is clicked.")
		]
		public NullableBool RaisesServerEvent{
			// Bits 0-1 of flags; the setter writes the bits and persists them without calling the
			// flag change hooks.
			get {
				return NullableBool.Intersect(flags,3);
			}
			set {
				NullableBool.WriteBits(ref flags,3,value);
				this.SyncFlags();
			}
		}
		/// <summary>
		/// Gets or sets whether the item causes validation when posts back to the server
		/// </summary>
		[
		Category("\t\tBehavior"),
		App.Internal.DesignMarkerAttribute,
		DefaultValue(typeof(NullableBool),"Null"),
		Description("Gets or sets a value indicating whether clicking this item will cause server side validation to be performed.")
		]
		public NullableBool CausesValidation{
			// Bits 2-3 of flags; a Null value makes ResolveCausesValidation defer to the parent
			// group.
			get {
				return NullableBool.Intersect(flags,12);
			}
			set {
				NullableBool.WriteBits(ref flags,12,value);
				this.SyncFlags();
			}
		}

		/// <summary>
		/// Gets or sets the client side script that will be performed when this item is clicked.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(null),
		Editor(typeof(App.Internal.TextDialogEditor),typeof(UITypeEditor)),
		Description("Specifies the client side script to be executed when the item is clicked.")
		]
		public string OnClickScript{
			set {
				this.GetEnsuredStateBag()[12]=value;
			}
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),12);
			}
		}

		/// <summary>
		/// Gets or sets the URL that will be navigated when this item is clicked.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(null),
		Editor(typeof(App.Internal.UrlEditor),typeof(UITypeEditor)),
		Description("Gets or sets the URL to navigate to when the item is clicked.")
		]
		public string NavigateUrl
		{
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),3);
			}
			set {
				this.GetEnsuredStateBag()[3]=value;
			}
		}
		/// <summary>
		/// Gets or sets the target window for the NavigationUrl.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(null),
		Description("Specifies the target window for NavigateUrl when the item is clicked.")
		]
		public string TargetWindow
		{
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),9);
			}
			set {
				this.GetEnsuredStateBag()[9]=value;
			}
		}
		/// <summary>
		/// Gets or set the PageView ID
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(null),
		Description("Gets or sets the ID of the PageView to display when this item is selected.")
		]
		public string PageViewID{
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),15);
			}
			set {
				this.GetEnsuredStateBag()[15]=value;
			}
		}
		/// <summary>
		/// Gets or sets the shortcut for this item.
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(typeof(Shortcut),""),
		Description("Specifies the keyboard shortcut used by this navigation control. You can use Ctrl, Shift and Alt combining with any single character or Insert, Delete, Home and End. For example, \"Ctrl+A\" or \"Shift+Insert\".")
		]
		public Shortcut Shortcut{
			get {
				// Persisted as the raw integer in slot 14, with 0 when absent.
				return new Shortcut(App.Internal.SerializableStateBag.GetInt(this.GetStateBag(),14,0));
			}
			set {
				this.GetEnsuredStateBag()[14]=value.RawValue;
			}
		}
		/// <summary>
		/// Gets or sets the roles that are allowed to access this item
		/// </summary>
		[
		Category("\t\tBehavior"),
		DefaultValue(null),
		Description("Specifies a list of roles that are allowed to access this item.")
		]
		public string AllowRoles{
			set {
				// Slot -1, outside the counted slot range; ResolveUrlsAndRoles reads it to hide or
				// disable the item.
				this.GetEnsuredStateBag()[-1]=value;
			}
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),-1);
			}
		}
		/// <summary>
		/// Gets or sets the ID of the item. 
		/// </summary>
		[
		DefaultValue(null),
		Description("Gets or sets the ID for this item. ")
		]
		public string ItemID
		{
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),4);
			}
			set {
				// All checks run before the store, so a rejected value leaves the old ID in place.
				// A look item needs a non-empty ID that the navigator's look items do not already
				// return.
				if(this.IsLookItem){
					if(!App.Internal.StringHelpers.IsNonEmpty(value)){
						throw new System.ArgumentException("Look Item must have an id.");
					}
					if(this.navigator!=null){
						if(this.navigator.Looks2.GetItemByID(value)!=null){
							throw new System.ArgumentException(string.Format("Look item '{0}' already exitst.",value));
						}
					}
				}
				// Any ID with a carriage return or line feed is rejected, look item or not.
				if(value!=null){
					if(value.IndexOf('\r')>=0 || value.IndexOf('\n')>=0){
						throw new System.ArgumentException("ItemID can not contain line breaks.");
					}
				}
				this.GetEnsuredStateBag()[4]=value;
			}
		}
		/// <summary>
		/// Gets the navigation path of this item.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string Path{
			// Without a cached path, the path is built from this item up to the navigator's root
			// item, joining ResolvedItemID values with the separator: items "File" then "Open"
			// give "File/Open".
			get {
				if(this.path!=null){
					return this.path;
				}
				// Building a path needs the navigator's separator, so an item not added to a
				// navigator throws here.
				if(this.navigator==null){
					throw new System.InvalidOperationException("Cannot get item path if the item is not added into a navigation control.");
				}
				string result=string.Empty;
				char separator='/';
				if(this.navigator!=null){
					separator=this.navigator.PathSeparator;
				}
				// Worked case: this item "c" with parent path "a/b" builds "c", prepends the
				// separator to get "/c", then returns "a/b/c".
				for(NavigationItem curItem=this;curItem!=null && !curItem.IsNavigatorRoot;curItem=curItem.parentItem){
					if(result!=string.Empty){
						result=separator+result;
					}
					if(curItem.path!=null){
						// a node made from its path (a tree node populated on demand): its items' paths go on from it
						return curItem.path+result;
					}
					result=curItem.ResolvedItemID+result;
				}
				return result;
			}
		}
		/// <summary>
		/// Gets or sets the value of this item.
		/// </summary>
		[
		Description("Specifies the Value property of the item."),
		DefaultValue(null)
		]
		public string Value{
			get {
				return App.Internal.SerializableStateBag.GetString(this.GetStateBag(),5);
			}
			set {
				this.GetEnsuredStateBag()[5]=value;
			}
		}
		/// <summary>
		/// Creates the group on first read, stores it in slot 2 and turns on change tracking for
		/// it, so later edits to the group are tracked with the item's state.
		/// </summary>
		internal NavigationItemGroup Group2{
			get {
				if(this.group==null){
					this.group=this.CreateGroup();
					this.GetEnsuredStateBag()[2]=this.group;
					App.Internal.StateNode.EnableTrackingFor(this.state,this.group);
				}
				return this.group;
			}
		}
		NavigationItemGroup App.Internal.IEditableNavigation.Group{
			get {
				return this.Group2;
			}
		}
		internal NavigationItemCollection SubItems2{
			get {
				return this.Group2.Items2;
			}
		}
		NavigationItemCollection App.Internal.IEditableNavigation.Items{
			get {
				return this.SubItems2;
			}
		}
		/// <summary>
		/// An item is empty only when its styles are empty, its text is default, Height and Width
		/// are unset, and any group it has reports empty. Flags and string properties are not
		/// checked.
		/// </summary>
		protected virtual bool IsEmptyItem() {
			if(!this.styles.IsEmpty){
				return false;
			}
			if(!this.text.IsDefault()){
				return false;
			}
			if(this.Height!=Int32.MinValue){
				return false;
			}
			if(this.Width!=Int32.MinValue){
				return false;
			}
			if(this.HasSubItems()){
				if(!((App.Internal.INavigationNode)this.Group2).IsEmpty){
					return false;
				}
			}
			return true;
		}
		bool App.Internal.IEditableNavigation.IsEmpty{
			get {
				return IsEmptyItem();
			}
		}
		/// <summary>
		/// Gets the data item object currently bound to this item
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public object DataItem{
			get {
				return this.navigator.DataItem;
			}
		}
		/// <summary>
		/// Applies each binding whose Depth equals this item's depth, or is -1 for every depth. If
		/// no applied binding targets Text or Text-Html, the text is set from dataValue, or to the
		/// literal "null" when dataValue is null.
		/// </summary>
		internal void BindData(object dataItem,object dataValue,DataBindingCollection bindings,int depth){
			bool useDefaultText=true;
			if(bindings!=null){
				System.Collections.IEnumerator enumerator=bindings.GetEnumerator();
				try{
					while(enumerator.MoveNext()){
						DataBinding binding=(DataBinding)enumerator.Current;
						if(binding.Depth==depth || binding.Depth==-1){
							try{
								this.BindProperty(dataItem,binding);
								if(binding.Property=="Text-Html" || binding.Property=="Text"){
									useDefaultText=false;
								}
							}catch(System.Exception exp){
								// The new exception names the failing property and carries only
								// the inner message.
								throw new System.Exception(string.Format("Data binding failed on property {0}. {1}",binding.Property,exp.Message));
							}
						}
					}
				}finally{
					System.IDisposable d=enumerator as System.IDisposable;
					if(d!=null){
						d.Dispose();
					}
				}
			}
			if(useDefaultText){
				((App.Internal.IEditableNavigation)this).Text3=(dataValue==null?"null":dataValue.ToString());
			}
			// An item with a template and a CustomItemID looks that custom item up on the
			// navigator and data-binds it as well.
			if(this.customItemTemplate!=null){
				if(this.CustomItemID!=null){
					CustomItem boundItem=this.navigator.FindCustomItemByClientId(this.CustomItemID);
					boundItem.DataBind();
				}
			}
		}
		/// <summary>
		/// Reads the field value through the navigator; a null value leaves the property untouched.
		/// An empty format falls back to "{0}", so a value of 5 becomes "5".
		/// </summary>
		private void BindProperty(object dataItem,DataBinding binding){
			object obj=this.navigator.GetStateValue(dataItem,binding.DataField);
			if(obj==null){
				return;
			}
			string format=binding.DataFormatString;
			if(format==null || format==string.Empty){
				format="{0}";
			}
			string formatted=string.Format(format,obj);
			BaseNavigator owner=Navigator;
			if(owner==null){
				return;
			}
			App.Internal.EnumRegistry mi=owner.GetViewStateTypes();
			// The property index is looked up by name only once and then kept on the binding, so
			// later items reuse it.
			if(binding.lastDepth<0){
				binding.lastDepth=mi.FindValue(binding.Property);
			}
			System.Type ra=mi.TypeForValue(binding.lastDepth);
			this.SetPropertyByName(ra,binding.lastDepth,formatted,obj);
		}
		/// <summary>
		/// Strings are compared case-insensitively: "1", "true" and "TRUE" give true, and anything
		/// else, including other types, gives false.
		/// </summary>
		protected bool ToBool(object value){
			if(value is bool){
				return (bool)value;
			}
			if(value is string){
				string str=((string)value).ToLower();
				return str=="1" || str=="true";
			}
			return false;
		}
		/// <summary>
		/// A string is parsed with the invariant culture and throws on text that is not a number;
		/// any other non-int value gives Int32.MinValue, the unset marker.
		/// </summary>
		protected int ToInt(object value){
			if(value is int){
				return (int)value;
			}
			if(value is string){
				string str=(string)value;
				return int.Parse(str,System.Globalization.CultureInfo.InvariantCulture);
			}
			return Int32.MinValue;
		}
		/// <summary>
		/// Returns true for any MenuItemProperty index, even one no case handles, and false for
		/// other property types so overrides can handle them. Boolean properties take the raw value
		/// through ToBool; the rest take the formatted string.
		/// </summary>
		protected virtual bool SetPropertyByName(System.Type propertyType,int propertyIndex,string stringValue,object value){
			if(propertyType==typeof(App.Internal.MenuItemProperty)){
				switch((App.Internal.MenuItemProperty)propertyIndex){
					case App.Internal.MenuItemProperty.AllowRoles:
						this.AllowRoles=stringValue;break;
					case App.Internal.MenuItemProperty.CustomItemID:
						this.CustomItemID=stringValue;break;
					case App.Internal.MenuItemProperty.Disabled:
						this.Disabled=this.ToBool(value);break;
					case App.Internal.MenuItemProperty.DisabledStyle_CssClass:
						this.DisabledStyle.CssClass=stringValue;break;
					case App.Internal.MenuItemProperty.DisabledStyle_CssText:
						this.DisabledStyle.CssText=stringValue;break;
					case App.Internal.MenuItemProperty.Expanded:
						this.Expanded=this.ToBool(value);break;
					case App.Internal.MenuItemProperty.ExpandedStyle_CssClass:
						this.ExpandedStyle.CssClass=stringValue;break;
					case App.Internal.MenuItemProperty.ExpandedStyle_CssText:
						this.ExpandedStyle.CssText=stringValue;break;
					case App.Internal.MenuItemProperty.HoverStyle_CssClass:
						this.HoverStyle.CssClass=stringValue;break;
					case App.Internal.MenuItemProperty.HoverStyle_CssText:
						this.HoverStyle.CssText=stringValue;break;
					case App.Internal.MenuItemProperty.ItemID:
						this.ItemID=stringValue;break;
					case App.Internal.MenuItemProperty.LookID:
						this.LookID=stringValue;break;
					case App.Internal.MenuItemProperty.NavigateUrl:
						this.NavigateUrl=stringValue;break;
					case App.Internal.MenuItemProperty.NormalStyle_CssClass:
						this.NormalStyle.CssClass=stringValue;break;
					case App.Internal.MenuItemProperty.NormalStyle_CssText:
						this.NormalStyle.CssText=stringValue;break;
					case App.Internal.MenuItemProperty.OnClickScript:
						this.OnClickScript=stringValue;break;
					case App.Internal.MenuItemProperty.PageViewID:
						this.PageViewID=stringValue;break;
					case App.Internal.MenuItemProperty.Selected:
						this.Selected=this.ToBool(value);break;
					case App.Internal.MenuItemProperty.SelectedStyle_CssClass:
						this.SelectedStyle.CssClass=stringValue;break;
					case App.Internal.MenuItemProperty.SelectedStyle_CssText:
						this.SelectedStyle.CssText=stringValue;break;
					case App.Internal.MenuItemProperty.Shortcut:
						this.Shortcut=new Shortcut(stringValue);break;
					case App.Internal.MenuItemProperty.Status:
						this.Status=stringValue;break;
					case App.Internal.MenuItemProperty.TargetWindow:
						this.TargetWindow=stringValue;break;
					case App.Internal.MenuItemProperty.Text:
						((App.Internal.IEditableNavigation)this).Text3=stringValue;break;
					case App.Internal.MenuItemProperty.Tooltip:
						this.ToolTip=stringValue;break;
					case App.Internal.MenuItemProperty.Value:
						this.Value=stringValue;break;
					case App.Internal.MenuItemProperty.Visible:
						this.Visible=this.ToBool(value);break;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Hands out the owning navigator when asked for IComponent, and null for any other service
		/// type.
		/// </summary>
		object App.Internal.ITypeResolver.Resolve(System.Type serviceType){
			if(serviceType==typeof(System.ComponentModel.IComponent)){
				return this.navigator;
			}
			return null;
		}
		/// <summary>
		/// The style copy keeps the child group but leaves out the CustomItemID.
		/// </summary>
		object App.Internal.IStyleProvider.GetStyle(){
			return this.CloneItem(true,false);
		}
		/// <summary>
		/// Returning null hides a property. Name lists end each name with '|', so "Width" is found
		/// as "Width|". A look item shows only group properties, and a separator shows only
		/// separator properties.
		/// </summary>
		System.ComponentModel.PropertyDescriptor App.Internal.IPropertyFilter.FilterProperty(System.ComponentModel.PropertyDescriptor descriptor){
			string names=this.GetSkippedProperties();
			if(names.IndexOf(descriptor.Name+"|")>=0){
				return null;
			}
			if(this.IsLookItem){
				names=this.GetGroupProperties();
				if(names.IndexOf(descriptor.Name+"|")<0){
					return null;
				}
				if(descriptor.Name=="ItemID"){
					// For a special look ID, the ItemID descriptor is unwrapped before being
					// wrapped again at the end.
					if(SpecialLookIDs.IsSpecialLookId(this.ItemID)){
						descriptor=App.Internal.DesignerServices.PropertyFilterHost.UnwrapDescriptor(descriptor);
					}
				}
			}
			if(this.IsSeparator){
				names=this.GetSeparatorProperties();
				if(names.IndexOf(descriptor.Name+"|")<0){
					return null;
				}
			}
			return App.Internal.DesignerServices.PropertyFilterHost.WrapDescriptor(descriptor,(object)this);
		}
		protected virtual string GetSkippedProperties(){
			return "SubGroup|SubMenu|";
		}
		protected virtual string GetGroupProperties()
		{
			return "LeftIcon|Text|TextMargin|ImageUrl|ExpandedImageUrl|CollapsedImageUrl|RightIcon|Image|Height|Width|SubMenuIcon|NormalStyle|HoverStyle|ExpandedStyle|SelectedStyle|SelectedHoverStyle|SelectedExpandedStyle|DisabledStyle|ItemID|";
		}
		protected virtual string GetSeparatorProperties()
		{
			string names=string.Empty;
			// An item whose ID is "_Separator" hides ItemID, so that ID cannot be edited away in
			// the designer.
			if(this.ItemID!="_Separator"){
				names="ItemID|";
			}
			return names+"LookID|Image|NormalStyle|Visible|AllowRoles|";
		}

		/// <summary>
		/// Stores the current flags in the item state.
		/// </summary>
		protected void SyncFlags(){
			// Slot 0 is the persisted copy of flags that ItemState loads back after the state
			// chain completes; without this call a flag change would not be stored.
			this.GetEnsuredStateBag()[0]=this.flags;
		}
		private bool HasFlag(App.Internal.NavigationStyle flag){
			return (this.flags & (int)flag)!=0;
		}
		/// <summary>
		/// OnFlagChanging sees the old flags and OnFlagChanged sees the stored new ones.
		/// </summary>
		private void SetFlag(App.Internal.NavigationStyle flag,bool value){
			this.OnFlagChanging(flag,value);
			if(value){
				this.flags|=(int)flag;
			}else{
				this.flags&=~(int)flag;
			}
			this.SyncFlags();
			this.OnFlagChanged(flag,value);
		}
		protected virtual void OnFlagChanging(App.Internal.NavigationStyle flag,bool value) {
		}
		internal virtual void OnFlagChanged(App.Internal.NavigationStyle flag,bool value) {
		}
		void App.Internal.IEditableNavigation.Insert(NavigationItem source,App.Internal.NavigationMode mode){
			this.Insert(source,mode);
		}
		/// <summary>
		/// Modes other than Mode1 and Mode2 first take the source's LookID when this item's is
		/// still "Auto"; mode 0 stops there. Mode1 merges only the group, marked true, and the
		/// styles. Every other mode merges group, styles and text and fills Height and Width only
		/// where they are unset.
		/// </summary>
		internal virtual void Insert(NavigationItem source,App.Internal.NavigationMode mode){
			if(mode!=App.Internal.NavigationMode.Mode1 && mode!=App.Internal.NavigationMode.Mode2){
				if(this.LookID=="Auto"){
					this.LookID=source.LookID;
				}
				if(mode==0){
					return;
				}
			}
			if(mode==App.Internal.NavigationMode.Mode1){
				if(source.group!=null){
					this.Group2.MergeFrom(source.Group2,true);
				}
				this.styles.MergeFrom(source.styles,mode);
				return;
			}
			if(source.group!=null){
				this.Group2.MergeFrom(source.Group2,false);
			}
			this.styles.MergeFrom(source.styles,mode);
			this.text.MergeFrom(source.text);
			if(this.Height==Int32.MinValue){
				this.Height=source.Height;
			}
			if(this.Width==Int32.MinValue){
				this.Width=source.Width;
			}
		}
		internal void Insert(NavigationItem source){
			this.Insert(source,App.Internal.NavigationMode.Full);
		}
		/// <summary>
		/// Each overload keeps value unless it holds its type's unset marker:
		/// MergeValue(Int32.MinValue, 20) gives 20, while MergeValue(5, 20) gives 5.
		/// </summary>
		internal static int MergeValue(int value,int defaultValue){
			if(value==Int32.MinValue){
				value=defaultValue;
			}
			return value;
		}
		internal static Color MergeValue(Color value,Color defaultValue){
			if(value==Color.Empty){
				value=defaultValue;
			}
			return value;
		}
		internal static ExpandDirection MergeValue(ExpandDirection value,ExpandDirection defaultValue){
			if(value==0){
				value=defaultValue;
			}
			return value;
		}
		internal static NullableBool MergeValue(NullableBool value,NullableBool defaultValue){
			if(value==NullableBool.Null){
				value=defaultValue;
			}
			return value;
		}
		internal static string MergeValue(string value,string defaultValue){
			// Null and empty strings both count as unset.
			if(!App.Internal.StringHelpers.IsNonEmpty(value)){
				value=defaultValue;
			}
			return value;
		}
		/// <summary>
		/// On removal, the custom item is unregistered from the old navigator before the reference
		/// changes. Children are visited with false, so they keep their parent links and only get
		/// the new navigator.
		/// </summary>
		internal void SetNavigator(BaseNavigator newNavigator,bool removeFromParent){
			if(newNavigator==null){ //Being Removed from some Navigator's items
				if(this.navigator!=null){
					if(this.customItemInstance!=null){
						this.navigator.UnregisterCustomItem(this);
					}
				}
				if(removeFromParent){ //Being removed from some navigationItem's items
					this.parentItem=null;
				}
			}
			this.navigator=newNavigator;
			if(this.group!=null && this.group.Items2.Count>0){
				System.Collections.IEnumerator enumerator=this.group.Items2.GetEnumerator();
				try{
					while(enumerator.MoveNext()){
						NavigationItem item=(NavigationItem)enumerator.Current;
						item.SetNavigator(newNavigator,false);
					}
				}finally{
					System.IDisposable d=enumerator as System.IDisposable;
					if(d!=null){
						d.Dispose();
					}
				}
			}
		}
		internal bool IsNavigatorRoot{
			get {
				return this.navigator!=null && this.navigator.RootItem==this;
			}
		}
		internal void SetHighlightFlag(bool value){
			this.SetFlag(App.Internal.NavigationStyle.HighlightFlag,value);
		}
		internal bool IsHighlighted{
			get {
				return this.HasFlag(App.Internal.NavigationStyle.Highlighted);
			}
			set {
				this.SetFlag(App.Internal.NavigationStyle.Highlighted,value);
			}
		}
		/// <summary>
		/// Items without an ID use "_i" plus their index, so the third child without an ID is
		/// "_i2".
		/// </summary>
		internal string ResolvedItemID{
			get {
				string id=this.ItemID;
				if(App.Internal.StringHelpers.IsNonEmpty(id)){
					return id;
				}
				return "_i" + this.Index.ToString();
			}
		}
		internal bool HasSubItems(){
			return this.group!=null;
		}
		bool App.Internal.IEditableNavigation.HasItems{
			get {
				return HasSubItems();
			}
		}
		/// <summary>
		/// An explicit True or False wins; Null defers to the parent's group, and an item without a
		/// parent causes validation.
		/// </summary>
		internal bool ResolveCausesValidation(){
			NullableBool causesValidation=this.CausesValidation;
			if(causesValidation==NullableBool.True){
				return true;
			}
			if(causesValidation==NullableBool.False){
				return false;
			}
			return (this.parentItem==null || this.parentItem.Group2.ResolveCausesValidation());
		}
		internal bool HasCustomContent(){
			if(this.CustomItem!=null){
				return true;
			}
			if(this.group!=null){
				if(this.group.HasContent()){
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Flags are copied and stored first, so IsLookItem already reflects the source when the
		/// ItemID setter runs its checks. Copying the ID also goes through those checks and can
		/// throw.
		/// </summary>
		internal virtual void CopyFrom(NavigationItem source,bool copyGroup,bool copyCustomItemID) {
			this.flags=source.flags;
			this.SyncFlags();
			this.ItemID=source.ItemID;
			this.Value=source.Value;
			this.LookID=source.LookID;
			this.OnClickScript=source.OnClickScript;
			this.NavigateUrl=source.NavigateUrl;
			this.TargetWindow=source.TargetWindow;
			this.PageViewID=source.PageViewID;
			this.ToolTip=source.ToolTip;
			this.AllowRoles=source.AllowRoles;
			this.Status=source.Status;
			this.Height=source.Height;
			this.Width=source.Width;
			this.text.CopyFrom(source.text);
			if(copyCustomItemID){
				this.CustomItemID=source.CustomItemID;
			}
			this.styles.CopyFrom(source.styles,copyGroup);
			this.Shortcut=source.Shortcut;
			// Child items are copied only when copyGroup is true and the source has a group.
			if(source.group!=null & copyGroup){
				this.Group2.CopyFrom(source.group,true,copyCustomItemID);
			}
		}
		/// <summary>
		/// Copies the style settings from another item.
		/// </summary>
		/// <param name="sourceItem"></param>
		internal void CopyStyles(NavigationItem sourceItem){
			this.styles.CopyGroupStyle(sourceItem.styles);
		}
		/// <summary>
		/// Create a copy of this item.
		/// </summary>
		/// <param name="copyGroup"></param>
		/// <param name="copyCustomItemID"></param>
		internal NavigationItem CloneItem(bool copyGroup,bool copyCustomItemID){
			// The copy comes from the subclass's CreateNew, so its shape is the subclass's own.
			NavigationItem w=this.CreateNew();
			w.CopyFrom(this,copyGroup,copyCustomItemID);
			return w;
		}
		internal void CopyFromItem(NavigationItem source){
			this.CopyFrom(source,true,true);
		}
		/// <summary>
		/// Copies this item without its group, empties any existing children, and drops the group
		/// when the source has none. For each source child, an entry in createdItems keyed by that
		/// child is reused; otherwise a new item is made. The child is added, then filled
		/// recursively.
		/// </summary>
		internal void CopyTree(NavigationItem source,System.Collections.Hashtable createdItems){
			this.CopyFrom(source,false,true);
			if(this.group!=null){
				this.group.Items2.Clear();
			}
			if(source.group==null){
				this.group=null;
				return;
			}
			this.Group2.CopyFrom(source.group,false,false);
			for(int i = 0;i<source.SubItems2.Count;i++){
				NavigationItem srcRef = source.SubItems2.GetItem(i);
				NavigationItem newItem = (NavigationItem)createdItems[srcRef];
				if(newItem == null){
					newItem = this.CreateNew();
				}
				((System.Collections.IList)this.group.Items2).Add(newItem);
				newItem.CopyTree(srcRef,createdItems);
			}
		}
		/// <summary>
		/// Runs once per item. Without a navigator it returns before setting the created flag, so a
		/// later call can still build the content. The instance's ClientID is stored as
		/// CustomItemID so that later lookups find it.
		/// </summary>
		internal void CreateCustomItem(bool recursive){
			if(this.customItemCreated){
				return;
			}
			if(this.navigator==null){
				return;
			}
			this.customItemCreated=true;
			if(this.customItemTemplate!=null){
				CustomItem w=new CustomItem();
				this.customItemTemplate.InstantiateIn(w);
				w.ownerItem=this;
				this.customItemInstance=w;
				this.navigator.RaiseCustomItemCreated(this);
				this.CustomItemID=w.ClientID;
			}
			// With recursive true, every descendant gets its custom content too.
			if(this.group!=null & recursive){
				System.Collections.IEnumerator enumerator=this.group.Items2.GetEnumerator();
				try{
					while(enumerator.MoveNext()){
						NavigationItem i=(NavigationItem)enumerator.Current;
						i.CreateCustomItem(true);
					}
				}finally{
					System.IDisposable d=enumerator as System.IDisposable;
					if(d!=null){
						d.Dispose();
					}
				}
			}
		}
		internal virtual void ResolveUrlsAndRoles(){
			string url=this.NavigateUrl;
			// Non-empty URLs go through the navigator's ResolveClientUrl; otherwise the static
			// helper gets the navigator, which may be null, and the current URL.
			if(App.Internal.StringHelpers.IsNonEmpty(url) && this.navigator!=null){
				this.NavigateUrl=this.navigator.ResolveClientUrl(url);
			}else{
				this.NavigateUrl=VELTELIX.Web.Control.ResolveClientUrl(this.navigator,null,this.NavigateUrl);
			}
			// A CustomItemID with no template is taken as the ID of an existing control: it is
			// replaced by that control's ClientID, or cleared when no ancestor search finds it.
			if(App.Internal.StringHelpers.IsNonEmpty(this.CustomItemID)){
				if(this.CustomItem==null){
					if(this.navigator!=null){
						System.Web.UI.Control w=VELTELIX.Web.Control.FindAncestorControl(this.navigator,this.CustomItemID);
						if(w!=null){
							this.CustomItemID=w.ClientID;
						}else{
							this.CustomItemID=null;
						}
					}
				}
			}
			if(this.group!=null){
				this.group.RefreshItems();
			}
			string allowRoles=this.AllowRoles;
			if(App.Internal.StringHelpers.IsNonEmpty(allowRoles)){
				// Role checks need a current HTTP context; with none the item is left as it is.
				if(HttpContext.Current!=null){
					bool allowed=false;
					System.Security.Principal.IPrincipal user=null;
					if(HttpContext.Current.User!=null){
						user=HttpContext.Current.User;
					}
					// Roles split on '|' or ','. "*" admits any authenticated user, "?" admits an
					// unauthenticated one, and other names go to IsInRole: with "Admin,?" an
					// anonymous visitor is allowed by "?".
					string[] roles=allowRoles.Split(new char[]{'|',','});
					for(int i = 0;i<roles.Length;i++){
						string role=roles[i];
						if(role=="*"){
							if(user!=null && user.Identity!=null && user.Identity.IsAuthenticated){
								allowed=true;
								break;
							}
						}
						if(role=="?"){
							bool authenticated=user!=null && user.Identity!=null && user.Identity.IsAuthenticated;
							if(!authenticated){
								allowed=true;
								break;
							}
						}
						if(user!=null){
							if(user.IsInRole(role)){
								allowed=true;
								break;
							}
						}
					}
					// A denied item is hidden when the navigator hides role-disabled items, and
					// disabled otherwise.
					if(!allowed){
						if(this.navigator!=null){
							if(this.navigator.HideRoleDisabledItems){
								this.Visible=false;
								return;
							}
						}
						this.Disabled=true;
					}
				}
			}
		}
		/// <summary>
		/// Applies the style mode to this item's styles and then to every descendant.
		/// </summary>
		internal virtual void ApplyStyleMode(bool value){
			this.styles.ApplyToControl(value);
			if(this.group!=null){
				System.Collections.IEnumerator enumerator=this.group.Items2.GetEnumerator();
				try{
					while(enumerator.MoveNext()){
						NavigationItem item=(NavigationItem)enumerator.Current;
						item.ApplyStyleMode(value);
					}
				}finally{
					System.IDisposable d=enumerator as System.IDisposable;
					if(d!=null){
						d.Dispose();
					}
				}
			}
		}
		System.ComponentModel.IComponent App.Internal.IComponentProvider.CreateComponent(){
			return this.Navigator;
		}
		protected internal virtual void OnClick()
		{
			if(this.Navigator!=null){
				// Selects the item only when the navigator's effective auto-select source includes
				// ItemClick.
				if((this.Navigator.GetEffectiveAutoSelectSource() & NavigatorAutoSelectSource.ItemClick)!=0){
					this.Selected=true;
				}
			}
		}
		/// <summary>
		/// A highlighted item takes its parent group's template back through CopyTemplateTo, and
		/// the reset then runs on every child. It reads the parent's group directly, so a
		/// highlighted item needs a parent with a group.
		/// </summary>
		internal void ResetTreeState(){
			if(this.IsHighlighted){
				this.parentItem.group.CopyTemplateTo(this);
			}
			if(this.HasSubItems()){
				System.Collections.IEnumerator enumerator=this.SubItems2.GetEnumerator();
				try{
					while(enumerator.MoveNext()){
						NavigationItem child=(NavigationItem)enumerator.Current;
						child.ResetTreeState();
					}
				}finally{
					System.IDisposable d=enumerator as System.IDisposable;
					if(d!=null){
						d.Dispose();
					}
				}
			}
		}
	}
}
