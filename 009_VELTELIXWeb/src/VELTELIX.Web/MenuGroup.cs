using System;
using System.Web.UI;
using System.Drawing;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using App.Internal;

#pragma warning disable 1591

namespace VELTELIX.Web
{

	/// <summary>
	/// MenuGroup class represents a menu or a sub menu in a menu item (called parent item). A menu group contains a
	/// collection of child menu items (MenuItem object).
	/// </summary>
	public class MenuGroup:BaseMenuItemGroup
	{
		private const int KeepExpandedOnClickBit = 48;

		private enum PropertyIndex
		{
			ExpandEffect2,
			CollapseEffect2,
			OffsetX3,
			OffsetY3,
			ExpandDirection2,
			ShadowColor2,
			ShadowDepth2,
			Count,
		}

		private SerializableStateBag ReadState()
		{
			return stateNode.State;
		}

		private SerializableStateBag WriteState()
		{
			return stateNode.EnsuredState;
		}

		private PairedStateNode stateNode;
		protected override PairedStateNode GetPart()
		{
			return stateNode;
		}

		private PairedStateNode CreateStateNode()
		{
			return new EffectSlotStore(this,base.GetPart());
		}

		internal MenuGroup(NavigationItem parentItem) : base(parentItem)
		{
			stateNode = CreateStateNode();
		}

		private Effect expandEffect;
		private Effect collapseEffect;

		sealed class EffectSlotStore:PairedStateNode
		{
			MenuGroup group;

			public EffectSlotStore(MenuGroup owner,PairedStateNode parent) : base(parent, (int)PropertyIndex.ExpandEffect2,(int)PropertyIndex.Count)
			{
				group=owner;
			}

			protected override IPartProvider[] GetChildren()
			{
				return new IPartProvider[] {group.expandEffect, group.collapseEffect};
			}

			protected override IPartProvider CreateChild(int index)
			{
				switch(index)
				{
					case 0:
						return group.ExpandEffect;
					case 1:
						return group.CollapseEffect;
				}
				return null;
			}
		}

		protected override NavigationItemCollection CreateChildItems()
		{
			return new MenuItemCollection(ParentItem);
		}

		/// <summary>
		/// Returns MenuItem that has this group as its submenu, or null if this group is the top group.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new MenuItem ParentItem
		{
			get
			{
				return (MenuItem)Owner;
			}
		}

		/// <summary>
		/// Template item.
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public new MenuItem TemplateItem
		{
			get
			{
				return (MenuItem)Template;
			}
			set
			{
				Template=value;
			}
		}


		/// <summary>
		/// Gets the collection of MenuItems of this MenuGroup
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public new MenuItemCollection Items
		{
			get
			{
				return (MenuItemCollection)Items2;
			}
		}


		/// <summary>
		/// Gets or sets the horizontal offset (in pixel) between this menu group and its parent menu item.
		/// This property is useful when positioning submenus.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets and sets the horizontal offset(in pixel) between a submenu and its parent menu.")]
		[DefaultValue(Int32.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		[DesignMarker]
		public int OffsetX
		{
			get { return SerializableStateBag.GetInt(ReadState(),2); }
			set
			{
				if(value<-10000) value=Int32.MinValue;
				else if(value>10000) value=10000;
				WriteState()[2]=value;
			}
		}
		/// <summary>
		/// Gets or sets the vertical offset (in pixel) between this menu group and its parent item.
		/// This property is useful when positioning submenus.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets and sets the vertical offset(in pixel) between a submenu and its parent menu.")]
		[DefaultValue(Int32.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		[DesignMarker]
		public int OffsetY
		{
			get { return SerializableStateBag.GetInt(ReadState(),3); }
			set
			{
				if(value<-10000) value=Int32.MinValue;
				else if(value>10000) value=10000;
				WriteState()[3]=value;
			}
		}

		/// <summary>
		/// Gets or sets the color to draw the submenu's shadow. 
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the color of this submenu's shadow. If not set, default color(gray) is used.")]
		[TypeConverter(typeof(System.Web.UI.WebControls.WebColorConverter))]
		[DefaultValue(typeof(Color),"")]
		public Color ShadowColor
		{
			get { return InlineStyle.ParseColor(SerializableStateBag.GetString(ReadState(),5));}
			set { WriteState()[5]=InlineStyle.ColorToString(value);}
		}
		/// <summary>
		/// Gets or sets the Shadow Depth.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the depth (in pixel) of the submenu shadow. If not set, default value(3px) is used.")]
		[TypeConverter(typeof(PixelValueConverter))]
		[DefaultValue(Int32.MinValue)]
		public int ShadowDepth
		{
			get { return SerializableStateBag.GetInt(ReadState(),6); }
			set
			{
				if(value<-100) value=Int32.MinValue;
				else if(value>100) value=100;
				WriteState()[6]=value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal direction to which this group organize its child menu items.  If this is a sub-group,
		/// the value of this property can be "Left or Right", and other values are ignored.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets and sets the direction to which a submenu expands.")]
		[DefaultValue(ExpandDirection.Auto)]
		[Editor(typeof(ExpandDirectionEditor),typeof(UITypeEditor))]
		public ExpandDirection ExpandDirection
		{
			get { return (ExpandDirection)SerializableStateBag.GetInt(ReadState(),4,(int)ExpandDirection.Auto); }
			set { WriteState()[4]=(int)value; }
		}

		/// <summary>
		/// Get or set the Effect object that controls the effect to expand this submenu. Set this property to null to disable
		/// the expand effect.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the Effect object that controls the effect to expand a submenu.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue(typeof(Effect),"NotSet")]
		[Editor(typeof(Effect.EffectDeserializer),typeof(UITypeEditor))]
		public Effect ExpandEffect
		{
			get
			{
				if(null==expandEffect)
				{
					expandEffect=new Effect();
					WriteState()[0]=expandEffect;
					StateNode.EnableTrackingFor(stateNode,expandEffect);
				}
				return expandEffect;
			}
			set{ExpandEffect.CopyFrom(value);}
		}

		/// <summary>
		/// Get or set the Effect object that controls the effect to collapse this submenu. Set this property to null to disable
		/// the collapse effect.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the Effect object that controls the effect to collapse the submenu.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue(typeof(Effect),"NotSet")]
		[Editor(typeof(Effect.EffectDeserializer),typeof(UITypeEditor))]
		public Effect CollapseEffect
		{
			get
			{
				if(null==collapseEffect)
				{
					collapseEffect=new Effect();
					WriteState()[1]=collapseEffect;
					StateNode.EnableTrackingFor(stateNode,collapseEffect);
				}
				return collapseEffect;
			}
			set{CollapseEffect.CopyFrom(value);}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this sub menu should be kept expanded when user clicks
		/// on one of the children menu items belonging to it.
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Specifies the value indicating if a submenu should be kept expanded when user clicks on one of the menu items in the submenu.")]
		[DefaultValue(typeof(NullableBool), "Null")]
		[DesignMarker]
		public NullableBool KeepExpandedOnClick
		{
			get { return NullableBool.Intersect(flags, KeepExpandedOnClickBit); }
			set { NullableBool.WriteBits(ref flags, KeepExpandedOnClickBit, value);SaveFlags();}
		}

		internal override void CopyFrom(NavigationItemGroup source, bool deep, bool overwrite)
		{
			base.CopyFrom(source, deep, overwrite);
			MenuGroup src=(MenuGroup)source;
			OffsetX = src.OffsetX;
			OffsetY = src.OffsetY;
			ItemSpacing=src.ItemSpacing;
			ExpandDirection = src.ExpandDirection;
			ShadowColor = src.ShadowColor;
			ShadowDepth = src.ShadowDepth;
			if(src.expandEffect!=null)
				ExpandEffect.CopyFrom(src.expandEffect);
			if(src.collapseEffect!=null)
				CollapseEffect.CopyFrom(src.collapseEffect);
		}

		internal override void MergeFrom(NavigationItemGroup source, bool lookOnly)
		{
			base.MergeFrom(source, lookOnly);
			MenuGroup group = (MenuGroup)source;
			if(!lookOnly)
			{
				OffsetX = NavigationItem.MergeValue(OffsetX, group.OffsetX);
				OffsetY = NavigationItem.MergeValue(OffsetY, group.OffsetY);
				ExpandDirection = NavigationItem.MergeValue(ExpandDirection, group.ExpandDirection);
				ShadowColor = NavigationItem.MergeValue(ShadowColor, group.ShadowColor);
				ShadowDepth = NavigationItem.MergeValue(ShadowDepth, group.ShadowDepth);
				if(group.expandEffect!=null)
					ExpandEffect.MergeDefaults(group.expandEffect);
				if(group.collapseEffect!=null)
					CollapseEffect.MergeDefaults(group.collapseEffect);
			}
		}

		protected override bool IsDefaultLook()
		{
			if(!base.IsDefaultLook())
				return false;
			if(OffsetX!=Int32.MinValue)
				return false;
			if(OffsetY!=Int32.MinValue)
				return false;
			if(ExpandDirection!=ExpandDirection.Auto)
				return false;
			if(ShadowColor!=Color.Empty)
				return false;
			if(ShadowDepth!=Int32.MinValue)
				return false;
			if(expandEffect!=null)
				if(!expandEffect.IsEmpty)
					return false;
			if(collapseEffect!=null)
				if(!collapseEffect.IsEmpty)
					return false;
			return true;
		}

		internal bool HasCustomEffect()
		{
			if(expandEffect!=null && !expandEffect.IsEmpty)
				return true;
			if(collapseEffect!=null && !collapseEffect.IsEmpty)
				return true;
			return false;
		}
	}

}
