using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime;
using App.Internal;

#pragma warning disable 1591

namespace VELTELIX.Web
{
	/// <summary>
	/// MenuItem class represents a menu item (a single menu option) in Menu, ContextMenu, and TreeView object.
	/// </summary>
	public class MenuItem:BaseMenuItem
	{
		internal MenuItem(BaseNavigator navigator):base(navigator)
		{			
		}
		/// <summary>
		/// Constructor. The html parameter specifies the html text displayed by this item.
		/// </summary>
		public MenuItem(string html):base(html)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public MenuItem()
		{
		}

		internal override NavigationItem CreateNew()
		{
			return new MenuItem();
		}

		protected override NavigationItemGroup CreateGroup()
		{
			return new MenuGroup(this);
		}

		/// <summary>
		/// Gets the MenuItem that is the parent of this MenuItem object. It returns null if this is a top level MenuItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new MenuItem ParentItem
		{
			get
			{
				return (MenuItem)ParentNavigationItem;
			}
		}


		/// <summary>
		/// Gets the submenu of this menu item.
		/// </summary>
		[Description("Gets the submenu of this menu item.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public new MenuGroup SubMenu
		{
			get
			{
				return (MenuGroup)Group2;
			}
		}


		/// <summary>
		/// Shorthand for readonly property VELTELIX.Web.MenuItem.SubMenu.Items
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new MenuItemCollection SubItems
		{
			get
			{
				return (MenuItemCollection)SubItems2;
			}
		}


		/// <summary>
		/// Gets or sets the value to specify which icon shall be used to indicate this menu item has submenu.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies which icon should be used to indicate this menu item has submenu.")]
		[DefaultValue(SubMenuIconSource.Auto)]
		[DesignMarker]
		public SubMenuIconSource SubMenuIcon
		{
			get
			{
				return IconSource;
			}
			set
			{
				IconSource=value;
			}
		}


		/// <summary>
		/// Gets or sets the value to indicate if a submenu of this item should keep expanded after user click on this item.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(typeof(NullableBool), "Null")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("\t\t\t\tAppearance")]
		public NullableBool KeepExpandedOnClick
		{
			get
			{
				return ExpandedOverride;
			}
			set
			{
				ExpandedOverride=value;
			}
		}

		internal override void ApplyStyleMode(bool suppress)
		{
			base.ApplyStyleMode(suppress);
			if(!suppress && HasSubItems())
			{
				if(SubMenu.HasCustomEffect())
				{
					((Menu)navigator).MarkDirty();
				}
			}
		}
	}
}
