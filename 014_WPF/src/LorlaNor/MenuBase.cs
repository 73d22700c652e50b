namespace LorlaNor
{
	using Controls.Internal;
	using LorlaNor.Primitives;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Threading;

	/// <summary>
	/// Represents a menu control that displays menu items defined in a MenuItem element.
	/// </summary>
	/// <remarks>
	/// Do NOT inherit this class.
	/// </remarks>
	[StyleTypedProperty(Property="ItemContainerStyle", StyleTargetType=typeof(MenuItem))]
	[System.Reflection.Obfuscation(Feature="rename", ApplyToMembers=false, Exclude=true)]
	public abstract class MenuBase : ItemsControl, IThemedControl, IElementProvider
	{
		private bool _eHasCapture;
		private MenuItem _OpenedMenuItem;
		private PopupDismissTracker _eMenuBase;

		internal static readonly RoutedEvent IsSelectedChangedEvent;

		public static DependencyProperty TopLevelHeaderTemplateProperty;
		public static readonly DependencyProperty TopLevelItemTemplateProperty;
		public static DependencyProperty SubmenuHeaderTemplateProperty;
		public static readonly DependencyProperty SubmenuItemTemplateProperty;
		public static readonly DependencyProperty SubmenuTemplateProperty;
		public static readonly DependencyProperty SubmenuColumnTemplateProperty;
		public static readonly DependencyProperty SubmenuColumnDividerTemplateProperty;
		public static DependencyProperty SeparatorTemplateProperty;
		public static readonly DependencyProperty SubMenuIndicatorTemplateProperty;
		public static readonly DependencyProperty OrientationProperty;
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty ExpandEffectProperty;
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty CollapseEffectProperty;
		public static readonly DependencyProperty ExpandDelayProperty;
		public static readonly DependencyProperty CollapseDelayProperty;
		public static readonly DependencyProperty TopLevelItemExpandOnClickProperty;
		public static readonly DependencyProperty SubItemExpandOnClickProperty;

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the content of a
		/// menu item that serves as a top-level header, when TopLevelHeaderTemplate is set,
		/// the content of the header MenuItem will no longer be rendered with a TemplatedPresenter
		/// but with this DataTemplate attached to the element.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate TopLevelHeaderTemplate
		{
			get
			{
				return (DataTemplate)GetValue(TopLevelHeaderTemplateProperty);
			}

			set
			{
				SetValue(TopLevelHeaderTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the content for top level items in
		/// the menu.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate TopLevelItemTemplate
		{
			get
			{
				return (DataTemplate)GetValue(TopLevelItemTemplateProperty);
			}

			set
			{
				SetValue(TopLevelItemTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the content of a
		/// menu item that serves as a submenu header, when SubmenuHeaderTemplate is set,
		/// the content of the header MenuItem will no longer be rendered with a TemplatedPresenter
		/// but with this DataTemplate attached to the element.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate SubmenuHeaderTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SubmenuHeaderTemplateProperty);
			}

			set
			{
				SetValue(SubmenuHeaderTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the content of the
		/// item within a submenu.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate SubmenuItemTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SubmenuItemTemplateProperty);
			}

			set
			{
				SetValue(SubmenuItemTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the container of the submenu
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate SubmenuTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SubmenuTemplateProperty);
			}

			set
			{
				SetValue(SubmenuTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the submenu column
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate SubmenuColumnTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SubmenuColumnTemplateProperty);
			}

			set
			{
				SetValue(SubmenuColumnTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the divider between submenu
		/// columns.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate SubmenuColumnDividerTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SubmenuColumnDividerTemplateProperty);
			}

			set
			{
				SetValue(SubmenuColumnDividerTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the separator line between
		/// the menu items.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public DataTemplate SeparatorTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SeparatorTemplateProperty);
			}

			set
			{
				SetValue(SeparatorTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> used to display the submenu
		/// indicator when a top level item or submenu item contains sub items.
		/// </summary>
		public DataTemplate SubMenuIndicatorTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SubMenuIndicatorTemplateProperty);
			}

			set
			{
				SetValue(SubMenuIndicatorTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the orientation of top level items.
		/// </summary>
		public System.Windows.Controls.Orientation Orientation
		{
			get
			{
				return (System.Windows.Controls.Orientation)GetValue(OrientationProperty);
			}

			set
			{
				SetValue(OrientationProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the effect used when submenus are expanded.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public Effect ExpandEffect
		{
			get
			{
				return (Effect)GetValue(ExpandEffectProperty);
			}

			set
			{
				SetValue(ExpandEffectProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the effect used when submenus are collapsed.
		/// </summary>
		[System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
		public Effect CollapseEffect
		{
			get
			{
				return (Effect)GetValue(CollapseEffectProperty);
			}

			set
			{
				SetValue(CollapseEffectProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the delay in milliseconds before a submenu is expanded.
		/// </summary>
		public int ExpandDelay
		{
			get
			{
				return (int)GetValue(ExpandDelayProperty);
			}

			set
			{
				SetValue(ExpandDelayProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the delay in milliseconds before a submenu is collapsed.
		/// </summary>
		public int CollapseDelay
		{
			get
			{
				return (int)GetValue(CollapseDelayProperty);
			}

			set
			{
				SetValue(CollapseDelayProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to expand the dropdown menu when the
		/// top level item was clicked in menu.
		/// </summary>
		public bool TopLevelItemExpandOnClick
		{
			get
			{
				return (bool)GetValue(TopLevelItemExpandOnClickProperty);
			}

			set
			{
				SetValue(TopLevelItemExpandOnClickProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to expand the submenu when a
		/// sub item was clicked in menu.
		/// </summary>
		public bool SubItemExpandOnClick
		{
			get
			{
				return (bool)GetValue(SubItemExpandOnClickProperty);
			}

			set
			{
				SetValue(SubItemExpandOnClickProperty, value);
			}
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_eMenuBase.SetTarget(this);
		}

		private bool _IsInMenu(IInputElement element)
		{
			if(element == this)
				return true;
			var menuItem = element as MenuItem;
			while(menuItem != null)
			{
				var item = menuItem.Parent;
				if(item == null)
					item = ItemsControl.ItemsControlFromItemContainer(menuItem);
				if(item == this)
					return true;
				menuItem = item as MenuItem;
			}
			return false;
		}

		/// <inheritdoc />
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new MenuItem();
		}

		/// <summary>
		/// Override this method in derived class to handle mouse down or mouse up events.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs" /> that holds the event data.</param>
		protected virtual void HandleMouseButton(MouseButtonEventArgs e)
		{
		}

		private void _RaiseUIAutomationIfNecessary(bool opened)
		{
			var eId = opened ? AutomationEvents.MenuOpened : AutomationEvents.MenuClosed;
			if(AutomationPeer.ListenerExists(eId))
			{
				var peer = UIElementAutomationPeer.CreatePeerForElement(this);
				if(peer != null)
				{
					if(opened)
					{
						this.Dispatcher.BeginInvoke(
							DispatcherPriority.Input,
							new DispatcherOperationCallback(delegate { peer.RaiseAutomationEvent(eId); return null; }), null);
					}
					else
						peer.RaiseAutomationEvent(eId);
				}
			}
		}

		private bool IsLogicalDescendant(DependencyObject source)
		{
			return IsLogicalDescendant(this, source);
		}

		internal static bool IsLogicalDescendant(DependencyObject menu, DependencyObject source)
		{
			var obj = source;
			while(obj != null)
			{
				if(obj == menu)
					return true;
				var item = obj as PopupHost;
				if(item != null)
				{
					var popup = item.Parent as Popup;
					if(popup != null)
						obj = popup.Parent ?? popup.PlacementTarget;
					else
						obj = null;
				}
				else
					obj = ParentResolver.GetVisualOrLogicalParent(obj);
			}
			return false;
		}

		/// <inheritdoc />
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is MenuItem;
		}

		internal void ExitMenuMode()
		{
			if(IsMenuModeActive)
			{
				IsMenuModeActive = false;
				return;
			}
			OpenedMenuItem = null;
			_HideKeyboardFocus();
		}

		/// <inheritdoc />
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusWithinChanged(e);
			if(this.IsKeyboardFocusWithin)
			{
				if(!this.IsMenuModeActive)
					this.IsMenuModeActive = true;
				if(KeyboardNavigationInternals.IsKeyboardMostRecentInput())
					KeyboardNavigationInternals.EnableKeyboardCues(this, true);
			}
			else
			{
				KeyboardNavigationInternals.EnableKeyboardCues(this, false);
				if(this.IsMenuModeActive)
					this.IsMenuModeActive = false;
				else if(this.OpenedMenuItem != null)
					this.OpenedMenuItem = null;
			}
		}

		private static void OnIsSelectedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
		{
			var menuItem = e.OriginalSource as MenuItem;
			if(menuItem != null)
			{
				var menu = (MenuBase)sender;
				if(e.NewValue)
				{
					if(menu.OpenedMenuItem != menuItem && menuItem.OwnerMenu == menu)
					{
						var wasOpen = false;
						if(menu.OpenedMenuItem != null)
						{
							wasOpen = menu.OpenedMenuItem.IsSubmenuOpen;
							menu.OpenedMenuItem.IsSubmenuOpen = false;
						}
						menu.OpenedMenuItem = menuItem;
						if(menu.OpenedMenuItem != null && wasOpen)
						{
							var role = menu.OpenedMenuItem.Role;
							if((role == MenuItemRole.SubmenuHeader || role == MenuItemRole.TopLevelHeader) &&
								menu.OpenedMenuItem.IsSubmenuOpen != wasOpen)
								menu.OpenedMenuItem.IsSubmenuOpen = wasOpen;
						}
					}
				}
				else if(menu.OpenedMenuItem == menuItem)
					menu.OpenedMenuItem = null;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Gets or sets the opened menu item in this menu. The setter selects the
		/// specified menu item and deselects the previously opened menu item, keeping
		/// keyboard focus on the newly opened item if the previous one had it.
		/// </summary>
		internal MenuItem OpenedMenuItem
		{
			get
			{
				return _OpenedMenuItem;
			}

			set
			{
				var has_focus = false;
				if(_OpenedMenuItem != null)
				{
					has_focus = _OpenedMenuItem.IsKeyboardFocused;
					_OpenedMenuItem.IsSelected = false;
				}
				_OpenedMenuItem = value;
				if(_OpenedMenuItem != null)
				{
					_OpenedMenuItem.IsSelected = true;
					if(has_focus)
						_OpenedMenuItem.Focus();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the menu is in menu mode.
		/// With clearing this property, the menu will hide focus rectangle,
		/// and close the opened menu item.
		/// </summary>
		internal bool IsMenuModeActive
		{
			get
			{
				return _eHasCapture;
			}

			set
			{
				if(_eHasCapture != value)
				{
					_eHasCapture = value;
					if(value)
						_eMenuBase.Open();
					else
					{
						_eMenuBase.Close();
						if(OpenedMenuItem != null)
						{
							OpenedMenuItem.IsSubmenuOpen = false;
							OpenedMenuItem = null;
						}
						_HideKeyboardFocus();
					}
				}
			}
		}

		/// <inheritdoc />
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch(e.Key)
			{
			case Key.Escape://close the submenu
				if(OpenedMenuItem != null)
				{
					if(OpenedMenuItem.IsSubmenuOpen)
					{
						OpenedMenuItem.IsSubmenuOpen = false;
						e.Handled = true;
						return;
					}
				}

				ExitMenuMode();
				e.Handled = true;
				break;

			case Key.System:

				var system_Key = e.SystemKey;
				if(system_Key == Key.LeftAlt ||
					system_Key == Key.RightAlt ||
					system_Key == Key.F10)
				{
					ExitMenuMode();
					e.Handled = true;
				}
				break;
			}
		}

		private static void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
		{
			var mb = (MenuBase)sender;
			mb.HandleMouseButton(e);
		}

		private static void OnMouseDownUpHandler(object sender, MouseButtonEventArgs e)
		{
			var mb = (MenuBase)sender;
			mb.HandleMouseButton(e);
		}

		/// <inheritdoc />
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if(OpenedMenuItem != null)
			{
				if(!OpenedMenuItem.IsKeyboardFocused)
				{
					if(!OpenedMenuItem.IsSubmenuOpen)
						OpenedMenuItem = null;
				}
			}
		}

		private static void OnMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
		{
			if(e.ChangedButton == MouseButton.Left)
				e.Handled = true;
		}

		private void _HideKeyboardFocus()
		{
			if(IsKeyboardFocusWithin)
				Keyboard.Focus(null);
			var parent = this.Parent;
			if(parent != null)
			{
				var scope = FocusManager.GetFocusScope(parent);
				if(scope != null)
				{
					var ele = FocusManager.GetFocusedElement(scope);
					if(_IsInMenu(ele))
						FocusManager.SetFocusedElement(scope, null);
				}
			}
		}

		static MenuBase()
		{
			IsSelectedChangedEvent = EventManager.RegisterRoutedEvent("IsSelectedChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(MenuBase));

			TopLevelHeaderTemplateProperty = DependencyProperty.Register(
				"TopLevelHeaderTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			TopLevelItemTemplateProperty = DependencyProperty.Register(
				"TopLevelItemTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			SubmenuHeaderTemplateProperty = DependencyProperty.Register(
				"SubmenuHeaderTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			SubmenuItemTemplateProperty = DependencyProperty.Register(
				"SubmenuItemTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			SubmenuTemplateProperty = DependencyProperty.Register(
				"SubmenuTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			SubmenuColumnTemplateProperty = DependencyProperty.Register(
				"SubmenuColumnTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			SubmenuColumnDividerTemplateProperty = DependencyProperty.Register(
				"SubmenuColumnDividerTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			SeparatorTemplateProperty = DependencyProperty.Register(
				"SeparatorTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			SubMenuIndicatorTemplateProperty = DependencyProperty.Register(
				"SubMenuIndicatorTemplate",
				typeof(DataTemplate),
				typeof(MenuBase)
				);

			OrientationProperty = DependencyProperty.Register(
				"Orientation",
				typeof(System.Windows.Controls.Orientation),
				typeof(MenuBase)
				);

			ExpandEffectProperty = DependencyProperty.Register(
				"ExpandEffect",
				typeof(Effect),
				typeof(MenuBase),
				new FrameworkPropertyMetadata(AutomationNotifier.Freeze(LorlaNor.Effect.DefaultDropDownEffect))
				);

			CollapseEffectProperty = DependencyProperty.Register(
				"CollapseEffect",
				typeof(Effect),
				typeof(MenuBase),
				new FrameworkPropertyMetadata(AutomationNotifier.Freeze(LorlaNor.Effect.DefaultDropDownEffect))
				);

			ExpandDelayProperty = DependencyProperty.Register(
				"ExpandDelay",
				typeof(int),
				typeof(MenuBase),
				new FrameworkPropertyMetadata(0)
				);

			CollapseDelayProperty = DependencyProperty.Register(
				"CollapseDelay",
				typeof(int),
				typeof(MenuBase),
				new FrameworkPropertyMetadata(300)
				);

			TopLevelItemExpandOnClickProperty = DependencyProperty.Register(
				"TopLevelItemExpandOnClick",
				typeof(bool),
				typeof(MenuBase),
				new FrameworkPropertyMetadata(true)
				);

			SubItemExpandOnClickProperty = DependencyProperty.Register(
				"SubItemExpandOnClick",
				typeof(bool),
				typeof(MenuBase),
				new FrameworkPropertyMetadata(false)
				);

			EventManager.RegisterClassHandler(typeof(MenuBase),
				MouseDownEvent, new MouseButtonEventHandler(OnMouseDownHandler));

			EventManager.RegisterClassHandler(typeof(MenuBase),
				MouseUpEvent, new MouseButtonEventHandler(OnMouseDownUpHandler));

			EventManager.RegisterClassHandler(typeof(MenuBase),
				IsSelectedChangedEvent, new RoutedPropertyChangedEventHandler<bool>(OnIsSelectedChanged));

			EventManager.RegisterClassHandler(typeof(MenuBase),
				Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDownHandler));

			EventManager.RegisterClassHandler(typeof(MenuBase),
				Mouse.MouseUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonDownHandler));

			FocusManager.IsFocusScopeProperty.OverrideMetadata(
				typeof(MenuBase), new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));

			InputMethod.IsInputMethodSuspendedProperty.OverrideMetadata(
				typeof(MenuBase), new FrameworkPropertyMetadata(BoxedBooleans.TrueValue, FrameworkPropertyMetadataOptions.Inherits));
		}

		/// <summary>
		/// Construct a MenuBase element.
		/// </summary>
		protected MenuBase()
		{
			_eMenuBase = new PopupDismissTracker(this);
		}

		void IElementProvider.Reset()
		{
			this.IsMenuModeActive = false;
		}

		bool IElementProvider.IsPrepared()
		{
			return false;
		}

		UIElement IElementProvider.GetVisual()
		{
			return this;
		}
	}
}
