/*
 * A server-side web list box that keeps its settings and styles in a state bag keyed by integer
 * slots and builds a child tree of an optional callback, a header, an item list, and a footer with
 * a "more items" panel. Items come from a data source through CreateItems and BindItem.
 * OnPreRender saves the item count in ViewState, so that on postback CreateChildControls can
 * rebuild that many empty placeholder items without reading any data. When a posted selection is
 * applied, IValueSink.SetFilter runs first and stores the selection string. LoadPostData then
 * parses it and decides which events RaisePostDataChangedEvent raises. On a "moreitems" callback,
 * OnCreateCallbackData renders only the items appended after loadedItemCount and returns them as a
 * serialized script assignment.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using App.Internal;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace VELTELIX.Web {
    /// <include file='Doc/ListBox.xml' path='doc/class[@name="ListBox"]/*' />
    [ToolboxData("<{0}:ListBox runat=\"server\"></{0}:ListBox>")]
    [ToolboxBitmap(typeof(ListBox), "ListBox.bmp")]
    [TypeConverter(typeof(BorderImagesConverter))]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [Designer(typeof(ListBoxDesigner))]
    public class ListBox : DataBoundControl, INamingContainer, IPostBackDataHandler, IValueSink {
        /// <summary>
        /// Wraps the base part; all property reads and writes go through its state bag, and it
        /// exposes the style slots as child parts.
        /// </summary>
        private PairedStateNode _stateNode;
        /// <summary>
        /// Backing list shared with _itemCollection, so adding through Items and clearing here act
        /// on the same items.
        /// </summary>
        private List<ListBoxItem> _items = new List<ListBoxItem>();
        /// <summary>
        /// Built on first access to Items.
        /// </summary>
        private ListBoxItemCollection _itemCollection;
        /// <summary>
        /// Created only when HasState() is false and the runtime is not active; otherwise it stays
        /// null.
        /// </summary>
        private Callback _callback;
        /// <summary>
        /// Set only when a header template exists; HeaderContainer returns null before
        /// dereferencing it when there is no template.
        /// </summary>
        private ListBoxItem _header;
        /// <summary>
        /// Outer wrapper "b" that renders the body and item-list divs around _itemList.
        /// </summary>
        private ItemsContainer _itemListOuter;
        /// <summary>
        /// Inner naming container "bs" that BindItem adds every item container to.
        /// </summary>
        private ItemsPanel _itemList;
        private System.Web.UI.WebControls.Panel _footerPanel;
        private ListBoxItem _footer;
        private System.Web.UI.WebControls.Panel _moreItemsMessagePanel;
        /// <summary>
        /// Parameter of the last callback trigger; "update" and "moreitems" select which event
        /// RaisePostDataChangedEvent raises.
        /// </summary>
        private string _callbackCommand;
        /// <summary>
        /// Number of items the client already has before a "moreitems" callback; items at this
        /// index and beyond are the new ones to render and number.
        /// </summary>
        internal int loadedItemCount;
        /// <summary>
        /// True only while CreateChildControls rebuilds placeholder items, so BindItem skips
        /// reading data fields and data binding.
        /// </summary>
        private bool _restoringItems;
        /// <summary>
        /// Pipe-separated item indexes posted by the client, stored by SetFilter and parsed in
        /// LoadPostData.
        /// </summary>
        private string _selectedItems;
        /// <summary>
        /// Set when the first selected index differs after posted selection is applied; this drives
        /// SelectedIndexChanged.
        /// </summary>
        private bool _selectionChangedRaised;
        /// <summary>
        /// Set when SetFilter received a selection starting with '+'; this drives SelectionChanged.
        /// </summary>
        private bool _selectionChanged;

        /// <summary>
        /// State slots that hold ElementStyle objects; by StyleSlotId they are the list box,
        /// header, body, item list, footer, item, disabled item, selected item, alternate item,
        /// hover and more-items-message styles.
        /// </summary>
        private static int[] _styleKeys = new int[] { 0, -7, -6, -5, -4, 3, 4, 5, 6, 7, 11 };

        /// <summary>
        /// Replaces the base part with a StyleSetAdapter over it, so style slots resolve through
        /// this control.
        /// </summary>
        public ListBox() : base(HtmlTextWriterTag.Div, typeof(IBorderRenderer)) {
            _stateNode = new StyleSetAdapter(this, base.GetPart());
            MarkStateChanged();
        }

        /// <summary>
        /// Used by getters, which pass the bag to static SerializableStateBag helpers with
        /// defaults; EnsureStateBag is used wherever a value must be written.
        /// </summary>
        private SerializableStateBag GetStateBag() {
            return _stateNode.State;
        }

        private SerializableStateBag EnsureStateBag() {
            return _stateNode.EnsuredState;
        }

        protected override PairedStateNode GetPart() {
            return _stateNode;
        }

        /// <summary>
        /// Uses the ensured bag, so merely reading a style property creates and stores that style
        /// slot.
        /// </summary>
        private ElementStyle BoxStyle(int index) {
            return StateNode.GetOrCreateElementStyle(this, EnsureStateBag(), index);
        }

        private ElementStyle BoxStyle(StyleSlotId slot) {
            return BoxStyle((int)slot);
        }

        /// <summary>
        /// True when any slot listed in _styleKeys holds a non-empty style.
        /// </summary>
        protected override bool HasStyleSettings() {
            return WebControl.HasNonEmptyStyle(GetStateBag(), _styleKeys);
        }

        private IBorderRenderer GetRenderer() {
            return (IBorderRenderer)GetState();
        }

        #region Public properties

        ///<summary>
        ///Gets or sets the background color.
        ///</summary>
        [Description("Gets or sets the background color.")]
        [DefaultValue(typeof(Color), "")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NotifyParentProperty(true)]
        public override Color BackColor {
            // Redirected to ListBoxStyle instead of the base WebControl style; the value persists
            // through the ListBoxStyle inner property, which is why designer serialization of this
            // property is hidden.
            get {
                return ListBoxStyle.BackColor;
            }
            set {
                ListBoxStyle.BackColor = value;
            }
        }

        ///<summary>
        ///Gets or sets the border color.
        ///</summary>
        [Description("Gets or sets the border color.")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NotifyParentProperty(true)]
        public override Color BorderColor {
            get {
                return ListBoxStyle.BorderColor;
            }
            set {
                ListBoxStyle.BorderColor = value;
            }
        }

        ///<summary>
        ///Gets or sets the borders style.
        ///</summary>
        [Description("Gets or sets the borders style.")]
        [Browsable(true)]
        [DefaultValue(System.Web.UI.WebControls.BorderStyle.NotSet)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NotifyParentProperty(true)]
        public override System.Web.UI.WebControls.BorderStyle BorderStyle {
            get {
                return ListBoxStyle.BorderStyle;
            }
            set {
                ListBoxStyle.BorderStyle = value;
            }
        }

        ///<summary>
        ///Gets or sets the border width.
        ///</summary>
        [Description("Gets or sets the border width.")]
        [Browsable(true)]
        [DefaultValue(typeof(Unit), "")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NotifyParentProperty(true)]
        public override Unit BorderWidth {
            // int.MinValue is the unset marker and maps to Unit.Empty; any other stored value is
            // returned as a pixel unit.
            get {
                int borderWidth = ListBoxStyle.BorderWidth;
                if (borderWidth == int.MinValue) {
                    return Unit.Empty;
                }
                return new Unit(ListBoxStyle.BorderWidth);
            }
            set {
                // Only pixel units are accepted, and the value is truncated to int: 2px stores 2,
                // 1.5px stores 1, and any percentage throws.
                if (value.Type != UnitType.Pixel) {
                    throw new Exception("Only pixel unit type is supported.");
                }
                ListBoxStyle.BorderWidth = (int)value.Value;
            }
        }

        ///<summary>
        ///Gets or sets the foreground color.
        ///</summary>
        [Description("Gets or sets the foreground color.")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NotifyParentProperty(true)]
        public override Color ForeColor {
            get {
                return ListBoxStyle.ForeColor;
            }
            set {
                ListBoxStyle.ForeColor = value;
            }
        }

        ///<summary>
        ///Gets or sets the CSS class name of the control.
        ///</summary>
        [Description("Gets or sets the CSS class name of the control.")]
        [Browsable(true)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NotifyParentProperty(true)]
        public override string CssClass {
            get {
                return ListBoxStyle.CssClass;
            }
            set {
                ListBoxStyle.CssClass = value;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="AllowMultiSelect"]/*' />
        [Description("Gets or sets a boolean value indicating whether more than one item can be selected.")]        
        [DefaultValue(false)]   
        public bool AllowMultiSelect {
            get {
                // Stored as an int in slot 1 with default 0; any non-zero value reads as true.
                return SerializableStateBag.GetInt(GetStateBag(), 1, 0) != 0;
            }
            set {
                EnsureStateBag().SetInt(1, value ? 1 : 0, 0);
            }
        }
        
        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="MultiSelectModifier"]/*' />
        [Description("Gets or sets the modifier key for selecting multiple items.")]
        [DefaultValue(ModifierKeys.Shift)]
        public ModifierKeys MultiSelectModifier {
            get {
                // Stored as an int in slot 2; when the slot is absent, the default int 2 is cast
                // to ModifierKeys.
                return (ModifierKeys)SerializableStateBag.GetInt(GetStateBag(), 2, 2);
            }
            set {
                EnsureStateBag().SetInt(2, (int)value, 2);
            }
        }

        ///<summary>
        ///Gets or sets the style properties applied to the ListBox control.
        ///</summary>
        [Description("Gets or sets the style properties applied to the ListBox control.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]        
        public ElementStyle ListBoxStyle {
            get {
                // Slot 0, the outer box style that BackColor, BorderColor, CssClass and the other
                // overridden style properties read and write.
                return BoxStyle(StyleSlotId.ListBoxStyleSlot);
            }
            set {
                // Assign copies the given values into the existing slot style instead of replacing
                // the stored object; each style property setter below does the same.
                ListBoxStyle.Assign(value);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="HeaderStyle"]/*' />
        [Description("Gets or sets the style properties for the header section.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle HeaderStyle {
            get {
                return BoxStyle(StyleSlotId.HeaderStyleSlot);
            }
            set {
                HeaderStyle.Assign(value);
            }
        }

        ///<summary>
        ///Gets or sets the style properties for the item list.
        ///</summary>
        [Description("Gets or sets the style properties for the item list.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle ItemListStyle {
            get {
                return BoxStyle(StyleSlotId.ItemListStyleSlot);
            }
            set {
                ItemListStyle.Assign(value);
            }
        }

        ///<summary>
        ///Gets or sets the style properties for the body section.
        ///</summary>
        [Description("Gets or sets the style properties for the body section.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle BodyStyle {
            get {
                return BoxStyle(StyleSlotId.BodyStyleSlot);
            }
            set {
                BodyStyle.Assign(value);
            }
        }

        ///<summary>
        ///Gets or sets the style properties for the footer section.
        ///</summary>
        [Description("Gets or sets the style properties for the footer section.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle FooterStyle {
            get {
                return BoxStyle(StyleSlotId.FooterStyleSlot);
            }
            set {
                FooterStyle.Assign(value);
            }
        }

        private ITemplate _headerTemplate;
        private ITemplate _footerTemplate;
        private ITemplate _itemTemplate;

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="HeaderTemplate"]/*' />	
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [Description("Gets or sets the header template.")]
        [TemplateContainer(typeof(ListBoxItemContainer))]
        public ITemplate HeaderTemplate {
            get {
                return _headerTemplate;
            }
            set {
                // Clearing ChildControlsCreated makes the next EnsureChildControls rebuild the
                // tree with the new template; the other template setters do the same.
                _headerTemplate = value;
                ChildControlsCreated = false;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="HeaderContainer"]/*' />	
        [Description("Gets the container control for the header.")]
        [Browsable(false)]
        [TemplateContainer(typeof(ListBoxItemContainer))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Web.UI.Control HeaderContainer {
            get {
                // Returns null without a template; otherwise child controls are forced so that
                // _header exists before it is read.
                if (_headerTemplate == null) return null;
                EnsureChildControls();
                return _header.Container;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="FooterContainer"]/*' />	
        [Description("Gets the container control for the footer.")]
        [Browsable(false)]
        [TemplateContainer(typeof(ListBoxItemContainer))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Web.UI.Control FooterContainer {
            get {
                if (_footerTemplate == null) return null;
                EnsureChildControls();
                return _footer.Container;
            }
        }        

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="ItemTemplate"]/*' />	
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [Description("Gets or sets the item template.")]
        [TemplateContainer(typeof(ListBoxItemContainer))]
        public ITemplate ItemTemplate {
            get {
                return _itemTemplate;
            }
            set {
                _itemTemplate = value;
                ChildControlsCreated = false;
            }
        }
        
        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="FooterTemplate"]/*' />	
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [Description("Gets or sets the footer template.")]
        [TemplateContainer(typeof(ListBoxItemContainer))]
        public ITemplate FooterTemplate {
            get {
                return _footerTemplate;
            }
            set {
                _footerTemplate = value;
                ChildControlsCreated = false;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="ItemStyle"]/*' />	
        [Description("Gets or sets the style properties for list box items.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]        
        public ElementStyle ItemStyle {
            get {
                return BoxStyle(StyleSlotId.ItemStyleSlot);
            }
            set {
                ItemStyle.Assign(value);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="DisabledItemStyle"]/*' />	
        [Description("Gets or sets the style properties for disabled list box items.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]        
        public ElementStyle DisabledItemStyle {
            get {
                return BoxStyle(StyleSlotId.DisabledItemStyleSlot);
            }
            set {
                DisabledItemStyle.Assign(value);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="SelectedItemStyle"]/*' />	
        [Description("Gets or sets the style properties for selected list box items.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]        
        public ElementStyle SelectedItemStyle {
            get {
                return BoxStyle(StyleSlotId.SelectedItemStyleSlot);
            }
            set {
                SelectedItemStyle.Assign(value);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="AlternateItemStyle"]/*' />	
        [Description("Gets or sets the style properties for alternating list box items.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]        
        public ElementStyle AlternateItemStyle {
            get {
                return BoxStyle(StyleSlotId.AlternateItemStyleSlot);
            }
            set {
                AlternateItemStyle.Assign(value);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="ItemHoverStyle"]/*' />	
        [Description("Gets or sets the style properties for a list box item when mouse is over the item.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]        
        public ElementStyle ItemHoverStyle {
            get {
                return BoxStyle(StyleSlotId.ItemHoverStyleSlot);
            }
            set {
                ItemHoverStyle.Assign(value);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="AutoPostBack"]/*' />	
        [Description("Gets or sets a value indicating whether an automatic postback to the server occurs when an item is selected.")]
        [DefaultValue(false)]
        public bool AutoPostBack {
            get {
                // Stored as an int in slot 8 with default 0.
                return SerializableStateBag.GetInt(GetStateBag(), 8, 0) != 0;
            }
            set {
                EnsureStateBag().SetInt(8, value ? 1 : 0, 0);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="ClientSideOnItemSelected"]/*' />	
        [Description("Gets or sets the name of the client side JavaScript function to be called when an item is selected.")]
        [DefaultValue(null)]
        public string ClientSideOnItemSelected {
            get {
                // Slot 9 holds the function name as a plain string; null when unset.
                return SerializableStateBag.GetString(GetStateBag(), 9);
            }
            set {
                EnsureStateBag()[9] = value;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="ClientSideOnItemOver"]/*' />	
        [Description("Gets or sets the name of the client side function to be called when mouse is over a list box item.")]
        [DefaultValue(null)]
        public string ClientSideOnItemOver {
            get {
                // Slot 10 holds the hover function name; null when unset.
                return SerializableStateBag.GetString(GetStateBag(), 10);
            }
            set {
                EnsureStateBag()[10] = value;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="MoreItemsMessageStyle"]/*' />	
        [Description("Gets or sets the style properties used by the message that indicates more items are available.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle MoreItemsMessageStyle {
            get {
                return BoxStyle(StyleSlotId.MoreItemsMessageStyleSlot);
            }
            set {
                MoreItemsMessageStyle.Assign(value);
            }
        }        
        internal const string MoreItemsFormatDefault = "{remaining} more item(s) available.";        
        
        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="MoreItemsMessageFormat"]/*' />	
        [Description("Gets or sets the text used to format the message that indicates more items are available.")]
        [DefaultValue(MoreItemsFormatDefault)]
        public string MoreItemsMessageFormat {
            get {
                // Slot 12, read with MoreItemsFormatDefault as the fallback when the slot holds
                // nothing.
                return SerializableStateBag.GetString(GetStateBag(), 12, MoreItemsFormatDefault);
            }
            set {
                EnsureStateBag().SetString(12, value, MoreItemsFormatDefault);
            }
        }

        internal const string NoMoreItemsDefault = "No more items.";        
        
        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="NoMoreItemsMessageFormat"]/*' />	
        [Description("Gets or sets the text used to format the message that indicates no more items are available.")]
        [DefaultValue(NoMoreItemsDefault)]
        public string NoMoreItemsMessageFormat {
            get {
                // Slot 13, read with NoMoreItemsDefault as the fallback.
                return SerializableStateBag.GetString(GetStateBag(), 13, NoMoreItemsDefault);
            }
            set {
                EnsureStateBag().SetString(13, value, NoMoreItemsDefault);
            }
        }

        internal const string LoadingItemsDefault = "Loading more items...";

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="LoadingItemsHtml"]/*' />
        [Description("Gets or sets the text displayed when the list box is loading additional items.")]
        [DefaultValue(LoadingItemsDefault)]
        public string LoadingItemsHtml {
            get {
                // Slot 14, read with LoadingItemsDefault as the fallback.
                return SerializableStateBag.GetString(GetStateBag(), 14, LoadingItemsDefault);
            }
            set {
                EnsureStateBag().SetString(14, value, LoadingItemsDefault);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="Items"]/*' />	
        [Description("Gets the items collection.")]
        [Browsable(false)]        
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public ListBoxItemCollection Items {
            get {
                if (_itemCollection == null) {
                    // The collection is created once, but every access calls EnsureChildControls,
                    // so reading Items can build the whole child tree.
                    _itemCollection = new ListBoxItemCollection(this, _items, false);
                }
                EnsureChildControls();
                return _itemCollection;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="TotalItemCount"]/*' />	
        [Description("Gets or sets the total item count.")]
        [DefaultValue(-1)]
        public int TotalItemCount {
            get {
                // -1 means no total is set; any value of 0 or more makes RenderBody require a
                // MoreItemsNeeded handler.
                return SerializableStateBag.GetInt(GetStateBag(), 15, -1);
            }
            set {
                // Every negative value is normalized to -1, so setting -5 stores the unset marker.
                if (value < 0) value = -1;
                EnsureStateBag().SetInt(15, value, -1);
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="DataTextField"]/*' />	
        [Description("Gets or sets the field of the data source that provides the list box item text.")]
        [DefaultValue(null)]
        public string DataTextField
        {
            // Unlike the other getters, this uses EnsureStateBag, so a read also creates the bag;
            // the three data field names use slots -3, -2 and -1.
            get { return (string)EnsureStateBag()[-3]; }
            set { EnsureStateBag()[-3] = value; }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="DataValueField"]/*' />	
        [Description("Gets or sets the field of the data source that provides list box item value.")]
        [DefaultValue(null)]
        public string DataValueField
        {
            get { return (string)EnsureStateBag()[-2]; }
            set { EnsureStateBag()[-2] = value; }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="DataIconField"]/*' />	
        [Description("Gets or sets the field of the data source that provides list box item icon.")]
        [DefaultValue(null)]
        public string DataIconField {
            get { return (string)EnsureStateBag()[-1]; }
            set { EnsureStateBag()[-1] = value; }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="SelectedIndex"]/*' />	
        [Description("Gets or sets the index specifying the currently selected item.")]
        [DefaultValue(-1)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int SelectedIndex {
            get {
                // Linear scan that returns the first selected index, so with items 1 and 3
                // selected it returns 1; returns -1 when nothing is selected.
                for (int i = 0; i < Items.Count; i++) {
                    if (Items[i].Selected) return i;
                }
                return -1;
            }
            set {
                // Selects only the item at value and clears every other item; an out-of-range
                // value such as 10 with three items leaves nothing selected.
                if (value < 0) value = -1;
                for (int i = 0; i < Items.Count; i++) {
                    Items[i].Selected = (value == i);
                }
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="SelectedItem"]/*' />	
        [Description("Gets the first selected item.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]        
        public ListBoxItem SelectedItem {
            get {
                // Null when no item is selected.
                int selectedIndex = SelectedIndex;
                if (selectedIndex >= 0 && selectedIndex < Items.Count)
                {
                    return Items[selectedIndex];
                }
                return null;
            }
        }

        /// <include file='Doc/ListBox.xml' path='doc/prop[@name="SelectedItems"]/*' />	
        [Description("Gets a collection containing all the selected items in the list box.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]        
        public ListBoxItemCollection SelectedItems
        {
            get
            {
                // A new list is built on each read, so it reflects selection at that moment only.
                List<ListBoxItem> list = new List<ListBoxItem>();
                foreach (ListBoxItem item in Items)
                {
                    if (item.Selected) list.Add(item);
                }
                return new ListBoxItemCollection(this, list, true);
            }
        }


        #endregion

        #region Sub classes
        /// <summary>
        /// State node for the list box's style slots, exposing each slot in _styleKeys as a child
        /// part; -7 and 20 match the lowest and highest StyleSlotId values.
        /// </summary>
        private class StyleSetAdapter : PairedStateNode {
            private ListBox owner;

            public StyleSetAdapter(ListBox listBox, PairedStateNode parent) : base(parent, -7, 20) {
                owner = listBox;
            }

            public override SerializableStateBag GetState() {
                // Resolves each style slot entry in the bag before returning it, provided the bag
                // exists.
                SerializableStateBag state = base.GetState();
                if (state != null) {
                    for (int i = 0; i < _styleKeys.Length; i++) {
                        StateNode.ResolveEntry(state, _styleKeys[i]);
                    }
                }
                return state;
            }

            /// <summary>
            /// The array always has one entry per style key; entries stay null when there is no bag
            /// or a slot is empty.
            /// </summary>
            protected override IPartProvider[] GetChildren() {
                SerializableStateBag state = State;
                IPartProvider[] children = new IPartProvider[_styleKeys.Length];
                if (state != null) {
                    for (int i = 0; i < _styleKeys.Length; i++) {
                        children[i] = (IPartProvider)state[_styleKeys[i]];
                    }
                }
                return children;
            }

            /// <summary>
            /// Maps a child position to its style key and creates that style on demand; for example
            /// index 1 maps to key -7 (header), and an index of 11 or more yields null.
            /// </summary>
            protected override IPartProvider CreateChild(int index) {
                if (index < _styleKeys.Length) {
                    return owner.BoxStyle(_styleKeys[index]);
                }
                return null;
            }
        }

        [ToolboxItem(false)]        
        private class ItemsContainer : System.Web.UI.Control {
            private ListBox _box;

            public ItemsContainer(ListBox box) {
                _box = box;
            }

            /// <summary>
            /// Writes an outer div with this control's ClientID and BodyStyle, then an inner div
            /// named from the list box ClientID plus "_bsOuter" with ItemListStyle, and renders the
            /// "bs" panel inside it.
            /// </summary>
            protected override void Render(HtmlTextWriter writer) {
                writer.Write(string.Format("<div id='{0}'", ClientID));
                ((IStyledRenderer)_box.GetState()).ApplyElementStyle(writer, _box.BodyStyle, _box.HasState() && !WebControlBase.IsRuntimeActive());
                writer.Write(string.Format("><div id='{0}_bsOuter'", _box.ClientID));
                ((IStyledRenderer)_box.GetState()).ApplyElementStyle(writer, _box.ItemListStyle, _box.HasState() && !WebControlBase.IsRuntimeActive());
                writer.Write(">");
                this.RenderChildren(writer);
                writer.Write("</div></div>");
            }
        }

        /// <summary>
        /// Being a naming container keeps item container IDs such as "i0" unique under the list
        /// box.
        /// </summary>
        [ToolboxItem(false)]        
        private class ItemsPanel : System.Web.UI.WebControls.Panel, INamingContainer {
            public ItemsPanel() {
            }
        }

        /// <summary>
        /// Integer keys into the state bag; property accessors use the same numbers as literals,
        /// and HeaderStyleAlias shares -7 with HeaderStyleSlot.
        /// </summary>
        private enum StyleSlotId : int {
            HeaderStyleSlot = -7,
            HeaderStyleAlias = -7,
            BodyStyleSlot = -6,
            ItemListStyleSlot = -5,
            FooterStyleSlot = -4,
            DataTextFieldSlot = -3,
            DataValueFieldSlot = -2,
            DataIconFieldSlot = -1,
            ListBoxStyleSlot = 0,
            AllowMultiSelectSlot = 1,
            MultiSelectModifierSlot = 2,
            ItemStyleSlot = 3,
            DisabledItemStyleSlot = 4,
            SelectedItemStyleSlot = 5,
            AlternateItemStyleSlot = 6,
            ItemHoverStyleSlot = 7,
            AutoPostBackFlag = 8,
            ClientSideOnItemSelectedSlot = 9,
            ClientSideOnItemOverSlot = 10,
            MoreItemsMessageStyleSlot = 11,
            MoreItemsMessageFormatSlot = 12,
            NoMoreItemsMessageFormatSlot = 13,
            LoadingItemsHtmlSlot = 14,
            TotalItemCountSlot = 15,
            HeaderContainerSlot = 16,
            FooterContainerSlot = 17,
            CallbackIdSlot = 18,
            ItemsDataSlot = 19,
            ExtraSlot = 20,
        }
        #endregion

        #region Public events
        /// <include file='Doc/ListBox.xml' path='doc/evt[@name="SelectedIndexChanged"]/*' />
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Raised only when the posted selection carried the '+' marker; SelectedIndexChanged is
        /// raised separately when the first selected index changes.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <include file='Doc/ListBox.xml' path='doc/evt[@name="Update"]/*' />
        public event EventHandler Update;
        
        /// <include file='Doc/ListBox.xml' path='doc/evt[@name="MoreItemsNeeded"]/*' />
        public event EventHandler MoreItemsNeeded;
        /// <include file='Doc/ListBox.xml' path='doc/evt[@name="ItemCreated"]/*' />
        public event ListItemEventHandler ItemCreated;
        /// <include file='Doc/ListBox.xml' path='doc/evt[@name="ItemDataBound"]/*' />
        public event ListItemEventHandler ItemDataBound;
        
        #endregion

        #region Private methods and properties
        /// <summary>
        /// Item count saved in ViewState at PreRender; null on the first request, and
        /// CreateChildControls uses it to rebuild the same number of items on postback.
        /// </summary>
        private object _initialItemCount {
            get {
                return ViewState["_ic"];
            }
            set {
                ViewState["_ic"] = value;
            }
        }

        /// <summary>
        /// Next numeric suffix for item container IDs, kept across requests so IDs continue after
        /// items the client already has.
        /// </summary>
        private object _lastItemID {
            get {
                return ViewState["lid"];
            }
            set {
                ViewState["lid"] = value;
            }
        } 

        /// <summary>
        /// True only during a "moreitems" postback, after LoadPostData has recorded how many items
        /// the client holds.
        /// </summary>
        internal bool HasLoadedItems {
            get {
                return loadedItemCount > 0;
            }
        }

        /// <summary>
        /// Rebuilds the fixed child tree from scratch; clearExistingItems drops every item, while
        /// false keeps them and re-binds each into the new item panel.
        /// </summary>
        private void CreateInternalChildControls(bool clearExistingItems) {
            Controls.Clear();
            UpdateDesignMode();

            //create callback
            if (!HasState() && !WebControlBase.IsRuntimeActive()) {
                _callback = GetRenderer().CreateCallback();
                Controls.Add(_callback);
                _callback.Execute += new CallbackEventHandler(OnCreateCallbackData);
            }

            //header control
            if (_headerTemplate != null) {
                // Header uses index -1; it is instantiated, announced through ItemCreated, and
                // then data-bound before ItemDataBound fires.
                _header = new ListBoxItem(-1, ListItemType.Header);
                _header.Owner = this;
                Controls.Add(_header.Container);
                _headerTemplate.InstantiateIn(_header.Container);
                if (ItemCreated != null) {
                    ItemCreated(this, new ListItemEventArgs(_header));
                }
                _header.Container.DataBind();

                if (ItemDataBound != null)
                {
                    ItemDataBound(this, new ListItemEventArgs(_header));
                }
            }

            //item list box 
            _itemListOuter = new ItemsContainer(this);
            // These short IDs become part of the client IDs the rendered markup depends on.
            _itemListOuter.ID = "b";
            Controls.Add(_itemListOuter);
            _itemList = new ItemsPanel();
            _itemList.ID = "bs";
            _itemListOuter.Controls.Add(_itemList);

            //items
            if (clearExistingItems) {
                // Only the list is cleared here; the containers were already dropped by
                // Controls.Clear above.
                _items.Clear();
            } else {
                foreach (ListBoxItem item in _items) {
                    // Each container is emptied before re-binding, so the item template is not
                    // instantiated twice into the same container.
                    item.Container.Controls.Clear();
                    BindItem(item);
                }
            }
        }
        
        /// <summary>
        /// Must run after CreateInternalChildControls so panel "f" comes after the item list; it
        /// holds the footer template container, then the "mi" message panel.
        /// </summary>
        private void CreateFooterControl() {
            _footerPanel = new System.Web.UI.WebControls.Panel();
            _footerPanel.ID = "f";
            Controls.Add(_footerPanel);

            //footer control
            if (_footerTemplate != null) {
                _footer = new ListBoxItem(-1, ListItemType.Footer);
                _footer.Owner = this;
                _footerPanel.Controls.Add(_footer.Container);
                _footerTemplate.InstantiateIn(_footer.Container);
                if (ItemCreated != null) {
                    ItemCreated(this, new ListItemEventArgs(_footer));
                }
                _footer.Container.DataBind();

                if (ItemDataBound != null)
                {
                    ItemDataBound(this, new ListItemEventArgs(_footer));
                }
            }
            
            //"more items" message panel
            _moreItemsMessagePanel = new System.Web.UI.WebControls.Panel();
            _moreItemsMessagePanel.ID = "mi";
            _footerPanel.Controls.Add(_moreItemsMessagePanel);
        }

        /// <summary>
        /// During a "moreitems" postback, new data is appended after the loaded items instead of
        /// going through the base full rebind.
        /// </summary>
        protected override void OnDataBinding(EventArgs e) {
            if (HasLoadedItems) {
                DataBindItems(true);
            } else {
                base.OnDataBinding(e);
            }
        }        

        /// <summary>
        /// Full rebind order: a fresh tree with all items dropped, then the data items, then the
        /// footer after the list.
        /// </summary>
        protected override void OnAfterDataBind() {
            CreateInternalChildControls(true);
            DataBindItems(false);
            CreateFooterControl();
        }

        /// <summary>
        /// With a DataSourceID, SelectData is called and this method returns without creating items
        /// unless a select is already in progress.
        /// </summary>
        private void DataBindItems(bool appendItems) {
            IEnumerable items = null;
            if (!string.IsNullOrEmpty(DataSourceID)) {
                if (!IsDataSourceSelecting) {
                    SelectData();
                    return;
                }
            }
            if (DataSource != null) {
                // IListSource is unwrapped with GetList, for example a DataTable yields its
                // DataView; any other source is used only if it is IEnumerable, and anything else
                // creates no items.
                if (DataSource is IListSource) {
                    //the returned IList may not be pure list, like, DataTable.DefaultView return a DataView
                    items = ((IListSource)DataSource).GetList();
                } else {
                    //for other DataSource types
                    items = DataSource as IEnumerable;
                }
            }
            if (items != null) {
                CreateItems(items, appendItems);
            }
        }

        protected override void CreateChildControls()
        {
            // First request: no saved count, so declared items are kept and re-bound.
            if (_initialItemCount == null)
            {
                CreateInternalChildControls(false);
            }
            else
            {
                // Postback: placeholder items with null data items are recreated, one per saved
                // count. For example, a saved "_ic" of 3 yields three empty items, keeping the
                // control tree in the same shape as the previous request.
                CreateInternalChildControls(true);
                int itemCount = (int)_initialItemCount;
                if (itemCount != -1)
                {
                    // The flag stops BindItem from reading fields off the null data items; the
                    // finally block resets it even if item creation throws.
                    _restoringItems = true;
                    try
                    {
                        CreateItems(new object[itemCount], false);
                    }
                    finally
                    {
                        _restoringItems = false;
                    }
                }
            }
            CreateFooterControl();
        }

        /// <summary>
        /// View state is only now available, so the tree is rebuilt here to use the saved item
        /// count.
        /// </summary>
        protected override void LoadViewState(object savedState) {
            base.LoadViewState(savedState);
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        /// <summary>
        /// Sets the client ids for the items added after the already loaded items.
        /// </summary>
        private void SetNewItemClientIDs() {
            // For example, with loadedItemCount 5, a saved "lid" of 5 and 8 items, items 5 to 7
            // get IDs i5, i6 and i7, and "lid" becomes 8.
            object lastID = _lastItemID;
            int newID = 0;
            // ids go on from the last one only for items added to those already loaded on the client (a callback)
            if (lastID != null && loadedItemCount > 0) {
                newID = (int)lastID;
            }            

            for (int i = loadedItemCount; i < Items.Count; i++) {
                ListBoxItem item = Items[i];
                item.Container.ID = "i" + newID.ToString(CultureInfo.InvariantCulture);
                newID++;
            }

            //if item has no item template, it only contains text, so
            //re-create the item containers.
            if (_itemTemplate == null) {
                for (int i = 0; i < Items.Count; i++) {
                    Items[i].Container.Controls.Clear();
                    Items[i].Container.Controls.Add(new LiteralControl(Items[i].Text));
                }
            }

            _lastItemID = newID;     
        }

        /// <summary>
        /// Renders only the items appended after loadedItemCount and sends back their client
        /// arrays, their HTML and TotalItemCount. For example, 5 loaded and 8 total gives 3
        /// entries.
        /// </summary>
        private void OnCreateCallbackData(object sender, CallbackEventArgs e) {
            SetNewItemClientIDs();

            StringBuilder sb = new StringBuilder();
            StringWriter stringWriter = new StringWriter(sb);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            object[] newItems = new object[Items.Count - loadedItemCount];
            for (int i = loadedItemCount; i < Items.Count; i++) {
                ListBoxItem item = Items[i];
                item.Container.RenderControl(htmlWriter);
                newItems[i - loadedItemCount] = item.ToClientArray();
            }
            htmlWriter.Flush();
            stringWriter.Flush();

            //add new items
            string callbackData = sb.ToString();

            object[] callbackContent = new object[] {
                newItems, callbackData, TotalItemCount
            };
            string callbackContentText = DesignerServices.JavaScriptSerializer.SerializeForInnerHTML(callbackContent);
            // The payload is a script assignment to a fixed client variable name.
            callbackContentText = "eo_ListBox_UpdateData=" + callbackContentText;
            e.Data = callbackContentText;
        }

        /// <summary>
        /// With appendItems false, the existing list is dropped first; each new item is added
        /// through Items, which also ensures child controls exist.
        /// </summary>
        private void CreateItems(IEnumerable items, bool appendItems) {
            if (!appendItems) {
                _items.Clear();
            }
            foreach (object item in items) {
                ListBoxItem internalItem = new ListBoxItem();
                internalItem.DataItem = item;
                Items.Add(internalItem);
            }
        }

        /// <summary>
        /// Places the item container in the list panel, instantiates the template, raises
        /// ItemCreated, and unless restoring placeholders, copies the text, value and icon fields
        /// before data binding the container.
        /// </summary>
        internal void BindItem(ListBoxItem internalItem) {            
            object item = internalItem.DataItem;
            _itemList.Controls.Add(internalItem.Container);

            //custom item template
            if (_itemTemplate != null) {
                _itemTemplate.InstantiateIn(internalItem.Container);
            }
            if (ItemCreated != null) {
                ItemCreated(this, new ListItemEventArgs(internalItem));
            }

            //bind data item
            if (!_restoringItems) {
                object text = GetRenderer().ReadValue(item, DataTextField);
                object value = GetRenderer().ReadValue(item, DataValueField);
                object iconUrl = GetRenderer().ReadValue(item, DataIconField);

                // A field that reads as null leaves the item's current value unchanged.
                if (text != null) {
                    internalItem.Text = text.ToString();
                }
                if (value != null) {
                    internalItem.Value = value.ToString();
                }
                if(iconUrl != null) {
                    internalItem.Icon = iconUrl.ToString();
                }

                //finally data bind the container
                internalItem.Container.DataBind();

                if (ItemDataBound != null)
                {
                    ItemDataBound(this, new ListItemEventArgs(internalItem));
                }
            }
        }

        /// <summary>
        /// Updating the saved count keeps the next postback's placeholder rebuild in step with the
        /// remaining items.
        /// </summary>
        internal void RemoveItemControl(ListBoxItem item) {
            _itemList.Controls.Remove(item.Container);
            _initialItemCount = Items.Count;
        }

        /// <summary>
        /// Also resets the saved count to the current item count.
        /// </summary>
        internal void ClearItemControls()
        {
            _itemList.Controls.Clear();
            _initialItemCount = Items.Count;
        }
        
        private void SetInnerStyle(int index) {
            // Writes the style in this slot from the state bag through the base control.
            ApplyElementStyle(_stateNode.State, index);
        }

        ///<summary>
        ///Raises the PreRender event.
        ///</summary>
        ///<param name="e">An EventArgs that contains event data.</param>
        protected override void OnPreRender(EventArgs e) {
            // Data binding is skipped when the control is sited in design mode.
            if (Site == null || !Site.DesignMode) {
                DataBindIfNeeded();
            }

            base.OnPreRender(e);
            // Registration makes the page call LoadPostData for this control on the next postback.
            Page.RegisterRequiresPostBack(this);

            // Saved so that CreateChildControls on postback recreates this many items.
            _initialItemCount = Items.Count;

            foreach (int key in _styleKeys) {
                SetInnerStyle(key);
            }
            GetRenderer().Validate();
            
            //if no items is created for design time, we create some dummy items for design viewing.
            if (WebControlBase.IsRuntimeActive()) {
                // Demo items are added only when the runtime is active and no items exist.
                if (Items.Count == 0) {
                    ListBoxPresets.AddDemoItems(this);
                }
            }

            // During this control's own callback, OnCreateCallbackData assigns the IDs, so they
            // are not assigned here too.
            if (_callback == null || !_callback.IsCallbackByMe)
            {
                SetNewItemClientIDs();
            }
        }

        /// <summary>
        /// Renders a preview copy that carries this control's style and ID, and returns the HTML as
        /// a string.
        /// </summary>
        protected internal override string GetFallbackContent() {
            DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)GetState());

            ListBox copiedControl = (ListBox)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
            CopyStyleAndId(this, copiedControl);

            copiedControl.UpdateDesignMode();
            
            StringBuilder sb = new StringBuilder();
            StringWriter stringWriter = new StringWriter(sb);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            copiedControl.RenderControl(htmlWriter);
            htmlWriter.Flush();
            stringWriter.Flush();
            string renderedHtml = sb.ToString();
            return renderedHtml;
        }

        protected override void RenderBody(HtmlTextWriter writer) {
            if (!HasState()) {
                GetRenderer().RenderHeader(writer);
            }
            RenderStyleSheet(writer);

            // In this mode an empty list gets three sample items, and clearing
            // ChildControlsCreated makes EnsureChildControls below rebuild with them.
            if (HasState() && !WebControlBase.IsRuntimeActive()) {
                if (Items.Count == 0) {
                    Items.Add(new ListBoxItem("Item 1"));
                    Items.Add(new ListBoxItem("Item 2"));
                    Items.Add(new ListBoxItem("Item 3"));
                    ChildControlsCreated = false;
                }
                SetNewItemClientIDs();
            }
            EnsureChildControls();

            // An empty width defaults to 200 pixels.
            if (Width.IsEmpty) {
                Width = new Unit(200);
            }

            // Here the box's width and CSS class are written straight onto the outer element
            // through ListBoxStyle.
            if (HasState() && !WebControlBase.IsRuntimeActive()) {
                Height = Unit.Empty;
                ListBoxStyle.InlineStyle["width"] = Width.ToString();
                if (!string.IsNullOrEmpty(ListBoxStyle.CssClass)) {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, ListBoxStyle.CssClass);
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Style, ListBoxStyle.CssText);
            } else {
                // With a known total, the message panel is rendered but hidden by CSS for the
                // client script to show; with no total it is not rendered.
                if (TotalItemCount > 0) {
                    _moreItemsMessagePanel.Visible = true;
                    _moreItemsMessagePanel.Style["display"] = "none";
                } else {
                    _moreItemsMessagePanel.Visible = false;
                }

                object[] clientItems = new object[Items.Count];
                for (int i = 0; i < clientItems.Length; i++) {
                    clientItems[i] = Items[i].ToClientArray();
                }
                // Slots 16 to 19 pass the header, footer and callback client IDs and the items'
                // client arrays into the client state.
                if (_header != null) {
                    EnsureStateBag()[16] = _header.Container.ClientID;
                }
                if (_footer != null) {
                    EnsureStateBag()[17] = _footer.Container.ClientID;
                }
                if (_callback != null) {
                    EnsureStateBag()[18] = _callback.ClientID;
                }
                EnsureStateBag()[19] = clientItems;
            }

            // An empty list renders a non-breaking space so the item panel is not empty markup.
            if (Items.Count == 0) {
                _itemList.Controls.Add(new LiteralControl("&nbsp;"));
            }
            // Any set total, including 0, throws here when no MoreItemsNeeded handler is attached.
            if (TotalItemCount >= 0) {
                EnsureCallbackRequestBehavior();
            }
            AddIdAttribute(writer);
            base.RenderBody(writer);
            FireUnload(writer);
        }

        ///<summary>
        ///Outputs server control content to a provided HtmlTextWriter object and stores tracing information about the control if tracing is enabled. 
        ///</summary>
        ///<param name="writer">A System.Web.UI.HtmlTextWriter object that receives the server control content.</param>
        protected override void Render(HtmlTextWriter writer) {
            UpdateDesignMode();
            // The second argument is true unless the control has state while the runtime is
            // inactive.
            GetRenderer().Render(writer, !HasState() || WebControlBase.IsRuntimeActive());
        }

        /// <summary>
        /// Returns true when a callback command was received or either selection flag is set, which
        /// makes the page call RaisePostDataChangedEvent.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) {
            EnsureChildControls();
            ((WebControlAdapter)GetState()).ApplyPostedState();

            if (_callback.IsCallbackByMe) {
                CallbackTrigger trigger = _callback.LastTrigger;
                _callbackCommand = trigger.Parameter;
                // Recording the current count marks every item existing now as already on the
                // client, so items appended by the MoreItemsNeeded handler become the new ones.
                if (_callbackCommand == "moreitems") {
                    EnsureCallbackRequestBehavior();
                    loadedItemCount = Items.Count;
                }
            } else
            {
                //callback is not set, we check if there is any selection happened
                if (_selectedItems != null) {
                    // Clears every item, then selects each posted index; for example "0|2|"
                    // selects items 0 and 2, blank pieces are skipped, and indexes at or beyond
                    // Items.Count are ignored.
                    string[] strs = _selectedItems.Split('|');
                    int oldSelectedIndex = SelectedIndex;
                    for (int i = 0; i < Items.Count; i++) {
                        Items[i].Selected = false;
                    }
                    foreach (string str in strs) {
                        string indexString = str.Trim();
                        if (indexString != string.Empty) {
                            int index = int.Parse(indexString, CultureInfo.InvariantCulture);
                            if (index < Items.Count) {
                                Items[index].Selected = true;
                            }
                        }
                    }
                    // Only a change of the first selected index counts: going from [0] to [0,2]
                    // raises no SelectedIndexChanged.
                    if (SelectedIndex != oldSelectedIndex) {
                        _selectionChangedRaised = true;
                    }
                }
            }
            return _callbackCommand != null || _selectionChangedRaised || _selectionChanged;
        }

        /// <summary>
        /// Throws when no MoreItemsNeeded handler is attached.
        /// </summary>
        private void EnsureCallbackRequestBehavior() {
            if (MoreItemsNeeded == null) {
                throw new Exception("When TotalItemCount is set, you must handle MoreItemsNeeded event to provide more items.");
            }
        }

        /// <summary>
        /// Callback commands take priority over selection events; without a command,
        /// SelectionChanged fires before SelectedIndexChanged when both apply.
        /// </summary>
        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (_callbackCommand == "update") {
                if (Update != null) {
                    Update(this, EventArgs.Empty);
                }
            }
            else if (_callbackCommand == "moreitems") {
                MoreItemsNeeded(this, EventArgs.Empty);
            } else {
                if (_selectionChanged) {
                    if (SelectionChanged != null) {
                        SelectionChanged(this, EventArgs.Empty);
                    }
                }

                if (_selectionChangedRaised) {
                    if (SelectedIndexChanged != null) {
                        SelectedIndexChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a preset by skin ID, unless it is empty or "None"; a full copy applies all
        /// preset settings as style sheet entries, otherwise only the box styles are copied.
        /// </summary>
        protected override void OnPrepareRender(bool fullCopy) {
            string skinID = ControlSkinID;
            if (StringHelpers.IsNonEmpty(skinID)) {
                if (skinID != "None") {
                    ListBox preset = ListBoxPresets.GetListBox(skinID);
                    if (preset != null) {
                        if (fullCopy) {
                            ApplyStyle(preset, false, true);
                            return;
                        }
                        ApplyBoxStyle(this, preset, true);
                    }
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void CopyFrom(ListBox userControl, bool copyBehavior) {
            ApplyStyle(userControl, copyBehavior, false);
        }

        ///<summary>
        ///Applies the style properties defined by the given user control to the list box server control.
        ///</summary>
        ///<param name="userControl">[in] The ListBox user control to retrieve the style properties from.</param>
        ///<param name="copyBehavior">Passed on when copying the design options.</param>
        ///<param name="registerAsStyleSheet">True if apply to style sheet instead of server control.</param>
        private void ApplyStyle(ListBox userControl, bool copyBehavior, bool registerAsStyleSheet) {
            // Copies behavior, messages, size and templates; assigning the templates also clears
            // ChildControlsCreated.
            AllowMultiSelect = userControl.AllowMultiSelect;
            MultiSelectModifier = userControl.MultiSelectModifier;
            AutoPostBack = userControl.AutoPostBack;
            ClientSideOnItemSelected = userControl.ClientSideOnItemSelected;
            ClientSideOnItemOver = userControl.ClientSideOnItemOver;
            MoreItemsMessageFormat = userControl.MoreItemsMessageFormat;
            LoadingItemsHtml = userControl.LoadingItemsHtml;

            Width = userControl.Width;
            Height = userControl.Height;

            HeaderTemplate = userControl.HeaderTemplate;
            FooterTemplate = userControl.FooterTemplate;

            ApplyBoxStyle(this, userControl, registerAsStyleSheet);

            DesignOptions.CopyFrom(userControl.DesignOptions, copyBehavior);
        }

        /// <summary>
        /// For each style slot, either applies the source style through the style sheet path or
        /// copies it into this control's own slot style.
        /// </summary>
        private void ApplyBoxStyle(ListBox newBox, ListBox userControl, bool registerAsStyleSheet) {
            SerializableStateBag userprops = userControl._stateNode.State;
            for (int i = 0; i < _styleKeys.Length; i++) {
                if (registerAsStyleSheet) {
                    // The source style is null when the source has no bag or that slot is empty,
                    // and null is passed on to ApplyStyle as is.
                    ElementStyle style = null;
                    if (userprops != null) {
                        style = (ElementStyle)userprops[_styleKeys[i]];
                    }
                    ICaptionedItem target = BoxStyle(_styleKeys[i]);
                    target.ApplyStyle(style);
                } else {
                    // The source control's slot style is created if missing, so Assign always
                    // receives a style object.
                    ElementStyle userControlStyle = StateNode.GetOrCreateElementStyle(userControl, userprops, _styleKeys[i]);
                    BoxStyle(_styleKeys[i]).Assign(userControlStyle);
                }
            }
        }

        protected override void RegisterClientState() {
            base.RegisterClientState();
            // Resets the renderer's client script after the base registers client state.
            GetRenderer().ResetClientScript();
        }

        #endregion        

        #region IValueSink Members

        /// <summary>
        /// A leading '+' is stripped and marks that selection changed: "+1|3" sets
        /// _selectionChanged and stores "1|3". A null value is stored as null, and LoadPostData
        /// then skips parsing the selection.
        /// </summary>
        void IValueSink.SetFilter(string selection) {
            if (selection != null && selection.Length > 0 && selection[0] == '+') {
                selection = selection.Substring(1);
                _selectionChanged = true;
            }
            _selectedItems = selection;
        }
        #endregion
    }
}
