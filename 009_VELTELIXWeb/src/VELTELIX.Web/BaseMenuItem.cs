/*
 * Extends a navigation item with a checked flag, left and right icon sets, an image set and a
 * submenu icon source, and keeps these in its own paired state node layered over the base item's
 * node. The getters create the three image parts lazily, put them in the state bag and turn on
 * tracking for them. Code that only checks whether a part exists reads the private fields instead.
 * Insert, CopyFrom, IsEmptyItem and ResolveUrlsAndRoles each run the base logic first and then
 * handle only parts that already exist. A flag change can make the parent collapse sibling items
 * in a single-expand slide menu.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Security.Permissions;
using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a item that is displayed in a menu.
	/// </summary>
	[DefaultProperty("Text")]
	[RefreshProperties(RefreshProperties.Repaint)]
	public abstract class BaseMenuItem : NavigationItem
	{
		/// <summary>
		/// Created on first access through LeftIcon. Null means the item has no left icons yet,
		/// which CopyFrom, Insert, IsEmptyItem and ResolveUrlsAndRoles treat as nothing to handle.
		/// </summary>
		private NavigationItemImages _leftIcon;
		private NavigationItemImages _rightIcon;
		/// <summary>
		/// Starts as NotSet and is only read in IsEmptyItem, where any other value makes the item
		/// count as non-empty.
		/// </summary>
		private SubMenuIconSource _translateOutlineValue = SubMenuIconSource.NotSet;
		private MenuItemImages _image;
		/// <summary>
		/// Item-level state node built in the constructors. Its parent is the base item's node, and
		/// its ItemStateStore reads this item's three image fields.
		/// </summary>
		private PairedStateNode _vs;

		/// <summary>
		/// Reads go through State, while all writes go through WriteState, which uses EnsuredState
		/// instead.
		/// </summary>
		private SerializableStateBag ReadState()
		{
			return _vs.State;
		}
		private SerializableStateBag WriteState()
		{
			return _vs.EnsuredState;
		}

		/// <summary>
		/// Returns the item-level node, while CreateState asks base.GetPart for the node it wraps,
		/// so GetPart yields this layer on top of the base one.
		/// </summary>
		protected override PairedStateNode GetPart ()
		{
			return this._vs;
		}

		/// <summary>
		/// Names the slots of the item's state bag. The accessors use the literal indices 0 to 3,
		/// and Size equals the count 4 passed to ItemStateStore.
		/// </summary>
		private enum ChildSlot
		{
			LeftIconSlot = 0,
			RightIconSlot = 1,
			IconSourceSlot = 2,
			ImageSlot = 3,
			Size = 4		}

		private PairedStateNode CreateState ()
		{
			return new BaseMenuItem.ItemStateStore(this, base.GetPart());
		}

		/// <summary>
		/// The state node is built in the body, after the base constructor has run, and wraps
		/// whatever node base.GetPart returns then.
		/// </summary>
		internal BaseMenuItem(BaseNavigator navigator) : base(navigator)
		{this._vs = this.CreateState();
		}

		/// <summary>
		/// Initializes a new instance of the BaseMenuItem class.
		/// </summary>
		public BaseMenuItem(string html) : base(html)
		{this._vs = this.CreateState();
		}

		/// <summary>
		/// Initializes a new instance of the BaseMenuItem class.
		/// </summary>
		public BaseMenuItem(): this((string)null)
		{
		}

		/// <summary>
        /// Gets or sets a value indicating whether the item is checked.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
        [Description("Gets or sets a value indicating whether the item is checked.")]
		[DefaultValue(false)]
		public bool Checked
		{
			get
			{
				return IsStateFlag;
			}
			set
			{
				IsStateFlag = value;
			}
		}

		/// <summary>
		/// Gets or sets a collection of left icon image URLs displayed in an item for different states.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets or sets a collection of left icon image URLs displayed in an item for different states.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[RefreshProperties(RefreshProperties.All)]
		public NavigationItemImages LeftIcon
		{
			get
			{
				// First access creates the icon set, stores it in state slot 0 and enables
				// tracking on it through this item's node.
				if (_leftIcon == null)
				{
					_leftIcon = new NavigationItemImages(this);
					this.WriteState()[0] = _leftIcon;
					StateNode.EnableTrackingFor((StateNode)this._vs, (IPartProvider)_leftIcon);
				}
				return _leftIcon;
			}
			set
			{
				// Copies into the existing or newly created instance instead of replacing it, so
				// the object in slot 0 that the node tracks stays the same.
				LeftIcon.CopyFrom(value);
			}
		}

		/// <summary>
		/// Gets or sets a collection of right icon image URLs displayed in an item for different states.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets or sets a collection of right icon image URLs displayed in an item for different states.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[RefreshProperties(RefreshProperties.All)]
		public NavigationItemImages RightIcon
		{
			get
			{
				if (_rightIcon == null)
				{
					_rightIcon = new NavigationItemImages(this);
					// Same lazy pattern as LeftIcon, using slot 1.
					this.WriteState()[1] = _rightIcon;
					StateNode.EnableTrackingFor((StateNode)this._vs, (IPartProvider)_rightIcon);
				}
				return _rightIcon;
			}
			set
			{
				RightIcon.CopyFrom(value);
			}
		}

		/// <summary>
		/// Specifies a collection of images that are used to display in an item for different states and how those images are displayed in the item.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies a collection of images that are used to display in an item for different states  and how those images are displayed in the item.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[RefreshProperties(RefreshProperties.All)]
		public MenuItemImages Image
		{
			get
			{
				if (_image == null)
				{
					_image = new MenuItemImages(this);
					// Slot 3 holds the image set, because slot 2 is taken by IconSource.
					this.WriteState()[3] = _image;
					StateNode.EnableTrackingFor((StateNode)this._vs, (IPartProvider)_image);
				}
				return _image;
			}
			set
			{
				Image.CopyFrom(value);
			}
		}

		/// <summary>
        /// Gets the object that controls the text displayed for the menu item.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
        [Description("Gets the object that controls the text displayed for the menu item.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(TextDialogEditor), typeof(UITypeEditor))]
		[NotifyParentProperty(true)]
		public NavigationItemText Text
		{
			get
			{
				return text;
			}
			set
			{
				// Copies into the inherited text object, which is never replaced.
				text.CopyFrom(value);
			}
		}

		protected NullableBool ExpandedOverride
		{
			get
			{
				// Reads the two bits under mask 48 (0x30) of the inherited flags as a
				// NullableBool. The setter writes those same bits and then calls SyncFlags.
				return NullableBool.Intersect(this.flags, 48);
			}
			set
			{
				NullableBool.WriteBits(ref this.flags, 48, value);
				this.SyncFlags();
			}
		}

		protected SubMenuIconSource IconSource
		{
			get
			{
				// Kept as an int in state slot 2 with 0 as the default for both read and write, so
				// an unset slot reads back as enum value 0.
				return (SubMenuIconSource)SerializableStateBag.GetInt(this.ReadState(), 2, 0);
			}
			set
			{
				this.WriteState().SetInt(2, (int)value, 0);
			}
		}

		internal override void OnFlagChanged (NavigationStyle flag, bool value)
		{
			// Acts only when bit 16 or bit 20 is being set on an item that has a parent, sits at
			// level 0 and belongs to a SlideMenu with SingleExpand on. The parent then collapses
			// its other sub items, keeping this one.
			if ((flag == NavigationStyle.Bit20 || flag == NavigationStyle.Bit16) && value && this.parentItem != null && this.Level == 0 && this.Navigator != null && this.Navigator is SlideMenu && ((SlideMenu)this.Navigator).SingleExpand)
			{
				((BaseMenuItem)this.parentItem).CollapseSiblings(this);
			}
		}

		internal void CollapseSiblings (NavigationItem keep)
		{
			// With keep given, every expanded sub item except keep is deselected and collapsed.
			// With keep null, the first expanded one survives: for expanded A, B, C, only B and C
			// are collapsed.
			if (this.HasSubItems())
			{
				MenuItem menuItem = null;
				IEnumerator enumerator = this.SubItems2.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						// Each sub item is cast to MenuItem, so a sub item of any other type
						// throws InvalidCastException here.
						MenuItem menuItem2 = (MenuItem)((IEnumerator)enumerator).Current;
						if (menuItem2.Expanded)
						{
							if (keep != null)
							{
								if (menuItem2 != keep)
								{
									menuItem2.Selected = false;
									menuItem2.Expanded = false;
								}
							}
							else
							{
								if (menuItem == null)
								{
									menuItem = menuItem2;
								}
								else
								{
									menuItem2.Selected = false;
									menuItem2.Expanded = false;
								}
							}
						}
					}
				}
				finally
				{
					// Disposes the enumerator when it supports it, as a foreach loop would.
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
		}

		internal override void Insert (NavigationItem source, NavigationMode mode)
		{
			base.Insert(source, mode);
			BaseMenuItem baseMenuItem = (BaseMenuItem)source;
			// Parts on the source are checked through its private fields, so the source's getters
			// never create empty parts on it. The image merge passes true and the icon merges pass
			// false to MergeFrom.
			if (baseMenuItem._image != null)
			{
				this.Image.MergeFrom(baseMenuItem.Image, true);
			}
			if (baseMenuItem._leftIcon != null)
			{
				this.LeftIcon.MergeFrom(baseMenuItem.LeftIcon, false);
			}
			if (baseMenuItem._rightIcon != null)
			{
				this.RightIcon.MergeFrom(baseMenuItem.RightIcon, false);
			}
			// IconSource is taken from the source only while this item's value is Auto, so an
			// explicit value here is kept.
			if (this.IconSource == SubMenuIconSource.Auto)
			{
				this.IconSource = baseMenuItem.IconSource;
			}
		}

		internal override void CopyFrom (NavigationItem source, bool copyChildren, bool copyState)
		{
			base.CopyFrom(source, copyChildren, copyState);
			BaseMenuItem baseMenuItem = (BaseMenuItem)source;
			// Parts the source lacks leave this item's parts untouched rather than clearing them,
			// whereas IconSource is always overwritten.
			if (baseMenuItem._leftIcon != null)
			{
				this.LeftIcon.CopyFrom(baseMenuItem._leftIcon);
			}
			if (baseMenuItem._rightIcon != null)
			{
				this.RightIcon.CopyFrom(baseMenuItem._rightIcon);
			}
			if (baseMenuItem._image != null)
			{
				this.Image.CopyFrom(baseMenuItem._image);
			}
			this.IconSource = baseMenuItem.IconSource;
		}

		protected override bool IsEmptyItem ()
		{
			// Empty only if the base item is empty, each created part is empty and
			// _translateOutlineValue is still NotSet. Parts never created count as empty.
			if (!base.IsEmptyItem())
			{
				return false;
			}
			if (this._leftIcon != null && !this._leftIcon.IsEmpty)
			{
				return false;
			}
			if (this._rightIcon != null && !this._rightIcon.IsEmpty)
			{
				return false;
			}
			if (this._image != null && !this._image.IsEmpty)
			{
				return false;
			}
			if (this._translateOutlineValue != SubMenuIconSource.NotSet)
            {
				return false;
			}
			return true;
		}

		internal override void ResolveUrlsAndRoles ()
		{
			base.ResolveUrlsAndRoles();
			// Only parts already created resolve their URLs, so this never creates a part.
			if (this._image != null)
			{
				this._image.ResolveUrls();
			}
			if (this._leftIcon != null)
			{
				this._leftIcon.ResolveUrls();
			}
			if (this._rightIcon != null)
			{
				this._rightIcon.ResolveUrls();
			}
		}

		protected override bool SetPropertyByName (Type propertyType, int propertyId, string stringValue, object value)
		{
			// Base properties are tried first, and a true result there ends the call.
			if (base.SetPropertyByName(propertyType, propertyId, stringValue, value))
			{
				return true;
			}
			if (propertyType == typeof(MenuItemImageProperty))
			{
				switch ((MenuItemImageProperty)propertyId)
				{
				case MenuItemImageProperty.Checked:
					// Checked takes the converted object value, while every URL case uses
					// stringValue. Each URL case creates its part through the getter if needed.
					this.Checked = ToBool(value);
					break;
				case MenuItemImageProperty.Image_Url:
					this.Image.Url = stringValue;
					break;
				case MenuItemImageProperty.Image_HoverUrl:
					this.Image.HoverUrl = stringValue;
					break;
				case MenuItemImageProperty.Image_ExpandedUrl:
					this.Image.ExpandedUrl = stringValue;
					break;
				case MenuItemImageProperty.Image_SelectedUrl:
					this.Image.SelectedUrl = stringValue;
					break;
				case MenuItemImageProperty.Image_SelectedHoverUrl:
					this.Image.SelectedHoverUrl = stringValue;
					break;
				case MenuItemImageProperty.Image_SelectedExpandedUrl:
					this.Image.SelectedExpandedUrl = stringValue;
					break;
				case MenuItemImageProperty.Image_DisabledUrl:
					this.Image.DisabledUrl = stringValue;
					break;
				case MenuItemImageProperty.LeftIcon_Url:
					this.LeftIcon.Url = stringValue;
					break;
				case MenuItemImageProperty.LeftIcon_HoverUrl:
					this.LeftIcon.HoverUrl = stringValue;
					break;
				case MenuItemImageProperty.LeftIcon_ExpandedUrl:
					this.LeftIcon.ExpandedUrl = stringValue;
					break;
				case MenuItemImageProperty.LeftIcon_SelectedUrl:
					this.LeftIcon.SelectedUrl = stringValue;
					break;
				case MenuItemImageProperty.LeftIcon_SelectedHoverUrl:
					this.LeftIcon.SelectedHoverUrl = stringValue;
					break;
				case MenuItemImageProperty.LeftIcon_SelectedExpandedUrl:
					this.LeftIcon.SelectedExpandedUrl = stringValue;
					break;
				case MenuItemImageProperty.LeftIcon_DisabledUrl:
					this.LeftIcon.DisabledUrl = stringValue;
					break;
				case MenuItemImageProperty.RightIcon_Url:
					this.RightIcon.Url = stringValue;
					break;
				case MenuItemImageProperty.RightIcon_HoverUrl:
					this.RightIcon.HoverUrl = stringValue;
					break;
				case MenuItemImageProperty.RightIcon_ExpandedUrl:
					this.RightIcon.ExpandedUrl = stringValue;
					break;
				case MenuItemImageProperty.RightIcon_SelectedUrl:
					this.RightIcon.SelectedUrl = stringValue;
					break;
				case MenuItemImageProperty.RightIcon_SelectedHoverUrl:
					this.RightIcon.SelectedHoverUrl = stringValue;
					break;
				case MenuItemImageProperty.RightIcon_SelectedExpandedUrl:
					this.RightIcon.SelectedExpandedUrl = stringValue;
					break;
				case MenuItemImageProperty.RightIcon_DisabledUrl:
					this.RightIcon.DisabledUrl = stringValue;
					break;
				}
				// Returns true for any MenuItemImageProperty id, even one that matches no case.
				return true;
			}
			return false;
		}

		private class ItemStateStore : PairedStateNode
		{
			private BaseMenuItem item;

			/// <summary>
			/// The last base argument, 4, equals ChildSlot.Size.
			/// </summary>
			public ItemStateStore (BaseMenuItem item, PairedStateNode parent) : base(parent, 0, 4)
			{
				this.item = item;
			}

			public override SerializableStateBag GetState ()
			{
				SerializableStateBag state = base.GetState();
				// In the returned bag, slots 0 and 1 get just the icon's Url when the icon exists
				// and is not empty or default, replacing the icon set object the getters stored
				// there.
				if (item._leftIcon != null && !item._leftIcon.IsEmptyOrDefault(true))
				{
					state[0] = item._leftIcon.Url;
				}
				if (item._rightIcon != null && !item._rightIcon.IsEmptyOrDefault(true))
				{
					state[1] = item._rightIcon.Url;
				}
				return state;
			}

			protected override IPartProvider[] GetChildren ()
			{
				// Entries are null for parts never created, in the order left icon, right icon,
				// image.
				return new IPartProvider[]
				{
					item._leftIcon,
					item._rightIcon,
					item._image
				};
			}
			protected override IPartProvider CreateChild (int index)
			{
				// Indexes 0 to 2 go through the getters, which create the part on demand. Any
				// other index yields null.
				switch (index)
				{
				case 0:
					return item.LeftIcon;
				case 1:
					return item.RightIcon;
				case 2:
					return item.Image;
				default:
					return null;
				}
			}
		}

	}
}
