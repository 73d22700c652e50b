using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LorlaNor
{
    /// <summary>
    /// A tab of a LorlaNor <see cref="TabControl"/>: a header (with an optional close button,
    /// template part PART_CloseButton) and the content shown while the tab is selected.
    /// </summary>
    [TemplatePart(Name = CloseButtonPartName, Type = typeof(BareButton))]
    public class TabItem : HeaderedContentControl
    {
        const string CloseButtonPartName = "PART_CloseButton";

        public static readonly DependencyProperty IsSelectedProperty = Selector.IsSelectedProperty.AddOwner(typeof(TabItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                (d, e) => ((TabItem)d).OnIsSelectedChanged((bool)e.NewValue)));

        public static readonly DependencyProperty TabStripPlacementProperty = DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(TabItem),
            new FrameworkPropertyMetadata(Dock.Top, null, (d, value) =>
            {
                TabControl owner = ItemsControl.ItemsControlFromItemContainer(d) as TabControl;
                return owner != null ? owner.TabStripPlacement : value;
            }));

        BareButton closeButton;

        static TabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabItem), new FrameworkPropertyMetadata(typeof(TabItem)));
        }

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        /// <summary>Gets the placement of the tab strip of the owning TabControl.</summary>
        public Dock TabStripPlacement { get { return (Dock)GetValue(TabStripPlacementProperty); } }

        /// <summary>The entry of this tab in the TabControl's drop-down list of tabs.</summary>
        internal MenuItem HeaderContentControl { get; set; }

        void OnIsSelectedChanged(bool isSelected)
        {
            // The owning Selector updates its selection from these events.
            RaiseEvent(new RoutedEventArgs(isSelected ? Selector.SelectedEvent : Selector.UnselectedEvent, this));
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsFocusable() || !IsKeyboardFocusWithin)
                IsSelected = true;
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>Moves keyboard focus to the tab and selects it; returns whether it took focus.</summary>
        internal bool IsFocusable()
        {
            bool focused = Focus();
            if (focused)
                IsSelected = true;
            return focused;
        }

        /// <summary>Resets the tab after its data item was removed from the TabControl's items source.</summary>
        internal void RemoveAction()
        {
            ClearValue(IsSelectedProperty);
            HeaderContentControl = null;
        }

        public override void OnApplyTemplate()
        {
            if (closeButton != null)
                closeButton.Click -= OnCloseButtonClick;
            base.OnApplyTemplate();
            closeButton = GetTemplateChild(CloseButtonPartName) as BareButton;
            if (closeButton != null)
                closeButton.Click += OnCloseButtonClick;
        }

        void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            TabControl owner = ItemsControl.ItemsControlFromItemContainer(this) as TabControl;
            if (owner != null)
                owner.OnCloseTabButtonClick(sender, e);
        }
    }

    /// <summary>Data of the TabControl events about one tab.</summary>
    public class TabItemEventArgs : RoutedEventArgs
    {
        public TabItemEventArgs(TabItem item)
        {
            Item = item;
        }

        /// <summary>Gets the tab the event is about.</summary>
        public TabItem Item { get; private set; }
    }
}
