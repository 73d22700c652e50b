/*
 * Lays out a row of tab elements, optionally separated by templated dividers, inside one private
 * inner panel that is the only visual and logical child. Elements put into Children are copied
 * into that inner panel by the collection-changed handler. The handler then re-coerces
 * SelectedIndex and adds or trims dividers to match. Z-order is recomputed whenever the dividers
 * or the selection change, so the selected tab draws above its neighbours. The inner panel reads
 * the host's Children, dividers, OverlapDepth and IsDocumentView directly to measure and arrange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Markup;
using Controls.Internal;

namespace LorlaNor.Primitives {
    [ContentProperty("Children")]
    [Obfuscation(Feature="rename", Exclude=true, ApplyToMembers=false)]
    public class DockViewTabPanel : FrameworkElement, IItemsSource{
        private ObservableCollection<UIElement> _Children;
        /// <summary>
        /// Created on first access and subscribed to HandleCollectionChanged at that point; code
        /// that must cope with the unset state reads _Children instead so it does not create the
        /// collection.
        /// </summary>
        public ObservableCollection<UIElement> Children{
            get{
                if(_Children==null){
                    _Children = new ObservableCollection<UIElement>();
                    _Children.CollectionChanged += HandleCollectionChanged;
                }
                return _Children;
            }
        }
        
        /// <summary>
        /// Keeps one divider for each gap between tabs, Children.Count - 1 of them, and
        /// forceRefresh first discards all existing dividers so a new template reaches every one.
        /// For example, 5 tabs with 2 existing dividers gain 2 new presenters, and a single tab
        /// trims the list down to none.
        /// </summary>
        private void UpdateDividers(bool forceRefresh){
            if(forceRefresh){
                if(_Dividers!=null){
                    foreach(UIElement div in _Dividers){
                        _VisualHost.Children.Remove(div);
                    }
                    _Dividers = null;
                }
            }
            if(_Dividers!=null){
                // The Count > 0 test stops the loop when Children is empty and the target, Count -
                // 1, is -1.
                while((_Dividers.Count>0) && (_Dividers.Count > (this.Children.Count-1))){
                    UIElement div = _Dividers[_Dividers.Count - 1];
                    _VisualHost.Children.Remove(div);
                    _Dividers.RemoveAt(_Dividers.Count - 1);
                }
            }
            DataTemplate template = this.DividerTemplate;
            // With no template no dividers are created, so after a forced refresh with a null
            // template _Dividers stays null and layout skips dividers entirely.
            if(template!=null){
                if(_Dividers==null){
                    _Dividers = new Collection<UIElement>();
                }
                while(_Dividers.Count < (this.Children.Count-1)){
                    ContentPresenter presenter = new ContentPresenter();
                    presenter.ContentTemplate = template;
                    presenter.VerticalAlignment = VerticalAlignment.Stretch;
                    // Each presenter joins the inner panel after the tabs and is also tracked in
                    // _Dividers, which the layout code indexes by gap position, so divider i
                    // follows tab i.
                    _VisualHost.Children.Add(presenter);
                    _Dividers.Add(presenter);
                }
            }
            // Divider numbering depends on the tab count, so z-indices are redone after every
            // divider change.
            UpdateZIndicies();
        }
        
        private Collection<UIElement> _Dividers;
        
        /// <summary>
        /// Selects the inner panel's arrange mode: false lays out only the tabs that fit and hides
        /// the rest, while true arranges every tab and places the dividers.
        /// </summary>
        public static readonly DependencyProperty IsDocumentViewProperty = 
            DependencyProperty.Register("IsDocumentView", typeof(bool), typeof(DockViewTabPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        public bool IsDocumentView{
            get{
                return (bool)GetValue(IsDocumentViewProperty);
            }
            set{
                SetValue(IsDocumentViewProperty, value);
            }
        }
        
        /// <summary>
        /// Distance by which each tab after the first is shifted left onto its predecessor, in both
        /// measure-free arrange passes.
        /// </summary>
        public static readonly DependencyProperty OverlapDepthProperty = 
            DependencyProperty.Register("OverlapDepth", typeof(double), typeof(DockViewTabPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        public double OverlapDepth{
            get{
                return (double)GetValue(OverlapDepthProperty);
            }
            set{
                SetValue(OverlapDepthProperty, value);
            }
        }
        
        public static readonly DependencyProperty DividerTemplateProperty = 
            DependencyProperty.Register("DividerTemplate", typeof(DataTemplate), typeof(DockViewTabPanel), 
            new FrameworkPropertyMetadata(null, OnDividerTemplateChanged));
        public DataTemplate DividerTemplate{
            get{
                return (DataTemplate)GetValue(DividerTemplateProperty);
            }
            set{
                SetValue(DividerTemplateProperty, value);
            }
        }
        
        /// <summary>
        /// Coerced into the range of Children, or -1 when there are none, and drives z-ordering
        /// only; it does not move any tab.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = 
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DockViewTabPanel), 
            new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged, OnCoerceSelectedIndex));
        public int SelectedIndex{
            get{
                return (int)GetValue(SelectedIndexProperty);
            }
            set{
                SetValue(SelectedIndexProperty, value);
            }
        }
        
        /// <summary>
        /// Holds the tabs and dividers as its children and is this element's only visual child.
        /// </summary>
        TabLayoutPanel _VisualHost;
        public DockViewTabPanel()
        {
            _VisualHost = new TabLayoutPanel(this);
            AddLogicalChild(_VisualHost);
            AddVisualChild(_VisualHost);
        }

        /// <summary>
        /// Exactly one visual child exists, which is why GetVisualChild returns the inner panel for
        /// any index.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            return _VisualHost;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            _VisualHost.Measure(availableSize);
            return _VisualHost.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _VisualHost.Arrange(new Rect(new Point(0, 0), finalSize));
            return _VisualHost.RenderSize;
        }    
        
        /// <summary>
        /// Tabs left of the selection keep their index, tabs right of it move down by one, and the
        /// selected tab takes the top tab slot; dividers are numbered after all tabs so they draw
        /// above every tab. With 4 tabs and SelectedIndex 1 the tabs get 0, 3, 1, 2 and three
        /// dividers get 4, 5, 6. With SelectedIndex -1 each tab gets i - 1.
        /// </summary>
        private void UpdateZIndicies(){
            int childCount = 0;
            int selected = this.SelectedIndex;
            if(_Children!=null){
                childCount = _Children.Count;
                for(int i=0; i<_Children.Count; i++){
                    UIElement e = _Children[i];
                    if(i<selected){
                        e.SetValue(Panel.ZIndexProperty, i);
                    } else if(i==selected){
                        e.SetValue(Panel.ZIndexProperty, _Children.Count-1);
                    } else {
                        e.SetValue(Panel.ZIndexProperty, i - 1);
                    }
                }
            }
            if(_Dividers!=null){
                for(int i=0; i<_Dividers.Count; i++){
                    UIElement d = _Dividers[i];
                    d.SetValue(Panel.ZIndexProperty, childCount + i);
                }
            }
        }

        #region IItemsSource 成员

        /// <summary>
        /// Hands out the same live Children collection, so edits made through this list also reach
        /// the inner panel.
        /// </summary>
        IList IItemsSource.Items {
            get { return Children; }
        }

        #endregion

        /// <summary>
        /// Positions the host's tabs and dividers by iterating the host's collections rather than
        /// its own Children.
        /// </summary>
        class TabLayoutPanel : Panel {
            private DockViewTabPanel _Host;
            public TabLayoutPanel(DockViewTabPanel host) {
                _Host = host;
            }

            protected override Size MeasureOverride(Size availableSize) {
                double availableHeight = 0;
                double totalWidth = 0;
                double infiniteWidth = double.PositiveInfinity;

                for (int i = 0; i < _Host.Children.Count; i++) {
                    UIElement child = _Host.Children[i];
                    // Tabs get unlimited width so each reports its natural width, and the row
                    // height becomes the tallest tab's height, against which the dividers are then
                    // measured.
                    child.Measure(new Size(infiniteWidth, availableSize.Height));
                    totalWidth += child.DesiredSize.Width;
                    if (child.DesiredSize.Height > availableHeight) {
                        availableHeight = child.DesiredSize.Height;
                    }
                }

                if (_Host._Dividers != null) {
                    for (int i = 0; i < _Host._Dividers.Count; i++) {
                        UIElement div = _Host._Dividers[i];
                        div.Measure(new Size(double.PositiveInfinity, availableHeight));
                        totalWidth += div.DesiredSize.Width;
                    }
                }

                // Under an unbounded width the summed natural widths are reported, otherwise the
                // whole available width is claimed; overlap is not subtracted here.
                return new Size(double.IsPositiveInfinity(availableSize.Width) ? totalWidth : availableSize.Width, availableHeight);
            }

            protected override Size ArrangeOverride(Size finalSize) {
                double x = 0;
                double overlapDepth = _Host.OverlapDepth;
                int visibleCount = _Host.Children.Count;

                // Accumulates each tab's width minus overlap plus the divider after it and stops
                // at the first tab whose right edge passes finalSize.Width; that index becomes the
                // number of tabs that fit. Widths 100, 100, 100 with overlap 10, no dividers and
                // width 250 give edges 100, 190, 280, so visibleCount is 2.
                for (int i = 0; i < _Host.Children.Count; i++) {
                    if (i > 0) {
                        x -= overlapDepth;
                    }
                    x += _Host.Children[i].DesiredSize.Width;
                    // The last tab has no divider after it, hence the i < Count - 1 test.
                    if ((_Host._Dividers != null) && (_Host._Dividers.Count > i) && i<_Host.Children.Count-1) {
                        x += _Host._Dividers[i].DesiredSize.Width;
                    }

                    if (x > finalSize.Width) {
                        visibleCount = i;
                        break;
                    }
                }

                // Strip mode gives tabs that fit their natural width and the full height, and
                // hides the rest; dividers are not arranged in this branch.
                if (!_Host.IsDocumentView) {
                    double dx = 0;
                    double dy = 0;
                    double dh = finalSize.Height;
                    for (int i = 0; i < visibleCount; i++) {
                        UIElement child = _Host.Children[i];
                        child.Visibility = Visibility.Visible;
                        child.Arrange(new Rect(dx, dy, child.DesiredSize.Width, dh));
                        dx += child.DesiredSize.Width;

                        dx -= overlapDepth;
                    }
                    for (int i = visibleCount; i < _Host.Children.Count; i++) {
                        _Host.Children[i].Visibility = Visibility.Hidden;
                    }
                }
                else {
                    double dx = 0;
                    double dy = 0;
                    double dh = finalSize.Height;
                    double width = double.PositiveInfinity;
                    // When some tabs overflow, every tab gets one shared width: finalSize.Width
                    // minus the first divider's width times visibleCount, floored at 1, then
                    // divided by the total tab count. With width 300, 4 tabs, 2 fitting and
                    // dividers 4 wide, that is (300 - 8) / 4 = 73 per tab.
                    if (visibleCount < _Host.Children.Count) {
                        width = finalSize.Width;
                        if ((_Host._Dividers != null) && (_Host._Dividers.Count > 0)) {
                            width -= _Host._Dividers[0].DesiredSize.Width * visibleCount;
                        }
                        if (width < 1) {
                            width = 1;
                        }
                        width /= _Host.Children.Count; ;
                    }
                    // Every tab is arranged in this mode, each followed by its divider except the
                    // last, with the overlap taken off after each tab.
                    for (int i = 0; i < _Host.Children.Count; i++) {
                        UIElement child = _Host.Children[i];
                        if (double.IsPositiveInfinity(width)) {
                            child.Arrange(new Rect(dx, dy, child.DesiredSize.Width, dh));
                            dx += child.DesiredSize.Width;
                        }
                        else {
                            child.Arrange(new Rect(dx, dy, width, dh));
                            dx += width;
                        }

                        if ((_Host._Dividers != null) && (_Host._Dividers.Count > i) && i<_Host.Children.Count-1) {
                            UIElement div = _Host._Dividers[i];
                            div.Arrange(new Rect(dx, dy, div.DesiredSize.Width, dh));
                            dx += div.DesiredSize.Width;
                        }
                        dx -= overlapDepth;
                    }
                }
                // FrameworkElement's base arrange returns finalSize, which becomes this panel's
                // arranged size.
                return base.ArrangeOverride(finalSize);
            }
        }
        
        /// <summary>
        /// A template change rebuilds all dividers so existing presenters do not keep the old
        /// template.
        /// </summary>
        private static void OnDividerTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e){
            ((DockViewTabPanel)d).UpdateDividers(true);
        }
        
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e){
            ((DockViewTabPanel)d).UpdateZIndicies();
        }
        
        /// <summary>
        /// Clamps rather than rejects: with 3 tabs a value of 7 becomes 2 and -5 becomes 0, and no
        /// tabs at all forces -1. So -1 survives only while there are no tabs.
        /// </summary>
        private static object OnCoerceSelectedIndex(DependencyObject d, object value){
            int index = (int)value;
            DockViewTabPanel panel = ((DockViewTabPanel)d);
            if(panel._Children==null || panel._Children.Count==0){
                index = -1;
            }
            else if(index < 0){
                index = 0;
            }
            else if(index>=panel._Children.Count){
                index = (panel._Children.Count - 1);
            }
            return index;
        }
        
        /// <summary>
        /// On Reset the inner panel is cleared, which removes the dividers too, so _Dividers is
        /// nulled and the current tabs are re-added. The divider pass at the end then recreates
        /// dividers after them. Other actions remove OldItems and append NewItems.
        /// </summary>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e){
            if(e.Action==NotifyCollectionChangedAction.Reset){
                _VisualHost.Children.Clear();
                _Dividers = null;
                foreach(UIElement element in _Children){
                    _VisualHost.Children.Add(element);
                }
            }
            if(e.OldItems!=null){
                foreach(UIElement element in e.OldItems){
                    _VisualHost.Children.Remove(element);
                }
            }
            if(e.NewItems!=null){
                foreach(UIElement element in e.NewItems){
                    _VisualHost.Children.Add(element);
                }
            }
            // Re-coercion pulls SelectedIndex back into range after edits, for example from -1 to
            // 0 when the first tab arrives. The divider update after it also refreshes z-indices
            // for the new count.
            CoerceValue(SelectedIndexProperty);
            UpdateDividers(false);
        }
    }
}
