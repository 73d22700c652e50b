using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using Controls.Internal;
using LorlaNor.Primitives;

namespace LorlaNor
{
    /// <summary>
    /// A pane of a <see cref="DockContainer"/>: it shows its <see cref="Items"/> as tabs (the
    /// selected one's content below them), or, when it has <see cref="ChildViews"/>, those views
    /// split side by side. A view can be docked, auto hidden (its items then sit as buttons in the
    /// container's tray on its <see cref="Dock"/> side and slide out on hover) or floating (in a
    /// window of its own).
    /// </summary>
    [TemplatePart(Name = ContentPartName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = TabsPartName, Type = typeof(Panel))]
    [TemplatePart(Name = ChildViewsPartName, Type = typeof(Border))]
    public class DockView : Control
    {
        const string ContentPartName = "PART_Content";
        const string TabsPartName = "PART_Tabs";
        const string ChildViewsPartName = "PART_ChildViews";

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(DockViewState), typeof(DockView),
            new FrameworkPropertyMetadata(DockViewState.Docked, (d, e) => ((DockView)d).OnStateChanged((DockViewState)e.OldValue, (DockViewState)e.NewValue),
                (d, value) => ((DockView)d).isHost || ((DockView)d).DockViewCollection == null ? DockViewState.Docked : value));

        public static readonly DependencyProperty DockProperty = DependencyProperty.Register("Dock", typeof(Dock), typeof(DockView), new FrameworkPropertyMetadata(Dock.Left));

        public static readonly DependencyProperty IsDocumentViewProperty = DependencyProperty.Register("IsDocumentView", typeof(bool), typeof(DockView), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HeaderVisibleProperty = DependencyProperty.Register("HeaderVisible", typeof(bool), typeof(DockView), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(DockView), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasChildViewsProperty = DependencyProperty.Register("HasChildViews", typeof(bool), typeof(DockView), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(DockItem), typeof(DockView),
            new FrameworkPropertyMetadata(null, (d, e) => ((DockView)d).OnSelectedItemChanged()));

        public static readonly DependencyProperty ViewIdProperty = DependencyProperty.Register("ViewId", typeof(string), typeof(DockView), new FrameworkPropertyMetadata(null));

        public static readonly RoutedEvent ItemClosingEvent = EventManager.RegisterRoutedEvent("ItemClosing", RoutingStrategy.Bubble, typeof(DockItemClosingEventHandler), typeof(DockView));

        public static readonly RoutedEvent ItemClosedEvent = EventManager.RegisterRoutedEvent("ItemClosed", RoutingStrategy.Bubble, typeof(DockItemEventHandler), typeof(DockView));

        readonly ObservableCollection<DockItem> items = new ObservableCollection<DockItem>();
        DockViewCollection childViews;
        ContentPresenter contentPart;
        Panel tabsPart;
        readonly bool isHost;
        DockItem hiddenSelection;
        DockView floatHost;
        Window floatWindow;
        AutoHideTray autoHideTray;
        DockViewState? loadedState;

        /// <summary>Set while the container changes the view's state itself.</summary>
        internal bool _changingState;

        static DockView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockView), new FrameworkPropertyMetadata(typeof(DockView)));
        }

        public DockView() : this(false) { }

        DockView(bool isHost)
        {
            this.isHost = isHost;
            items.CollectionChanged += OnItemsChanged;
            IsKeyboardFocusWithinChanged += (s, e) =>
            {
                if (IsKeyboardFocusWithin && Container != null && !isHost && State == DockViewState.Docked)
                    Container.ActiveView = this;
            };
        }

        public ObservableCollection<DockItem> Items { get { return items; } }

        public DockItem SelectedItem { get { return (DockItem)GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public DockViewState State { get { return (DockViewState)GetValue(StateProperty); } set { SetValue(StateProperty, value); } }

        /// <summary>Gets or sets the side the view docks to (it decides the split orientation and the auto-hide tray).</summary>
        public Dock Dock { get { return (Dock)GetValue(DockProperty); } set { SetValue(DockProperty, value); } }

        public bool IsDocumentView { get { return (bool)GetValue(IsDocumentViewProperty); } set { SetValue(IsDocumentViewProperty, value); } }

        public bool HeaderVisible { get { return (bool)GetValue(HeaderVisibleProperty); } set { SetValue(HeaderVisibleProperty, value); } }

        public bool IsActive { get { return (bool)GetValue(IsActiveProperty); } internal set { SetValue(IsActiveProperty, value); } }

        public bool HasChildViews { get { return (bool)GetValue(HasChildViewsProperty); } internal set { SetValue(HasChildViewsProperty, value); } }

        public string ViewId { get { return (string)GetValue(ViewIdProperty); } set { SetValue(ViewIdProperty, value); } }

        /// <summary>Gets the views split inside this view.</summary>
        public DockViewCollection ChildViews
        {
            get
            {
                if (childViews == null)
                {
                    childViews = new DockViewCollection(this);
                    childViews.Container = Container;
                    childViews.RootBorder = GetTemplateChild(ChildViewsPartName) as Border;
                }
                return childViews;
            }
        }

        /// <summary>Gets or sets the size the view takes when it is shown (docked) the first time.</summary>
        public Size? FloatSizeOnShow { get; set; }

        /// <summary>Gets the container the view is in.</summary>
        public DockContainer Container
        {
            get { return container; }
            internal set
            {
                container = value;
                if (childViews != null)
                    childViews.Container = value;
            }
        }
        DockContainer container;

        /// <summary>The collection the view is in.</summary>
        internal DockViewCollection DockViewCollection { get; set; }

        public event DockItemClosingEventHandler ItemClosing
        {
            add { AddHandler(ItemClosingEvent, value); }
            remove { RemoveHandler(ItemClosingEvent, value); }
        }

        public event DockItemEventHandler ItemClosed
        {
            add { AddHandler(ItemClosedEvent, value); }
            remove { RemoveHandler(ItemClosedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            contentPart = GetTemplateChild(ContentPartName) as ContentPresenter;
            tabsPart = GetTemplateChild(TabsPartName) as Panel;
            if (childViews != null)
                childViews.RootBorder = GetTemplateChild(ChildViewsPartName) as Border;
            OnSelectedItemChanged();
            RebuildTabs();
        }

        protected override void OnInitialized(EventArgs e)
        {
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        // ---------------- items ----------------

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!isHost)
            {
                if (e.OldItems != null)
                    foreach (DockItem item in e.OldItems)
                        if (item.DockView == this)
                            item.DockView = null;
                if (e.NewItems != null)
                    foreach (DockItem item in e.NewItems)
                        item.DockView = this;
            }
            if (SelectedItem != null && !items.Contains(SelectedItem))
                SelectedItem = null;
            if (SelectedItem == null && items.Count > 0 && State == DockViewState.Docked)
                SelectedItem = items[0];
            RebuildTabs();
        }

        void OnSelectedItemChanged()
        {
            if (contentPart != null)
                contentPart.Content = SelectedItem;
            if (tabsPart != null)
                foreach (ToggleButtonTab tab in tabsPart.Children.OfType<ToggleButtonTab>())
                    tab.IsChecked = tab.Item == SelectedItem;
            if (IsActive && Container != null)
                Container.UpdateActiveItem();
        }

        /// <summary>A tab of the tab strip.</summary>
        sealed class ToggleButtonTab : System.Windows.Controls.Primitives.ToggleButton
        {
            internal DockItem Item;
        }

        void RebuildTabs()
        {
            if (tabsPart == null)
                return;
            tabsPart.Children.Clear();
            foreach (DockItem item in items)
            {
                ToggleButtonTab tab = new ToggleButtonTab { Item = item, IsChecked = item == SelectedItem };
                tab.SetBinding(ContentControl.ContentProperty, new Binding("Header") { Source = item });
                DockItem tabItem = item;
                tab.Click += delegate { SelectedItem = tabItem; tab.IsChecked = true; };
                tabsPart.Children.Add(tab);
            }
        }

        /// <summary>Shows the item: selects it where it is on screen (peeks at it when auto hidden).</summary>
        internal void ShowItem(DockItem item)
        {
            if (State == DockViewState.Docked)
                SelectedItem = item;
            else if (State == DockViewState.Float && floatHost != null)
            {
                floatHost.SelectedItem = item;
                floatWindow.Activate();
            }
            else if (State == DockViewState.AutoHide)
                PeekAtContent(Dock, item);
        }

        public void RemoveItem(DockItem item)
        {
            items.Remove(item);
        }

        /// <summary>Closes the selected item, unless an ItemClosing handler cancels.</summary>
        public void CloseSelectedItem()
        {
            DockItem item = SelectedItem;
            if (item == null)
                return;
            DockItemClosingEventArgs closing = new DockItemClosingEventArgs(ItemClosingEvent, item);
            RaiseEvent(closing);
            if (closing.Cancel)
                return;
            DockView home = item.DockView ?? this;
            if (autoHideTray != null)
                RemoveTrayItem(item);
            SelectedItem = null;
            home.RemoveItem(item);
            items.Remove(item);
            RaiseEvent(new DockItemEventArgs(ItemClosedEvent, item));
        }

        /// <summary>
        /// Moves the item at <paramref name="itemIndex"/> into <paramref name="target"/> (at
        /// <paramref name="targetIndex"/>, -1 for the end); without a target it goes into a new view
        /// docked on the <paramref name="dock"/> side of this one.
        /// </summary>
        public void SplitItemAt(int itemIndex, Dock dock, DockView target, int targetIndex)
        {
            DockItem item = items[itemIndex];
            if (target == null)
            {
                target = new DockView { Dock = dock };
                if (DockViewCollection != null)
                    DockViewCollection.Insert(DockViewCollection.IndexOf(this) + (dock == Dock.Right || dock == Dock.Bottom ? 1 : 0), target);
            }
            RemoveItem(item);
            if (targetIndex < 0 || targetIndex > target.Items.Count)
                target.Items.Add(item);
            else
                target.Items.Insert(targetIndex, item);
            target.SelectedItem = item;
        }

        // ---------------- structure ----------------

        /// <summary>Gets the outermost view this view sits in (the one whose state commands act on).</summary>
        public DockView GetParentDockView()
        {
            DockView view = this;
            while (view.DockViewCollection != null && view.DockViewCollection.Owner != null)
                view = view.DockViewCollection.Owner;
            return view;
        }

        /// <summary>Gets the view that can be active: this one, or its first leaf view when it holds child views.</summary>
        internal DockView GetValidDocumentView()
        {
            if (HasChildViews && childViews.Count > 0)
                return childViews[0].GetValidDocumentView();
            return this;
        }

        /// <summary>Keeps the split that holds this view from shrinking it below its minimum size.</summary>
        internal void ArrangeFloatMinSize(bool attached = true)
        {
            SplitView split = LayoutExtensions.FindAncestor<SplitView>(this);
            if (split == null)
                return;
            double min = attached ? (split.Orientation == Orientation.Horizontal ? MinWidth : MinHeight) : 0;
            if (split.View1 == this)
                split.View1MinWidth = Math.Max(20, min);
            else if (split.View2 == this)
                split.View2MinWidth = Math.Max(20, min);
        }

        // ---------------- states ----------------

        void OnStateChanged(DockViewState oldState, DockViewState newState)
        {
            if (oldState == DockViewState.Float)
                EndFloat();
            else if (oldState == DockViewState.AutoHide)
                EndAutoHide();
            if (newState == DockViewState.Float)
                BeginFloat(null);
            else if (newState == DockViewState.AutoHide)
                BeginAutoHide();
            if (!_changingState && newState != DockViewState.Docked && IsActive && Container != null)
                Container.ActiveView = null;
        }

        void HideHere()
        {
            hiddenSelection = SelectedItem;
            SelectedItem = null;
            Visibility = Visibility.Collapsed;
        }

        void ShowHere()
        {
            Visibility = Visibility.Visible;
            SelectedItem = hiddenSelection ?? items.FirstOrDefault();
            hiddenSelection = null;
        }

        /// <summary>Floats the view in a window of its own (at <paramref name="position"/> when it is a Point).</summary>
        public void Float(object position)
        {
            if (State == DockViewState.Float)
                return;
            if (State != DockViewState.Docked)
                State = DockViewState.Docked;
            BeginFloat(position);
            _changingState = true;
            try { State = DockViewState.Float; }
            finally { _changingState = false; }
        }

        void BeginFloat(object position)
        {
            if (floatWindow != null)
                return;
            HideHere();
            floatHost = new DockView(true) { Container = Container, HeaderVisible = false };
            foreach (DockItem item in items)
                floatHost.Items.Add(item);
            floatHost.SelectedItem = hiddenSelection;
            WindowChrome chrome = new WindowChrome { Content = floatHost };
            chrome.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("SelectedItem.Header") { Source = floatHost });
            if (Container != null)
                chrome.SetBinding(StyleProperty, new Binding("FloatViewFrameStyle") { Source = Container });
            floatWindow = new Window { Content = chrome, Owner = Container != null ? Window.GetWindow(Container) : null, ShowInTaskbar = false };
            floatWindow.SetBinding(Window.TitleProperty, new Binding("SelectedItem.Header") { Source = floatHost });
            Size size = FloatSizeOnShow ?? new Size(Math.Max(200, ActualWidth), Math.Max(150, ActualHeight));
            floatWindow.Width = size.Width;
            floatWindow.Height = size.Height;
            if (position is Point)
            {
                floatWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                floatWindow.Left = ((Point)position).X;
                floatWindow.Top = ((Point)position).Y;
            }
            floatWindow.Closed += delegate
            {
                if (floatWindow != null)
                    State = DockViewState.Docked;
            };
            floatWindow.Show();
        }

        void EndFloat()
        {
            if (floatWindow == null)
                return;
            Window window = floatWindow;
            floatWindow = null;
            hiddenSelection = floatHost.SelectedItem ?? hiddenSelection;
            floatHost.SelectedItem = null;
            floatHost.Items.Clear();
            floatHost = null;
            window.Content = null;
            window.Close();
            ShowHere();
        }

        void BeginAutoHide()
        {
            DockView autoHideView = Container != null ? Container.GetAutoHideView(Dock) : null;
            if (autoHideView == null)
                return;
            HideHere();
            foreach (DockItem item in items)
                autoHideView.AddTrayItem(item);
        }

        void EndAutoHide()
        {
            DockView autoHideView = Container != null ? Container.GetAutoHideView(Dock) : null;
            if (autoHideView != null)
                foreach (DockItem item in items)
                    autoHideView.RemoveTrayItem(item);
            ShowHere();
        }

        // ---------------- auto-hide views (one per side of the container) ----------------

        /// <summary>Makes this view the container's auto-hide view for the tray's side.</summary>
        internal void SetAutoHideInfo(DockContainer container, AutoHideTray tray)
        {
            this.container = container;
            autoHideTray = tray;
            Visibility = Visibility.Collapsed;
        }

        void AddTrayItem(DockItem item)
        {
            items.Add(item);
            if (autoHideTray != null && autoHideTray.ButtonHolder != null)
            {
                autoHideTray.ButtonHolder.Children.Add(autoHideTray.CreateTrayButton(item));
                autoHideTray.Visibility = Visibility.Visible;
            }
        }

        void RemoveTrayItem(DockItem item)
        {
            if (SelectedItem == item)
                HideContentPeek();
            items.Remove(item);
            if (autoHideTray != null && autoHideTray.ButtonHolder != null)
            {
                foreach (FrameworkElement button in autoHideTray.ButtonHolder.Children.OfType<FrameworkElement>().Where(b => b.DataContext == item).ToList())
                    autoHideTray.ButtonHolder.Children.Remove(button);
                if (autoHideTray.ButtonHolder.Children.Count == 0)
                    autoHideTray.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>Slides the auto-hidden item out from the <paramref name="side"/> tray.</summary>
        internal void PeekAtContent(Dock side, DockItem item)
        {
            DockView autoHideView = autoHideTray != null ? this : (Container != null ? Container.GetAutoHideView(side) : null);
            if (autoHideView == null || autoHideView.Container == null)
                return;
            autoHideView.SelectedItem = item;
            autoHideView.Visibility = Visibility.Visible;
            autoHideView.Container.SetAutoHidePopupOpen(true);
        }

        /// <summary>Slides the peeked item back into its tray.</summary>
        internal void HideContentPeek()
        {
            if (Container == null)
                return;
            Container.SetAutoHidePopupOpen(false);
            if (autoHideTray != null)
            {
                SelectedItem = null;
                Visibility = Visibility.Collapsed;
            }
        }

        // ---------------- layout persistence ----------------

        /// <summary>Closes a peek before the layout is saved.</summary>
        internal void RevertState()
        {
            if (State == DockViewState.AutoHide && Container != null)
                Container.SetAutoHidePopupOpen(false);
        }

        /// <summary>Applies the state read from a saved layout once the view is in place.</summary>
        internal void DoRefreshState()
        {
            if (loadedState.HasValue)
            {
                State = loadedState.Value;
                loadedState = null;
            }
        }

        internal void Save(XmlWriter writer)
        {
            writer.WriteStartElement("DockView");
            if (ViewId != null)
                writer.WriteAttributeString("ViewId", ViewId);
            writer.WriteAttributeString("State", State.ToString());
            writer.WriteAttributeString("Dock", Dock.ToString());
            writer.WriteAttributeString("IsDocumentView", IsDocumentView ? "true" : "false");
            writer.WriteAttributeString("HeaderVisible", HeaderVisible ? "true" : "false");
            SplitView split = LayoutExtensions.FindAncestor<SplitView>(this);
            if (split != null)
                writer.WriteAttributeString("Size", (split.Orientation == Orientation.Horizontal ? ActualWidth : ActualHeight).ToString(CultureInfo.InvariantCulture));
            foreach (DockItem item in items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ItemId", item.ItemId);
                writer.WriteEndElement();
            }
            if (HasChildViews)
            {
                writer.WriteStartElement("Views");
                childViews.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        internal static DockView LoadState(DockContainer container, XmlElement element)
        {
            if (element.LocalName != "DockView")
                return null;
            DockView view = new DockView();
            if (element.HasAttribute("ViewId"))
                view.ViewId = element.GetAttribute("ViewId");
            view.Dock = (Dock)Enum.Parse(typeof(Dock), element.GetAttribute("Dock"));
            view.IsDocumentView = element.GetAttribute("IsDocumentView") == "true";
            view.HeaderVisible = element.GetAttribute("HeaderVisible") != "false";
            view.loadedState = (DockViewState)Enum.Parse(typeof(DockViewState), element.GetAttribute("State"));
            if (element.HasAttribute("Size"))
            {
                double size = double.Parse(element.GetAttribute("Size"), CultureInfo.InvariantCulture);
                view.FloatSizeOnShow = new Size(size, size);
            }
            foreach (XmlElement child in element.GetChildElements())
            {
                if (child.LocalName == "Item")
                    view.Items.Add(container.CreateDockItem(view, child.GetAttribute("ItemId")));
                else if (child.LocalName == "Views")
                    view.ChildViews.LoadViews(container, child);
            }
            return view;
        }
    }
}
