using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorlaNor
{
    /// <summary>
    /// An item of a LorlaNor <see cref="Menu"/>: a header that either raises <see cref="Click"/> or
    /// opens its submenu (its own items, shown by the template's pop-up bound to IsSubmenuOpen).
    /// </summary>
    public class MenuItem : HeaderedItemsControl
    {
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MenuItem));

        public static readonly DependencyProperty IsSubmenuOpenProperty = DependencyProperty.Register("IsSubmenuOpen", typeof(bool), typeof(MenuItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(MenuItem),
            new FrameworkPropertyMetadata(false, (d, e) => ((MenuItem)d).RaiseEvent(new RoutedPropertyChangedEventArgs<bool>((bool)e.OldValue, (bool)e.NewValue, MenuBase.IsSelectedChangedEvent))));

        static MenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuItem), new FrameworkPropertyMetadata(typeof(MenuItem)));
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public bool IsSubmenuOpen { get { return (bool)GetValue(IsSubmenuOpenProperty); } set { SetValue(IsSubmenuOpenProperty, value); } }

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        /// <summary>Gets whether the item stands for a separator line (its header is a Separator).</summary>
        public bool IsSeparator { get { return Header is Separator; } }

        /// <summary>Gets the item's role from its place in the menu and whether it has a submenu.</summary>
        public MenuItemRole Role
        {
            get
            {
                if (IsSeparator)
                    return MenuItemRole.Separator;
                bool topLevel = ItemsControl.ItemsControlFromItemContainer(this) is MenuBase;
                if (HasItems)
                    return topLevel ? MenuItemRole.TopLevelHeader : MenuItemRole.SubmenuHeader;
                return topLevel ? MenuItemRole.TopLevelItem : MenuItemRole.SubmenuItem;
            }
        }

        /// <summary>Gets the menu this item belongs to, through its parent items.</summary>
        internal MenuBase OwnerMenu
        {
            get
            {
                ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(this);
                while (parent is MenuItem)
                    parent = ItemsControl.ItemsControlFromItemContainer(parent);
                return parent as MenuBase;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (!IsSeparator)
                IsSelected = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsSeparator)
                return;
            if (HasItems)
                IsSubmenuOpen = !IsSubmenuOpen;
            else
                OnClick();
            e.Handled = true;
        }

        /// <summary>Raises Click and closes the menu the item is in.</summary>
        protected virtual void OnClick()
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            MenuBase menu = OwnerMenu;
            if (menu != null)
            {
                if (menu.OpenedMenuItem != null)
                    menu.OpenedMenuItem.IsSubmenuOpen = false;
                menu.ExitMenuMode();
            }
        }
    }

    /// <summary>
    /// A menu bar: top-level menu items laid out in a row, each opening its submenu.
    /// </summary>
    public class Menu : MenuBase
    {
        static Menu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Menu), new FrameworkPropertyMetadata(typeof(Menu)));
        }
    }
}
