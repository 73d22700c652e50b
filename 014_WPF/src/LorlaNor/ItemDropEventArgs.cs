/*
 * Carries the same data as the drag-over arguments, as a separate type for the drop event that
 * EventHandler_Drop raises when drop is true.
 */
using System.Reflection;
using System.Windows;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class ItemDropEventArgs : ItemDragOverEventArgs
    {
        internal ItemDropEventArgs(RoutedEvent routedEvent, object source, UIElement sourceContainer, object target1, UIElement targetContainer1, object target2, UIElement targetContainer2)
            : base(routedEvent, source, sourceContainer, target1, targetContainer1, target2, targetContainer2)
        {
        }
    }
}
