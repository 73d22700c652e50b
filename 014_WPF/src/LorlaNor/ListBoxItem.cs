using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Reflection;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// Represents a selectable item in a ListBox.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true,ApplyToMembers=false, Feature="rename")]
    [DefaultEvent("Selected")]
    public class ListBoxItem : 
        System.Windows.Controls.ContentControl,
        IThemedControl,
        IItemsHost
    {
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        internal bool ShowCheckBox
        {
            get { return (bool)GetValue(ShowCheckBoxProperty); }
            set { SetValue(ShowCheckBoxProperty, value); }
        }
        ItemDragSource dragger;
        System.Windows.Threading.DispatcherOperation dragPreviewDelayTimer;
        /// <summary>
        /// Identifies the AllowDragItem dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowDragItemProperty;
        /// <summary>
        /// Identifies the AllowDragCopy dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowDragCopyProperty;
        /// <summary>
        /// Whether the current item can be dragged.
        /// </summary>
        public bool AllowDragItem
        {
            get { return (bool)GetValue(AllowDragItemProperty); }
            set { SetValue(AllowDragItemProperty, value); }
        }
        /// <summary>
        /// Whether copy instead of moving should be performed when a item is dragged out.
        /// </summary>
        public bool AllowDragCopy
        {
            get { return (bool)GetValue(AllowDragCopyProperty); }
            set { SetValue(AllowDragCopyProperty, value); }
        }
        /// <summary>
        /// Initializes a new instance of the ListBoxItem class.
        /// </summary>
        public ListBoxItem()
            : base()
        {
            dragger = new ItemDragSource(this);
        }
        /// <summary>
        /// Occurred when the element is being initialized.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }
        /// <summary>
        /// Invoked when the value for the System.Windows.Controls.Control.Template property changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (ListBox != null)
            {
                BindingHelper.BindTwoWay(ListBox, ListBox.ShowCheckBoxesProperty, this, ShowCheckBoxProperty);
            }
            var toBeMoved = GetTemplateChild("Bd") as FrameworkElement;
            var draggable = GetTemplateChild("CP_Default") as FrameworkElement;
            dragger.Attach(draggable, toBeMoved);
        }
        /// <summary>
        /// Occurs when the System.Windows.Controls.Primitives.Selector.IsSelected property becomes true.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "rename")]
        public event RoutedEventHandler Selected
        {
            add
            {
                AddHandler(SelectedEvent, value);
            }
            remove
            {
                RemoveHandler(SelectedEvent, value);
            }
        }
        /// <summary>
        /// Occurs when the System.Windows.Controls.Primitives.Selector.IsSelected property becomes false.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "rename")]
        public event RoutedEventHandler Unselected
        {
            add
            {
                AddHandler(UnselectedEvent, value);
            }
            remove
            {
                RemoveHandler(UnselectedEvent, value);
            }
        }
        /// <summary>
        /// Identifies the IsSelected dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty IsSelectedProperty = System.Windows.Controls.Primitives.Selector.IsSelectedProperty.AddOwner(
            typeof(ListBoxItem),
            new FrameworkPropertyMetadata(BoxedBooleans.FalseValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnIsSelectedChanged));

        static ListBoxItem()
        {
            SelectedEvent = System.Windows.Controls.Primitives.Selector.SelectedEvent.AddOwner(typeof(ListBoxItem));
            UnselectedEvent = System.Windows.Controls.Primitives.Selector.UnselectedEvent.AddOwner(typeof(ListBoxItem));
            ShowCheckBoxProperty = DependencyProperty.Register("ShowCheckBox", typeof(bool), typeof(ListBoxItem), new FrameworkPropertyMetadata(false));
            AllowDragItemProperty = ListBox.AllowDragItemProperty.AddOwner(typeof (ListBoxItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e)
                {
                    ListBoxItem item = (ListBoxItem)obj;
                    if((bool)e.NewValue)
                    {
                        item.dragger.Activate();
                    }
                    else
                    {
                        item.dragger.Detach();
                    }
                }));
            AllowDragCopyProperty = ListBox.AllowDragCopyProperty.AddOwner(
                typeof(ListBoxItem),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.Inherits));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ListBoxItem), new FrameworkPropertyMetadata(typeof(ListBoxItem)));
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(ListBoxItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(ListBoxItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        internal LorlaNor.Primitives.Selector OwnerSelector
        {
            get
            {
                return ItemsControl.ItemsControlFromItemContainer(this) as LorlaNor.Primitives.Selector;
            }
        }
        ItemsControl IItemsHost.GetItemsControl()
        {
            return this.ListBox;
        }
        ItemsControl IItemsHost.GetParentItemsControl()
        {
            return this.ListBox;
        }
        RoutedEvent IItemsHost.RearrangeEvent()
        {
            return ListBox.ItemBeginDragEvent;
        }
        bool IItemsHost.IsDragActive()
        {
            return this.AllowDragCopy;
        }
        bool IItemsHost.IsDropAllowed()
        {
            return ListBox != null && ListBox.AllowDropItem;
        }
        bool IItemsHost.IsRearrangeEnabled()
        {
            return false;
        }
        void IItemsHost.Refresh()
        {
        }
        FrameworkElement IItemsHost.GetContainer()
        {
            return this;
        }

        void ReportSelected(bool selected, RoutedEventArgs e)
        {
            RaiseEvent(e);
        }
        void HandlePress(MouseButton button)
        {
            if (!SelectorInternals.IsUiSelectable(this))
            {
                return;
            }
            if (!Focus())
            {
                return;
            }
            ListBox listBox = ListBox;
            if (listBox != null)
            {
                listBox.HandleItemMouseDown(this, button);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the System.Windows.Controls.ListBoxItem
        /// is selected. This is a dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        [Bindable(true)]
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, BoxedBooleans.GetBoxed(value));
            }
        }
        /// <summary>
        /// Identifies the routed event for a System.Windows.Controls.ListBoxItem System.Windows.Controls.ListBoxItem.Selected
        /// event.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        public static readonly RoutedEvent SelectedEvent;
        /// <summary>
        /// Identifies the routed event for the System.Windows.Controls.ListBoxItem System.Windows.Controls.ListBoxItem.Unselected
        /// event.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        public static readonly RoutedEvent UnselectedEvent;
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        internal static DependencyProperty ShowCheckBoxProperty;

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBoxItem listBoxItem = (ListBoxItem)d;

            bool isSelected = (bool)e.NewValue;

            LorlaNor.Primitives.Selector parent = listBoxItem.OwnerSelector;
            if (parent != null)
            {
                SelectorInternals.RaiseSelectedChangedAutomation(parent, listBoxItem, isSelected);
            }
            if (isSelected)
            {
                listBoxItem.OnSelected(new RoutedEventArgs(System.Windows.Controls.Primitives.Selector.SelectedEvent, listBoxItem));
            }
            else
            {
                listBoxItem.OnUnselected(new RoutedEventArgs(System.Windows.Controls.Primitives.Selector.UnselectedEvent, listBoxItem));
            }
            if (listBoxItem.ListBox != null)
            {
                listBoxItem.ListBox.UpdateSelectAllState();
            }
        }
        /// <summary>
        /// Invoked when an unhandled MouseEnter attached event reaches an element in
        /// its route that is derived from this class. Implement this method to add class
        /// handling for this event.
        /// </summary>
        /// <param name="e">The MouseEventArgs that contains the event data.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (dragPreviewDelayTimer != null)
            {
                dragPreviewDelayTimer.Abort();
                dragPreviewDelayTimer = null;
            }
            if (IsMouseOver)
            {
                ListBox listBox = ListBox;
                if (listBox != null)
                {
                    if (Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        listBox.HandleItemMouseMove(this);
                    }
                }
            }
            base.OnMouseEnter(e);
        }
        /// <summary>
        /// Called before the MouseLeave event occurs.
        /// </summary>
        /// <param name="e">The event data for the System.Windows.Input.Mouse.MouseLeave event.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (dragPreviewDelayTimer != null)
            {
                dragPreviewDelayTimer.Abort();
                dragPreviewDelayTimer = null;
            }
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// Invoked when an unhandled MouseLeftButtonDown attached event reaches an element
        /// in its route that is derived from this class. Implements System.Windows.UIElement.OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs).
        /// </summary>
        /// <param name="e">The MouseButtonEventArgs that contains the event data. The event data reports
        /// that the left mouse button was pressed.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                HandlePress(MouseButton.Left);
            }
            base.OnMouseLeftButtonDown(e);
        }
        /// <summary>
        /// Invoked when an unhandled MouseRightButtonDown attached event reaches an element
        /// in its route that is derived from this class. Implements System.Windows.UIElement.OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs).
        /// </summary>
        /// <param name="e">The MouseButtonEventArgs that contains the event data. The event data reports
        /// that the right mouse button was pressed.</param>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                HandlePress(MouseButton.Right);
            }
            base.OnMouseRightButtonDown(e);
        }
        /// <summary>
        /// When overridden in a derived class, is invoked whenever the System.Windows.Controls.ListBoxItem.IsSelected
        /// property is set to true.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnSelected(RoutedEventArgs e)
        {
            ReportSelected(true, e);
        }
        /// <summary>
        /// When overridden in a derived class, is invoked whenever the System.Windows.Controls.ListBoxItem.IsSelected
        /// property is set to false.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnUnselected(RoutedEventArgs e)
        {
            ReportSelected(false, e);
        }
        /// <summary>
        /// Invoked just before the ListBoxItem.VisualParent property changes value.
        /// </summary>
        /// <param name="oldParent">The previous visual parent.</param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            ItemsControl owner = null;
            if (VisualTreeHelper.GetParent(this) == null)
            {
                if (this.IsKeyboardFocusWithin)
                {
                    owner = ItemsControl.GetItemsOwner(oldParent);
                }
            }
            else
            {
                LorlaNor.Primitives.Selector selector = OwnerSelector;
                if (selector != null)
                {
                    if (selector.ItemContainerGenerator != null)
                    {
                        if (!IsSelected)
                        {
                            object myItem = selector.ItemContainerGenerator.ItemFromContainer(this);
                            if (myItem != null)
                            {
                                if (SelectorInternals.ContainsSelectedItem(selector, myItem))
                                {
                                    IsSelected = true;
                                }
                            }
                        } 
                    }
                }
            }
            base.OnVisualParentChanged(oldParent);
            if(owner != null)
            {
                owner.Focus();
            }
        }
        private ListBox ListBox
        {
            get
            {
                return OwnerSelector as ListBox;
            }
        }
    }
}
