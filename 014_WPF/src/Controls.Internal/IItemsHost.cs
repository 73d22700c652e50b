/*
 * Exposes an items control, its parent items control and its container, and whether dragging is
 * active or dropping allowed. It also gives the rearrange routed event, whether rearranging is
 * enabled, and a refresh.
 */
namespace Controls.Internal {
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=false)]
    internal interface IItemsHost {
        ItemsControl GetItemsControl();
        ItemsControl GetParentItemsControl();
        FrameworkElement GetContainer();
        bool IsDragActive();
        bool IsDropAllowed();
        RoutedEvent RearrangeEvent();
        bool IsRearrangeEnabled();
        void Refresh();
    }
}
