/*
 * Payload stored in the drag DataObject: the source items control, the dragged item and its
 * container.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Controls.Internal
{
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class ItemDragData
    {
        public ItemsControl SourceControl;
        public object SourceItem;
        public UIElement SourceItemContainer;
    }
}
