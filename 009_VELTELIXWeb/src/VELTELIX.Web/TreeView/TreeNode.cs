using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// 	<para>The TreeNode control represents one node within the TreeView control.</para>
	/// </summary>
	public class TreeNode : NavigationItem
	{
		private enum TreeNodeSlot : int
		{
			/// <summary>
			/// Index for property <see cref="TreeNode.ImageUrl"/>
			/// </summary>
			ImageUrl2 = 0,
			/// <summary>
			/// Index for property <see cref="TreeNode.ExpandedImageUrl"/>
			/// </summary>
			ExpandedImageUrl2 = 1,
			/// <summary>
			/// Index for property <see cref="TreeNode.CollapsedImageUrl"/>
			/// </summary>
			CollapsedImageUrl2 = 2,
			/// <summary>
			/// Index for property <see cref="TreeNode.MarginImageUrl"/>
			/// </summary>
			MarginImageUrl2 = 3,
			/// <summary>
			/// Index for property <see cref="TreeNode.LineImageUrl"/>
			/// </summary>
			LineImageUrl2 = 4,
			/// <summary>
			/// Index for property <see cref="TreeNode.CheckState"/>
			/// </summary>
			CheckState2 = 5,
			/// <summary>
			/// Index for property <see cref="TreeNode.PopulateOnDemand"/>
			/// </summary>
			PopulateOnDemand2 = 6,
			/// <summary>
			/// Index for property <see cref="TreeNode.TextMargin"/>
			/// </summary>
			TextMargin2 = 7,
			/// <summary>
			/// The total count of the properties.
			/// </summary>
			SlotCount = 8,
		}

		private PairedStateNode m_properties;

		private CheckState m_oldCheckState;

		private SerializableStateBag GetState()
		{
			return this.m_properties.State;
		}

		private SerializableStateBag GetEnsuredState()
		{
			return this.m_properties.EnsuredState;
		}

		/// <summary>
		/// Returns the state part that holds the properties of the node.
		/// You should not call or override this method in your code.
		/// </summary>
		protected override PairedStateNode GetPart()
		{
			return this.m_properties;
		}

		private PairedStateNode CreatePropertyStore()
		{
			return new PairedStateNode(base.GetPart(), 0, 8);
		}

		//----------------------------------------------
		// Common methods
		//----------------------------------------------
		/// <summary>
		/// Creates a new <see cref="VELTELIX.Web.TreeNode"/> object.
		/// </summary>
		/// <param name="navigator">
		/// The tree view to which the item belongs. If the value is <b>null</b>, then the node
		/// does not belong to any tree view. 
		/// </param>
		internal TreeNode( BaseNavigator navigator ) : base( navigator )
		{
			this.m_properties = this.CreatePropertyStore();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeNode"/> class
		/// with the specified content html.
		/// </summary>
		/// <param name="html">
		/// Content HTML of the item.
		/// </param>
		public TreeNode( string html ) : base(html)
		{
			this.m_properties = this.CreatePropertyStore();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="TreeNode"/> class.
		/// </summary>
		public TreeNode() : this((string)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VELTELIX.Web.TreeNode"/> class.
		/// Copies all the specified property values.
		/// </summary>
		internal TreeNode( TreeView tree, string path, string html, string itemID, string value, int level, string targetWindow, string navigateUrl, int checkState ) : this(html)
		{
			this.navigator = tree;
			this.path = path;
			this.ItemID = itemID;
			this.Value = value;
			this.index = level;
			this.TargetWindow = targetWindow;
			this.NavigateUrl = navigateUrl;
			// 必须在这里重新添加，防止有不需要自动加载的节点
			this.PopulateOnDemand = false;
			this.CheckState = (CheckState)checkState;
		}

		
		//----------------------------------------------
		// Check properties
		//----------------------------------------------
		/// <summary>
		/// Gets or sets a value indicating whether the TreeNode is checked.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if checked; otherwise, <c>false</c>.
		/// </value>
		[DefaultValue(false)]
		[Description("Specifies if the TreeNode is checked or unchecked.")]
		[RefreshProperties( RefreshProperties.Repaint )]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("\t\t\t\tAppearance")]
		public bool Checked
		{
			get
			{
				return CheckState.Unchecked != this.CheckState;
			}
			set
			{
				this.CheckState = value? CheckState.Checked : CheckState.Unchecked;
			}
		}

		/// <summary>
		/// Gets or sets whether this tree node is editable.
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Gets or sets a value indicating whether user can edit the tree node text.")]
		[DefaultValue( typeof(NullableBool), "Null" )]
		[DesignMarker]
		public NullableBool AllowEdit
		{
			get
			{
				return NullableBool.Intersect(this.flags, 768);
			}
			set
			{
				NullableBool.WriteBits(ref this.flags, 768, value);
				this.SyncFlags();
			}
		}

		/// <summary>
		/// Gets or sets whether this tree node is draggable.
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Gets or sets a value indicating whether user can drag this node.")]
		[DefaultValue( typeof(NullableBool), "Null" )]
		[DesignMarker]
		public NullableBool AllowDrag
		{
			get
			{
				return NullableBool.Intersect(this.flags, 3072);
			}
			set
			{
				NullableBool.WriteBits(ref this.flags, 3072, value);
				this.SyncFlags();
			}
		}

		/// <summary>
		/// Gets or sets whether this tree node is allowd to drop. 
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Gets or sets a value indicating whether user can drop another node on to this node.")]
		[DefaultValue( typeof(NullableBool), "Null" )]
		[DesignMarker]
		public NullableBool AllowDrop
		{
			get
			{
				return NullableBool.Intersect(this.flags, 12288);
			}
			set
			{
				NullableBool.WriteBits(ref this.flags, 12288, value);
				this.SyncFlags();
			}
		}

		/// <summary>
		/// Gets the parent tree node of the current tree node.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeNode ParentNode
		{
			get
			{
				return (TreeNode)this.ParentNavigationItem;
			}
		}
	
		//----------------------------------------------
		// Sub group and the descendants
		//----------------------------------------------

		/// <summary>
		/// Gets the subgroup of the current <see cref="TreeNode"/>.
		/// </summary>
		[Description(" Gets subgroup of a TreeNode.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TreeNodeGroup SubGroup
		{
			get
			{
				return (TreeNodeGroup)this.Group2;
			}
		}

		/// <summary>
		/// Gets child nodes.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeNodeCollection ChildNodes
		{
			get
			{
				return (TreeNodeCollection)this.SubItems2;
			}
		}

		//----------------------------------------------
		// Appearance and behaviors
		//----------------------------------------------

		/// <summary>
		/// Gets or sets whether to check the checkbox when checked status changes. This property has no effect 
		/// when the relevant parent group's property has a different value. 
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets or sets a value indicating whether or not to display appropriate checkbox when TreeNode.CheckState property changes.")]
		[DefaultValue( typeof(NullableBool), "Null" )]
		[DesignMarker]
		public NullableBool ShowCheckBox
		{
			get
			{
				return NullableBool.Intersect(this.flags, 192);
			}
			set
			{
				NullableBool.WriteBits(ref this.flags, 192, value);
				this.SyncFlags();
			}
		}

		/// <summary>
		/// Gets or sets the URL of the left margin image.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the URL of an image associated with this TreeNode. The image will be displayed on the left margin of the TreeView whenever the tree node is visible.")]
		[Editor(typeof(ImagePreviewEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(null)]
		public string MarginImageUrl
		{
			get
			{
				return SerializableStateBag.GetString( this.GetState(), (int)TreeNodeSlot.MarginImageUrl2 );
			}
			set
			{
				this.GetEnsuredState()[ (int)TreeNodeSlot.MarginImageUrl2 ] = value;
			}
		}

		/// <summary>
		/// Gets or sets the URL of the node image.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the URL of an image associated with this TreeNode. The image will be displayed to the left of TreeNode's Text.")]
		[Editor(typeof(ImagePreviewEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(null)]
		public string ImageUrl
		{
			get
			{
				return SerializableStateBag.GetString( this.GetState(), (int)TreeNodeSlot.ImageUrl2 );
			}
			set
			{
				this.GetEnsuredState()[ (int)TreeNodeSlot.ImageUrl2 ] = value;
			}
		}

		/// <summary>
		/// Gets or sets the URL of the node image when it is expanded.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the URL of an image associated with this TreeNode when the tree node is expanded. The image will be displayed to the left of TreeNode's Text.")]
		[Editor(typeof(ImagePreviewEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(null)]
		public string ExpandedImageUrl
		{
			get
			{
				return SerializableStateBag.GetString( this.GetState(), (int)TreeNodeSlot.ExpandedImageUrl2 );
			}
			set
			{
				this.GetEnsuredState()[ (int)TreeNodeSlot.ExpandedImageUrl2 ] = value;
			}
		}

		/// <summary>
		/// Gets or sets the URL of the node image when it is collapsed.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the URL of an image associated with this TreeNode when the tree node is collapsed. The image will be displayed to the left of TreeNode's Text.")]
		[Editor(typeof(ImagePreviewEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(null)]
		public string CollapsedImageUrl
		{
			get
			{
				return SerializableStateBag.GetString( this.GetState(), (int)TreeNodeSlot.CollapsedImageUrl2 );
			}
			set
			{
				this.GetEnsuredState()[ (int)TreeNodeSlot.CollapsedImageUrl2 ] = value;
			}
		}

		/// <summary>
		/// Gets or sets line image of the tree node.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the URL used to override the default line image for this tree node.")]
		[Editor(typeof(ImagePreviewEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(null)]
		public string LineImageUrl
		{
			get
			{
				return SerializableStateBag.GetString( this.GetState(), (int)TreeNodeSlot.LineImageUrl2 );
			}
			set
			{
				this.GetEnsuredState()[ (int)TreeNodeSlot.LineImageUrl2 ] = value;
			}
		}

		/// <summary>
		/// Gets or sets the tree node's check state.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the value indicating if a tree node is in a CheckState.Checked, CheckState.Unchecked or CheckState.Indeterminate state.")]
		[DefaultValue(VELTELIX.Web.CheckState.Unchecked)]
		[NotifyParentProperty(true)]
		public CheckState CheckState
		{
			get
			{
				return (CheckState)SerializableStateBag.GetInt( this.GetState(), (int)TreeNodeSlot.CheckState2, 0 );
			}
			set
			{
				this.GetEnsuredState().SetInt( (int)TreeNodeSlot.CheckState2, (int)value, 0 );
			}
		}

		/// <summary>
		/// Gets or sets whether to populate a group of tree nodes only when the parent node is expanded.
		/// </summary>
		[DefaultValue(false)]
		[Description("Populates a group of tree nodes only when the parent node is expanded.")]
		[Category("\t\tBehavior")]
		public bool PopulateOnDemand
		{
			get
			{
				return SerializableStateBag.GetInt( this.GetState(), (int)TreeNodeSlot.PopulateOnDemand2, 0 ) != 0;
			}
			set
			{
				this.GetEnsuredState().SetInt( (int)TreeNodeSlot.PopulateOnDemand2, value ? 1 : 0, 0 );
			}
		}

		//----------------------------------------------
		// Content methods
		//----------------------------------------------
		/// <summary>
		/// Gets or sets the HTML text of this node.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the HTML text of this TreeNode.")]
		[Editor(typeof(TextDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(null)]
		[NotifyParentProperty(true)]
		public string Text
		{
			get
			{
				return base.GetHtml();
			}
			set
			{
				this.SetHtml(value);
			}
		}

		/// <summary>
		/// Gets or sets the left margin of the text. Use this property to adjust the space left to 
		/// the <see cref="TreeNode.Text"/>.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the left margin of the text. Use this property to adjust the space left to the Text.")]
		[DefaultValue(Int32.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		[NotifyParentProperty(true)]
		public int TextMargin
		{
			get
			{
				return SerializableStateBag.GetInt( this.GetState(), (int)TreeNodeSlot.TextMargin2 );
			}
			set
			{
				this.GetEnsuredState()[ (int)TreeNodeSlot.TextMargin2 ] = value;
			}
		}

		// Behaviors

		/// <summary>
		/// Returns whether current node is a leaf node. 
		/// A <see cref="TreeNode"/> is a leaf node when it has no sub node. 
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsLeafNode
		{
			get
			{
				return !this.HasSubItems() || this.SubGroup.Nodes.Count == 0;
			}
		}

		/// <summary>
		/// Ensures this node is visible.
		/// </summary>
		public void EnsureVisible()
		{
			TreeView tree = this.Navigator as TreeView;
			if( null != tree )
			{
				tree.SetDefaultLookKey( this.Path );
			}
		}
		/// <summary>
		/// Expands the current node and its descendants.
		/// </summary>
		public void ExpandAll()
		{
			this.Expanded = true;
			if(this.HasSubItems())
			{
				foreach(TreeNode child in this.SubGroup.Nodes)
				{
					child.ExpandAll();
				}
			}
		}

		/// <summary>
		/// Makes all the ancestors visible. Ie. expands all ancestors.
		/// </summary>
		public void ExpandPath()
		{
			if( null != this.ParentNode )
			{
				this.ParentNode.ExpandPath();
			}
			this.Expanded = true;
		}

		// Internal methods
		/// <summary>
		/// Returns a new TreeNode.
		/// </summary>
		internal override NavigationItem CreateNew()
		{
			return new TreeNode();
		}

		/// <summary>
		/// Override to create a TreeNodeGroup for the current TreeNode.
		/// </summary>
		protected override NavigationItemGroup CreateGroup()
		{
			return new TreeNodeGroup(this);
		}
		/// <summary>
		/// Override to check more properties.
		/// </summary>
		protected override bool IsEmptyItem()
		{
			if( false == base.IsEmptyItem() )
			{
				return false;
			}
			if( this.TextMargin != Int32.MinValue )
			{
				return false;
			}
			if( StringHelpers.IsNonEmpty( this.ImageUrl ) )
			{
				return false;
			}
			if( StringHelpers.IsNonEmpty( this.ExpandedImageUrl ) )
			{
				return false;
			}
			if( StringHelpers.IsNonEmpty( this.CollapsedImageUrl ) )
			{
				return false;
			}
			if( StringHelpers.IsNonEmpty( this.LineImageUrl ) )
			{
				return false;
			}
			return true;
		}
	

		/// <summary>
		/// Override to copy more properties
		/// </summary>
		internal override void Insert(NavigationItem item, NavigationMode mode)
		{
			base.Insert(item, mode);
			TreeNode node = (TreeNode)item;
			this.ImageUrl = MergeValue(this.ImageUrl, node.ImageUrl);
			this.ExpandedImageUrl = MergeValue(this.ExpandedImageUrl, node.ExpandedImageUrl);
			this.CollapsedImageUrl = MergeValue(this.CollapsedImageUrl, node.CollapsedImageUrl);
			this.LineImageUrl = MergeValue(this.LineImageUrl, node.LineImageUrl);
			this.TextMargin = MergeValue( this.TextMargin , node.TextMargin );
		}

		/// <summary>
		/// Override to copy siblings' common properties.
		/// </summary>
		internal override void CopyFrom(NavigationItem item, bool bReleaseSetFlags, bool pickSiblings )
		{
			base.CopyFrom(item, bReleaseSetFlags, pickSiblings );
			TreeNode node = (TreeNode)item;
			this.MarginImageUrl = node.MarginImageUrl;	
			this.ImageUrl = node.ImageUrl;
			this.ExpandedImageUrl = node.ExpandedImageUrl;
			this.CollapsedImageUrl = node.CollapsedImageUrl;
			this.PopulateOnDemand = node.PopulateOnDemand;
			this.LineImageUrl = node.LineImageUrl;
			this.CheckState = node.CheckState;
			this.TextMargin = node.TextMargin;
		}
		/// <summary>
		/// Converts the url to the url that can be used on client side.
		/// </summary>
		internal override void ResolveUrlsAndRoles()
		{
			base.ResolveUrlsAndRoles();
			if( null!=this.navigator )
			{
				MarginImageUrl = navigator.ResolveImagePath( MarginImageUrl );
				ImageUrl = navigator.ResolveImagePath( ImageUrl );
				CollapsedImageUrl = navigator.ResolveImagePath( CollapsedImageUrl );
				ExpandedImageUrl = navigator.ResolveImagePath( ExpandedImageUrl );
				LineImageUrl = navigator.ResolveImagePath( LineImageUrl );
				if(NullableBool.True == this.ShowCheckBox)
				{
					((TreeView)this.navigator).CheckBoxImages.MarkDirty();
				}
			}
		}

		/// <summary>
		/// Resets check box status.
		/// </summary>
		protected override void Reset()
		{
			this.m_oldCheckState = this.CheckState;
			base.Reset();
			this.CheckState = CheckState.Unchecked;
		}

		/// <summary>
		/// Saves check state.
		/// </summary>
		protected override void Commit()
		{
			if(this.m_oldCheckState != this.CheckState)
			{
				TreeView tree = (TreeView)this.Navigator;
				tree.RaiseCheckStateChanged( this,  this.m_oldCheckState );
			}
		}

		/// <summary>
		/// Updates properties of self according to current flags
		/// </summary>
		/// <param name="valueFlags">
		/// The flags to apply. Bits 2 and 3 hold the check state.
		/// </param>
		protected override void ApplyFlags( int valueFlags )
		{
			base.ApplyFlags(valueFlags);
			valueFlags = (valueFlags & 0x0F )>>2;
			CheckState cs = (CheckState)valueFlags;
			this.CheckState = cs;
		}

		/// <summary>
		/// Sets a property identified by its type and index.
		/// </summary>
		protected override bool SetPropertyByName(System.Type propertyType, int index, string text, object val)
		{
			if(base.SetPropertyByName(propertyType, index, text, val))
			{
				return true;
			}
			if( typeof(TreeNodeProperty) == propertyType)
			{
				switch((TreeNodeProperty)index)
				{
					case TreeNodeProperty.CheckState:

						if(val is string)
						{
							this.CheckState = (CheckState)Enum.Parse(typeof(CheckState), text, true);
						}
						else
						{
							this.CheckState = (CheckState)(int)val;
						}
						
						break;
					case TreeNodeProperty.ImageUrl:
						this.ImageUrl = text;
						break;
					case TreeNodeProperty.ExpandedImageUrl:
						this.ExpandedImageUrl = text;
						break;
					case TreeNodeProperty.CollapsedImageUrl:
						this.CollapsedImageUrl = text;
						break;
					case TreeNodeProperty.MargineImageUrl:
						this.MarginImageUrl = text;
						break;
					case TreeNodeProperty.PopulateOnDemand:
						this.PopulateOnDemand = ToBool(val);
						break;
					case TreeNodeProperty.TextMargin:
						this.TextMargin = ToInt( val );
						break;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Expands or collapses the node when it is clicked, and collapses the 
		/// siblings when the tree view is in single expand mode.
		/// </summary>
		protected internal override void OnClick()
		{
			base.OnClick();
			TreeView tree = this.Navigator as TreeView;
			if( null != tree )
			{
				if( this.Expanded )
				{
					if( tree.AutoCollapseOnClick )
					{
						this.Expanded = false;
					}
				}
				else
				{
					if( tree.AutoExpandOnClick )
					{
						this.Expanded = true;
					}
				}
				if( this.Expanded )
				{
					if( tree.SingleExpandMode == TreeViewSingleExpandMode.AllLevels ||
						( this.Level == 0 && tree.SingleExpandMode == TreeViewSingleExpandMode.TopLevelOnly ) )
					{
						for( int i = 0; i < this.parentItem.SubItems2.Count; i++ )
						{
							TreeNode sibling = (TreeNode)this.parentItem.SubItems2.GetItem(i);
							if( sibling != this )
							{
								sibling.Expanded = false;
							}
						}
					}
				}
			}
		}
	}
}
