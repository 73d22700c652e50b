namespace VELTELIX.Web
{
	/// <summary>
	/// Displays a hierarchical collection of TabItem objects.
	/// </summary>
	[
	System.Web.UI.ToolboxData("<{0}:TabStrip runat=\"server\" Width=\"350px\"></{0}:TabStrip>"),
	System.ComponentModel.Description("TabStrip offers multi-tab functionality to navigate ASP.NET Web pages."),
	System.Drawing.ToolboxBitmap(typeof(VELTELIX.Web.TabStrip),"TabStrip.bmp")
	]
	public class TabStrip : VELTELIX.Web.BaseNavigator
	{
		// Private Fields .......
		private App.Internal.PairedStateNode m_StateNode;
		/// <summary>
		/// Get internal property bag.
		/// </summary>
		App.Internal.SerializableStateBag pvt_GetPropertyBag()
		{
			return m_StateNode.State;
		}
		App.Internal.SerializableStateBag pvt_GetPropertyBagInternal()
		{
			return m_StateNode.EnsuredState;
		}

		/// <summary>
		/// Get internal state node.
		/// </summary>
		protected override App.Internal.PairedStateNode GetPart()
		{
			return m_StateNode;
		}

		// Constructor
		/// <summary>
		/// Creates a new TabStrip control instance.
		/// </summary>
		public TabStrip()
			: base()
		{
			m_StateNode = new App.Internal.PairedStateNode(base.GetPart(), 0, 2);
		}

		#region Internal Properties
		/// <summary>
		/// Gets the tab stack root.
		/// </summary>
		internal new TabItem RootItem
		{
			get
			{
				return (TabItem)base.RootItem;
			}
		}
		#endregion

		#region Public Properties

		///<summary>
		///Gets the look items of the TabStrip.
		///</summary>
		[
		System.ComponentModel.Browsable(false),
		System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
		System.ComponentModel.NotifyParentProperty(true)
		]
		public new TabLookItemCollection LookItems
		{
			get
			{
				return (TabLookItemCollection)Looks2;
			}
		}


		///<summary>
		///Gets the TabItemGroup to collpase/expand all child items.
		///</summary>
		[
		System.ComponentModel.Browsable(false),
		System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
		System.ComponentModel.NotifyParentProperty(true)
		]
		public TabItemGroup TopGroup
		{
			get
			{
				return (TabItemGroup)RootGroup2;
			}
		}


		/// <summary>
		/// Gets the TabItems in the TabStrip.
		/// </summary>
		[
		System.ComponentModel.Category("Data"),
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
		System.ComponentModel.Editor(typeof(App.Internal.BuilderEditor), typeof(System.Drawing.Design.UITypeEditor))
		]

		new public TabItemCollection Items
		{
			get
			{
				return this.RootItem.SubItems;
			}
		}

		/// <summary>
		/// Gets or set the index of the selected tab item.
		/// </summary>
		[
		System.ComponentModel.Category("Behavior"),
		System.ComponentModel.DefaultValue(- 1)
		]
		new public int SelectedIndex
		{
			get
			{
				for (int i = 0; i < Items.Count; i++)
				{
					if (Items[i].Selected)
					{
						return i;
					}
				}
				return - 1;
			}
			set
			{
				for (int i = 0; i < Items.Count; i++)
				{
					Items[i].Selected = i == value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this is a multi-row TabStrip.
		/// </summary>
		[
		System.ComponentModel.Category("Appearance"),
		System.ComponentModel.DefaultValue(false),
		System.ComponentModel.Description("Gets or sets a value indicating whether this is a multi-row TabStrip.")
		]
		public bool MultiRow
		{
			get
			{
				return App.Internal.SerializableStateBag.GetInt(pvt_GetPropertyBag(), 0, 0) != 0;
			}
			set
			{
				pvt_GetPropertyBagInternal().SetInt(0, value ? 1 : 0, 0);
			}
		}

		/// <summary>
		/// Gets or sets the spacing in pixel between rows for multi-row TabStrip.
		/// </summary>
		[
		System.ComponentModel.Category("Appearance"),
		System.ComponentModel.DefaultValue(0),
		System.ComponentModel.Description("Gets or sets the spacing in pixel between rows for multi-row TabStrip.")
		]
		public int RowSpacing
		{
			get
			{
				return App.Internal.SerializableStateBag.GetInt(pvt_GetPropertyBag(), 1, 0);
			}
			set
			{
				pvt_GetPropertyBagInternal().SetInt(1, value, 0);
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// <decl><para>Loads a TabStrip which uses the specified icon set from an XML file.</para>
		/// <para>This method cannot be used in AppDomain where you do not 
		/// have file access permissions; otherwise an exception will occur.</para></decl>
		/// <ex><para>TabStrip tabStrip = TabStrip.LoadTabStrip("~/app_data/menu.xml");</para></ex>
		/// </summary>
		/// <param name="virtualPath">The path of the XML file.</param>
		/// <returns>The TabStrip created from the specified file.</returns>
		/// <exception cref="System.InvalidOperationException">The TabStrip
		/// already has some data (e.g. the TabStrip has some Items/LookItems, or one or more skins have been assigned to it).</exception>
		/// <exception cref="System.Security.SecurityException">The caller does not have the required file permissions.</exception>
		public static TabStrip LoadTabStrip(string virtualPath)
		{
			return (TabStrip)BaseNavigator.LoadFromFile(virtualPath, App.Internal.NavigatorType.TabStrip);
		}

		/// <summary>
		/// <decl><para>Loads icon set alone for existing TabStrip(s) from an XML file.</para>
		/// <para>This method cannot be used in AppDomain where you do not 
		/// have file access permissions; otherwise an exception will occur.</para></decl>
		/// <ex><para>//load menu.xml and create a TabStrip from it.</para>
		/// <para>TabStrip tabStrip1 = TabStrip.LoadTabStrip("~/app_data/menu.xml");</para>
		/// <para>//We want to use settings in skins2.xml to update tabStrip1 as well: </para>
		/// <para>TabStrip.LoadTabStripSkin("~/app_data/skins2.xml", "");</para></ex>
		/// </summary>
		/// <param name="virtualPath">The path of the xml file.</param>
		/// <param name="customSkinId">Only load skins whose CustomSkinId match this value. If this
		/// parameter equals to an empty string, this method loads all skins in the specified file.</param>
		/// <exception cref="System.InvalidOperationException">The TabStrip
		/// already has more data (e.g. the TabStrip has more Items/LookItems).</exception>
		/// <exception cref="System.Security.SecurityException">The caller does not have the required file permissions.</exception>
		public static void LoadTabStripSkin(string virtualPath, string customSkinId)
		{
			App.Internal.SkinCatalog.RegisterSkin(virtualPath, customSkinId, App.Internal.NavigatorType.TabStrip);
		}
		#endregion

		#region Override Methods
		/// <summary>
		/// Create default items.
		/// </summary>
		protected override void CreateRootItems(out VELTELIX.Web.NavigationItem item, out VELTELIX.Web.LookItemCollection look)
		{
			item = new VELTELIX.Web.TabItem(this);
			look = new VELTELIX.Web.TabLookItemCollection(this);
		}

		/// <summary>
		/// Gets a list of properties that need to be extract for skining purpose.
		/// Each individual property is separated by char '|'.
		/// </summary>
		protected override string GetBaseFilterNames()
		{
			return base.GetBaseFilterNames() + "CheckIconUrl|SubMenuIconUrl|SubMenuPositionConfine|ClientSideOnGroupCollapsed|ClientSideOnGroupExpand|CollapseDelay|ExpandDelay|ExpandOnClick|KeepExpandedOnClick|";
		}

		#endregion
		#region Internal Methods
		/// <summary>
		/// Just refresh the groups of the TabStrip control.
		/// </summary>
		internal void RefreshGroups()
		{
			TopGroup.EnsureSelectedItem();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Assign property values from the specified navigator to this TabStrip.
		/// </summary>
		protected override void ApplyState(VELTELIX.Web.BaseNavigator ms, bool ignoreIcons)
		{
			base.ApplyState(ms, ignoreIcons);
			VELTELIX.Web.TabStrip csm = ms as VELTELIX.Web.TabStrip;
			if (csm != null)
			{
				MultiRow = csm.MultiRow;
				RowSpacing = csm.RowSpacing;
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Draw tabstrip button.
		/// </summary>
		protected override void StyleScrollButton(VELTELIX.Web.MenuItem button, bool multiSelect)
		{
			button.NormalStyle.CssText = "background-color: #F1F1F1; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid;";
			button.HoverStyle.CssText = "background-color: #cccccc; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid;";
			button.Image.Url = multiSelect ? "00020002" : "00020003";
			button.Height = 16;
			button.Width = 16;
		}
		#endregion

		#region Internal Methods

		private VELTELIX.Web.TabItem m_JustSelectedItem = null;

		internal void SyncPageView(VELTELIX.Web.TabItem tli, bool isFromUser)
		{
			int pageIndex = tli.Index;
			string pageViewId = tli.PageViewID;
			if (this.NamingContainer != null)
			{
				System.Web.UI.Control multiPageCtrl = this.NamingContainer.FindControl(this.MultiPageID);
				if (multiPageCtrl != null && (multiPageCtrl is VELTELIX.Web.MultiPage))
				{
					VELTELIX.Web.MultiPage multiPage = (VELTELIX.Web.MultiPage)multiPageCtrl;
					if (App.Internal.StringHelpers.IsNonEmpty(pageViewId))
					{
						multiPage.SelectPageByKey(pageViewId, false);
						return;
					}
					if ((pageIndex >= 0) && (pageIndex < multiPage.PageViews.Count))
					{
						multiPage.SelectedIndex = pageIndex;
					}
				}
			}
			else
			{
				if (!isFromUser)
				{
					m_JustSelectedItem = tli;
					return;
				}
				m_JustSelectedItem = null;
			}
		}

		private enum Phase
		{
			Initial,
			Second,
			Third,
		}
		#endregion

	}
}
