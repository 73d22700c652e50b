/*
 * A drag-and-drop contract. It supplies the routed events for drag-over and drop and the brush for
 * the drop indicator. It also holds the handler for each event and a way to clear the drag state.
 */
namespace Controls.Internal {
    using LorlaNor;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=false)]
    internal interface IItemDragDropHandler {
        RoutedEvent DragOverEvent();
        RoutedEvent DropEvent();
        Brush GetDropIndicatorBrush();
        void OnItemDragOver(ItemDragOverEventArgs e);
        void OnItemDrop(ItemDropEventArgs e);
        void ClearDragState();
    }
}
