using System;
using System.Web.UI;
using System.ComponentModel;
using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a TreeView group.
	/// </summary>
	public class TreeNodeGroup : NavigationItemGroup
	{
		enum GroupSlot : int
		{
			/// <summary>
			/// Index of the first slot.
			/// </summary>
			Base = 0,
			/// <summary>
			/// Index for property <see cref="TreeNodeGroup.IconCellWidth"/>
			/// </summary>
			IconCellWidth2 = 1,
			/// <summary>
			/// The total count of the properties.
			/// </summary>
			SlotCount = 2,
		}
		
		PairedStateNode m_properties;

		private SerializableStateBag GetState()
		{
			return this.m_properties.State;
		}

		private SerializableStateBag GetEnsuredState()
		{
			return this.m_properties.EnsuredState;
		}

		/// <summary>
		/// Returns the state part that holds the properties of the group.
		/// You should not call or override this method in your code.
		/// </summary>
		protected override PairedStateNode GetPart()
		{
			return this.m_properties;
		}

		private PairedStateNode CreatePropertyStore()
		{
			return new PairedStateNode(base.GetPart(), 0, 2);
		}

		internal TreeNodeGroup( TreeNode node ) : base(node)
		{
			this.m_properties = this.CreatePropertyStore();
		}

		/// <summary>
		/// Gets the node that contains the group.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeNode ParentNode
		{
			get
			{
				return (TreeNode)this.Owner;
			}
		}
	
		/// <summary>
		/// Gets or sets the template item of the current collection.
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TreeNode TemplateItem
		{
			get
			{
				return (TreeNode)this.Template;
			}
			set
			{
				this.Template = value;
			}
		}

		/// <summary>
		/// Returns a new TreeNode collection.
		/// </summary>
		/// <returns></returns>
		protected override NavigationItemCollection CreateChildItems()
		{
			return new TreeNodeCollection(this.ParentNode);
		}
		
		/// <summary>
		/// Gets or sets whether to check check box when checked status changes.
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Gets or sets a value indicating whether or not to display appropriate checkbox for nodes in this group when the node's CheckState changes.")]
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
				NullableBool.WriteBits(ref this.flags, 192, value );
				this.SaveFlags();
			}
		}

		/// <summary>
		/// Gets or sets the icon cell width.
		/// </summary>
		[DefaultValue(Int32.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		[Category("\t\t\t\tAppearance")]
		public int IconCellWidth
		{
			get
			{
				return SerializableStateBag.GetInt(this.GetState(), (int)GroupSlot.IconCellWidth2);
			}
			set
			{
				this.GetEnsuredState().SetInt((int)GroupSlot.IconCellWidth2, value);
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
				this.SaveFlags();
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
				this.SaveFlags();
			}
		}

		/// <summary>
		/// Gets or sets whether this tree node is allowd to drop. 
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Gets or sets a value indicating whether user can drag this node.")]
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
				this.SaveFlags();
			}
		}

		/// <summary>
		/// Gets the tree nodes contained in the group.
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public TreeNodeCollection Nodes
		{
			get
			{
				return (TreeNodeCollection)this.Items2;
			}
		}

		/// <summary>
		/// Override to check more properties.
		/// </summary>
		protected override bool IsDefaultLook()
		{
			if( false == base.IsDefaultLook() )
			{
				return false;
			}
			if( this.IconCellWidth != Int32.MinValue )
			{
				return false;
			}
			if( NullableBool.Null != this.ShowCheckBox )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Override to copy more properties
		/// </summary>
		internal override void CopyFrom(NavigationItemGroup custom, bool bReleaseSetFlags, bool pickSiblings)
		{
			base.CopyFrom(custom, bReleaseSetFlags, pickSiblings);
			TreeNodeGroup tnc = (TreeNodeGroup)custom;
			this.IconCellWidth = tnc.IconCellWidth;
			this.ShowCheckBox = tnc.ShowCheckBox;
		}

		/// <summary>
		/// Makes the check box images of the tree view visible when the group shows check boxes.
		/// </summary>
		internal override void RefreshItems()
		{
			base.RefreshItems();
			if(NullableBool.True == this.ShowCheckBox)
			{
				if( null != this.Owner )
				{
					if( null != this.Owner.navigator )
					{
						((TreeView)this.Owner.navigator).CheckBoxImages.Visible = true;
					}
				}
			}
		}

		// select item methods

		/// <summary>
		/// Gets the first selected item in the group.
		/// </summary>
		internal TreeNode FindSelectedNode()
		{
			for(int i=0;i<this.Nodes.Count;i++)
			{
				TreeNode node = this.Nodes[i];
				if( node.Selected )
				{
					return node;
				}
				if( node.HasSubItems() )
				{
					TreeNode tn = node.SubGroup.FindSelectedNode();
					if( null != tn )
					{
						return tn;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Sets selected status of all children.
		/// </summary>
		internal void SelectNode(TreeNode select)
		{
			for(int i=0;i<this.Nodes.Count;i++)
			{
				TreeNode node = this.Nodes[i];
				node.Selected = node==select;
				if( node.HasSubItems() )
				{
					node.SubGroup.SelectNode(select);
				}
			}
		}
	}
}
