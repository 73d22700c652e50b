using System.Windows;
using System.Windows.Controls;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// A tree item that takes part in item drag and drop: a drop on its top or bottom edge lands
    /// beside it, in its parent item.
    /// </summary>
    public class TreeViewItem : System.Windows.Controls.TreeViewItem, IItemsHost
    {
        internal bool GetParentItem(bool prev, out object item, out UIElement container)
        {
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(this);
            container = parent as System.Windows.Controls.TreeViewItem;
            ItemsControl grandParent = container != null ? ItemsControl.ItemsControlFromItemContainer(container) : null;
            item = grandParent != null ? grandParent.ItemContainerGenerator.ItemFromContainer(container) : null;
            return container != null;
        }

        ItemsControl IItemsHost.GetItemsControl() { return this; }
        ItemsControl IItemsHost.GetParentItemsControl() { return ItemsControl.ItemsControlFromItemContainer(this); }
        FrameworkElement IItemsHost.GetContainer() { return this; }
        bool IItemsHost.IsDragActive() { return AllowDrop; }
        bool IItemsHost.IsDropAllowed() { return AllowDrop; }
        RoutedEvent IItemsHost.RearrangeEvent() { return null; }
        bool IItemsHost.IsRearrangeEnabled() { return false; }
        void IItemsHost.Refresh() { }
    }
}
