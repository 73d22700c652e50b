/*
 * Server-side tree control built on BaseNavigator that keeps most settings in integer-keyed slots
 * of a paired state bag, reading through ReadState and writing through WriteState, with booleans
 * stored as 1 or 0 and some lists as comma-joined strings. Node-level switches such as editing,
 * drag and drop and check boxes are kept on the root TreeNode instead of the bag. Client callbacks
 * arrive through the ITreeBuilder methods and ShouldRaisePostBack; they change nodes and queue
 * named events with AddServerEvent, which RaiseServerEvent maps back to the ItemMoved, ItemRenamed
 * and ItemCheckStateChanged handlers. On-demand population runs only when an ItemPopulate handler
 * is attached and a collapsed node has PopulateOnDemand set. RegisterClientState resolves image
 * URLs and style names into the state, while ApplyState and MergeFrom copy settings from another
 * TreeView.
 */
using System;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace VELTELIX.Web{
/// <summary>
/// TreeView displays hierarchical data in a tree structure.
/// </summary>
[
ToolboxData("<{0}:TreeView runat=\"server\" Width=\"200px\" Height=\"250px\"></{0}:TreeView>"),
Description("TreeView displays hierarchical data in a tree structure."),
ToolboxBitmap(typeof(TreeView),"TreeView.bmp"),
Designer(typeof(App.Internal.NavigatorDesigner)),
DefaultEvent("ItemClick")
]
public class TreeView : BaseNavigator , App.Internal.ITreeBuilder {
#region State keys
/// <summary>
/// Slot numbers for the state bag used by the properties below. ReferenceKey has the same value,
/// -1, as Unassigned, so both name one slot, and LastKey, 41, is one past the highest slot in use,
/// AutoWrap2 at 40.
/// </summary>
private enum StateKey : int{
	Unassigned = -1,
	ReferenceKey = -1,
	BlankImage = 0,
	AutoScroll2 = 1,
	AutoCheckParent2 = 2,
	AutoCheckChildren2 = 3,
	AutoUncheckChildren2 = 4,
	AutoCollapseOnClick2 = 5,
	AutoExpandOnClick2 = 6,
	LoadingLookID2 = 7,
	ShowRootLines = 8,
	ScrollLeft = 9,
	ScrollTop = 10,
	ItemHeight = 11,
	ShowIcons = 12,
	ShowButtons = 13,
	ImageSpacing = 14,
	TextSpacing = 15,
	LineImageUrls = 16,
	IsReadOnly = 17,
	CheckBoxSpacing = 18,
	ButtonSpacing = 19,
	CheckBoxImageUrls = 20,
	ExpandDepth = 21,
	Indent2 = 22,
	LoadState = 23,
	TextBoxStyle2 = 24,
	ClientSideOnDragBegin2 = 25,
	ClientSideOnDragOver2 = 26,
	ClientSideOnDragDrop2 = 27,
	ClientSideOnNodeRename2 = 28,
	ClientSideOnNodeRenaming2 = 29,
	ClientSideOnContextMenu3 = 30,
	ClientSideOnCheckStateChanging2 = 31,
	ClientSideAfterPopulate2 = 32,
	AllowDragReordering2 = 33,
	AllowMultiSelect2 = 34,
	SingleExpandMode2 = 35,
	DragDropScope2 = 36,
	DefaultLookKey = 37,
	ViewportStart = 38,
	ViewportEnd = 39,
	AutoWrap2 = 40,
	LastKey = 41,
}

/// <summary>
/// State node for this control: the constructor passes the parent node and the lowest and highest
/// StateKey values, -1 and 41, to the base, and GetState lets the owning TreeView rewrite the bag
/// before it is handed out.
/// </summary>
private class TreeViewState : App.Internal.PairedStateNode{
	private TreeView _owner;

	public TreeViewState(TreeView owner, App.Internal.PairedStateNode parent)
		: base(parent, (int)StateKey.Unassigned, (int)StateKey.LastKey){
		_owner = owner;
	}

	/// <summary>
	/// Returns the ensured bag after PrepareState has swapped the text box style object for its
	/// caption, so callers of GetState see the caption in slot TextBoxStyle2.
	/// </summary>
	public override App.Internal.SerializableStateBag GetState(){
		App.Internal.SerializableStateBag state = EnsuredState;
		_owner.PrepareState(state);
		return state;
	}
}
#endregion

/// <summary>
/// Default passed to both the ItemHeight getter and setter.
/// </summary>
internal const int DefaultSpacing = 32;
/// <summary>
/// Default for Indent, used by its getter, its setter and its DefaultValue attribute.
/// </summary>
internal const int DefaultIndent = 19;
/// <summary>
/// Prefix that marks a postback argument as a populate request; ShouldRaisePostBack strips it to
/// get the node name.
/// </summary>
const string PopulateEvent = "$$EO_TREEVIEW_POPULATE$$" ;

private TreeViewMargin _marginProperty;
private TreeViewLineImages _indentLineImagesProperty;
private TreeViewCheckBoxImages _checkBoxImagesProperty;
/// <summary>
/// Node name recorded by the ITreeBuilder SetUrl call; ContextNode looks it up again on each read.
/// </summary>
private string _contextNodeName;
/// <summary>
/// Created in the constructor and returned by GetPart; every ReadState and WriteState call
/// dereferences it, so it must exist before any stored property is touched.
/// </summary>
private App.Internal.PairedStateNode _stateNode;

#region State
/// <summary>
/// Read path for every getter; the bag is handed to the static SerializableStateBag helpers
/// together with a default.
/// </summary>
private App.Internal.SerializableStateBag ReadState(){
	return _stateNode.State;
}

/// <summary>
/// Write path for every setter; uses EnsuredState where the read path uses State.
/// </summary>
private App.Internal.SerializableStateBag WriteState(){
	return _stateNode.EnsuredState;
}

/// <exclude />
protected override App.Internal.PairedStateNode GetPart(){
	return _stateNode;
}

private App.Internal.PairedStateNode CreateStateNode(){
	// Calls base.GetPart explicitly because this class's override returns _stateNode, which is
	// still unassigned while this runs; the base part becomes the parent of the new node.
	return new TreeViewState(this, base.GetPart());
}

/// <summary>
/// Replaces the object stored under TextBoxStyle2 with its Caption; when the slot holds nothing,
/// the bag is left as it is.
/// </summary>
private void PrepareState(App.Internal.SerializableStateBag state){
	int key = (int)StateKey.TextBoxStyle2;
	App.Internal.ICaptionedItem item = (App.Internal.ICaptionedItem)state[key];
	if(item!=null){
		state[key] = item.Caption;
	}
}
#endregion

/// <summary>
/// Creates a new TreeView.
/// </summary>
public TreeView(){
	// Must come first, since ReadState and WriteState dereference the state node.
	_stateNode = CreateStateNode();
	HeightIgnored = false;
	// AllowEdit and AllowDragDrop are written to the root node as explicit False rather than left
	// NotSet.
	AllowEdit = false;
	AllowDragDrop = false;
	MarkDirty();
}

/// <exclude />
protected override void CreateRootItems(out NavigationItem rootItem, out LookItemCollection looks){
	// The root TreeNode holds the top-level nodes in its ChildNodes, which Nodes exposes; the look
	// collection is bound to this tree.
	rootItem = new TreeNode((BaseNavigator)this);
	looks = new TreeLookNodeCollection(this);
}

internal TreeNode RootNode{
	get{
		// Casts the base RootItem, which CreateRootItems creates as a TreeNode.
		return (TreeNode)RootItem;
	}
}

#region Properties
/// <summary>
/// Gets the top level nodes.
/// </summary>
[
Category("Data"),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
Editor(typeof(App.Internal.BuilderEditor), typeof(UITypeEditor))
]
public TreeNodeCollection Nodes{
	get{
		// Top-level nodes are the root node's children, so nodes added here sit directly under the
		// root.
		return RootNode.ChildNodes;
	}
}

/// <summary>
/// Gets the top level node group.
/// </summary>
[
Browsable(false),
PersistenceMode(PersistenceMode.InnerProperty),
NotifyParentProperty(true)
]
public TreeNodeGroup TopGroup{
	get{
		// RootGroup2 cast to TreeNodeGroup; SelectedNode and SelectedNodes start their searches
		// here.
		return (TreeNodeGroup)RootGroup2;
	}
}

/// <summary>
/// Gets the look nodes.
/// </summary>
[
Browsable(false),
PersistenceMode(PersistenceMode.InnerProperty),
NotifyParentProperty(true)
]
public TreeLookNodeCollection LookNodes{
	get{
		return (TreeLookNodeCollection)Looks2;
	}
}

// Default look's ImageUrl property
/// <exclude />
[
Category("Appearance"),
Description("Shortcut to DefaultLook's ImageUrl property."),
Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor)),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
DefaultValue(null),
NotifyParentProperty(true),
]
public string NodeImageUrl {
	// Forwards to the Default look, so the value is stored on that look and not in this control's
	// state bag; the two image URL properties below do the same.
	get{
		return LookNodes.Default.ImageUrl;
	}
	set{
		LookNodes.Default.ImageUrl = value;
	}
}

// Default look's ExpandedImageUrl property
/// <exclude />
[
Category("Appearance"),
Description("Shortcut to Default look's ExpandedImageUrl property."),
Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor)),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
NotifyParentProperty(true),
DefaultValue(null)
]
public string ExpandedNodeImageUrl {
	get{
		return LookNodes.Default.ExpandedImageUrl;
	}
	set{
		LookNodes.Default.ExpandedImageUrl = value;
	}
}

// Default look's CollapsedImageUrl property
/// <exclude />
[
Category("Appearance"),
Description("Shortcut to Default look's CollapsedImageUrl property."),
Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor)),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
NotifyParentProperty(true),
DefaultValue(null)
]
public string CollapsedNodeImageUrl {
	get{
		return LookNodes.Default.CollapsedImageUrl;
	}
	set{
		LookNodes.Default.CollapsedImageUrl = value;
	}
}

/// <summary>
/// Get a value specifying whether to display scrollbars if a TreeView's content grows larger than the TreeView.
/// </summary>
[
	DefaultValue(true),
	Category("Behavior"),
	Description("Specifies whether to apply scroll bars if a TreeView's content grows larger than the TreeView frame's dimension."),
]
public bool AutoScroll{
	get{
		// Stored as 1 or 0 with 1 as the default; only a stored 1 reads as true, so an unset slot
		// reads true and any other value reads false.
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AutoScroll2, 1) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AutoScroll2, value ? 1 : 0, 1);
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Specifies whether user can use drag and drop to reordering nodes.")
]
public bool AllowDragReordering {
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AllowDragReordering2, 0) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AllowDragReordering2, value ? 1 : 0, 0);
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Specifies whether multiple nodes can be selected.")
]
public bool AllowMultiSelect {
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AllowMultiSelect2, 0) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AllowMultiSelect2, value ? 1 : 0, 0);
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Specifies if change a TreeNode's CheckState automatically changes its parent node's CheckState.")
]
public bool AutoCheckParent {
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AutoCheckParent2, 0) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AutoCheckParent2, value ? 1 : 0, 0);
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Specifies if changing a TreeNode's CheckState property to Checked automatically changes all of its child nodes' CheckState property to Checked.")
]
public bool AutoCheckChildren{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AutoCheckChildren2, 0) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AutoCheckChildren2, value ? 1 : 0, 0);
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Specifies if changing a TreeNode's CheckState property to Unchecked automatically changes all of its child nodes' CheckState property to Unchecked.")
]
public bool AutoUncheckChildren{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AutoUncheckChildren2, 0) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AutoUncheckChildren2, value ? 1 : 0, 0);
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Specifies whether clicking an expanded TreeNode should automatically collapse the node or not.")
]
public bool AutoCollapseOnClick{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AutoCollapseOnClick2, 0) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AutoCollapseOnClick2, value ? 1 : 0, 0);
	}
}

[
	DefaultValue(true),
	Category("Behavior"),
	Description("Specifies whether clicking an collapsed TreeNode should automatically expand the node or not.")
]
public bool AutoExpandOnClick{
	get{
		// Default 1 matches DefaultValue(true); OnItemClick and ShouldRaisePostBack check this
		// flag before populating a node.
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AutoExpandOnClick2, 1) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AutoExpandOnClick2, value ? 1 : 0, 1);
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("When a TreeNode's PopulateOnDemand property is set to true, use this property to control the appearance when the TreeNode is being loaded. "),
	Editor(typeof(App.Internal.NavigationItemIdEditor), typeof(UITypeEditor))
]
public string LoadingLookID{
	get{
		// Stored as plain text in slot LoadingLookID2.
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.LoadingLookID2);
	}
	set{
		WriteState()[(int)StateKey.LoadingLookID2] = value;
	}
}

[
	DefaultValue(false),
	Category("Appearance"),
	Description("Gets or sets a value indicating whether tree node should occupy full-width and automatically wrap tree node text if necessary.")
]
public bool AutoWrap {
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.AutoWrap2, 0) == 1;
	}
	set{
		WriteState().SetInt((int)StateKey.AutoWrap2, value ? 1 : 0, 0);
	}
}

/// <summary>
/// Get margin size properties.
/// </summary>
[
Category("Appearance"),
Description("Gets a TreeViewMargin object that controls image to be displayed on the left margin of a TreeView."),
PersistenceMode(PersistenceMode.InnerProperty),
NotifyParentProperty(true)
]
public TreeViewMargin Margin{
	get{
		// Created on first read and kept afterward; there is no setter, so callers change the
		// returned object.
		if(_marginProperty ==null){
			_marginProperty =new TreeViewMargin(this);
		}
		return _marginProperty;
	}
}

[
	Category("Appearance"),
	Description("Gets or sets style properties of the text box used to edit a tree node."),
	PersistenceMode(PersistenceMode.InnerProperty),
	NotifyParentProperty(true),
	RefreshProperties(RefreshProperties.Repaint),
	Editor(typeof(App.Internal.StyleEditor),typeof(UITypeEditor)),
]
public ElementStyle TextBoxStyle{
	get{
		// Uses WriteState even when reading, since GetOrCreateElementStyle may create the style in
		// slot TextBoxStyle2.
		return App.Internal.StateNode.GetOrCreateElementStyle(this, WriteState(), (int)StateKey.TextBoxStyle2);
	}
	set{
		// Copies the values into the stored style with Assign; the stored instance itself is kept.
		TextBoxStyle.Assign (value);
	}
}

/// <summary>
/// Get line images properties.
/// </summary>
[
Category("Appearance"),
Description("Gets a TreeViewLineImages object that controls images to be displayed on all level tree nodes' indent space. "),
PersistenceMode(PersistenceMode.InnerProperty),
NotifyParentProperty(true),
Editor(typeof(App.Internal.TreeViewLineImagesEditor), typeof(UITypeEditor))
]
public TreeViewLineImages LineImages{
	get{
		// Created on first read and kept afterward, like Margin.
		if(_indentLineImagesProperty ==null){
			_indentLineImagesProperty =new TreeViewLineImages(this);
		}
		return _indentLineImagesProperty;
	}
}

/// <summary>
/// Gets a TreeViewCheckBoxImages object that controls images to be displayed
/// to indicate the CheckState of a tree node.
/// </summary>
[
Category("Appearance"),
Description("Gets a TreeViewCheckBoxImages object that controls images to be displayed to indicate the CheckState of a tree node. "),
PersistenceMode(PersistenceMode.InnerProperty),
NotifyParentProperty(true),
Editor(typeof(TreeViewCheckBoxImages.CheckBoxVisibilityConverter), typeof(UITypeEditor))
]
public TreeViewCheckBoxImages CheckBoxImages{
	get{
		if(_checkBoxImagesProperty ==null){
			_checkBoxImagesProperty =new TreeViewCheckBoxImages(this);
		}
		return _checkBoxImagesProperty;
	}
	set{
		// A non-null value is copied into the current instance, which is created first if needed;
		// null drops the instance so the next read builds a fresh one.
		if(value!=null){
			CheckBoxImages.CopyFrom(value);
		}else{
			_checkBoxImagesProperty=null;
		}
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Gets or sets a value indicating whether user can edit the tree node text.")
]
public bool AllowEdit{
	get{
		// Kept on the root node as a NullableBool; NotSet and False both read as false.
		return RootNode.AllowEdit == NullableBool.True;
	}
	set{
		RootNode.AllowEdit = value ? NullableBool.True : NullableBool.False;
	}
}

[
	DefaultValue(false),
	Category("Behavior"),
	Description("Gets or sets a value indicating whether user can use drag and drop to move a node.")
]
public bool AllowDragDrop{
	get{
		return RootNode.AllowDrag == NullableBool.True ;
	}
	set{
		// One flag sets both AllowDrag and AllowDrop on the root, but the getter reports only
		// AllowDrag.
		RootNode.AllowDrag = value? NullableBool.True : NullableBool.False;
		RootNode.AllowDrop = value? NullableBool.True : NullableBool.False;
	}
}

[
	DefaultValue(DragDropScope.Local),
	Description("Gets or sets the drag drop scope.")
]
public DragDropScope DragDropScope{
	get{
		// The enum is stored as its integer value in slot DragDropScope2, with 0 as the fallback.
		return (DragDropScope)App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.DragDropScope2, 0);
	}
	set{
		WriteState().SetInt((int)StateKey.DragDropScope2, (int)value, 0);
	}
}

[
	DefaultValue(TreeViewSingleExpandMode.NotSet),
	Category("Behavior"),
	Description("Specifies the single expand mode.")
]
public TreeViewSingleExpandMode SingleExpandMode{
	get{
		// Stored as an integer with 0 as the fallback; MergeFrom tests this value against NotSet.
		return (TreeViewSingleExpandMode)App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.SingleExpandMode2, 0);
	}
	set{
		WriteState().SetInt((int)StateKey.SingleExpandMode2, (int)value, 0);
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called when user starts to drag a node.")
]
public string ClientSideOnDragBegin{
	get{
		// Stores the client function name as text in its own slot; the other ClientSide properties
		// below follow the same pattern with their own keys.
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideOnDragBegin2);
	}
	set{
		WriteState()[(int)StateKey.ClientSideOnDragBegin2] = value;
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called when user drags a node over another node.")
]
public string ClientSideOnDragOver{
	get{
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideOnDragOver2);
	}
	set{
		WriteState()[(int)StateKey.ClientSideOnDragOver2] = value;
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called when user drops a node on another node.")
]
public string ClientSideOnDragDrop{
	get{
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideOnDragDrop2);
	}
	set{
		WriteState()[(int)StateKey.ClientSideOnDragDrop2] = value;
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called when user is about to edit the node text.")
]
public string ClientSideOnNodeRenaming{
	get{
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideOnNodeRenaming2);
	}
	set{
		WriteState()[(int)StateKey.ClientSideOnNodeRenaming2] = value;
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called after user has edited the tree node text.")
]
public string ClientSideOnNodeRename{
	get{
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideOnNodeRename2);
	}
	set{
		WriteState()[(int)StateKey.ClientSideOnNodeRename2] = value;
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called to display a context menu when a node is right-clicked.")
]
public string ClientSideOnContextMenu{
	get{
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideOnContextMenu3);
	}
	set{
		WriteState()[(int)StateKey.ClientSideOnContextMenu3] = value;
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called when a node's check state has changed.")
]
public string ClientSideOnCheckStateChanging{
	get{
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideOnCheckStateChanging2);
	}
	set{
		WriteState()[(int)StateKey.ClientSideOnCheckStateChanging2] = value;
	}
}

[
	DefaultValue(null),
	Category("Behavior"),
	Description("Gets or sets the name of the client side function to be called after populating on demand.")
]
public string ClientSideAfterPopulate{
	get{
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ClientSideAfterPopulate2);
	}
	set{
		WriteState()[(int)StateKey.ClientSideAfterPopulate2] = value;
	}
}

/// <summary>
/// Gets or sets the tree node indent in pixel.
/// </summary>
[
	Category("Appearance"),
	Description("Specifies a tree node's indent (in pixel) to its parent level nodes."),
	DefaultValue(DefaultIndent)
]
public int Indent{
	get{
		// Falls back to DefaultIndent, 19.
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.Indent2, DefaultIndent);
	}
	set{
		WriteState().SetInt((int)StateKey.Indent2, value, DefaultIndent);
	}
}

/// <summary>
/// Gets or sets the height of the TreeView.
/// </summary>
[
	Category("Layout"),
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	Description("Specifies the height of the TreeView.")
]
public override Unit Height{
	// Passes straight through to base.Height; the override carries the designer attributes above.
	get{
		return base.Height;
	}
	set{
		base.Height = value;
	}
}
#endregion

#region Internal Properties
internal bool ShowRootLines{
	get{
		// The internal flags compare with != 0, so, unlike the public ones, any nonzero stored
		// value reads as true.
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ShowRootLines, 0) != 0;
	}
	set{
		WriteState().SetInt((int)StateKey.ShowRootLines, value ? 1 : 0, 0);
	}
}

internal int ItemHeight{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ItemHeight, DefaultSpacing);
	}
	set{
		WriteState().SetInt((int)StateKey.ItemHeight, value, DefaultSpacing);
	}
}

internal int ScrollLeft{
	get{
		// GetInt and SetInt are called here without a default, unlike the other integer slots.
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ScrollLeft);
	}
	set{
		WriteState().SetInt((int)StateKey.ScrollLeft, value);
	}
}

internal int ScrollTop{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ScrollTop);
	}
	set{
		WriteState().SetInt((int)StateKey.ScrollTop, value);
	}
}

internal bool ShowIcons{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ShowIcons, 1) != 0;
	}
	set{
		WriteState().SetInt((int)StateKey.ShowIcons, value ? 1 : 0, 1);
	}
}

internal bool ShowButtons{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ShowButtons, 0) != 0;
	}
	set{
		WriteState().SetInt((int)StateKey.ShowButtons, value ? 1 : 0, 0);
	}
}

internal int ImageSpacing{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ImageSpacing, 0);
	}
	set{
		WriteState().SetInt((int)StateKey.ImageSpacing, value, 0);
	}
}

internal int TextSpacing{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.TextSpacing, 0);
	}
	set{
		WriteState().SetInt((int)StateKey.TextSpacing, value, 0);
	}
}

internal bool IsReadOnly{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.IsReadOnly, 0) != 0;
	}
	set{
		WriteState().SetInt((int)StateKey.IsReadOnly, value ? 1 : 0, 0);
	}
}

internal string[] LineImageUrls{
	get{
		// The list lives in one slot as a comma-joined string: GetStringArrayProperty splits it
		// and SetStringArrayProperty joins it, trimming trailing empty entries.
		return GetStringArrayProperty(StateKey.LineImageUrls);
	}
	set{
		SetStringArrayProperty(StateKey.LineImageUrls, value);
	}
}

internal string ReferenceKey{
	get{
		// Slot -1, the same value as StateKey.Unassigned.
		return App.Internal.SerializableStateBag.GetString(ReadState(), (int)StateKey.ReferenceKey);
	}
	set{
		WriteState()[(int)StateKey.ReferenceKey] = value;
	}
}

internal bool ShowCheckBoxes
{
	// Kept on the root node; NotSet reads as false.
	get { return RootNode.ShowCheckBox == NullableBool.True; }
	set { RootNode.ShowCheckBox = value?NullableBool.True:NullableBool.False; }
}

internal int CheckBoxSpacing{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.CheckBoxSpacing);
	}
	set{
		WriteState().SetInt((int)StateKey.CheckBoxSpacing, value);
	}
}

internal int ButtonSpacing{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ButtonSpacing);
	}
	set{
		WriteState().SetInt((int)StateKey.ButtonSpacing, value);
	}
}

internal string GetCheckBoxImageUrl(int index)
{
	// Returns entry index of the comma-joined CheckBoxImageUrls list, or null when the index falls
	// outside it.
	return GetStringProperty(StateKey.CheckBoxImageUrls, index);
}

internal void SetCheckBoxImageUrl(int index, string v){
	// Rewrites only entry index, padding the list with empty entries when it is too short.
	SetStringProperty(StateKey.CheckBoxImageUrls, index, v);
}

internal int ExpandDepth{
	get{
		return App.Internal.SerializableStateBag.GetInt(ReadState(), (int)StateKey.ExpandDepth, 0);
	}
	set{
		WriteState().SetInt((int)StateKey.ExpandDepth, value, 0);
	}
}
#endregion

/// <summary>
/// Raises the Load event.
/// </summary>
protected override void OnLoad(EventArgs e)
{
	base.OnLoad(e);

	// Only when an ItemPopulate handler is attached does the lifecycle's template text go into
	// slot LoadState.
	if(_populateItemHandler!=null)
	{
		WriteState()[(int)StateKey.LoadState] = GetLifecycle().GetTemplateText();
	}
}

#region Innert Events
/// <summary>
/// Occurs when a tree node is to be populated.
/// </summary>
[
Description("Occurs when a tree node is to be populated.")
]
public event NavigationItemEventHandler ItemPopulate
{
	// Handlers are combined into a private delegate field, so OnLoad and PopulateNode can test
	// that field for null to see whether any handler is attached.
	add{_populateItemHandler=(NavigationItemEventHandler)Delegate.Combine(_populateItemHandler,value);}
	remove{_populateItemHandler=(NavigationItemEventHandler)Delegate.Remove(_populateItemHandler,value);}
}

/// <summary>
/// Occurs when user has edited the tree node text.
/// </summary>
[
Description("Occurs when user has edited the tree node text.")
]
public event TreeNodeRenamedEventHandler ItemRenamed
{
	add{_renameItemHandler=(TreeNodeRenamedEventHandler)Delegate.Combine(_renameItemHandler,value);}
	remove{_renameItemHandler=(TreeNodeRenamedEventHandler)Delegate.Remove(_renameItemHandler,value);}
}

/// <summary>
/// Occurs when user has moved a tree node.
/// </summary>
[
Description("Occurs when user has moved a tree node.")
]
public event TreeNodeMovedEventHandler ItemMoved
{
	add{_moveItemHandler=(TreeNodeMovedEventHandler)Delegate.Combine(_moveItemHandler,value);}
	remove{_moveItemHandler=(TreeNodeMovedEventHandler)Delegate.Remove(_moveItemHandler,value);}
}

/// <summary>
/// Occurs when a tree node's check state has changed.
/// </summary>
[
Description("Occurs when a tree node's check state has changed.")
]
public event TreeNodeCheckStateChangedEventHandler ItemCheckStateChanged
{
	add{_checkStateChangedItemHandler=(TreeNodeCheckStateChangedEventHandler)Delegate.Combine(_checkStateChangedItemHandler,value);}
	remove{_checkStateChangedItemHandler=(TreeNodeCheckStateChangedEventHandler)Delegate.Remove(_checkStateChangedItemHandler,value);}
}


/// <summary>
/// Backing delegates for the four events; null means no handler, and each call site checks for that
/// first.
/// </summary>
NavigationItemEventHandler _populateItemHandler;
TreeNodeRenamedEventHandler _renameItemHandler;
TreeNodeMovedEventHandler _moveItemHandler;
TreeNodeCheckStateChangedEventHandler _checkStateChangedItemHandler;

/// <summary>
/// Raises ItemPopulate for a collapsed on-demand node, passing sCommandText as the event's argument
/// object; without a handler it does nothing.
/// </summary>
private void PopulateNode(NavigationItem item, string sCommandText){
	TreeNode node = (TreeNode) item;
	if(_populateItemHandler!=null)
	{
		// Expanded is set before the handler runs, so the node is populated at most once while it
		// stays expanded, and a nested call for the same node from inside the handler stops at
		// this check.
		if(!node.Expanded){
			if(node.PopulateOnDemand){
				node.Expanded=true;
				_populateItemHandler(this, new NavigationItemEventArgs(node, (object)sCommandText));
				// Called after the handler returns, so it works on the node as the handler left
				// it.
				node.ResolveUrlsAndRoles();
			}
		}
	}
}

/// <summary>
/// Does not call the handler directly: the event is queued by name with AddServerEvent and
/// delivered through RaiseServerEvent, matched by the same string.
/// </summary>
internal void RaiseCheckStateChanged(TreeNode node, CheckState state){
	TreeNodeCheckStateChangedEventArgs args = new TreeNodeCheckStateChangedEventArgs(node, state);
	AddServerEvent("ItemCheckStateChanged", args);
}

/// <exclude />
protected override void RaiseServerEvent(string eventName, EventArgs e){
	// Names must match the strings passed to AddServerEvent exactly; any other name goes to the
	// base class.
	if(eventName=="ItemMoved"){
		if(_moveItemHandler!=null){
			_moveItemHandler(this, (TreeNodeMovedEventArgs)e);
		}
	}else if(eventName=="ItemRenamed"){
		if(_renameItemHandler!=null){
			_renameItemHandler(this, (TreeNodeRenameEventArgs)e);
		}
	}else if(eventName=="ItemCheckStateChanged"){
		if(_checkStateChangedItemHandler!=null){
			TreeNodeCheckStateChangedEventArgs args = (TreeNodeCheckStateChangedEventArgs)e;
			_checkStateChangedItemHandler(this, args);
		}
	}else{
		base.RaiseServerEvent(eventName, e);
	}
}
#endregion

#region Interactive Calls
/// <summary>
/// Builds a node from client data, marks it PopulateOnDemand and populates it at once, so with an
/// ItemPopulate handler attached the new node comes back already expanded and populated.
/// </summary>
TreeNode App.Internal.ITreeBuilder.CreateTreeNode(string id, string text, string value, string url,
		int index, string imageUrl, string lookId, string sCommandText, int flags){
	TreeNode node = new TreeNode(this, id, text, value, url, index, imageUrl, lookId, flags);
	node.PopulateOnDemand = true;
	PopulateNode(node, sCommandText);
	return node;
}

/// <summary>
/// Renames the node found by name and queues ItemRenamed with the old text; an unknown name does
/// nothing.
/// </summary>
void App.Internal.ITreeBuilder.SetField(string sNodeName, string sNewText){
	TreeNode node = (TreeNode) FindItem(sNodeName);
	if(node!=null)
	{
		string old = node.Text;
		node.Text = sNewText;
		AddServerEvent("ItemRenamed", new TreeNodeRenameEventArgs(node, old));
	}
}

/// <summary>
/// Moves the node named sNodeName under the node named targetGroupName, at position index when
/// index is 0 or more and at the end when it is negative, then queues ItemMoved with the old parent
/// and the new neighbours.
/// </summary>
void App.Internal.ITreeBuilder.SetFlags(string sNodeName, string targetGroupName,
		bool prev, int index)
{
	TreeNode node = (TreeNode) FindItem(sNodeName);
	TreeNode targetGroup = (TreeNode) FindItem(targetGroupName);
	if(node!=null && targetGroup!=null)
	{
		TreeNode oldParent = node.ParentNode;
		if(index>=0)
		{
			if(targetGroup==oldParent)
			{
				int oldIndex = node.Index;
				// Index counts positions before removal, so a forward move inside the same parent
				// subtracts one. Example: children A,B,C,D and A moved to 3: 3 > 0 makes index 2;
				// after removal B,C,D, inserting at 2 gives B,C,A,D, so A lands just before D.
				if(index>oldIndex) index--;
			}
			oldParent.ChildNodes.Remove(node);
			targetGroup.SubGroup.Nodes.Insert(index, node);
		}
		else
		{
			oldParent.ChildNodes.Remove(node);
			targetGroup.SubGroup.Nodes.Add(node);
		}

		// Neighbours come from the node's new position; either one stays null when the node is
		// first or last in its group.
		TreeNode newPrevSiblingItem=null, newNextSiblingItem=null;
		int curr_index= node.Index;
		if(curr_index>0) newPrevSiblingItem = targetGroup.SubGroup.Nodes[curr_index-1];
		if(curr_index<targetGroup.SubGroup.Nodes.Count-1) newNextSiblingItem = targetGroup.SubGroup.Nodes[curr_index+1];
		AddServerEvent("ItemMoved", new TreeNodeMovedEventArgs(node, oldParent, newPrevSiblingItem, newNextSiblingItem));
	}
}

/// <summary>
/// Populates the named node with commandText; an unknown name is ignored.
/// </summary>
void App.Internal.ITreeBuilder.SetTitle(string sNodeName, string commandText){
	NavigationItem node = FindItem(sNodeName);
	if(node!=null)
	{
		PopulateNode(node, commandText);
	}
}

/// <summary>
/// Only records the name; ContextNode resolves it on each read.
/// </summary>
void App.Internal.ITreeBuilder.SetUrl(string sNodeName){
	_contextNodeName = sNodeName;
}

/// <summary>
/// Stores the two numbers as boxed ints in the ViewportStart and ViewportEnd slots.
/// </summary>
void App.Internal.ITreeBuilder.SetSpacing(int start, int end){
	WriteState()[(int)StateKey.ViewportStart] = (object)start;
	WriteState()[(int)StateKey.ViewportEnd] = (object)end;
}

#endregion
#region Editable Properties
[
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	Description("Returns the current selected node.")
]
public TreeNode SelectedNode{
	get{
		// Searches from the top group; the setter also goes through the top group's SelectNode.
		return TopGroup.FindSelectedNode();
	}
	set{
		TopGroup.SelectNode(value);
	}
}

[
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	Description("Returns all selected nodes.")
]
public TreeNode[] SelectedNodes{
	get{
		// Collects every selected node depth-first, each parent before its children; with nothing
		// selected the result is an empty array, not null.
		ArrayList nodelist = new ArrayList();
		GetSelectedNodesFromGroup(TopGroup, nodelist);
		return (TreeNode[])nodelist.ToArray(typeof(TreeNode));
	}
}

[
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
]
public TreeNode ContextNode{
	get{
		// Returns null when no name was recorded; otherwise returns what FindItem yields for that
		// name.
		if(App.Internal.StringHelpers.IsNonEmpty(_contextNodeName)){
			return (TreeNode) FindItem(_contextNodeName);
		}
		return null;
	}
}
#endregion
#region Private methods
/// <summary>
/// Adds each selected node in the group and recurses into any node with sub-items, whether or not
/// it is expanded.
/// </summary>
private void GetSelectedNodesFromGroup(TreeNodeGroup group, ArrayList nodelist)
{
	IEnumerator ie = group.Nodes.GetEnumerator();
	try{
		while(ie.MoveNext()){
			TreeNode node = (TreeNode) ie.Current;
			if(node.Selected){
				nodelist.Add(node);
			}
			if(node.HasSubItems()){
				GetSelectedNodesFromGroup(node.SubGroup, nodelist);
			}
		}
	}finally{
		// Disposes the enumerator the way foreach would.
		if(ie is IDisposable){	((IDisposable)ie).Dispose();}
	}
}
#endregion


#region TreeView static methods
/// <summary>
/// Get an instance of Treeview from the existing virtual path.
/// </summary>
public static TreeView LoadTreeView(string virtualPath){
	// Passes NavigatorType.TreeView along with the path and casts the loaded navigator to
	// TreeView.
	return (TreeView)BaseNavigator.LoadFromFile(virtualPath, App.Internal.NavigatorType.TreeView);
}
/// <summary>
/// Load the skin from the file specified by the virtual path.
/// </summary>
public static void LoadTreeViewSkin(string virtualPath, string customSkinId){
	App.Internal.SkinCatalog.RegisterSkin(virtualPath, customSkinId, App.Internal.NavigatorType.TreeView);
}


/// <summary>
/// Recursively get all the checked nodes of the tree.
/// </summary>
public TreeNode[] GetCheckedNodes(){
	 // Starts from the root node itself, so the root is included as well when its CheckState is
	 // not 0.
	 return GetCheckedNodes(RootNode);
}

/// <summary>
/// Recursively get all the checked nodes from the specified root node.
/// </summary>
/// <param name="root">the root nodes you want to get checked node from</param>
/// <returns>return an arraylist contains TreeNode whose CheckState is not Unchecked</returns>
public TreeNode[] GetCheckedNodes(TreeNode root){
	// Pre-order: each node comes before its descendants in the result.
	ArrayList nodelist = new ArrayList();
	GetCheckedNodesFromGroup(root, nodelist);
	return (TreeNode[])nodelist.ToArray(typeof(TreeNode));
}

/// <summary>
/// Expand all the nodes.
/// </summary>
public void ExpandAll(){
	RootNode.ExpandAll();
}
	
private void GetCheckedNodesFromGroup(TreeNode group, ArrayList nodelist){
	// Any CheckState whose numeric value is not 0 counts as checked here.
	if(group.CheckState!=0){
		nodelist.Add(group);
	}
	IEnumerator ie = group.ChildNodes.GetEnumerator();
	try{
		while(ie.MoveNext()){
			TreeNode node = (TreeNode) ie.Current;
			GetCheckedNodesFromGroup(node, nodelist);
		}
	}finally{
		if(ie is IDisposable){	((IDisposable)ie).Dispose();}
	}
}
#endregion

#region Creating Render Properties Script
	/// <summary>
	/// Splits on commas only; null input gives null. With removeEmptyTokens false, empty tokens
	/// become null, and with true they stay empty strings; no token is ever dropped, so "a,,b"
	/// gives three entries either way, the middle one null when the flag is false.
	/// </summary>
	internal static string[] SplitValues(string inputContent, bool removeEmptyTokens)
  {
  	if(inputContent!=null){
	  string[] tokens =inputContent.Split(new char[] { ',' });
	  if(!removeEmptyTokens){
		for(int i=0;i<tokens.Length;i++){
				if(tokens[i]==string.Empty){tokens[i]=null;}
			}
	  }
	  return tokens;
  	}else{
  		return null;
  	}
  }

	/// <summary>
	/// Joins with commas and cuts off trailing empty or null entries while keeping leading and
	/// inner ones. Example: ["a", null, "b", null] builds "a,,b," and y is 4 after "b", giving
	/// "a,,b". Entries that are all empty give an empty string; null gives null.
	/// </summary>
	internal static string JoinValues(string[] tokens){
		string result=null;
		if(tokens!=null){
			StringBuilder sb = new StringBuilder();
			int y=0;
			for(int i=0;i<tokens.Length;i++){
				if(i>0){sb.Append(',');}
				sb.Append(tokens[i]);
				if(App.Internal.StringHelpers.IsNonEmpty(tokens[i])){
					y=sb.Length;
				}
			}
			result = sb.ToString();
			result = result.Substring(0,y);
		}
		return result;
	}

private string[] GetStringArrayProperty(StateKey idx){
	string str = App.Internal.SerializableStateBag.GetString(ReadState(), (int)idx);
	return SplitValues(str, false);
}

private void SetStringArrayProperty(StateKey idx, string[] value){
	string str = JoinValues(value);
	// Writes the joined string with null as the default.
	WriteState().SetString((int)idx, str, null);
}

private string GetStringProperty(StateKey idx, int subIndex){
	string[] tokens = GetStringArrayProperty(idx);
	// A negative or out-of-range index, or a missing list, gives null.
	if(tokens!=null && subIndex>=0 && subIndex < tokens.Length){
		return tokens[subIndex];
	}
	return null;
}

private void SetStringProperty(StateKey idx, int subIndex, string v){
	// Splits the raw string directly rather than through SplitValues, so existing empty entries
	// stay empty strings until they are joined again.
	string con = App.Internal.SerializableStateBag.GetString(ReadState(), (int)idx);
	string[] strarr = (con==null)?null:con.Split(new char[]{','});
	// The length is the larger of the current count and subIndex+1. Example: stored "a,b" with
	// subIndex 3 and "d" gives [a, b, null, d], joined as "a,b,,d". A negative subIndex matches no
	// slot and leaves the entries unchanged, apart from JoinValues trimming trailing empties.
	string[] newstrarr = new string[Math.Max(strarr==null?0:strarr.Length, subIndex+1)];
	for(int i=0;i<newstrarr.Length;i++){
		if(strarr!=null && i<strarr.Length)
			newstrarr[i]=strarr[i];
		if(i==subIndex)
			newstrarr[subIndex]=v;
	}
	SetStringArrayProperty(idx, newstrarr);
}
#endregion

#region Overrides
/// <exclude />
protected override Orientation GetDefaultOrientation(){
	return Orientation.Vertical;
}

/// <exclude />
protected override string GetBaseFilterNames(){
	// Appends these names to the base list, each followed by '|'.
	return base.GetBaseFilterNames() + "CheckIconUrl|ScrollUpLookID|ScrollDownLookID|TopLevelItemAlign|";
}

/// <exclude />
protected override string GetExtendedFilterNames(){
	return base.GetExtendedFilterNames() + "Nodes|";
}

/// <exclude />
protected override void RenderControlContent(HtmlTextWriter writer, bool designMode){
	base.RenderControlContent(writer, designMode);
	// AddStyleAttribute takes effect on the next tag begun on this writer, so the overflow style
	// applies to the tag opened after the base call returns.
	if(AutoScroll){
		writer.AddStyleAttribute("overflow", "auto");
	}
}

/// <exclude />
protected override void RegisterClientState(){
	base.RegisterClientState();
	// An Auto setting is turned into ItemClick here.
	if(AutoSelectSource == NavigatorAutoSelectSource.Auto){
		AutoSelectSource = NavigatorAutoSelectSource.ItemClick;
	}
	// Stores the style name that the lifecycle's renderer gives for "Blank".
	WriteState()[(int)StateKey.BlankImage] = ((App.Internal.IStyledRenderer)GetLifecycle()).GetStyleName("Blank");
	string[] urls = LineImages.ResolveImageUrls();
	// Stores the resolved URL array itself in the slot, not the comma-joined string that
	// LineImageUrls keeps there; the check box URLs below are stored the same way.
	WriteState()[(int)StateKey.LineImageUrls] = urls;
	urls = CheckBoxImages.GetImageUrls();
	WriteState()[(int)StateKey.CheckBoxImageUrls] = urls;
}

/// <exclude />
protected override void OnItemClick(NavigationItem item){
	// Populates the clicked node before the base click handling runs; PopulateNode does nothing
	// unless a handler is attached and the node is collapsed and on-demand.
	if(AutoExpandOnClick){
		PopulateNode(item, null);
	}
	base.OnItemClick(item);
}

/// <exclude />
protected override bool ShouldRaisePostBack(string eventArgument){
	// Returns true only for a populate request naming a known node. A plain argument naming a
	// known node may still populate when AutoExpandOnClick is on, but returns false; an argument
	// naming no node returns false without populating.
	if(eventArgument!=null){
		bool isPopulate = false;
		if(eventArgument.StartsWith(PopulateEvent)){
			isPopulate = true;
			eventArgument = eventArgument.Substring(PopulateEvent.Length);
		}
		NavigationItem item = FindItem(eventArgument);
		if(item!=null){
			if(isPopulate || AutoExpandOnClick){
				PopulateNode(item, null);
			}
			return isPopulate;
		}
	}
	return false;
}

internal void SetDefaultLookKey(string key){
	// Stores the key as a string with null as the default.
	WriteState().SetString((int)StateKey.DefaultLookKey, key, null);
}

/// <exclude />
protected override void ApplyState(BaseNavigator source, bool includeBehavior){
	// Base state is applied first; appearance and layout values are always copied, while client
	// handlers and interaction switches are copied only when includeBehavior is true.
	base.ApplyState(source, includeBehavior);
	TreeView tree = (TreeView)source;
	AutoScroll = tree.AutoScroll;
	AutoCheckParent = tree.AutoCheckParent;
	AutoCheckChildren = tree.AutoCheckChildren;
	AutoUncheckChildren = tree.AutoUncheckChildren;
	AutoCollapseOnClick = tree.AutoCollapseOnClick;
	AutoExpandOnClick = tree.AutoExpandOnClick;
	AutoWrap = tree.AutoWrap;
	ShowRootLines = tree.ShowRootLines;
	ScrollLeft = tree.ScrollLeft;
	ScrollTop = tree.ScrollTop;
	ItemHeight = tree.ItemHeight;
	ShowIcons = tree.ShowIcons;
	ShowButtons = tree.ShowButtons;
	ImageSpacing = tree.ImageSpacing;
	TextSpacing = tree.TextSpacing;
	LineImageUrls = tree.LineImageUrls;
	IsReadOnly = tree.IsReadOnly;
	CheckBoxSpacing = tree.CheckBoxSpacing;
	ButtonSpacing = tree.ButtonSpacing;
	// Copies the raw stored string instead of going through the indexed check box URL accessors.
	WriteState()[(int)StateKey.CheckBoxImageUrls] = App.Internal.SerializableStateBag.GetString(tree.ReadState(), (int)StateKey.CheckBoxImageUrls);
	ShowCheckBoxes = tree.ShowCheckBoxes;
	ExpandDepth = tree.ExpandDepth;
	Height = tree.Height;
	Indent = tree.Indent;
	if(includeBehavior){
		ClientSideOnDragBegin = tree.ClientSideOnDragBegin;
		ClientSideOnDragOver = tree.ClientSideOnDragOver;
		ClientSideOnDragDrop = tree.ClientSideOnDragDrop;
		ClientSideOnNodeRename = tree.ClientSideOnNodeRename;
		AllowDragDrop = tree.AllowDragDrop;
		AllowEdit = tree.AllowEdit;
		ClientSideOnContextMenu = tree.ClientSideOnContextMenu;
		ClientSideOnCheckStateChanging = tree.ClientSideOnCheckStateChanging;
		AllowDragReordering = tree.AllowDragReordering;
		AllowMultiSelect = tree.AllowMultiSelect;
		SingleExpandMode = tree.SingleExpandMode;
	}
}

/// <exclude />
protected override bool IsScrollingSupported(){
	// Returns false for this control; any scrolling comes from the overflow style that
	// RenderControlContent adds when AutoScroll is on.
	return false;
}

/// <exclude />
protected override void MergeFrom(BaseNavigator source){
	base.MergeFrom(source);
	TreeView tree = (TreeView)source;
	// Only SingleExpandMode is taken from the source, and only while this tree's value is still
	// NotSet, so a value set locally is kept.
	if(SingleExpandMode == TreeViewSingleExpandMode.NotSet){
		SingleExpandMode = tree.SingleExpandMode;
	}
}
#endregion
}
}
