/*
 * Holds the child items under one owner item, along with group-level layout, behavior and
 * data-binding settings. Most settings live in numbered slots of a serializable state bag reached
 * through a paired state node. Getters read from the node's State and setters write to its
 * EnsuredState, while the nested ChildItemsStore exposes the child collection as the node's only
 * child part. During data binding, INavigationSource.CreateItem builds each new item from the
 * template, adds it to the items, raises item-created and binds it. Lookup, selection, copy and
 * merge helpers walk the child items and recurse into sub-groups.
 */
using App.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Web;
using System.Web.UI;

namespace VELTELIX.Web
{
	[DefaultProperty("Style")]
	[TypeConverter(typeof(BorderImagesConverter))]
	public abstract class NavigationItemGroup : IPartProvider, ITypeResolver, INavigationSource, INavigationNode, IPropertyFilter, INameListSource
	{
		/// <summary>
		/// Called once from the constructor, before any derived constructor body runs; the returned
		/// collection becomes this group's items and is stored in slot 1.
		/// </summary>
		protected abstract NavigationItemCollection CreateChildItems();

		/// <summary>
		/// Getters pass this bag to static SerializableStateBag helpers together with their default
		/// value; every setter goes through WriteState instead.
		/// </summary>
		private SerializableStateBag ReadState()
		{
			return this.stateNode.State;
		}

		private SerializableStateBag WriteState()
		{
			return this.stateNode.EnsuredState;
		}

		StateNode IPartProvider.GetPart()
		{
			return this.GetPart();
		}

		/// <summary>
		/// Overridable so derived groups can expose another node; the explicit
		/// IPartProvider.GetPart forwards here.
		/// </summary>
		protected virtual PairedStateNode GetPart()
		{
			return this.stateNode;
		}

		[Editor(typeof(NavigationItemIdEditor), typeof(UITypeEditor))]
		[Description("Specifies the default ID of the look that the items in the group will use to apply appearance settings.")]
		[DefaultValue("Auto")]
		[Category("\t\t\t\tAppearance")]
		public string DefaultItemLookID
		{
			get
			{
				// Slot 2; the setter passes the same "Auto" default to SetString.
				return SerializableStateBag.GetString(this.ReadState(), 2, "Auto");
			}
			set
			{
				this.WriteState().SetString(2, value, "Auto");
			}
		}

		private PairedStateNode CreateStateNode()
		{
			return new NavigationItemGroup.ChildItemsStore(this);
		}

		/// <summary>
		/// The node must exist before WriteState is used, and the child collection must exist
		/// before it is placed in slot 1.
		/// </summary>
		internal NavigationItemGroup(NavigationItem item)
		{
			this.stateNode = this.CreateStateNode();
			this.ownerItem = item;
			this.childItems = this.CreateChildItems();
			this.WriteState()[1] = this.childItems;
		}

		internal NavigationItem Owner
		{
			get
			{
				return this.ownerItem;
			}
		}

		NavigationItem INavigationNode.SelectedItem
		{
			get
			{
				return this.Owner;
			}
		}

		/// <summary>
		/// Maps to the data-binding template, not to the owner item.
		/// </summary>
		NavigationItem INavigationNode.ParentItem2
		{
			get
			{
				return this.Template;
			}
		}

		internal NavigationItemCollection Items2
		{
			get
			{
				return this.childItems;
			}
		}

		NavigationItemCollection INavigationNode.Items4
		{
			get
			{
				return this.Items2;
			}
		}

		NavigationItem INavigationNode.CreateItem()
		{
			return this.childItems.CreateItem();
		}

		[DefaultValue(int.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		[Description("The width of this group.")]
		[Category("\t\t\t\tAppearance")]
		public int Width
		{
			get
			{
				return SerializableStateBag.GetInt(this.ReadState(), 4);
			}
			set
			{
				// Zero or negative means unset and is stored as int.MinValue, matching
				// DefaultValue; large values are clamped, so -10 becomes int.MinValue, 8000
				// becomes 5000 and 300 stays 300.
				if (value <= 0)
				{
					value = int.MinValue;
				}
				if (value > 5000)
				{
					value = 5000;
				}
				this.WriteState()[4] = value;
			}
		}

		[DefaultValue(int.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		[Description("The height of the group. If the control supports scrolling, scrolling will be enabled if the total item height exceeds this value.")]
		[Category("\t\t\t\tAppearance")]
		public int Height
		{
			get
			{
				return SerializableStateBag.GetInt(this.ReadState(), 5);
			}
			set
			{
				// Same normalization as Width, stored in slot 5 instead of slot 4.
				if (value <= 0)
				{
					value = int.MinValue;
				}
				if (value > 5000)
				{
					value = 5000;
				}
				this.WriteState()[5] = value;
			}
		}

		[DefaultValue(int.MinValue)]
		[Description("Specifies the space (in pixel) between items in this group.")]
		[TypeConverter(typeof(PixelValueConverter))]
		[Category("\t\t\t\tAppearance")]
		public int ItemSpacing
		{
			get
			{
				return SerializableStateBag.GetInt(this.ReadState(), 3);
			}
			set
			{
				// Unlike Width and Height, out-of-range values reset to unset rather than clamp: 0
				// is kept, -1 and 1200 both become int.MinValue.
				if (value < 0)
				{
					value = int.MinValue;
				}
				else if (value > 1000)
				{
					value = int.MinValue;
				}
				this.WriteState()[3] = value;
			}
		}

		[DefaultValue(typeof(NullableBool), "Null")]
		[Description("Gets or sets the default setting of whether clicking an item in this group causes validation to be performed on any controls that require validation. ")]
		[DesignMarker]
		[Category("\t\tBehavior")]
		public NullableBool CausesValidation
		{
			get
			{
				// CausesValidation and RaisesServerEvent share the flags field under different bit
				// masks (12 and 3); each setter writes its bits and then SaveFlags mirrors the
				// whole field into slot 0.
				return NullableBool.Intersect(this.flags, 12);
			}
			set
			{
				NullableBool.WriteBits(ref this.flags, 12, value);
				this.SaveFlags();
			}
		}

		[DefaultValue(typeof(NullableBool), "Null")]
		[Description("Gets or sets a value indicating whether the server side event should be raised when an item in this group is clicked.")]
		[DesignMarker]
		[Category("\t\tBehavior")]
		public NullableBool RaisesServerEvent
		{
			get
			{
				return NullableBool.Intersect(this.flags, 3);
			}
			set
			{
				NullableBool.WriteBits(ref this.flags, 3, value);
				this.SaveFlags();
			}
		}

		[TypeConverter(typeof(StyleEditor))]
		[NotifyParentProperty(true)]
		[Description("Specifies the CSS class name or style text of the entire group of this item.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor(typeof(StyleEditor), typeof(UITypeEditor))]
		[Category("\t\t\t\tAppearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ElementStyle Style
		{
			get
			{
				// Kept on the owner item's styles, not in this group's state bag.
				return this.ownerItem.Styles.GroupStyle;
			}
			set
			{
				this.ownerItem.Styles.GroupStyle = value;
			}
		}

		[Description("Gets the collection of bindings that map fields or properties of the data source to item properties.")]
		[Category("Data")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual DataBindingCollection Bindings
		{
			get
			{
				// Created on first access only, so INavigationSource.Bindings2, which reads the
				// field directly, returns null until this getter or CopyFrom has run. Change
				// tracking is enabled on the new collection against this group's node.
				if (this.bindings == null)
				{
					this.bindings = new DataBindingCollection();
					this.bindings.owner = this;
					this.WriteState()[-3] = this.bindings;
					StateNode.EnableTrackingFor(this.stateNode, this.bindings);
				}
				return this.bindings;
			}
		}

		protected NavigationItem Template
		{
			get
			{
				return this.template;
			}
			set
			{
				this.template = value;
				this.WriteState()[-2] = value;
				// When this group's node is already tracking, the template's node is switched to
				// tracking and committed as well.
				if (this.template != null && this.stateNode.IsTrackingEnabled)
				{
					StateNode node = ((IPartProvider)this.template).GetPart();
					node.SetTracking(true);
					node.CommitChanges();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public object DataSource
		{
			get
			{
				return this.dataSource;
			}
			set
			{
				// Kept only in a field and never written to the state bag.
				this.dataSource = value;
			}
		}

		[Category("Data")]
		[Description("The name of the fields to be used during data binding.")]
		[DefaultValue(null)]
		public virtual string DataFields
		{
			get
			{
				if (this.dataFieldNames == null)
				{
					return null;
				}
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < this.dataFieldNames.Length; i++)
				{
					if (i > 0)
					{
						stringBuilder.Append('|');
					}
					stringBuilder.Append(this.dataFieldNames[i]);
				}
				return stringBuilder.ToString();
			}
			set
			{
				// Null or empty clears the names. Otherwise the value is split on '|' and each
				// name trimmed, so " Id | Name " yields Id and Name and the getter returns
				// "Id|Name"; "Id||Name" throws.
				if (value == null || value == string.Empty)
				{
					this.dataFieldNames = null;
				}
				else
				{
					this.dataFieldNames = value.Split(new char[]
					{
						'|'
					});
					for (int i = 0; i < this.dataFieldNames.Length; i++)
					{
						this.dataFieldNames[i] = this.dataFieldNames[i].Trim();
						if (this.dataFieldNames[i] == string.Empty)
						{
							throw new ArgumentException("Data key field can not be blank");
						}
					}
				}
				// Stores the normalized string produced by the getter, or null when cleared.
				this.WriteState()[-1] = this.DataFields;
			}
		}

		public void DataBind()
		{
			this.PerformDataBind();
		}

		private void PerformDataBind()
		{
			// The group must already belong to an owner item that is attached to a navigator,
			// which performs the actual work.
			if (this.ownerItem.Navigator == null)
			{
				throw new Exception("DataBind can not be called until NavigationItemGroup belongs to a control.");
			}
			BaseNavigator navigator = this.ownerItem.Navigator;
			navigator.SaveGroupState(this);
		}

		/// <summary>
		/// Applies the template's custom item and nested template to an existing item. The
		/// item-created event and custom item creation run even when no template is set.
		/// </summary>
		internal void CopyTemplateTo(NavigationItem item)
		{
			if (this.template != null)
			{
				item.CustomItem = this.template.CustomItem;
				if (this.template.HasSubItems())
				{
					item.Group2.Template = this.template.Group2.Template;
				}
			}
			this.ownerItem.navigator.RaiseItemCreated(item);
			item.CreateCustomItem(false);
		}

		string[] INavigationSource.Names
		{
			get
			{
				return this.dataFieldNames;
			}
		}

		DataBindingCollection INavigationSource.Bindings2
		{
			get
			{
				return this.bindings;
			}
		}

		void INavigationSource.BindData(object dataItem)
		{
			// Only records the current data item on the navigator.
			this.ownerItem.navigator.dataItem = dataItem;
		}

		NavigationItem INavigationSource.CreateItem(object dataItem, object dataContainer, DataBindingCollection dataBindings, int level)
		{
			NavigationItem navigationItem;
			// Without a template the owner item creates a fresh item. With one, the clone takes
			// the template's LookID only when it is set to something other than "Auto" or null.
			if (this.template == null)
			{
				navigationItem = this.ownerItem.CreateNew();
			}
			else
			{
				navigationItem = this.template.CloneItem(true, false);
				navigationItem.CustomItem = this.template.CustomItem;
				if (this.template.LookID != "Auto" && this.template.LookID != null)
				{
					navigationItem.LookID = this.template.LookID;
				}
			}
			((IList)this.Items2).Add(navigationItem);
			// The item is already in Items2 and carries its nested template before ItemCreated is
			// raised, and it is bound only after its custom item has been created.
			if (this.template != null && this.template.HasSubItems())
			{
				navigationItem.Group2.Template = this.template.Group2.Template;
			}
			this.ownerItem.navigator.RaiseItemCreated(navigationItem);
			navigationItem.CreateCustomItem(false);
			navigationItem.BindData(dataItem, dataContainer, dataBindings, level);
			navigationItem.IsHighlighted = true;
			return navigationItem;
		}

		void INavigationSource.AddItem(NavigationItem item)
		{
			this.ownerItem.navigator.RaiseItemDataBound(item);
		}

		protected void SaveFlags()
		{
			this.WriteState()[0] = this.flags;
		}

		protected NavigationItem FindChildByID(string itemId)
		{
			// Linear search returning the first child whose ResolvedItemID matches exactly, or
			// null.
			for (int i = 0; i < this.childItems.Count; i++)
			{
				NavigationItem navigationItem = this.childItems.GetItem(i);
				if (navigationItem.ResolvedItemID == itemId)
				{
					return navigationItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Each path element is an item ID at one level, and index selects the current level. For
		/// ["a","b"] at index 0, child "a" is found, index becomes 1 and the search continues in
		/// a's group for "b". Null results when a segment is missing, an item has no sub-items
		/// before the path ends, or index is already past the end.
		/// </summary>
		internal NavigationItem FindItemByPath(string[] path, int index)
		{
			if (index < path.Length)
			{
				NavigationItem navigationItem = this.FindChildByID(path[index]);
				if (navigationItem != null)
				{
					index++;
					if (index == path.Length)
					{
						return navigationItem;
					}
					if (navigationItem.HasSubItems())
					{
						return navigationItem.Group2.FindItemByPath(path, index);
					}
				}
				else
				{
					return null;
				}
			}
			return null;
		}

		internal bool ResolveCausesValidation()
		{
			// An explicit True or False on the group wins; otherwise the decision is left to the
			// owner item.
			NullableBool causesValidation = this.CausesValidation;
			if (causesValidation == NullableBool.True)
			{
				return true;
			}
			if (causesValidation == NullableBool.False)
			{
				return false;
			}
			return this.ownerItem.ResolveCausesValidation();
		}

		internal virtual void CopyFrom(NavigationItemGroup source, bool copyItems, bool deep)
		{
			// Going through the setters reapplies their normalization, and flags are copied as a
			// whole and then saved to slot 0.
			this.ItemSpacing = source.ItemSpacing;
			this.DefaultItemLookID = source.DefaultItemLookID;
			this.flags = source.flags;
			this.SaveFlags();
			this.Width = source.Width;
			this.Height = source.Height;
			if (source.bindings != null)
			{
				this.Bindings.CopyFrom(source.bindings);
			}
			this.ownerItem.CopyStyles(source.ownerItem);
			// Existing items are cleared and replaced with clones of the source items; deep is
			// passed on to CloneItem.
			if (copyItems)
			{
				this.childItems.Clear();
				for (int i = 0; i < source.childItems.Count; i++)
				{
					((IList)this.childItems).Add(source.childItems.GetItem(i).CloneItem(true, deep));
				}
			}
		}

		internal void CopyFrom(NavigationItemGroup source)
		{
			// Copies items without deep cloning.
			this.CopyFrom(source, true, false);
		}

		internal void EnsureSingleSelection(NavigationItem selectedItem, bool recursive)
		{
			// Keeps the given selected item, or else the first selected child, and deselects every
			// other selected child. Recursive calls pass null, so each sub-group keeps its own
			// first selection, and sub-groups are processed before their parent item is checked.
			// With children A and B both selected and null passed, A stays selected and B is
			// cleared.
			foreach (NavigationItem navigationItem in this.childItems)
			{
				if (recursive && navigationItem.HasSubItems())
				{
					navigationItem.Group2.EnsureSingleSelection(null, recursive);
				}
				if (navigationItem.Selected)
				{
					if (selectedItem == null)
					{
						selectedItem = navigationItem;
					}
					else if (selectedItem != navigationItem)
					{
						navigationItem.Selected = false;
					}
				}
			}
		}

		internal virtual void MergeFrom(NavigationItemGroup source, bool keepLook)
		{
			// The source look ID is taken only when this group's ID is still "Auto" and keepLook
			// is false.
			if (!keepLook && this.DefaultItemLookID == "Auto")
			{
				this.DefaultItemLookID = source.DefaultItemLookID;
			}
			this.ItemSpacing = NavigationItem.MergeValue(this.ItemSpacing, source.ItemSpacing);
		}

		internal bool HasContent()
		{
			// Checks the template and the direct children only, without recursing into sub-groups.
			if (this.template != null && this.template.HasCustomContent())
			{
				return true;
			}
			foreach (NavigationItem menuItem in this.childItems)
			{
				if (menuItem.HasCustomContent())
				{
					return true;
				}
			}
			return false;
		}

		bool INavigationNode.IsEmpty
		{
			get
			{
				return this.IsDefaultLook();
			}
		}

		protected virtual bool IsDefaultLook()
		{
			// True when look ID, spacing, width and height are all unset; flags, bindings and
			// items are not considered.
			return !(this.DefaultItemLookID != "Auto") && this.ItemSpacing == int.MinValue && this.Width == int.MinValue && this.Height == int.MinValue;
		}

		internal virtual void RefreshItems()
		{
			foreach (NavigationItem navigationItem in this.childItems)
			{
				navigationItem.ResolveUrlsAndRoles();
			}
		}

		object ITypeResolver.Resolve(Type serviceType)
		{
			// Only IComponent is answered, with the owner's navigator; every other type yields
			// null.
			if (serviceType == typeof(IComponent) && this.ownerItem != null)
			{
				return this.ownerItem.navigator;
			}
			return null;
		}

		PropertyDescriptor IPropertyFilter.FilterProperty(PropertyDescriptor property)
		{
			BaseNavigator navigator = this.ownerItem.Navigator;
			if (navigator != null)
			{
				string text = string.Empty;
				string text2 = string.Empty;
				bool isNavigatorRoot = this.ownerItem.IsNavigatorRoot;
				// Each list ends every name with '|' and the lookup appends '|' too, so only whole
				// names match. The root group filters by the first list and other groups by the
				// second. OffsetX and OffsetY are added to the first list only when the navigator
				// is not a ContextMenu.
				if (navigator is Menu || navigator is SlideMenu)
				{
					text = "ExpandEffect|CollapseEffect|ExpandDirection|ShadowColor|ShadowDepth|KeepExpandedOnClick|";
					if (!(navigator is ContextMenu))
					{
						text += "OffsetX|OffsetY|";
					}
					text2 = "OverlapDirection|OverlapDepth|OverlapAlign|";
				}
				else if (navigator is TabStrip)
				{
					text = "ExpandEffect|";
					text2 = "ExpandEffect|";
				}
				if (isNavigatorRoot)
				{
					if (text.IndexOf(property.Name + "|") >= 0)
					{
						return null;
					}
				}
				else if (text2.IndexOf(property.Name + "|") >= 0)
				{
					return null;
				}
			}
			// Look items hide behavior and data properties; the item with ID "_TopGroup" also
			// hides the expand, offset and shadow settings.
			if (this.ownerItem.IsLookItem)
			{
				string text3 = "Orientation|Width|Height|CausesValidation|KeepExpandedOnClick|RaisesServerEvent|Bindings|DataFields|";
				if (text3.IndexOf(property.Name + "|") >= 0)
				{
					return null;
				}
				if (this.ownerItem.ItemID == "_TopGroup")
				{
					string text4 = "ExpandEffect|CollapseEffect|DefaultItemLookID|ExpandDirection|OffsetX|OffsetY|ShadowColor|ShadowDepth|";
					if (text4.IndexOf(property.Name + "|") >= 0)
					{
						return null;
					}
				}
			}
			return DesignerServices.PropertyFilterHost.WrapDescriptor(property, this);
		}

		string[] INameListSource.GetNames()
		{
			BaseNavigator navigator = this.ownerItem.Navigator;
			if (navigator != null)
			{
				ArrayList arrayList = new ArrayList();
				// Sorted names with "None" moved to the front, or inserted there if it was absent;
				// null when there is no navigator.
				arrayList.AddRange(navigator.GetViewStateTypes().GetSortedNames());
				arrayList.Remove("None");
				arrayList.Insert(0, "None");
				return (string[])arrayList.ToArray(typeof(string));
			}
			return null;
		}

		/// <summary>
		/// Holds both NullableBool settings; SaveFlags copies it to slot 0 after each change.
		/// </summary>
		protected int flags;

		private NavigationItem ownerItem;

		private NavigationItemCollection childItems;

		private NavigationItem template;

		private DataBindingCollection bindings;

		private PairedStateNode stateNode;

		private object dataSource;

		private string[] dataFieldNames;

		/// <summary>
		/// The state node for a group; its only child part is the group's item collection. The -3
		/// and 6 passed to the base equal the lowest slot and SlotCount of GroupSlot.
		/// </summary>
		private class ChildItemsStore : PairedStateNode
		{
			public ChildItemsStore(NavigationItemGroup group) : base(null, -3, 6)
			{
				this.group = group;
			}

			protected override IPartProvider[] GetChildren()
			{
				return new IPartProvider[]
				{
					this.group.childItems
				};
			}

			private NavigationItemGroup group;
		}

		/// <summary>
		/// Names the slot indices that the code above writes as literal numbers; Bindings3 and
		/// BindingList share -3, and the members from Flags on run 0 through 5.
		/// </summary>
		private enum GroupSlot
		{
			Bindings3 = -3,
			BindingList = -3,
			Template = -2,
			DataFields2 = -1,
			Flags,
			Items,
			DefaultItemLookID2,
			Spacing,
			Width5,
			Height,
			SlotCount
		}
	}
}
