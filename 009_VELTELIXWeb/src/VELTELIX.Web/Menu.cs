using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;
using System.Web;
using App.Internal;

#pragma warning disable 1591

namespace VELTELIX.Web
{
	/// <summary>
	///  Menu class represents a menu that typically uses horizontal layout.  
	///  Please also refer to MenuItem class and MenuGroup class to find complete list of
	///  properties available for this object.
	/// </summary>
	[ToolboxData("<{0}:Menu runat=server Width=\"300px\"></{0}:Menu>")]
		[Description("Menu offers feature rich Web menu functionality.")]
		[ToolboxBitmap(typeof(Menu),"Menu.bmp")]
		[Designer(typeof(NavigatorDesigner))]
		[DefaultEvent("ItemClick")]
		public class Menu:BaseNavigator
	{
		private enum PropertyIndex
		{
			SubMenuPositionConfine2,
			ExpandDelay2,
			CollapseDelay2,
			ExpandOnClick2,
			TargetFrame2,
			FrameLinkSuffix,
			SecureLinkSuffix,
			SubMenuIconUrl2,
			ContextControlKey2,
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
		/// <summary>
		/// Constructor.
		/// </summary>
		public Menu()
		{
			stateNode = CreateStateNode();
			KeepExpandedOnClick=false;
		}

		private PairedStateNode stateNode;
		protected override PairedStateNode GetPart()
		{
			return stateNode;
		}

		private PairedStateNode CreateStateNode()
		{
			return new MenuValueStore(this,base.GetPart());
		}

		private void FillLinkSuffixes(SerializableStateBag state)
		{
			state[5] = GetFrameLinkSuffix(); state[6] = GetSecureLinkSuffix();
		}

		private string GetFrameLinkSuffix()
		{
			if(StringHelpers.IsNonEmpty(this.TargetFrame)) 
				return GetLifecycle().GetLinkSuffix(true);
			return string.Empty;
		}

		private string GetSecureLinkSuffix()
		{
			if(!StringHelpers.IsNonEmpty(this.TargetFrame))
			{
				if(null==HttpContext.Current)
					return string.Empty;
				if(!HttpContext.Current.Request.IsSecureConnection && !ForceSSL)
					return string.Empty;
			}
			return GetLifecycle().GetLinkSuffix(false);
		}

		sealed class MenuValueStore:PairedStateNode
		{
			Menu menu;

			public MenuValueStore(Menu owner,PairedStateNode parent) : base(parent,(int)PropertyIndex.SubMenuPositionConfine2,(int)PropertyIndex.Count)
			{
				menu=owner;
			}

			public override SerializableStateBag GetState()
			{
				SerializableStateBag s=EnsuredState;
				menu.FillLinkSuffixes(s);
				return s;
			}
		}

		protected override void CreateRootItems(out NavigationItem rootItem,out LookItemCollection lookItems)
		{
			rootItem=new MenuItem(this);
			lookItems = new MenuLookItemCollection(this);
		}

		internal new MenuItem RootItem
		{
			get
			{
				return (MenuItem)base.RootItem;
			}
		}

		/// <summary>
		/// Gets the LookItemCollection that defines appearance of menu items.
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public new MenuLookItemCollection LookItems
		{
			get
			{
				return (MenuLookItemCollection)Looks2;
			}
		}


		/// <summary>
		/// Gets the top group of this Menu object. <see cref="MenuGroup"/>
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public new MenuGroup TopGroup
		{
			get
			{
				return (MenuGroup)RootGroup2;
			}
		}


		/// <summary>
		/// Gets the collection of top level menu items. <see cref="MenuItemCollection"/>
		/// </summary>
		[Category("Data")]
		[Editor(typeof(BuilderEditor),typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new MenuItemCollection Items
		{
			get
			{
				return RootItem.SubItems;
			}
		}


		/// <summary>
		/// Gets or sets how the screen position of a submenu is aligned so that the submenu is
		/// displayed within a certain boundary.  The boundary is defined by SubMenuPositionConfine class. <see cref="SubMenuPositionConfine"/>
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets how the screen position of a submenu is aligned so that the submenu is displayed within a certain boundary.")]
		[PersistenceMode(PersistenceMode.Attribute)]
		[DefaultValue(SubMenuPositionConfine.Window)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DesignMarker]
		public SubMenuPositionConfine SubMenuPositionConfine
		{
			get { return (SubMenuPositionConfine)SerializableStateBag.GetInt(ReadState(),0,(int)SubMenuPositionConfine.Window); }
			set { WriteState().SetInt(0,(int)value,(int)SubMenuPositionConfine.Window); }
		}

		/// <summary>
		/// Gets or sets the delay time between mouse is positioned over a menu item and
		/// submenu expands.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the delay time between mouse is positioned over a menu item and submenu expands.")]
		[DefaultValue(0)]
		public int ExpandDelay
		{
			get { return SerializableStateBag.GetInt(ReadState(),1,0); }
			set { WriteState().SetInt(1,value,0); }
		}

		/// <summary>
		/// Gets or sets the duration between mouse leaves a submenu and the submenu actually closes.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the duration between mouse leaves a submenu and the submenu actually closes.")]
		[DefaultValue(300)]
		public int CollapseDelay
		{
			get { return SerializableStateBag.GetInt(ReadState(),2,300); }
			set { WriteState().SetInt(2,value,300); }
		}

		/// <summary>
		/// Gets or sets the value indicating whether submenu should expand on mouse click event or mouse
		/// over event. 
		/// </summary>
		/// <remarks>
		/// When ExpandOnClick is 'Enabled',  click a menu item expands submenu; mouse hovering over a
		/// menu item has no effect and the expand-delay time is ignored.
		/// </remarks>
		[Category("Behavior")]
		[Description("Gets or sets the value indicating whether submenu should expand on mouse click event or mouse over event.")]
		[DefaultValue(ExpandOnClickState.Disabled)]
		public virtual ExpandOnClickState ExpandOnClick
		{
			get { return (ExpandOnClickState)SerializableStateBag.GetInt(ReadState(),3,(int)ExpandOnClickState.Disabled); }
			set { WriteState().SetInt(3,(int)value,(int)ExpandOnClickState.Disabled); }
		}

		/// <summary>
		/// Gets or sets the name of the target frame in which all sub menu items take effect.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the name of the target frame in which all sub menu appears.")]
		[DefaultValue(null)]
		public string TargetFrame
		{
			get { return SerializableStateBag.GetString(ReadState(),4); }
			set { WriteState()[4]=value; }
		}

		/// <summary>
		/// Gets or sets the Url string for the default icon displayed on a menu item to indicate this item has submenu.
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets the Url string for the default icon displayed on a menu item to indicate this item has submenu.")]
		[Editor(typeof(ImagePreviewEditor),typeof(UITypeEditor))]
		[DesignMarker]
		public string SubMenuIconUrl
		{
			get { return SerializableStateBag.GetString(ReadState(),7); }
			set { WriteState()[7]=value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether a submenu should keep expanded after a menu item is clicked.
		/// </summary>
		[DefaultValue(false)]
		[Description("Gets or sets the value indicating whether a submenu should keep expanded after a menu item is clicked.")]
		[Category("Behavior")]
		[DesignMarker]
		public bool KeepExpandedOnClick
		{
			get { return RootItem.KeepExpandedOnClick==NullableBool.True; }
			set { RootItem.KeepExpandedOnClick=(NullableBool)value; }
		}

		/// <summary>
		/// Gets or sets the id of the element that the menu is bound to.
		/// </summary>
		protected string ContextControlKey
		{
			get { return SerializableStateBag.GetString(ReadState(),8); }
			set { WriteState()[8]=value; }
		}

		/// <summary>
		/// copy all properties from the other object
		/// </summary>
		protected override void ApplyState(BaseNavigator source,bool skinOnly)
		{
			Menu src=(Menu)source;
			base.ApplyState(source, skinOnly);
			SubMenuIconUrl=src.SubMenuIconUrl;
			SubMenuPositionConfine=src.SubMenuPositionConfine;
			CollapseDelay=src.CollapseDelay;
			ExpandDelay=src.ExpandDelay;
			ExpandOnClick=src.ExpandOnClick;
			ContextControlKey=src.ContextControlKey;
			if(!skinOnly)
				TargetFrame=src.TargetFrame;
		}

		/// <summary>
		/// Load Menu object from Menu control file.
		/// </summary>
		public static Menu LoadMenu(string virtualPath)
		{
			return (Menu)BaseNavigator.LoadFromFile(virtualPath,NavigatorType.Menu);
		}
		/// <summary>
		/// Load Menu skin from Menu control file. 
		/// </summary>
		public static void LoadMenuSkin(string virtualPath,string customSkinId)
		{
			SkinCatalog.RegisterSkin(virtualPath, customSkinId, NavigatorType.Menu);
		}

		protected override void RegisterClientState()
		{
			base.RegisterClientState();
			SubMenuIconUrl=ResolveImagePath(SubMenuIconUrl);
		}

		protected override void MergeFrom(BaseNavigator source)
		{
			base.MergeFrom(source);
			Menu p=(Menu)source;
			if(!StringHelpers.IsNonEmpty(SubMenuIconUrl))
				SubMenuIconUrl=p.SubMenuIconUrl;
		}

		protected override void ApplySkin(BaseNavigator skin)
		{
			base.ApplySkin(skin);
			PropagateDirty(skin);
		}
	}
}
