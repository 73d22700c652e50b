/*
 * Adds up to two target items and their containers to the drag data, for drag-over events and,
 * through ItemDropEventArgs, drop events. The first target is the item under the pointer. The
 * second is set only when the pointer is near the top or bottom edge of that item and stays null
 * otherwise.
 */
using System.Reflection;
using System.Windows;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class ItemDragOverEventArgs : ItemDragEventArgs
    {
        /// <summary>
        /// Source values go to the base class, and the targets are stored as given, nulls included.
        /// </summary>
        internal ItemDragOverEventArgs(RoutedEvent routedEvent, object source, UIElement sourceContainer, object target1, UIElement targetContainer1, object target2, UIElement targetContainer2)
            : base(routedEvent, source, sourceContainer)
        {
            _TargetItem1 = target1;
            _TargetItemContainer1 = targetContainer1;
            _TargetItem2 = target2;
            _TargetItemContainer2 = targetContainer2;
        }

        private object _TargetItem1;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public object TargetItem1
        {
            get { return _TargetItem1; }
        }

        private UIElement _TargetItemContainer1;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public UIElement TargetItemContainer1
        {
            get { return _TargetItemContainer1; }
        }

        private object _TargetItem2;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public object TargetItem2
        {
            get { return _TargetItem2; }
        }

        private UIElement _TargetItemContainer2;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public UIElement TargetItemContainer2
        {
            get { return _TargetItemContainer2; }
        }
    }
}
