/*
 * Implements a tab control on top of the LorlaNor Selector. Each item is shown in a TabItem
 * container, and the selected tab's content, template, template selector and string format are
 * copied into read-only SelectedContent* properties for the template's PART_SelectedContentHost
 * presenter. An optional PART_ItemsContainer menu mirrors the tabs with one MenuItem per TabItem:
 * the header is bound two-way and the Tag points back to the tab. CreateItemsContainer adds these
 * entries and UpdateItemsContainer detaches them, while OnItemsChanged, OnApplyTemplate and the
 * generator's StatusChanged handler keep the menu matched to the items. New tabs come from
 * NewTabItemCommand, and closing goes through a cancellable PreviewItemClose before removal and
 * ItemClose after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LorlaNor.Automation.Peers;
using LorlaNor.Primitives;

using Controls.Internal;

namespace LorlaNor{
    /// <summary>
    /// Tab control whose containers are TabItem, with style properties for the close, new-tab,
    /// drop-down and scroll buttons that the template is expected to consume.
    /// </summary>
    [System.Reflection.Obfuscation(Feature="rename", Exclude=true, ApplyToMembers=false)]
    [TemplatePart(Name = "PART_SelectedContentHost", Type = typeof(ContentPresenter))]        
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TabItem))]   
    [StyleTypedProperty(Property = "CloseTabButtonStyle", StyleTargetType = typeof(BareButton))]
    [StyleTypedProperty(Property = "NewTabButtonStyle", StyleTargetType = typeof(BareButton))]
    [StyleTypedProperty(Property = "ItemsDropDownButtonStyle", StyleTargetType = typeof(DropDownButton))]
    [StyleTypedProperty(Property = "BottomRightScrollButtonStyle", StyleTargetType = typeof(LorlaNor.Primitives.RepeatButton))]
    [StyleTypedProperty(Property = "TopLeftScrollButtonStyle", StyleTargetType = typeof(LorlaNor.Primitives.RepeatButton))]
    public class TabControl : LorlaNor.Primitives.Selector, IThemedControl{
        /// <summary>
        /// Registers every dependency property, routed event and the command in one place, so all
        /// the static fields below are assigned before any instance exists; the property-changed
        /// and coercion delegates only run later, when all fields are already set.
        /// </summary>
        static TabControl() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabControl), new FrameworkPropertyMetadata(typeof(TabControl)));
            // The control itself is not a Tab stop, so keyboard Tab focus lands on the tab items
            // rather than on the TabControl.
            IsTabStopProperty.OverrideMetadata(typeof(TabControl), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));

            // Contained directional navigation keeps arrow-key focus moves cycling inside the
            // control instead of leaving it at the first or last tab.
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(TabControl), new FrameworkPropertyMetadata(KeyboardNavigationMode.Contained));

            DropDownMenuModeProperty = DependencyProperty.Register("DropDownMenuMode", typeof(DropDownMenuMode), typeof(TabControl), new FrameworkPropertyMetadata(DropDownMenuMode.Auto));
            
            HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(TabControl), new FrameworkPropertyMetadata(null));                        
            HeaderElementPropertyKey = DependencyProperty.RegisterReadOnly("HeaderElement", typeof(UIElement), typeof(TabControl), new FrameworkPropertyMetadata(null));
            HeaderElementProperty = HeaderElementPropertyKey.DependencyProperty;  
            AutoRotateProperty = DependencyProperty.Register("AutoRotate", typeof(bool), typeof(TabControl), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
            TopLeftScrollButtonStyleProperty = DependencyProperty.Register("TopLeftScrollButtonStyle", typeof(Style), typeof(TabControl), new FrameworkPropertyMetadata(null));
            BottomRightScrollButtonStyleProperty = DependencyProperty.Register("BottomRightScrollButtonStyle", typeof(Style), typeof(TabControl), new FrameworkPropertyMetadata(null));
            CornerRadiusProperty = Border.CornerRadiusProperty.AddOwner(typeof(TabControl));
            HeaderPaddingProperty = DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(TabControl), new FrameworkPropertyMetadata(new Thickness()));
            
            PreviewItemCloseEvent = EventManager.RegisterRoutedEvent("PreviewItemClose", RoutingStrategy.Tunnel, typeof(TabItemCloseEventHandler), typeof(TabControl));
            ItemCloseEvent = EventManager.RegisterRoutedEvent("ItemClose", RoutingStrategy.Bubble, typeof(TabItemCloseEventHandler), typeof(TabControl));
            NewItemAddedEvent = EventManager.RegisterRoutedEvent("NewItemAdded", RoutingStrategy.Bubble, typeof(TabItemEventHandler), typeof(TabControl));
            NewItemRequestedEvent = EventManager.RegisterRoutedEvent("NewItemRequested", RoutingStrategy.Bubble, typeof(NewItemRequestedEventHandler), typeof(TabControl));                                                                                                                                         
            NewTabItemCommand = new RoutedUICommand("NewTabItem", "NewTabItemCommand", typeof(TabControl));                                                
            ItemsDropDownButtonStyleProperty = DependencyProperty.Register("ItemsDropDownButtonStyle", typeof(Style), typeof(TabControl), new FrameworkPropertyMetadata(null));
            
            ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(TabControl), new FrameworkPropertyMetadata(null));                        
            // Changing FixedContentTemplate re-runs CoerceSelectedContent on all four
            // selected-content properties, so they switch to null when a fixed template is set and
            // return to their stored values when it is cleared.
            FixedContentTemplateProperty = DependencyProperty.Register("FixedContentTemplate", typeof(DataTemplate), typeof(TabControl), new FrameworkPropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                d.CoerceValue(SelectedContentProperty);
                d.CoerceValue(SelectedContentStringFormatProperty);
                d.CoerceValue(SelectedContentTemplateProperty);
                d.CoerceValue(SelectedContentTemplateSelectorProperty);                                
            }));
            ContentTemplateSelectorProperty = DependencyProperty.Register("ContentTemplateSelector", typeof(DataTemplateSelector), typeof(TabControl), new FrameworkPropertyMetadata(null));
            // The four read-only SelectedContent* properties share one coercion callback, so a
            // fixed template suppresses content, string format, template and selector together.
            SelectedContentPropertyKey = DependencyProperty.RegisterReadOnly("SelectedContent", typeof(object), typeof(TabControl), new FrameworkPropertyMetadata(null, null, CoerceSelectedContent));
            SelectedContentProperty = SelectedContentPropertyKey.DependencyProperty;
            ContentStringFormatProperty = DependencyProperty.Register("ContentStringFormat", typeof(string), typeof(TabControl), new FrameworkPropertyMetadata(null));
            SelectedContentStringFormatPropertyKey = DependencyProperty.RegisterReadOnly("SelectedContentStringFormat", typeof(string), typeof(TabControl), new FrameworkPropertyMetadata(null, null, CoerceSelectedContent));
            SelectedContentStringFormatProperty = SelectedContentStringFormatPropertyKey.DependencyProperty;

            SelectedContentTemplatePropertyKey = DependencyProperty.RegisterReadOnly("SelectedContentTemplate", typeof(DataTemplate), typeof(TabControl), new FrameworkPropertyMetadata(null, null, CoerceSelectedContent));
            SelectedContentTemplateProperty = SelectedContentTemplatePropertyKey.DependencyProperty;
            SelectedContentTemplateSelectorPropertyKey = DependencyProperty.RegisterReadOnly("SelectedContentTemplateSelector", typeof(DataTemplateSelector), typeof(TabControl), new FrameworkPropertyMetadata(null, null, CoerceSelectedContent));
            SelectedContentTemplateSelectorProperty = SelectedContentTemplateSelectorPropertyKey.DependencyProperty;
            // A placement change is pushed to every generated TabItem by re-coercing its own
            // TabStripPlacement; values rejected by DockHelper.IsValidDock make the setter throw.
            TabStripPlacementProperty = DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(TabControl), new FrameworkPropertyMetadata(Dock.Top, OnTabStripPlacementPropertyChanged), new ValidateValueCallback(DockHelper.IsValidDock));
            // Defaults to Wrap; the validation callback only admits Wrap, Shrink, Scroll and Clip,
            // so any other cast integer is rejected when set.
            TabItemOverflowStrategyProperty = DependencyProperty.Register("TabItemOverflowStrategy", typeof(TabItemOverflowStrategy), typeof(TabControl), new FrameworkPropertyMetadata(TabItemOverflowStrategy.Wrap, OnTabItemOverflowStrategyChanged), IsTabItemOverflowStrategyValid);
            ShowNewTabButtonProperty = DependencyProperty.Register("ShowNewTabButton", typeof(bool), typeof(TabControl), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
            NewTabButtonStyleProperty = DependencyProperty.Register("NewTabButtonStyle", typeof(Style), typeof(TabControl), new FrameworkPropertyMetadata(null));

            ShowCloseTabButtonProperty = DependencyProperty.Register("ShowCloseTabButton", typeof(bool), typeof(TabControl), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
            CloseTabButtonStyleProperty = DependencyProperty.Register("CloseTabButtonStyle", typeof(Style), typeof(TabControl), new FrameworkPropertyMetadata(null));
            // Negative depths are clamped, for example -5.0 is stored as 0.0 while 3.5 passes
            // through unchanged.
            OverlapDepthProperty = DependencyProperty.Register("OverlapDepth", typeof(double), typeof(TabControl), new FrameworkPropertyMetadata(0.0, null, delegate(DependencyObject d, object o) {
                if ((double)o < 0) {
                    return 0.0;
                }
                return o;
            }));


            // Executing NewTabItemCommand with a TabControl as the target creates and selects a
            // new tab through AddNewTab.
            CommandHelper.AddCommandHandler(typeof(TabControl), NewTabItemCommand, delegate(object sender, ExecutedRoutedEventArgs e) { ((TabControl)sender).AddNewTab(); });
        }
        /// <summary>
        /// Returns null instead of the stored value whenever FixedContentTemplate is non-null, so
        /// the fixed template takes over the content host; the stored value is kept and reappears
        /// on the next coercion after the fixed template is removed.
        /// </summary>
        private static object CoerceSelectedContent(DependencyObject d, object baseValue) {
            return ( ((TabControl)d).FixedContentTemplate != null) ? null : baseValue;
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public string ContentStringFormat
        {
            get
            {
                return (string)GetValue(ContentStringFormatProperty);
            }
            set
            {
                SetValue(ContentStringFormatProperty, value);
            }
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public DataTemplate ContentTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ContentTemplateProperty);
            }
            set
            {
                SetValue(ContentTemplateProperty, value);
            }
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public DataTemplateSelector ContentTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty);
            }
            set
            {
                SetValue(ContentTemplateSelectorProperty, value);
            }
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public DataTemplate FixedContentTemplate
        {
            get
            {
                return (DataTemplate)GetValue(FixedContentTemplateProperty);
            }
            set
            {
                SetValue(FixedContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Filled by UpdateSelectedContent from the selected tab's Content; only this assembly can
        /// write it through the private key, and it reads as null while FixedContentTemplate is
        /// set.
        /// </summary>
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedContent
        {
            get
            {
                return GetValue(SelectedContentProperty);
            }
            internal set
            {
                SetValue(SelectedContentPropertyKey, value);
            }
        }

        /// <summary>
        /// Comes either from the selected tab or from ContentStringFormat, chosen together with the
        /// template and selector in UpdateSelectedContent.
        /// </summary>
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public string SelectedContentStringFormat
        {
            get
            {
                return (string)GetValue(SelectedContentStringFormatProperty);
            }
            internal set
            {
                SetValue(SelectedContentStringFormatPropertyKey, value);
            }
        }


        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTemplate SelectedContentTemplate
        {
            get
            {
                return (DataTemplate)GetValue(SelectedContentTemplateProperty);
            }
            internal set
            {
                SetValue(SelectedContentTemplatePropertyKey, value);
            }
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTemplateSelector SelectedContentTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(SelectedContentTemplateSelectorProperty);
            }
            internal set
            {
                SetValue(SelectedContentTemplateSelectorPropertyKey, value);
            }
        }


        /// <summary>
        /// Changing this re-coerces each generated tab's own TabStripPlacement, which AddNewTab and
        /// HandleItemContainerStatusChanged also do for newly created tabs.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Dock TabStripPlacement
        {
            get
            {
                return (Dock)GetValue(TabStripPlacementProperty);
            }
            set
            {
                SetValue(TabStripPlacementProperty, value);
            }
        }

        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public DataTemplate HeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(HeaderTemplateProperty);
            }
            set
            {
                SetValue(HeaderTemplateProperty, value);
            }
        }

        /// <summary>
        /// Set in OnApplyTemplate to the template child named HeaderBorder, or to null when the
        /// template has no such UIElement.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public UIElement HeaderElement
        {
            get
            {
                return (UIElement)GetValue(HeaderElementProperty);
            }
            private set
            {
                SetValue(HeaderElementPropertyKey, value);
            }
        }

        /// <summary>
        /// When the value moves away from Clip, every generated container is made Visible again;
        /// switching among the other strategies leaves container visibility as it is.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public TabItemOverflowStrategy TabItemOverflowStrategy
        {
            get
            {
                return (TabItemOverflowStrategy)GetValue(TabItemOverflowStrategyProperty);
            }
            set
            {
                SetValue(TabItemOverflowStrategyProperty, value);
            }
        }


        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public DropDownMenuMode DropDownMenuMode
        {
            get
            {
                return (DropDownMenuMode)GetValue(DropDownMenuModeProperty);
            }
            set
            {
                SetValue(DropDownMenuModeProperty, value);
            }
        }
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Style NewTabButtonStyle
        {
            get
            {
                return (Style)GetValue(NewTabButtonStyleProperty);
            }
            set
            {
                SetValue(NewTabButtonStyleProperty, value);
            }
        }
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public bool ShowNewTabButton
        {
            get
            {
                return (bool)GetValue(ShowNewTabButtonProperty);
            }
            set
            {
                SetValue(ShowNewTabButtonProperty, BoxedBooleans.GetBoxed(value));
            }
        }

        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public bool ShowCloseTabButton
        {
            get
            {
                return (bool)GetValue(ShowCloseTabButtonProperty);
            }
            set
            {
                SetValue(ShowCloseTabButtonProperty, BoxedBooleans.GetBoxed(value));
            }
        }
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Style CloseTabButtonStyle
        {
            get
            {
                return (Style)GetValue(CloseTabButtonStyleProperty);
            }
            set
            {
                SetValue(CloseTabButtonStyleProperty, value);
            }
        }
        /// <summary>
        /// Coerced to be at least zero, so readers can rely on a non-negative value.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public double OverlapDepth
        {
            get
            {
                return (double)GetValue(OverlapDepthProperty);
            }
            set
            {
                SetValue(OverlapDepthProperty, value);
            }
        }                       

        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Style TopLeftScrollButtonStyle
        {
            get
            {
                return (Style)GetValue(TopLeftScrollButtonStyleProperty);
            }
            set
            {
                SetValue(TopLeftScrollButtonStyleProperty, value);
            }
        }

        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Style BottomRightScrollButtonStyle
        {
            get
            {
                return (Style)GetValue(BottomRightScrollButtonStyleProperty);
            }
            set
            {
                SetValue(BottomRightScrollButtonStyleProperty, value);
            }
        }

        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Thickness HeaderPadding
        {
            get
            {
                return (Thickness)GetValue(HeaderPaddingProperty);
            }
            set
            {
                SetValue(HeaderPaddingProperty, value);
            }
        }

        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public bool AutoRotate
        {
            get
            {
                return (bool)GetValue(AutoRotateProperty);
            }
            set
            {
                SetValue(AutoRotateProperty, BoxedBooleans.GetBoxed(value));
            }
        }
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Style ItemsDropDownButtonStyle
        {
            get
            {
                return (Style)GetValue(ItemsDropDownButtonStyleProperty);
            }
            set
            {
                SetValue(ItemsDropDownButtonStyleProperty, value);
            }
        }                
        
        /// <summary>
        /// Raised by AddNewTab only when the control is not bound to an ItemsSource, after the new
        /// TabItem has been added to Items.
        /// </summary>
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public event TabItemEventHandler NewItemAdded
        {
            add
            {
                AddHandler(NewItemAddedEvent, value);
            }
            remove
            {
                RemoveHandler(NewItemAddedEvent, value);
            }
        }

        /// <summary>
        /// Raised by AddNewTab only when an ItemsSource is set; handlers add the data item to their
        /// source and report it through DataItem so the new tab can be selected.
        /// </summary>
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public event NewItemRequestedEventHandler NewItemRequested
        {
            add
            {
                AddHandler(NewItemRequestedEvent, value);
            }
            remove
            {
                RemoveHandler(NewItemRequestedEvent, value);
            }
        }

        /// <summary>
        /// Tunnels before a tab is removed; a handler that sets Canceled on the arguments keeps the
        /// tab open and ItemClose is not raised.
        /// </summary>
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public event TabItemCloseEventHandler PreviewItemClose
        {
            add
            {
                AddHandler(PreviewItemCloseEvent, value);
            }
            remove
            {
                RemoveHandler(PreviewItemCloseEvent, value);
            }
        }

        /// <summary>
        /// Bubbles after the tab has been removed, carrying the index the tab had before removal.
        /// </summary>
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public event TabItemCloseEventHandler ItemClose
        {
            add
            {
                AddHandler(ItemCloseEvent, value);
            }
            remove
            {
                RemoveHandler(ItemCloseEvent, value);
            }
        }

        /// <summary>
        /// Walks from startingIndex by increment, wrapping past either end, and returns the first
        /// generated container that is enabled and Visible; at most Items.Count candidates are
        /// tried, and a zero increment or no match gives null. Example: with 5 items, start -1 and
        /// increment 1 test index 0 first, while start 5 and increment -1 test index 4 first.
        /// </summary>
        private TabItem SearchForNextTabItem(int startingIndex, int increment) {
            if (increment == 0) {
                return null;
            }
            int index = startingIndex;
            for (int i = 0, loopCount = this.Items.Count; i < loopCount; i++) {
                index += increment;
                // Wrap-around: stepping past the last index continues at 0, stepping below 0
                // continues at the last index.
                if (index >= this.Items.Count) {
                    index = 0;
                }
                else if (index < 0) {
                    index = this.Items.Count - 1;
                }
                // Containers not generated yet (for example virtualized ones) come back null and
                // are skipped like disabled or hidden tabs.
                TabItem nextTab = this.ItemContainerGenerator.ContainerFromIndex(index) as TabItem;
                if (nextTab != null && nextTab.IsEnabled && nextTab.Visibility == Visibility.Visible) {
                    return nextTab;
                }
            }
            return null;
        }

        /// <summary>
        /// Together with IsItemItsOwnContainerOverride, TabItems placed directly in Items serve as
        /// their own containers, and any other item is wrapped in a new TabItem.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride() {
            return new TabItem();
        }

        /// <summary>
        /// Returns the selected item itself when it is a TabItem; otherwise it looks up the
        /// generated container at SelectedIndex, which is null when nothing is selected or the
        /// container does not exist yet.
        /// </summary>
        private TabItem GetSelectedTabItem() {
            object selectedItem = SelectedItem;
            if (selectedItem == null) {
                return null;
            }
            TabItem tabItem = selectedItem as TabItem;
            if (tabItem == null) {
                tabItem = this.ItemContainerGenerator.ContainerFromIndex(this.SelectedIndex) as TabItem;
            }
            return tabItem;
        }

        protected override bool IsItemItsOwnContainerOverride(object item) {
            return item is TabItem;
        }

        /// <summary>
        /// Refreshes the selected content, detaches every menu entry from the menu of the previous
        /// template, then looks up the new template parts; the new menu is filled later by
        /// HandleItemContainerStatusChanged or a Reset, which create entries for tabs that lack
        /// one.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            UpdateSelectedContent();
            if (m_itemsContainer != null) {
                // Iterates backwards because UpdateItemsContainer removes each entry from the same
                // Items collection being walked.
                for (int i = m_itemsContainer.Items.Count - 1; i >= 0; i--) {
                    TabItem tabItem = (m_itemsContainer.Items[i] as MenuItem).Tag as TabItem;
                    if (tabItem != null) {
                        UpdateItemsContainer(tabItem);
                    }
                }
            }
            // PART_ItemsContainer is optional, so m_itemsContainer stays null for templates
            // without it and all menu maintenance becomes a no-op.
            m_itemsContainer = ThemeHelper.FindOptionalElement<Menu>(this, "PART_ItemsContainer");
            // The drop-down target is closed by OnMenuItemClick after a tab is chosen from the
            // menu.
            m_dropDownTarget = this.GetTemplateChild("PART_DropDownTarget") as FrameworkElement;
            UIElement headerElement = this.GetTemplateChild("HeaderBorder") as UIElement;
            HeaderElement = headerElement;
        }

        protected override AutomationPeer OnCreateAutomationPeer() {
            return new LorlaNor.Automation.Peers.TabControlAutomationPeer(this);
        }

        /// <summary>
        /// Runs once containers exist: it selects the first item when nothing is selected,
        /// refreshes the selected content, and for each generated tab re-coerces its strip
        /// placement and creates a menu entry if none is tagged with it. AddNewTab calls it
        /// directly with null arguments to sync a just-added tab.
        /// </summary>
        void HandleItemContainerStatusChanged(object sender, EventArgs e) {
            if (this.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                // Guarantees a selection as soon as there are items, for example a freshly
                // populated control shows its first tab.
                if (this.HasItems && this.SelectedItemsInternal.Cast<object>().Count() == 0) {
                    this.SelectedIndex = 0;
                }
                UpdateSelectedContent();
                if (this.HasItems && m_itemsContainer != null) {
                    // Snapshot of the current entries; entries created inside the loop are not
                    // searched, which is fine because each tab is handled once.
                    List<MenuItem> menuItems = m_itemsContainer.Items.Cast<MenuItem>().ToList();
                    // Uses the ItemsSource count when bound, otherwise the Items count; indexes
                    // without a generated container are skipped.
                    int itemCount = (this.ItemsSource == null) ? this.Items.Count : this.ItemsSource.Cast<object>().Count();
                    for (int i = 0; i < itemCount; i++) {
                        TabItem tabItem = this.ItemContainerGenerator.ContainerFromIndex(i) as TabItem;
                        if (tabItem != null) {
                            tabItem.CoerceValue(TabItem.TabStripPlacementProperty);
                            // Matching is by reference on the Tag set in CreateItemsContainer, so
                            // a tab never gets two entries from this pass.
                            MenuItem me = menuItems.FirstOrDefault(item => item.Tag == tabItem);
                            if (me == null) {
                                CreateItemsContainer(tabItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the theme is registered before base initialization applies styles, then hooks
        /// the generator status changes that drive default selection and menu population.
        /// </summary>
        protected override void OnInitialized(EventArgs e) {
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
            updatingItemTabStripPlacement = false;
            ItemContainerGenerator.StatusChanged += HandleItemContainerStatusChanged;            
        }
        
        /// <summary>
        /// Keeps the selection and the tab menu consistent with collection changes: after removing
        /// the selected tab it selects a neighbour, then it adds, moves or drops menu entries
        /// according to the change.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Remove && this.SelectedIndex == -1) {
                // Starts one past the removed index because the search steps by -1 before testing.
                // Example: with five tabs, removing selected index 2 leaves four; start 3 tests
                // index 2 first, the tab that moved into the gap. Removing index 4 gives start 5 >
                // 4, reset to 0, which wraps to index 3, the new last tab.
                int nextSelectedTabIndex = e.OldStartingIndex + 1;
                if (nextSelectedTabIndex > this.Items.Count) {
                    nextSelectedTabIndex = 0;
                }
                TabItem nextTab = SearchForNextTabItem(nextSelectedTabIndex, -1);
                if (nextTab != null) {
                    nextTab.IsSelected = true;
                }
            }

            // Without a menu part there are no entries to maintain.
            if (m_itemsContainer == null) {
                return;
            }
            switch (e.Action) {
                case NotifyCollectionChangedAction.Remove:
                int removeIndex = 0;
                    // Removes the entries of removed TabItems; when the control is bound, OldItems
                    // hold data objects, so the cast gives null and UpdateItemsContainer returns
                    // without doing anything.
                    for (int removeRunningCount = e.OldItems.Count; removeIndex < removeRunningCount; removeIndex++) {    
                    UpdateItemsContainer(e.OldItems[removeIndex] as TabItem);
                    }
                    // For a bound control, entries are instead found by sweeping the menu for tabs
                    // the generator no longer maps to an index (IndexFromContainer below zero) and
                    // detaching them.
                    if (this.ItemsSource != null) {
                        for (int k = m_itemsContainer.Items.Count - 1; k >= 0; k--) {
                            MenuItem staleItem = m_itemsContainer.Items[k] as MenuItem;
                            TabItem staleTab = (staleItem == null) ? null : staleItem.Tag as TabItem;
                            if (staleTab != null && this.ItemContainerGenerator.IndexFromContainer(staleTab) < 0) {
                                UpdateItemsContainer(staleTab);
                            }
                        }
                    }
                    break;
                // On replacement the existing menu entry is handed from the old tab to the new
                // one: its Header binding is moved, its Tag retargeted and HeaderContentControl
                // transferred, so the menu keeps its position. Pairs where either side is not a
                // TabItem, or where the old tab has no entry, are left alone.
                case NotifyCollectionChangedAction.Replace:
                int j = 0;
                    for (int l = e.OldItems.Count; j < l; j++) {
                    TabItem item = e.OldItems[j] as TabItem;
                    TabItem item2 = e.NewItems[j] as TabItem;
                        if (item != null && item2 != null && item.HeaderContentControl != null) {
                        BindingOperations.ClearBinding(item.HeaderContentControl, HeaderedContentControl.HeaderProperty);
                        BindingHelper.BindTwoWay(item2, HeaderedContentControl.HeaderProperty, item.HeaderContentControl, HeaderedContentControl.HeaderProperty);
                            item.HeaderContentControl.Tag = item2;
                            item2.HeaderContentControl = item.HeaderContentControl;
                            item.HeaderContentControl = null;
                        }
                    }
                    break;
                // A reset drops every entry, backwards because removal shrinks the collection,
                // then creates one entry per generated container in item order.
                case NotifyCollectionChangedAction.Reset:
                {
                    for (int k = m_itemsContainer.Items.Count - 1; k >= 0; k--)
                    {
                        MenuItem item3 = m_itemsContainer.Items[k] as MenuItem;
                        if (item3 != null)
                        {
                            UpdateItemsContainer(item3.Tag as TabItem);
                        }
                    }
                    int count = (this.ItemsSource == null) ? this.Items.Count : this.ItemsSource.Cast<object>().Count();
                    for (int i = 0; i < count; i++)
                    {
                        TabItem tabItem = this.ItemContainerGenerator.ContainerFromIndex(i) as TabItem;
                        if (tabItem != null) {
                            CreateItemsContainer(tabItem);
                        }
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Creates a menu entry for a tab and records it in the tab's HeaderContentControl, which
        /// is how UpdateItemsContainer and the Replace handling find it later; does nothing without
        /// a tab or without a menu part.
        /// </summary>
        private void CreateItemsContainer(TabItem item) {
            if (item == null || m_itemsContainer == null) {
                return;
            }
            MenuItem menuITem = new MenuItem()
            {
                Tag = item
            };
            menuITem.Click += OnMenuItemClick;            
            // Two-way binding keeps the tab header and the menu text identical whichever side
            // changes.
            BindingHelper.BindTwoWay(item, HeaderedContentControl.HeaderProperty, menuITem, HeaderedContentControl.HeaderProperty);
            m_itemsContainer.Items.Add(menuITem);
            item.HeaderContentControl = menuITem;

        }       

        /// <summary>
        /// Extracts the visible text from a header-like object. A string is returned as is, a
        /// TextBlock gives its Text (or the current value of a binding on Text, which is null if
        /// that value is not a string), and any other Visual concatenates its visual children
        /// depth-first. A TextElement gives the text of its range, and everything else, including
        /// null, gives an empty string. Example: a panel holding TextBlocks "Ta" and "b1" yields
        /// "Tab1".
        /// </summary>
        internal static string GetTextContent(Object para) {

            string elmtContent = string.Empty;

            if (para == null)
                return elmtContent;

            elmtContent = para as string;
            if (elmtContent != null)
                return elmtContent;

            // TextBlock must be tested before the general Visual case, because a TextBlock is
            // itself a Visual and would otherwise be walked through its visual children.
            TextBlock tlElmt = para as TextBlock;
            if (tlElmt != null) {
                // For a bound Text the binding expression's value is read instead of the Text
                // property.
                if (BindingOperations.IsDataBound(tlElmt, TextBlock.TextProperty))
                    return BindingExpressionInternals.GetBindingValue(BindingOperations.GetBindingExpression(tlElmt, TextBlock.TextProperty)) as string;

                return tlElmt.Text;
            }

            Visual vElmt = para as Visual;
            if (vElmt != null) {
                int n = VisualTreeHelper.GetChildrenCount(vElmt);
                for (int j = 0; j < n; j++)
                    elmtContent += GetTextContent(VisualTreeHelper.GetChild(vElmt, j));

                return elmtContent;
            }

            // TextElement is not a Visual, so content elements such as Run or Paragraph reach this
            // branch.
            TextElement teElmt = para as TextElement;
            if (teElmt != null) {
                TextRange tr = new TextRange(teElmt.ContentStart, teElmt.ContentEnd);
                elmtContent += tr.Text;
            }
            return elmtContent;

        }

        /// <summary>
        /// Undoes CreateItemsContainer: unbinds the header, clears the Tag, unhooks the click
        /// handler, removes the entry from the menu and clears the tab's reference. With no menu
        /// part the method returns early and leaves HeaderContentControl untouched.
        /// </summary>
        private void UpdateItemsContainer(TabItem item) {
            if (item == null || m_itemsContainer == null) {
                return;
            }
            MenuItem menuItem = item.HeaderContentControl;
            if (menuItem != null) {
                // Clearing the two-way binding first stops the removed MenuItem from staying
                // linked to the tab's Header.
                BindingOperations.ClearBinding(menuItem, HeaderedContentControl.HeaderProperty);
                menuItem.ClearValue(FrameworkElement.TagProperty);
                menuItem.Click -= OnMenuItemClick;
                m_itemsContainer.Items.Remove(menuItem);
            }
            item.HeaderContentControl = null;
        }

		/// <summary>
		/// Selects the tab stored in the clicked entry's Tag, closes whichever drop-down shows the
		/// menu, then brings the tab into view so it is visible in a scrolled or clipped strip.
		/// </summary>
		private void OnMenuItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            TabItem tag = (TabItem)((MenuItem)sender).Tag;
            tag.IsSelected = true;
            // A DropDownButton target is closed through its own property; any other element is
            // closed through the DropDownService attached property.
            if (m_dropDownTarget != null)
            {
                if (m_dropDownTarget is DropDownButton)
                {
                    ((DropDownButton)m_dropDownTarget).IsDropDownOpen = false;
                }
                else
                {
                    DropDownService.SetIsOpen(m_dropDownTarget, false);
                }
            }
            tag.BringIntoView();
        }

        /// <summary>
        /// Moves the selection from the keyboard. End and Home search inward from just outside
        /// either end, Ctrl+Tab and Ctrl+Shift+Tab step from the current tab, and any other key
        /// leaves the direction at 0, so the search returns null and base handling runs.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            int direction = 0;
            int from = -1;
            switch (e.Key) {
                // Starting at Items.Count with step -1 makes the last index the first candidate,
                // so End picks the last usable tab.
                case Key.End:
                    from = this.Items.Count;
                    direction = -1;
                    break;
                // Starting at -1 with step 1 makes index 0 the first candidate, so Home picks the
                // first usable tab.
                case Key.Home:
                    from = -1;
                    direction = 1;
                    break;
                // Only Ctrl+Tab is handled here; the starting index is the selected item's
                // container, and Shift reverses the direction.
                case Key.Tab: {
                        if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
                            from = this.ItemContainerGenerator.IndexFromContainer(this.ItemContainerGenerator.ContainerFromItem(SelectedItem));
                            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                                direction = -1;
                            }
                            else {
                                direction = 1;
                            }
                        }
                        break;
                    }
            }
            // Disabled, hidden and ungenerated tabs are skipped by the search, wrapping around the
            // ends.
            TabItem nextTabItem = SearchForNextTabItem(from, direction);
            if (nextTabItem != null && nextTabItem != SelectedItem) {
                // The key counts as handled only when IsFocusable on the target tab returns true;
                // otherwise it falls through to the base handler below.
                e.Handled = nextTabItem.IsFocusable();
            }
            if (!e.Handled) {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Re-runs focus handling on the new tab when focus was inside the control, refreshes the
        /// selected content, and forwards the change to UI Automation.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
            base.OnSelectionChanged(e);
            if (this.IsKeyboardFocusWithin) {
                TabItem selectedItem = GetSelectedTabItem();
                if (selectedItem != null) {
                    selectedItem.IsFocusable();
                }
            }
            UpdateSelectedContent();
            // Automation events are only raised when a client listens for a selection event,
            // avoiding peer creation otherwise; the peer must be of the WPF
            // TabControlAutomationPeer type for the notification to be sent.
            if (AutomationPeer.ListenerExists(AutomationEvents.SelectionPatternOnInvalidated) || AutomationPeer.ListenerExists(AutomationEvents.SelectionItemPatternOnElementSelected) || AutomationPeer.ListenerExists(AutomationEvents.SelectionItemPatternOnElementAddedToSelection) || AutomationPeer.ListenerExists(AutomationEvents.SelectionItemPatternOnElementRemovedFromSelection)) {
                System.Windows.Automation.Peers.TabControlAutomationPeer tabControlAutomationPeer = UIElementAutomationPeer.CreatePeerForElement(this) as System.Windows.Automation.Peers.TabControlAutomationPeer;
                if (tabControlAutomationPeer != null) {
                    AutomationNotifier.RaiseSelectionChangedEvent(tabControlAutomationPeer, e);
                }
            }
        }

        /// <summary>
        /// Re-coerces each generated tab's own TabStripPlacement so containers pick up the new
        /// placement; ungenerated ones receive it when HandleItemContainerStatusChanged or
        /// AddNewTab coerce them.
        /// </summary>
        private static void OnTabStripPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            TabControl t = d as TabControl;
            ItemCollection items = t.Items;
            for (int i = 0, loopCount = items.Count; i < loopCount; i++) {
                TabItem item = t.ItemContainerGenerator.ContainerFromIndex(i) as TabItem;
                if (item != null) {
                    item.CoerceValue(TabItem.TabStripPlacementProperty);
                }
            }
        }

        /// <summary>
        /// Only a change away from Clip is acted on: every generated container is reset to Visible,
        /// using the ItemsSource count when bound.
        /// </summary>
        private static void OnTabItemOverflowStrategyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            TabControl tabControl = d as TabControl;
            if ((TabItemOverflowStrategy)e.OldValue == TabItemOverflowStrategy.Clip) {
                int count = (tabControl.ItemsSource == null) ? tabControl.Items.Count : tabControl.ItemsSource.Cast<object>().Count();
                for (int i = 0; i < count; i++) {
                    UIElement uiElement = tabControl.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                    if (uiElement != null) {
                        uiElement.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Validation callback: true only for Wrap, Shrink, Scroll and Clip.
        /// </summary>
        private static bool IsTabItemOverflowStrategyValid(object value) {
            TabItemOverflowStrategy tabItemOverflowStrategy = (TabItemOverflowStrategy)value;
            return tabItemOverflowStrategy == TabItemOverflowStrategy.Wrap || tabItemOverflowStrategy == TabItemOverflowStrategy.Shrink || tabItemOverflowStrategy == TabItemOverflowStrategy.Scroll || tabItemOverflowStrategy == TabItemOverflowStrategy.Clip;
        }

        /// <summary>
        /// Adds and selects a new tab. A bound control cannot add to Items, so it asks handlers
        /// through NewItemRequested; an unbound one creates a TabItem itself and announces it with
        /// NewItemAdded.
        /// </summary>
        private void AddNewTab() {
            TabItem tabItem;
            if (ItemsSource != null) {
                // The handler is expected to add the item to the ItemsSource and return it in
                // DataItem; the container lookup below gives null if DataItem is not set or no
                // container has been generated, and then nothing gets selected.
                NewItemRequestedEventArgs args = new NewItemRequestedEventArgs()
                {
                    RoutedEvent = NewItemRequestedEvent
                };
                this.OnNewItemRequested(args);
                object item = args.DataItem;
                tabItem = this.ItemContainerGenerator.ContainerFromItem(item) as TabItem;
            } else {
                // The header is looked up as a resource with FindResource, which throws if the key
                // cannot be resolved.
                tabItem = new TabItem
                {
                    Header = this.FindResource("EOSTR_NewTab")
                };
                this.Items.Add(tabItem);
                TabItemEventArgs args = new TabItemEventArgs(tabItem)
                {
                    RoutedEvent = NewItemAddedEvent
                };
                this.OnNewItemAdded(args);
                // Runs the generator-status logic immediately so the new tab gets its strip
                // placement and a menu entry without waiting for a status change.
                HandleItemContainerStatusChanged(null, null);
            }
            // Placement is coerced before selecting so the tab takes the control's current strip
            // placement.
            if (tabItem != null) {
                tabItem.CoerceValue(TabItem.TabStripPlacementProperty);
                tabItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Handles a close button inside a tab's template; the button's TemplatedParent is the
        /// TabItem to close. The index is captured before removal so both events report the
        /// position the tab had.
        /// </summary>
        internal void OnCloseTabButtonClick(object sender,RoutedEventArgs routedEvent) {
            TabItem item = (TabItem)((BareButton)sender).TemplatedParent;
            int itemIndex = this.ItemContainerGenerator.IndexFromContainer(item);
            TabItemCloseEventArgs e = new TabItemCloseEventArgs(item, itemIndex)
            {
                RoutedEvent = PreviewItemCloseEvent
            };
            // Raises the tunnelling PreviewItemClose first; a handler that sets Canceled keeps the
            // tab.
            this.OnPreviewItemClose(e);
            if (e.Canceled) {
                return;
            }
            // For a bound control the data object is removed from the source list, and the menu
            // entry is detached because the Remove sweep in OnItemsChanged needs a menu part and a
            // lost container.
            if (ItemsSource != null) {
                object itemObject = this.ItemContainerGenerator.ItemFromContainer(item);
                System.Collections.IList iList = this.ItemsSource as System.Collections.IList;
                if (iList != null) {
                    // A fixed-size list cannot shrink, so the method returns here: the tab stays
                    // and ItemClose is not raised.
                    if (iList.IsFixedSize) {
                        return;
                    }
                    iList.Remove(itemObject);
                    UpdateItemsContainer(item);
                    item.RemoveAction();
                } else {
                    // A source that is not an IList cannot be edited here, so closing fails with
                    // an exception naming the item.
                    throw new InvalidOperationException(string.Format("Can't remove '{0}' from the ItemsSource collection because it doesn't implement 'IList'", itemObject));
                }
            } else {
                // Unbound tabs are removed from Items by their current container index.
                int itemIndexToRemove = this.ItemContainerGenerator.IndexFromContainer(item);
                this.Items.RemoveAt(itemIndexToRemove);
                UpdateItemsContainer(item);
            }

            // ItemClose is raised only after a successful removal, with the index captured before
            // it.
            TabItemCloseEventArgs _e = new TabItemCloseEventArgs(item, itemIndex)
            {
                RoutedEvent = ItemCloseEvent
            };
            this.OnItemClose(_e);
        }


        /// <summary>
        /// Protected raise points for the four routed events; an override that does not call the
        /// base method suppresses the event.
        /// </summary>
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        protected virtual void OnPreviewItemClose(TabItemCloseEventArgs e) {
            RaiseEvent(e);
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        protected virtual void OnItemClose(TabItemCloseEventArgs e) {
            RaiseEvent(e);
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        protected virtual void OnNewItemAdded(TabItemEventArgs e) {
            RaiseEvent(e);
        }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        protected virtual void OnNewItemRequested(NewItemRequestedEventArgs e) {
            RaiseEvent(e);
        }


        /// <summary>
        /// Copies the selected tab's presentation into the SelectedContent* properties. Tab-level
        /// template, selector and format win as a group when any of them is set; otherwise the
        /// control's defaults apply. If an index is selected but its container does not exist yet,
        /// the previous values stay until a later call.
        /// </summary>
        private void UpdateSelectedContent() {
            if (SelectedIndex >= 0) {
                TabItem tabItem = this.GetSelectedTabItem();
                if (tabItem != null) {
                    // Marking the tab as the Tab-once active element of its parent panel, and that
                    // panel as the control's, makes Tab-key focus entering the control land on the
                    // selected tab.
                    FrameworkElement frameworkElement = VisualTreeHelper.GetParent(tabItem) as FrameworkElement;
                    if (frameworkElement != null) {
                        KeyboardNavigationInternals.SetTabOnceActiveElement(frameworkElement, tabItem);
                        KeyboardNavigationInternals.SetTabOnceActiveElement(this, frameworkElement);
                    }
                    // Content is copied even while FixedContentTemplate is set, but coercion then
                    // keeps the exposed value null.
                    this.SelectedContent = tabItem.Content;
                    // The host presenter takes the tab's content alignment; it is null before a
                    // template is applied or when the part is missing.
                    ContentPresenter selectedContentHost = this.SelectedContentHost;
                    if (selectedContentHost != null) {
                        selectedContentHost.HorizontalAlignment = tabItem.HorizontalContentAlignment;
                        selectedContentHost.VerticalAlignment = tabItem.VerticalContentAlignment;
                    }
                    // The three values are taken as a set. Example: a tab that sets only
                    // ContentStringFormat gives SelectedContentTemplate = null, not the control's
                    // ContentTemplate.
                    if (tabItem.ContentTemplate != null || tabItem.ContentTemplateSelector != null || tabItem.ContentStringFormat != null) {
                        this.SelectedContentTemplate = tabItem.ContentTemplate;
                        this.SelectedContentTemplateSelector = tabItem.ContentTemplateSelector;
                        this.SelectedContentStringFormat = tabItem.ContentStringFormat;
                    } else {
                        this.SelectedContentTemplate = this.ContentTemplate;
                        this.SelectedContentTemplateSelector = this.ContentTemplateSelector;
                        this.SelectedContentStringFormat = this.ContentStringFormat;
                    }
                    return;
                }
            } else {
                // With no selection all four selected-content properties are cleared.
                this.SelectedContent = null;
                this.SelectedContentTemplate = null;
                this.SelectedContentTemplateSelector = null;
                this.SelectedContentStringFormat = null;
            }
        }

        //Fields

        internal ContentPresenter SelectedContentHost {
            // Looks the part up on every access, so it reflects the current template and is null
            // before one is applied.
            get {
                return this.GetTemplateChild("PART_SelectedContentHost") as ContentPresenter;
            }
        }
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty ContentStringFormatProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty ContentTemplateProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty FixedContentTemplateProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty ContentTemplateSelectorProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty SelectedContentProperty;
        /// <summary>
        /// Keys are private so only this class can write the read-only selected-content properties;
        /// readers use the public DependencyProperty fields.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedContentPropertyKey;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty SelectedContentStringFormatProperty;
        private static readonly DependencyPropertyKey SelectedContentStringFormatPropertyKey;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty SelectedContentTemplateProperty;
        private static readonly DependencyPropertyKey SelectedContentTemplatePropertyKey;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty SelectedContentTemplateSelectorProperty;
        private static readonly DependencyPropertyKey SelectedContentTemplateSelectorPropertyKey;
               
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty TabStripPlacementProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty TabItemOverflowStrategyProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty ShowNewTabButtonProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty NewTabButtonStyleProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty ShowCloseTabButtonProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty CloseTabButtonStyleProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty OverlapDepthProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty ItemsDropDownButtonStyleProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty DropDownMenuModeProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty HeaderTemplateProperty;
        /// <summary>
        /// Private key for HeaderElement, written only in OnApplyTemplate.
        /// </summary>
        private static readonly DependencyPropertyKey HeaderElementPropertyKey;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty HeaderElementProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty AutoRotateProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty TopLeftScrollButtonStyleProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty BottomRightScrollButtonStyleProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty CornerRadiusProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty HeaderPaddingProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly RoutedEvent PreviewItemCloseEvent;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly RoutedEvent ItemCloseEvent;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly RoutedEvent NewItemAddedEvent;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly RoutedEvent NewItemRequestedEvent;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static RoutedUICommand NewTabItemCommand;

        /// <summary>
        /// Menu part listing one MenuItem per tab; null when the template lacks
        /// PART_ItemsContainer, which turns all menu maintenance into no-ops.
        /// </summary>
        private Menu m_itemsContainer;
        private bool updatingItemTabStripPlacement;
        /// <summary>
        /// Element whose drop-down shows the tab menu; OnMenuItemClick closes it after a selection.
        /// </summary>
        private FrameworkElement m_dropDownTarget;
        internal bool isInitialized;
    }
    
}
