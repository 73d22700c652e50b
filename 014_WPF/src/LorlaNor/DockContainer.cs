/*
 * A WPF control that hosts a tree of dockable views and their items, applies a template of named
 * parts, and tracks which view and item are active. Setting ActiveView deactivates the old view,
 * activates the new one, raises ActiveViewChanged, then recomputes ActiveItem and raises
 * ActiveItemChanged. Items are looked up by id across the whole view tree. Missing items are built
 * through two bubbling events: DockViewNeeded supplies a host view and DockItemNeeded may supply
 * the item. Layouts are saved to and restored from an XML string or file through the Views
 * collection. When the control unloads, every leaf view is forced back to the Docked state.
 */
namespace LorlaNor
{
    using Controls.Internal;
    using LorlaNor.Primitives;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Xml;

    /// <summary>
    /// StyleTypedProperty tells designers which element type each Style property targets.
    /// ContentProperty makes child elements written in XAML go into the Views collection.
    /// </summary>
    [Obfuscation(Exclude=true, ApplyToMembers=false, Feature="rename"), StyleTypedProperty(Property="SplitViewStyle", StyleTargetType=typeof(SplitView)), StyleTypedProperty(Property="DockViewHeaderStyle", StyleTargetType=typeof(TemplatePresenter)), StyleTypedProperty(Property="DockViewFooterStyle", StyleTargetType=typeof(TemplatePresenter)), StyleTypedProperty(Property="FloatViewFrameStyle", StyleTargetType=typeof(WindowChrome)), StyleTypedProperty(Property="AutoHideViewBorderStyle", StyleTargetType=typeof(System.Windows.Controls.Border)), StyleTypedProperty(Property="AutoHideTrayButtonStyle", StyleTargetType=typeof(Button)), StyleTypedProperty(Property="TabButtonStyle", StyleTargetType=typeof(Button)), ContentProperty("Views")]
    public class DockContainer : System.Windows.Controls.Control, IThemedControl
    {
        /// <summary>
        /// These names must match named elements in the control template; OnApplyTemplate fetches
        /// each one with FindRequiredElement.
        /// </summary>
        private const string FEATURE_VIEW_LAYER = "dockViewLayer";
        private const string FEATURE_LEFT_AUTO_HIDE_TRAY = "leftAutoHideTray";
        private const string FEATURE_TOP_AUTO_HIDE_TRAY = "topAutoHideTray";
        private const string FEATURE_RIGHT_AUTO_HIDE_TRAY = "rightAutoHideTray";
        private const string FEATURE_BOTTOM_AUTO_HIDE_TRAY = "bottomAutoHideTray";
        private const string FEATURE_LEFT_AUTO_HIDE_VIEW = "leftAutoHideView";
        private const string FEATURE_TOP_AUTO_HIDE_VIEW = "topAutoHideView";
        private const string FEATURE_RIGHT_AUTO_HIDE_VIEW = "rightAutoHideView";
        private const string FEATURE_BOTTOM_AUTO_HIDE_VIEW = "bottomAutoHideView";
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty DockViewHeaderStyleProperty = DependencyProperty.Register("DockViewHeaderStyle", typeof(Style), typeof(DockContainer));
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty DockViewFooterStyleProperty = DependencyProperty.Register("DockViewFooterStyle", typeof(Style), typeof(DockContainer));
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty DockViewBorderStyleProperty = DependencyProperty.Register("DockViewBorderStyle", typeof(Style), typeof(DockContainer));
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty FloatViewFrameStyleProperty = DependencyProperty.Register("FloatViewFrameStyle", typeof(Style), typeof(DockContainer));
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty AutoHideViewBorderStyleProperty = DependencyProperty.Register("AutoHideViewBorderStyle", typeof(Style), typeof(DockContainer));
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty SplitViewStyleProperty = DependencyProperty.Register("SplitViewStyle", typeof(Style), typeof(DockContainer));
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty AutoHideTrayButtonStyleProperty = DependencyProperty.Register("AutoHideTrayButtonStyle", typeof(Style), typeof(DockContainer));
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty TabButtonStyleProperty = DependencyProperty.Register("TabButtonStyle", typeof(Style), typeof(DockContainer));
        /// <summary>
        /// Public identifier of the read-only ActiveItem property; only code holding
        /// ActiveItemPropertyKey can set its value.
        /// </summary>
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty ActiveItemProperty;
        internal static readonly DependencyPropertyKey ActiveItemPropertyKey;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty ActiveViewProperty;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty AllowMultiDocumentViewsProperty;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty AutoHideMarginProperty;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly RoutedEvent DockViewNeededEvent;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly RoutedEvent DockViewAddedEvent;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly RoutedEvent DockItemNeededEvent;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly RoutedEvent ActiveViewChangedEvent;
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly RoutedEvent ActiveItemChangedEvent;

        /// <summary>
        /// This is the root collection of the view tree. It is created in the constructor and
        /// linked back to this container, so all lookups, saves and loads walk through it.
        /// </summary>
        private DockViewCollection _views;
        /// <summary>
        /// Mirrors the current ActiveView value. The change callback keeps it updated so it can
        /// clear IsActive on the previous view.
        /// </summary>
        private DockView _activeView;
        private System.Windows.Controls.Border _viewLayer;
        private DockView _leftAutoHideView;
        private DockView _topAutoHideView;
        private DockView _rightAutoHideView;
        private DockView _bottomAutoHideView;
        private Grid _bodyGrid;
        private Popup _autoHidePopup;
        /// <summary>
        /// Maps item ids to the views that hosted them. The references are weak, so entries do not
        /// keep views alive, and LoadItem reuses a view only while it is still alive.
        /// </summary>
        private Dictionary<string, WeakReference> _itemViewMap = new Dictionary<string, WeakReference>();

        static DockContainer()
        {
            DockViewNeededEvent = EventManager.RegisterRoutedEvent("DockViewNeeded", RoutingStrategy.Bubble, typeof(DockViewNeededEventHandler), typeof(DockContainer));
            DockViewAddedEvent = EventManager.RegisterRoutedEvent("DockViewAdded", RoutingStrategy.Bubble, typeof(DockViewEventHandler), typeof(DockContainer));
            DockItemNeededEvent = EventManager.RegisterRoutedEvent("DockItemNeeded", RoutingStrategy.Bubble, typeof(DockItemNeededEventHandler), typeof(DockContainer));
            ActiveViewChangedEvent = EventManager.RegisterRoutedEvent("ActiveViewChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockContainer));
            ActiveItemChangedEvent = EventManager.RegisterRoutedEvent("ActiveItemChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockContainer));
            // The default is null and there is no change callback, so ActiveItemChanged is raised
            // only by UpdateActiveItem, never by the property system.
            ActiveItemPropertyKey = DependencyProperty.RegisterReadOnly("ActiveItem", typeof(DockItem), typeof(DockContainer), new PropertyMetadata(null));
            ActiveItemProperty = ActiveItemPropertyKey.DependencyProperty;
            // On change, the old view loses IsActive and the new one gains it. ActiveViewChanged
            // is raised before UpdateActiveItem runs, so handlers of that event still read the
            // previous ActiveItem.
            ActiveViewProperty = DependencyProperty.Register("ActiveView", typeof(DockView), typeof(DockContainer), new PropertyMetadata(null, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) {
                DockContainer container  = (DockContainer) d;
                if (container._activeView != null)
                {
                    container._activeView.IsActive = false;
                }
                container._activeView = (DockView) e.NewValue;
                if (container._activeView != null)
                {
                    container._activeView.IsActive = true;
                }
                container.RaiseEvent(new RoutedEventArgs(DockContainer.ActiveViewChangedEvent));
                container.UpdateActiveItem();
            }, delegate (DependencyObject d, object baseValue) {
                // Coercion keeps null as null; any other value is replaced by that view's
                // GetValidDocumentView() result, so the stored ActiveView can differ from the view
                // that was assigned.
                if (baseValue == null)
                {
                    return null;
                }
                return ((DockView) baseValue).GetValidDocumentView();
            }));
            AllowMultiDocumentViewsProperty = DependencyProperty.Register("AllowMultiDocumentViews", typeof(bool), typeof(DockContainer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) {
                // Only turning the flag off is checked. For example, with two docked leaf document
                // views, setting false throws; with zero or one, the change stands.
                if ((bool) e.NewValue == false)
                {
                    DockContainer container  = (DockContainer) d;
                    if (container.GetDocumentViews().Length > 1)
                    {
                        throw new Exception("Can not set AllowMultiDocumentViews to false when there are already multiple document views.");
                    }
                }
            }));
            // Changing the margin triggers a new measure and arrange pass.
            AutoHideMarginProperty = DependencyProperty.Register("AutoHideMargin", typeof(double), typeof(DockContainer), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        }

        public DockContainer()
        {
            // The collection starts without a parent view and is then linked to this container, so
            // views added to it can reach the container.
            this._views = new DockViewCollection(null);
            this._views.Container = this;
            // On unload, each root view is walked so that every leaf view that is floating or
            // auto-hidden is reset to Docked.
            this.Unloaded += delegate (object sender, RoutedEventArgs e) {
                foreach (DockView view in this.Views)
                {
                    this.OnRootViewProcessed(view);
                }
            };
        }

        /// <summary>
        /// Recurses through split views to the leaves and changes only leaves whose state is not
        /// already Docked; views that have children are never assigned a state here.
        /// </summary>
        private void OnRootViewProcessed(DockView rootView)
        {
            if (rootView.HasChildViews)
            {
                foreach (DockView view in rootView.ChildViews)
                {
                    this.OnRootViewProcessed(view);
                }
            }
            else if (rootView.State != DockViewState.Docked)
            {
                try
                {
                    // The flag is set only for the duration of the state assignment, and the
                    // finally block clears it even if the setter throws.
                    rootView._changingState = true;
                    rootView.State = DockViewState.Docked;
                }
                finally
                {
                    rootView._changingState = false;
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            // This runs before base.OnInitialized, so the theme is registered before the
            // Initialized event is raised.
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The view-layer border becomes the root border of the Views collection, so root views
            // are placed inside the templated layer.
            this._viewLayer = ThemeHelper.FindRequiredElement<System.Windows.Controls.Border>(this, FEATURE_VIEW_LAYER);
            this._views.RootBorder = this._viewLayer;
            this._leftAutoHideView = ThemeHelper.FindRequiredElement<DockView>(this, FEATURE_LEFT_AUTO_HIDE_VIEW);
            // Each side's auto-hide view is linked to this container and to its matching tray. All
            // four lookups must succeed before the control works.
            this._leftAutoHideView.SetAutoHideInfo(this, ThemeHelper.FindRequiredElement<AutoHideTray>(this, FEATURE_LEFT_AUTO_HIDE_TRAY));
            this._topAutoHideView = ThemeHelper.FindRequiredElement<DockView>(this, FEATURE_TOP_AUTO_HIDE_VIEW);
            this._topAutoHideView.SetAutoHideInfo(this, ThemeHelper.FindRequiredElement<AutoHideTray>(this, FEATURE_TOP_AUTO_HIDE_TRAY));
            this._rightAutoHideView = ThemeHelper.FindRequiredElement<DockView>(this, FEATURE_RIGHT_AUTO_HIDE_VIEW);
            this._rightAutoHideView.SetAutoHideInfo(this, ThemeHelper.FindRequiredElement<AutoHideTray>(this, FEATURE_RIGHT_AUTO_HIDE_TRAY));
            this._bottomAutoHideView = ThemeHelper.FindRequiredElement<DockView>(this, FEATURE_BOTTOM_AUTO_HIDE_VIEW);
            this._bottomAutoHideView.SetAutoHideInfo(this, ThemeHelper.FindRequiredElement<AutoHideTray>(this, FEATURE_BOTTOM_AUTO_HIDE_TRAY));
            this._bodyGrid = ThemeHelper.FindRequiredElement<Grid>(this, "bodyGrid");
            this._autoHidePopup = ThemeHelper.FindRequiredElement<Popup>(this, "autoHidePopup");
            // Pressing a key can dismiss the auto-hide popup.
            this._autoHidePopup.KeyDismissEnabled = true;
        }

        /// <summary>
        /// Returns null for any value outside the four Dock sides. It also returns null before the
        /// template has been applied, because the fields are still unset.
        /// </summary>
        internal DockView GetAutoHideView(Dock side)
        {
            switch (side)
            {
                case Dock.Left:
                    return this._leftAutoHideView;

                case Dock.Top:
                    return this._topAutoHideView;

                case Dock.Right:
                    return this._rightAutoHideView;

                case Dock.Bottom:
                    return this._bottomAutoHideView;
            }
            return null;
        }

        internal System.Windows.Controls.Border GetViewLayerBorder()
        {
            return this._viewLayer;
        }

        [Obfuscation(Exclude=true, Feature="rename"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Bindable(true)]
        public DockViewCollection Views
        {
            get
            {
                return this._views;
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockView ActiveView
        {
            get
            {
                return (DockView) base.GetValue(ActiveViewProperty);
            }
            set
            {
                base.SetValue(ActiveViewProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockItem ActiveItem
        {
            get
            {
                return (DockItem) base.GetValue(ActiveItemProperty);
            }
            internal set
            {
                base.SetValue(ActiveItemPropertyKey, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public event RoutedEventHandler ActiveViewChanged
        {
            add
            {
                base.AddHandler(ActiveViewChangedEvent, value);
            }
            remove
            {
                base.RemoveHandler(ActiveViewChangedEvent, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public event RoutedEventHandler ActiveItemChanged
        {
            add
            {
                base.AddHandler(ActiveItemChangedEvent, value);
            }
            remove
            {
                base.RemoveHandler(ActiveItemChangedEvent, value);
            }
        }

        /// <summary>
        /// Reads SelectedItem from the cached active view, or null if there is none. It raises
        /// ActiveItemChanged on every call, even when the item did not change.
        /// </summary>
        internal void UpdateActiveItem()
        {
            if (this._activeView != null)
            {
                this.ActiveItem = this._activeView.SelectedItem;
            }
            else
            {
                this.ActiveItem = null;
            }
            this.RaiseEvent(new RoutedEventArgs(ActiveItemChangedEvent));
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public Style SplitViewStyle
        {
            get
            {
                return (Style) base.GetValue(SplitViewStyleProperty);
            }
            set
            {
                base.SetValue(SplitViewStyleProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public Style DockViewHeaderStyle
        {
            get
            {
                return (Style) base.GetValue(DockViewHeaderStyleProperty);
            }
            set
            {
                base.SetValue(DockViewHeaderStyleProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public Style DockViewFooterStyle
        {
            get
            {
                return (Style) base.GetValue(DockViewFooterStyleProperty);
            }
            set
            {
                base.SetValue(DockViewFooterStyleProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public Style DockViewBorderStyle
        {
            get
            {
                return (Style) base.GetValue(DockViewBorderStyleProperty);
            }
            set
            {
                base.SetValue(DockViewBorderStyleProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public Style FloatViewFrameStyle
        {
            get
            {
                return (Style) base.GetValue(FloatViewFrameStyleProperty);
            }
            set
            {
                base.SetValue(FloatViewFrameStyleProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public Style AutoHideViewBorderStyle
        {
            get
            {
                return (Style) base.GetValue(AutoHideViewBorderStyleProperty);
            }
            set
            {
                base.SetValue(AutoHideViewBorderStyleProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public Style AutoHideTrayButtonStyle
        {
            get
            {
                return (Style) base.GetValue(AutoHideTrayButtonStyleProperty);
            }
            set
            {
                base.SetValue(AutoHideTrayButtonStyleProperty, value);
            }
        }

        public Style TabButtonStyle
        {
            get
            {
                return (Style) base.GetValue(TabButtonStyleProperty);
            }
            set
            {
                base.SetValue(TabButtonStyleProperty, value);
            }
        }

        public bool AllowMultiDocumentViews
        {
            get
            {
                return (bool) base.GetValue(AllowMultiDocumentViewsProperty);
            }
            set
            {
                base.SetValue(AllowMultiDocumentViewsProperty, value);
            }
        }

        public double AutoHideMargin
        {
            get
            {
                return (double) base.GetValue(AutoHideMarginProperty);
            }
            set
            {
                base.SetValue(AutoHideMarginProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public event DockItemNeededEventHandler DockItemNeeded
        {
            add
            {
                base.AddHandler(DockItemNeededEvent, value);
            }
            remove
            {
                base.RemoveHandler(DockItemNeededEvent, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public event DockViewNeededEventHandler DockViewNeeded
        {
            add
            {
                base.AddHandler(DockViewNeededEvent, value);
            }
            remove
            {
                base.RemoveHandler(DockViewNeededEvent, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public event DockViewEventHandler DockViewAdded
        {
            add
            {
                base.AddHandler(DockViewAddedEvent, value);
            }
            remove
            {
                base.RemoveHandler(DockViewAddedEvent, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public string SaveLayoutXml()
        {
            // Views are prepared before any XML is written, so the saved layout reflects their
            // current state.
            this.Views.PrepareAllViews();
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings {
                Indent = true,
                IndentChars = "  ",
                NewLineChars = "\r\n",
                NewLineHandling = NewLineHandling.Replace
            };
            // The writer is disposed before builder.ToString(), which flushes every pending
            // element into the string.
            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("DockContainer");
                // Writes a format version attribute on the root element. LoadLayoutXml checks only
                // the root element name and ignores this attribute.
                writer.WriteAttributeString("Version", "1");
                writer.WriteStartElement("Views");
                this.Views.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return builder.ToString();
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public void SaveLayout(string fileName)
        {
            string layoutXml = this.SaveLayoutXml();
            // Replaces any existing file with the full layout text.
            System.IO.File.WriteAllText(fileName, layoutXml);
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public void LoadLayoutXml(string layoutXml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while
            // parsing.
            doc.XmlResolver = null;
            doc.LoadXml(layoutXml);
            XmlElement documentElement = doc.DocumentElement;
            // If the root element has any other name, the method returns silently and leaves the
            // current layout unchanged.
            if (documentElement.LocalName == "DockContainer")
            {
                XmlElement node = documentElement["Views"];
                this.Views.LoadViews(this, node);
                // A synchronous layout pass runs between loading and FinalizeAllViews, so the
                // loaded views are measured and arranged before they are finalized.
                this.UpdateLayout();
                this.Views.FinalizeAllViews();
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public bool LoadLayout(string fileName)
        {
            // If the file is missing, the method returns false and does not touch the layout. Read
            // and parse errors propagate to the caller.
            if (System.IO.File.Exists(fileName))
            {
                string layoutXml = System.IO.File.ReadAllText(fileName);
                this.LoadLayoutXml(layoutXml);
                return true;
            }
            return false;
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockView GetViewById(string viewId)
        {
            return this.Views.FindViewById(viewId);
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockItem GetItemById(string itemId)
        {
            return this.Views.FindItemById(itemId);
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockView GetDocumentView()
        {
            DockView[] documentViews = this.GetDocumentViews();
            if (documentViews.Length > 0)
            {
                return documentViews[0];
            }
            return null;
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockView[] GetDocumentViews()
        {
            List<DockView> views = new List<DockView>();
            this.Views.ForEachView(delegate (DockView view) {
                // A view counts only if it is a document view, a leaf and docked. Split parents
                // and floating or auto-hidden document views are excluded. The callback returns
                // true for every view.
                if (view.IsDocumentView && (!view.HasChildViews && (view.State == DockViewState.Docked)))
                {
                    views.Add(view);
                }
                return true;
            });
            return views.ToArray();
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockItem ActivateItem(string itemId)
        {
            // If the id is unknown, LoadItem either creates the item or throws, so Activate is
            // never called on null.
            DockItem itemById = this.GetItemById(itemId);
            if (itemById == null)
            {
                itemById = this.LoadItem(itemId);
            }
            itemById.Activate();
            return itemById;
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockItem LoadItem(DockView view, string itemId)
        {
            // An existing item is returned as it is, even if it lives in a different view from the
            // view argument.
            DockItem itemById = this.GetItemById(itemId);
            if (itemById != null)
            {
                return itemById;
            }
            if (view == null)
            {
                WeakReference weakRef = null;
                // Falls back to the view that last hosted this id, but only if the weak reference
                // is still alive and the view is still attached to a container.
                if (this._itemViewMap.TryGetValue(itemId, out weakRef) && weakRef.IsAlive)
                {
                    view = (DockView) weakRef.Target;
                    if (view.Container == null)
                    {
                        view = null;
                    }
                }
            }
            if (view == null)
            {
                // If there is still no view, a handler must supply one. A null reply throws. A
                // view owned by another container is rejected. An unattached view is inserted at
                // the front of the root Views.
                DockViewNeededEventArgs e = new DockViewNeededEventArgs(DockViewNeededEvent, itemId);
                this.RaiseEvent(e);
                if (e.DockView == null)
                {
                    throw new Exception("You must handle DockViewNeeded event to create a DockView for this item.");
                }
                view = e.DockView;
                if (view.Container != null && view.Container != this)
                {
                    throw new Exception("DockViewNeeded event returned a DockView that belongs to a different DockContainer");
                }
                if (view.Container == null)
                {
                    this.Views.Insert(0, view);
                }
            }
            // The item comes from CreateDockItem and is added to the chosen view's Items; views
            // passed in by the caller are used without a container check.
            itemById = this.CreateDockItem(view, itemId);
            view.Items.Add(itemById);
            return itemById;
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockItem LoadItem(string itemId)
        {
            return this.LoadItem(null, itemId);
        }

        internal DockItem CreateDockItem(DockView view, string itemId)
        {
            // Handlers receive the target view and id and may provide their own DockItem. If none
            // is provided, a plain DockItem is created.
            DockItemNeededEventArgs e = new DockItemNeededEventArgs(DockItemNeededEvent, view, itemId);
            this.RaiseEvent(e);
            DockItem item = e.Item;
            if (item == null)
            {
                item = new DockItem();
            }
            // The id is always overwritten, so a handler-supplied item ends up with the requested
            // id whatever it held before.
            item.ItemId = itemId;
            return item;
        }

        internal void SetAutoHidePopupOpen(bool show)
        {
            if (show)
            {
                // The popup covers the body grid exactly. For example, a grid of 800 by 600 whose
                // screen bounds start at (100, 50) gives a popup at (100, 50) sized 800 by 600.
                // Closing only clears IsOpen.
                Rect rect = LayoutExtensions.GetScreenBounds(this._bodyGrid);
                this._autoHidePopup.SetOffsetAndTarget(rect.TopLeft);
                this._autoHidePopup.Width = this._bodyGrid.ActualWidth;
                this._autoHidePopup.Height = this._bodyGrid.ActualHeight;
                this._autoHidePopup.IsOpen = true;
            }
            else
            {
                this._autoHidePopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Marks the path from the given view up to the top of the tree. Every split view on that
        /// path records which side leads to the view, and the DocumentView value is cleared on all
        /// other split views.
        /// </summary>
        internal void UpdateSplitViewDocumentViews(DockView view)
        {
            SplitView data;
            UIElement child = view;
            Dictionary<SplitView, string> dictionary = new Dictionary<SplitView, string>();
            while (child != null)
            {
                // The walk climbs one split view per pass and stops at the first element that has
                // no SplitView ancestor.
                data = LayoutExtensions.FindAncestor<SplitView>(child);
                if (data == null)
                {
                    break;
                }
                // If the current element is not View1, it is taken to be View2.
                if (data.View1 == child)
                {
                    data.DocumentView = SplitViewChildView.View1;
                }
                else
                {
                    data.DocumentView = SplitViewChildView.View2;
                }
                // The dictionary is used only as a set of visited split views, so the string value
                // is irrelevant.
                dictionary[data] = string.Empty;
                child = data;
            }
            List<SplitView> list = new List<SplitView>();
            // Every split view in the tree is collected, so stale DocumentView marks left by an
            // earlier call are reset.
            this.Views.CollectSplitViews(list);
            foreach (SplitView view2 in list)
            {
                if (!dictionary.ContainsKey(view2))
                {
                    view2.ClearValue(SplitView.DocumentViewProperty);
                }
            }
        }

        /// <summary>
        /// Raises DockViewAdded from this container, so handlers attached here or on an ancestor
        /// are notified.
        /// </summary>
        internal void RaiseDockViewAdded(DockView view)
        {
            DockViewEventArgs e = new DockViewEventArgs(DockViewAddedEvent, view);
            this.RaiseEvent(e);
        }
    }

    /// <summary>
    /// Carries the item id of a DockViewNeeded request. Handlers set DockView, which LoadItem reads
    /// after the event returns.
    /// </summary>
    [Obfuscation(Exclude=true, Feature="rename", ApplyToMembers=false)]
    public class DockViewNeededEventArgs : RoutedEventArgs
    {
        private string _itemId;
        private DockView _dockView;

        public DockViewNeededEventArgs(RoutedEvent routedEvent, string itemId) : base(routedEvent)
        {
            this.ItemId = itemId;
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public string ItemId
        {
            get
            {
                return this._itemId;
            }
            private set
            {
                this._itemId = value;
            }
        }

        /// <summary>
        /// Handlers set this property. It stays null unless a handler assigns a view, and LoadItem
        /// throws in that case.
        /// </summary>
        [Obfuscation(Exclude=true, Feature="rename")]
        public DockView DockView
        {
            get
            {
                return this._dockView;
            }
            set
            {
                this._dockView = value;
            }
        }
    }

    /// <summary>
    /// Identifies a single view for view-related events; the view is fixed when the arguments are
    /// created.
    /// </summary>
    [Obfuscation(Exclude=true, Feature="rename", ApplyToMembers=false)]
    public class DockViewEventArgs : RoutedEventArgs
    {
        private DockView _dockView;

        public DockViewEventArgs(RoutedEvent routedEvent, DockView dockView) : base(routedEvent)
        {
            this.DockView = dockView;
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public DockView DockView
        {
            get
            {
                return this._dockView;
            }
            private set
            {
                this._dockView = value;
            }
        }
    }

    /// <summary>
    /// Extends the view arguments with the requested item id. Item can be set by a handler and is
    /// read by CreateDockItem after the event returns.
    /// </summary>
    [Obfuscation(Exclude=true, Feature="rename", ApplyToMembers=false)]
    public class DockItemNeededEventArgs : DockViewEventArgs
    {
        private string _itemId;
        private DockItem _item;

        public DockItemNeededEventArgs(RoutedEvent routedEvent, DockView dockView, string itemId) : base(routedEvent, dockView)
        {
            this.ItemId = itemId;
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public string ItemId
        {
            get
            {
                return this._itemId;
            }
            private set
            {
                this._itemId = value;
            }
        }

        /// <summary>
        /// Leaving this null makes CreateDockItem create a plain DockItem instead.
        /// </summary>
        [Obfuscation(Exclude=true, Feature="rename")]
        public DockItem Item
        {
            get
            {
                return this._item;
            }
            set
            {
                this._item = value;
            }
        }
    }
}
