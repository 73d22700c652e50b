using System.Windows;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// A document or tool window of a <see cref="DockContainer"/>: a header (its tab and title) and
    /// content, shown by the <see cref="DockView"/> it belongs to.
    /// </summary>
    public class DockItem : HeaderedContentControl
    {
        public static readonly DependencyProperty ItemIdProperty = DependencyProperty.Register("ItemId", typeof(string), typeof(DockItem), new FrameworkPropertyMetadata(null));

        /// <summary>Gets or sets the id that layouts (SaveLayout/LoadLayout) and ActivateItem use.</summary>
        public string ItemId { get { return (string)GetValue(ItemIdProperty); } set { SetValue(ItemIdProperty, value); } }

        /// <summary>Gets the view the item belongs to (also while that view floats or is auto hidden).</summary>
        public DockView DockView { get; internal set; }

        /// <summary>Shows and selects the item and makes its view the active view.</summary>
        public void Activate()
        {
            DockView view = DockView;
            if (view == null)
                return;
            view.ShowItem(this);
            if (view.Container != null && view.State == DockViewState.Docked)
                view.Container.ActiveView = view;
            Focus();
        }
    }

    /// <summary>Data of the events about one dock item.</summary>
    public class DockItemEventArgs : RoutedEventArgs
    {
        public DockItemEventArgs(RoutedEvent routedEvent, DockItem item) : base(routedEvent)
        {
            Item = item;
        }

        public DockItem Item { get; private set; }
    }

    /// <summary>Data of the event raised before a dock item closes; set Cancel to keep it open.</summary>
    public class DockItemClosingEventArgs : DockItemEventArgs
    {
        public DockItemClosingEventArgs(RoutedEvent routedEvent, DockItem item) : base(routedEvent, item) { }

        public bool Cancel { get; set; }
    }
}
