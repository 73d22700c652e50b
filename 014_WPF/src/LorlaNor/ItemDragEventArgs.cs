/*
 * Routed event data for a drag that is starting or running, carrying the dragged item and its
 * container. Handlers set Canceled to stop the drag before it starts or to refuse the current
 * target.
 */
using System.Reflection;
using System.Windows;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class ItemDragEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Only code in this assembly creates it, and the routed event passed in decides which
        /// event it is raised as.
        /// </summary>
        internal ItemDragEventArgs(RoutedEvent routedEvent, object sourceItem, UIElement sourceItemContainer)
            : base(routedEvent)
        {
            _SourceItem = sourceItem;
            _SourceItemContainer = sourceItemContainer;
        }

        private object _SourceItem;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public object SourceItem
        {
            get { return _SourceItem; }
        }

        private UIElement _SourceItemContainer;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public UIElement SourceItemContainer
        {
            get { return _SourceItemContainer; }
        }

        private bool _Cancel;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool Canceled
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }
    }
}
