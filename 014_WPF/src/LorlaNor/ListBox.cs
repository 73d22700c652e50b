/*
 * A list control built on a custom Selector base. It supports single, multiple and extended
 * selection, driven by the mouse, the keyboard, focus changes and an optional select-all checkbox,
 * and it lets items be reordered by dragging. Mouse-down on an item enters through
 * HandleItemMouseDown, while keys arrive through OnKeyDown and focus moves through a class
 * handler. All three meet in _SelectOnlyThisItem, _ToggleSelected and _ShiftSelect, which share an
 * anchor item and an active container, both held as weak references. Turning ShowCheckBoxes on
 * coerces SelectionMode to Multiple and routes SelectAll and UnselectAll through the template's
 * checkbox, whose tri-state value UpdateSelectAllState keeps in step with the selection. For
 * drag-and-drop, drag-over shows a drop indicator, and a drop removes the source item from its
 * owner and inserts it beside the target container.
 */
namespace LorlaNor {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Linq;
    using global::Controls.Internal;

    /// <summary>
    /// Displays a list of items that can be multiselected.
    /// </summary>
    [Obfuscation( Feature = "rename", Exclude = true, ApplyToMembers = false )]
#pragma warning disable 4014
    [StyleTypedProperty( Property = "ItemContainerStyle", StyleTargetType = typeof( ListBoxItem ) )]
    [Localizability( LocalizationCategory.ListBox )]
    public class ListBox : LorlaNor.Primitives.Selector, IThemedControl, IItemDragDropHandler {
        #region fields
        /// <summary>
        /// Anchor data item for Shift range selection, read and written through SelectedItemRef.
        /// Because it is weak, an item dropped from every other reference is collected, and the
        /// anchor then reads as null.
        /// </summary>
        private WeakReference _anchorItemWeak;
        /// <summary>
        /// Exists only while this list holds mouse capture; OnIsMouseCapturedChanged creates,
        /// starts, stops and clears it.
        /// </summary>
        private DispatcherTimer _dispatchTimer;
        /// <summary>
        /// Backing reference for ActiveItemContainer, the container that the last selection action
        /// targeted.
        /// </summary>
        private WeakReference _lastSelectedWeak;
        /// <summary>
        /// Taken from the template part in the parts-changed handler; stays null until a template
        /// supplies a CheckBox with that part name.
        /// </summary>
        private CheckBox _selectAllCheckBox;
        /// <summary>
        /// True only while UpdateSelectAllState writes IsChecked. It stops
        /// OnSelectAllCheckBoxChanged from copying that derived checkbox state back onto every
        /// item.
        /// </summary>
        private bool _isUpdatingAllSelectionState;
        /// <summary>
        /// Created on the first OnApplyTemplate and reused for every later template, so the
        /// PartsChanged subscription is made only once.
        /// </summary>
        private TemplatePartBinder _partsHelper;
        internal const string PART_SelectAllCheckBox = "PART_SelectAllCheckBox";
        internal const string PartHeaderPresenter = "PART_HeaderPresenter";
        /// <summary>
        /// Built in the static constructor from resource text and bound there to the class-level
        /// select-all handlers.
        /// </summary>
        private static RoutedUICommand SelectAllCommand;
        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty SelectionModeProperty;
        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty SelectedItemsProperty;
        /// <summary>
        /// Identifies the <see cref="ShowCheckBoxes"/> property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static DependencyProperty ShowCheckBoxesProperty;
        /// <summary>
        /// Only stored here; whatever reads ShowFooter and FooterTemplate is outside this class.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static DependencyProperty ShowFooterProperty;
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static DependencyProperty FooterTemplateProperty;
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static DependencyProperty ShowHeaderProperty;
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static DependencyProperty HeaderTemplateProperty;
        /// <summary>
        /// Registered as an inheriting attached property, so a value set on the list flows down the
        /// element tree to its descendants, item containers included. AllowDragCopy is registered
        /// the same way.
        /// </summary>
        public static readonly DependencyProperty AllowDragItemProperty;
        public static readonly DependencyProperty AllowDragCopyProperty;
        /// <summary>
        /// A plain property defaulting to true, unlike the two inheriting drag flags above.
        /// </summary>
        public static readonly DependencyProperty AllowDropItemProperty;
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty DropHighlightBrushProperty;

        /// <summary>
        /// These three events bubble. _HandleItemDragEvent raises the drag-over and drop events so
        /// that handlers can set Canceled before the list acts.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly RoutedEvent ItemBeginDragEvent;
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly RoutedEvent ItemDragOverEvent;
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly RoutedEvent ItemDropEvent;

        /// <summary>
        /// Created in the constructor. Drag-over shows it between two containers, and
        /// ClearDragState hides it.
        /// </summary>
        private DropIndicatorAdorner _dropAnimHelper;
        #endregion

        #region Properties
        [Obfuscation( Feature = "rename", Exclude = true )]
        public SelectionMode SelectionMode {
            get {
                return (SelectionMode)GetValue( SelectionModeProperty );
            }
            set {
                SetValue( SelectionModeProperty, value );
            }
        }

        /// <summary>
        /// Receives the value after coercion, so _isMultiSelect follows the effective mode. With
        /// ShowCheckBoxes on, that mode is Multiple whatever was set.
        /// </summary>
        private static void _OnSelectionModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            ListBox ctrl = (ListBox)d;
            ctrl._SetMultiSelect( ctrl.SelectionMode );
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Bindable( true )]
        public IList SelectedItems {
            get {
                return _contSelectedItems;
            }
        }

        /// <summary>
        /// Changing this re-runs SelectionMode coercion through _OnShowCheckBoxesChanged.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public bool ShowCheckBoxes {
            get {
                return (bool)GetValue( ShowCheckBoxesProperty );
            }
            set {
                SetValue( ShowCheckBoxesProperty, value );
            }
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        public bool ShowFooter {
            get {
                return (bool)GetValue( ShowFooterProperty );
            }
            set {
                SetValue( ShowFooterProperty, value );
            }
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        public DataTemplate FooterTemplate {
            get {
                return (DataTemplate)GetValue( FooterTemplateProperty );
            }
            set {
                SetValue( FooterTemplateProperty, value );
            }
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        public bool ShowHeader {
            get {
                return (bool)GetValue( ShowHeaderProperty );
            }
            set {
                SetValue( ShowHeaderProperty, value );
            }
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        public DataTemplate HeaderTemplate {
            get {
                return (DataTemplate)GetValue( HeaderTemplateProperty );
            }
            set {
                SetValue( HeaderTemplateProperty, value );
            }
        }

        public bool AllowDragItem {
            get {
                return (bool)GetValue( AllowDragItemProperty );
            }
            set {
                SetValue( AllowDragItemProperty, value );
            }
        }

        public bool AllowDragCopy {
            get {
                return (bool)GetValue( AllowDragCopyProperty );
            }
            set {
                SetValue( AllowDragCopyProperty, value );
            }
        }

        public bool AllowDropItem {
            get {
                return (bool)GetValue( AllowDropItemProperty );
            }
            set {
                SetValue( AllowDropItemProperty, value );
            }
        }

        /// <summary>
        /// Handed to the drag-drop machinery through IItemDragDropHandler.GetDropIndicatorBrush.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public Brush DropHighlightBrush {
            get {
                return (Brush)GetValue( DropHighlightBrushProperty );
            }
            set {
                SetValue( DropHighlightBrushProperty, value );
            }
        }
        #endregion

        #region events
	    [Obfuscation( Feature = "rename", Exclude = true )]
        public event ItemDragEventHandler ItemBeginDrag {
            add { AddHandler( ItemBeginDragEvent, value ); }
            remove { RemoveHandler( ItemBeginDragEvent, value ); }
        }

	    [Obfuscation( Feature = "rename", Exclude = true )]
        public event ItemDragOverEventHandler ItemDragOver {
            add { AddHandler( ItemDragOverEvent, value ); }
            remove { RemoveHandler( ItemDragOverEvent, value ); }
        }

	    [Obfuscation( Feature = "rename", Exclude = true )]
        public event ItemDropEventHandler ItemDrop {
            add { AddHandler( ItemDropEvent, value ); }
            remove { RemoveHandler( ItemDropEvent, value ); }
        }
        #endregion

        /// <summary>
        /// Registers every property, event and handler for the type. SelectAllCommand is created
        /// first because the command registration at the end hands it to CommandHelper.
        /// </summary>
        static ListBox() {
            // init static data
            SelectAllCommand = new RoutedUICommand( ResourceStrings.GetResourceString( "ListBoxSelectAllText" ), "SelectAll", typeof( ListBox ) );

            // Register dependency properties
            SelectionModeProperty = DependencyProperty.Register( "SelectionMode",
                                typeof( SelectionMode ), typeof( ListBox ),
 new FrameworkPropertyMetadata( SelectionMode.Single, _OnSelectionModeChanged, _CoerceSelectionMode ) );
            // Reuses a property supplied by the base selector rather than registering a new one,
            // so SelectedItems and the base share one identity.
            SelectedItemsProperty = SelectorInternals.GetSelectedItemsImplProperty();
            ShowCheckBoxesProperty = DependencyProperty.Register( "ShowCheckBoxes",
                            typeof( bool ), typeof( ListBox ),
                            new FrameworkPropertyMetadata( false, _OnShowCheckBoxesChanged ) );
            ShowFooterProperty = DependencyProperty.Register( "ShowFooter",
                            typeof( bool ), typeof( ListBox ),
                            new FrameworkPropertyMetadata( BoxedBooleans.FalseValue ) );
            FooterTemplateProperty = DependencyProperty.Register( "FooterTemplate",
                            typeof( DataTemplate ), typeof( ListBox ),
                            null );
            ShowHeaderProperty = DependencyProperty.Register( "ShowHeader",
                            typeof( bool ), typeof( ListBox ),
                            new FrameworkPropertyMetadata( BoxedBooleans.FalseValue ) );
            HeaderTemplateProperty = DependencyProperty.Register( "HeaderTemplate",
                            typeof( DataTemplate ), typeof( ListBox ),
                            null );
            // Inherits means that setting AllowDragItem on the ListBox also answers for its item
            // containers, without a per-item setter.
            AllowDragItemProperty = DependencyProperty.RegisterAttached( "AllowDragItem",
                typeof( bool ), typeof( ListBox ), new FrameworkPropertyMetadata( false,
                    FrameworkPropertyMetadataOptions.Inherits ) );
            AllowDragCopyProperty = DependencyProperty.RegisterAttached( "AllowDragCopy",
                typeof( bool ), typeof( ListBox ), new FrameworkPropertyMetadata( false,
                    FrameworkPropertyMetadataOptions.Inherits ) );
            // Defaults to true, so a new list accepts drops unless AllowDropItem is turned off.
            AllowDropItemProperty = DependencyProperty.Register( "AllowDropItem",
                typeof( bool ), typeof( ListBox ), new FrameworkPropertyMetadata( true ) );
            DropHighlightBrushProperty = DependencyProperty.Register( "DropHighlightBrush",
                typeof( Brush ), typeof( ListBox ) );
            ItemBeginDragEvent = EventManager.RegisterRoutedEvent( "ItemBeginDrag", RoutingStrategy.Bubble,
                typeof( ItemDragEventHandler ), typeof( ListBox ) );
            ItemDragOverEvent = EventManager.RegisterRoutedEvent( "ItemDragOver", RoutingStrategy.Bubble,
                typeof( ItemDragOverEventHandler ), typeof( ListBox ) );
            ItemDropEvent = EventManager.RegisterRoutedEvent( "ItemDrop", RoutingStrategy.Bubble,
                typeof( ItemDropEventHandler ), typeof( ListBox ) );

            // Style metadata
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( ListBox ),
                new FrameworkPropertyMetadata( typeof( ListBox ) ) );

            // override metadata
            Control.IsTabStopProperty.OverrideMetadata( typeof( ListBox ),
                new FrameworkPropertyMetadata( BoxedBooleans.FalseValue ) );
            // Contained keeps arrow-key focus moves inside the list. TabNavigation Once makes Tab
            // enter the list a single time, at the tab-once element that _updateLastSelectedItem
            // sets.
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata( typeof( ListBox ),
                new FrameworkPropertyMetadata( KeyboardNavigationMode.Contained ) );
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata( typeof( ListBox ),
                new FrameworkPropertyMetadata( KeyboardNavigationMode.Once ) );
            ItemsControl.IsTextSearchEnabledProperty.OverrideMetadata( typeof( ListBox ),
                new FrameworkPropertyMetadata( BoxedBooleans.TrueValue ) );

            // The default items panel is a plain StackPanel. It is sealed before being stored as a
            // shared metadata default, because one template instance serves every ListBox.
            ItemsPanelTemplate itemsPanel = new ItemsPanelTemplate( new FrameworkElementFactory( typeof( StackPanel ) ) );
            itemsPanel.Seal();
            ItemsControl.ItemsPanelProperty.OverrideMetadata( typeof( ListBox ),
                new FrameworkPropertyMetadata( itemsPanel ) );

            // Register class handlers
            EventManager.RegisterClassHandler( typeof( ListBox ), Mouse.MouseUpEvent,
                new MouseButtonEventHandler( _HandleMouseUp ), true );
            // Focus changes can reselect items; see _HandleGotKeyboardFocus for which focus moves
            // count.
            EventManager.RegisterClassHandler( typeof( ListBox ), Keyboard.GotKeyboardFocusEvent,
                new KeyboardFocusChangedEventHandler( _HandleGotKeyboardFocus ) );

            // Register command handler
            CommandHelper.AddCommandHandler( typeof( ListBox ), SelectAllCommand,
                new ExecutedRoutedEventHandler( _HandleSelectAllCommand ),
               new CanExecuteRoutedEventHandler( _HandleSelectAllCanExecute ),
                KeyGestureParser.ParseKeyGesture( ResourceStrings.GetResourceString( "ListBoxSelectAllKey" ),
                    ResourceStrings.GetResourceString( "ListBoxSelectAllKeyDisplayString" ) ) );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListBox"/> class.
        /// </summary>
        public ListBox()
        {
            // A property-changed callback does not fire for the default value, so _isMultiSelect
            // is derived here from the registered default of Single, which gives false.
            _UpdateIsMultiSelect();
            // One adorner per list, reused across every drag over it.
            _dropAnimHelper = new DropIndicatorAdorner( this );
        }

        protected override void OnInitialized( EventArgs e ) {
            // Makes sure the theme is registered before the base class initializes, so later style
            // lookup can find it.
            ThemeHelper.EnsureThemeRegistered( this );
            base.OnInitialized( e );
        }

        /// <summary>
        /// The binder is created and subscribed only once, but Bind runs on every template
        /// application, so a new template's parts are looked up again.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            if( null == _partsHelper ) {
                _partsHelper = new TemplatePartBinder( this, PartHeaderPresenter,
                    new string[] { PART_SelectAllCheckBox } );
                _partsHelper.PartsChanged += _partsHelper_parts_changed;
            }
            _partsHelper.Bind();
        }

        /// <summary>
        /// Detaches the checkbox handlers from the old template's part and attaches them to the new
        /// one. Without this, a discarded checkbox could keep driving the selection, or a new
        /// checkbox would never reach OnSelectAllCheckBoxChanged.
        /// </summary>
        void _partsHelper_parts_changed( object sender, TemplatePartsChangedEventArgs e ) {
            e.OldParts.RemoveHandler( PART_SelectAllCheckBox, ToggleButton.CheckedEvent,
                OnSelectAllCheckBoxChanged );
            e.OldParts.RemoveHandler( PART_SelectAllCheckBox, ToggleButton.IndeterminateEvent,
                OnSelectAllCheckBoxChanged );
            e.OldParts.RemoveHandler( PART_SelectAllCheckBox, ToggleButton.UncheckedEvent,
                OnSelectAllCheckBoxChanged );
            e.NewParts.AddHandler( PART_SelectAllCheckBox, ToggleButton.CheckedEvent,
                OnSelectAllCheckBoxChanged );
            e.NewParts.AddHandler( PART_SelectAllCheckBox, ToggleButton.IndeterminateEvent,
                OnSelectAllCheckBoxChanged );
            e.NewParts.AddHandler( PART_SelectAllCheckBox, ToggleButton.UncheckedEvent,
                OnSelectAllCheckBoxChanged );
            // The field is overwritten only when the new parts include the checkbox. A part of
            // another type is stored as null by the as cast.
            if( null != e.NewParts.GetPart( PART_SelectAllCheckBox ) ) {
                _selectAllCheckBox = e.NewParts.GetPart( PART_SelectAllCheckBox ) as CheckBox;
            }
        }

        /// <summary>
        /// Checked, Unchecked and Indeterminate all arrive here. Indeterminate reads IsChecked as
        /// null, which is treated as false, so every affected item is deselected. Only containers
        /// that ContainerFromItem returns and that are enabled change. For example, checking the
        /// box on a five-item list with one disabled container selects the other four.
        /// </summary>
        internal void OnSelectAllCheckBoxChanged( object sender, RoutedEventArgs e ) {
            if( ShowCheckBoxes ) {
                if( false == _isUpdatingAllSelectionState ) {
                    bool isSelected = _selectAllCheckBox.IsChecked ?? false;
                    for( int i = 0; i < Items.Count; ++i ) {
                        ListBoxItem item = ItemContainerGenerator.ContainerFromItem( Items[ i ] )
                            as ListBoxItem;
                        if( null != item && item.IsEnabled ) {
                            item.IsSelected = isSelected;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ContainerFromIndex returns null for an index with no container, and the as cast also
        /// yields null for a container that is not a ListBoxItem.
        /// </summary>
        private ListBoxItem _GetContainerFromIndex( int index ) {
            return ItemContainerGenerator.ContainerFromIndex( index ) as ListBoxItem;
        }

        /// <summary>
        /// IndexFromContainer returns -1 for an element that is not one of this list's containers.
        /// </summary>
        private int _GetIndexFromContainer( ListBoxItem item ) {
            return this.ItemContainerGenerator.IndexFromContainer( item );
        }

        /// <summary>
        /// After the base prepares the selection, the item's container becomes the active one and
        /// is given the mode- and modifier-dependent handling in _UpdateSelectionStatus. An item
        /// without a container gets only the base handling.
        /// </summary>
        internal override void PrepareItemSelection( object o, Primitives.Selector.SelectionEventArgs info ) {
            base.PrepareItemSelection( o, info );
            ListBoxItem item = ItemContainerGenerator.ContainerFromItem( o ) as ListBoxItem;
            if( null != item ) {
                ActiveItemContainer = item;
                _UpdateSelectionStatus( item );
            }
        }

        /// <summary>
        /// Items that are not already ListBoxItems (see IsItemItsOwnContainerOverride) each get a
        /// fresh ListBoxItem as their container.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride() {
            return new ListBoxItem();
        }

        /// <summary>
        /// Yields null when the reference was never set, when it was set to null, or when its
        /// target has been collected.
        /// </summary>
        private object _GetWeakReference( ref WeakReference weak ) {
            if( weak != null ) {
                return weak.Target;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Multiple and Extended both count as multi-select; SelectAll checks this flag.
        /// </summary>
        private void _SetMultiSelect( SelectionMode value ) {
            _isMultiSelect = ( value != SelectionMode.Single );
        }

        private void _UpdateIsMultiSelect() {
            SelectionMode value = (SelectionMode)DependencyPropertyInternals.GetDefaultValue(
                SelectionModeProperty, DependencyObjectType );
            _SetMultiSelect( value );
        }

        protected override bool IsItemItsOwnContainerOverride( object item ) {
            return item is ListBoxItem;
        }

        /// <summary>
        /// Selects the items between the anchor and the given container, inclusive. With no anchor,
        /// the last item in the internal selection is used, otherwise Items[0]. Example: anchor at
        /// index 5 and a click on index 2 swaps the indexes to 2..5, and items 2, 3, 4 and 5 are
        /// selected. When addNoneExisted is true, selected items outside 2..5 are first unselected.
        /// The anchor itself is left where it was.
        /// </summary>
        private void _ShiftSelect( ListBoxItem itemContainer, bool addNoneExisted ) {
            if( null == SelectedItemRef ) {
                //Use the last selected container as anchor to prevent dis-continuous
                //of selected items.
                IEnumerable<object> itemsSelected = _selectedItemsInternal.Cast<object>();
                if( itemsSelected.Count() > 0 )
                    SelectedItemRef = itemsSelected.ElementAt( itemsSelected.Count() - 1 );
                else
                    SelectedItemRef = Items[ 0 ]; //Assume first item
                if( null == SelectedItemRef )
                    return;
            }

            // The clicked container's index is compared with the anchor item's index in Items, and
            // the two are swapped so that index1 is never greater than index2.
            int index1 = _GetIndexFromContainer( itemContainer );
            int index2 = Items.IndexOf( SelectedItemRef );
            if( index1 > index2 ) {
                int temp = index1;
                index1 = index2;
                index2 = temp;
            }
            bool isUIUpdatingSuspended = false;
            // A batch is opened only when none is active. A call made inside an outer selection
            // change joins that batch instead of ending it early.
            if( false == SelectionChange.IsActive ) {
                isUIUpdatingSuspended = true;
                SelectionChange.BeginSelectionChange();
            }
            try {
                // Replacing mode: any selected item whose index lies outside index1..index2 is
                // removed, so only the range remains.
                if( addNoneExisted ) {
                    //Deselect selected items that are not in range
                    IEnumerable<object> itemsSelected = _selectedItemsInternal.Cast<object>();
                    for( int i = 0; i < itemsSelected.Count(); ++i ) {
                        object item = itemsSelected.ElementAt( i );
                        int index = Items.IndexOf( item );
                        if( index < index1 || index2 < index ) {
                            SelectionChange.UnselectItem( item );
                        }
                    }
                }

                // Walks the enumerator from the start up to index2 and selects only the positions
                // from index1 onward, passing items rather than containers, so unrealized items
                // are covered too.
                IEnumerator enumItems = ( (IEnumerable)Items ).GetEnumerator();
                for( int i = 0; i <= index2; ++i ) {
                    enumItems.MoveNext();
                    if( i >= index1 ) {
                        SelectionChange.SelectItem( enumItems.Current, true );
                    }
                }
            } finally {
                // Ends the batch only if this call began it; the finally block closes it even when
                // a select or unselect throws.
                if( isUIUpdatingSuspended ) {
                    SelectionChange.EndSelectionChange();
                }
            }
            ActiveItemContainer = itemContainer;
        }

        /// <summary>
        /// Moves the anchor and the active container to this item. A container that
        /// ItemFromContainer does not recognise returns UnsetValue and clears both. It also makes
        /// this container the tab-once element, so that tabbing back into the list lands on it.
        /// </summary>
        void _updateLastSelectedItem( ListBoxItem item ) {
            object data = ItemContainerGenerator.ItemFromContainer( item );
            if( data == DependencyProperty.UnsetValue ) {
                SelectedItemRef = null;
                ActiveItemContainer = null;
            } else {
                SelectedItemRef = data;
                ActiveItemContainer = item;
            }
            KeyboardNavigationInternals.SetTabOnceActiveElement( this, item );
        }

        /// <summary>
        /// Applies the selection rules for a container reached by focus or through
        /// PrepareItemSelection. Single selects only this item unless Ctrl is held. Multiple moves
        /// the anchor without changing the selection. Extended with Shift selects a range,
        /// replacing the selection unless Ctrl is also held. Extended without modifiers selects
        /// only this item, and Ctrl alone changes nothing.
        /// </summary>
        private void _UpdateSelectionStatus( ListBoxItem itemContainer ) {
            if( null == itemContainer )
                return;
            switch( this.SelectionMode ) {
                case SelectionMode.Single:
                    if( ( ModifierKeys.Control & Keyboard.Modifiers ) != ModifierKeys.Control ) {
                        _SelectOnlyThisItem( itemContainer );
                    }
                    break;
                case SelectionMode.Multiple:
                    _updateLastSelectedItem( itemContainer );
                    break;
                case SelectionMode.Extended:
                    if( ( ModifierKeys.Shift & Keyboard.Modifiers ) == ModifierKeys.Shift ) {
                        bool deselectOthers = ( ModifierKeys.Control & Keyboard.Modifiers ) != ModifierKeys.Control;
                        _ShiftSelect( itemContainer, deselectOthers );
                    } else {
                        if( ( ModifierKeys.Control & Keyboard.Modifiers ) != ModifierKeys.Control ) {
                            _SelectOnlyThisItem( itemContainer );
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Acts only for containers that belong to this list. SelectOnlyItem clears every other
        /// selection, then the container takes focus and becomes the new anchor.
        /// </summary>
        private void _SelectOnlyThisItem( ListBoxItem itemContainer ) {
            if( this == ItemsControl.ItemsControlFromItemContainer( itemContainer ) ) {
                object d = ItemContainerGenerator.ItemFromContainer( itemContainer );
                SelectionChange.SelectOnlyItem( d, true );
                    itemContainer.Focus();
                _updateLastSelectedItem( itemContainer );
            }
        }

        /// <summary>
        /// Flips one item's state without touching the others, then moves the anchor there whatever
        /// the new state.
        /// </summary>
        private void _ToggleSelected( ListBoxItem itemContainer ) {
            bool isSelected = !itemContainer.IsSelected;
            itemContainer.IsSelected = isSelected;
            _updateLastSelectedItem( itemContainer );
        }

        /// <summary>
        /// Entry point for a mouse press on one of this list's containers. A left press captures
        /// the mouse at subtree scope so that later moves over the items still reach the list, and
        /// it records the starting position that HandleItemMouseMove compares against.
        /// </summary>
        internal void HandleItemMouseDown( ListBoxItem itemContainer,
            MouseButton button ) {
            if( button == MouseButton.Left && Mouse.Captured != this ) {
                Mouse.Capture( this, CaptureMode.SubTree );
                SelectorInternals.InitializeMousePosition( this );
            }

            switch( SelectionMode ) {
                case SelectionMode.Single:
                    // Single mode: an unselected item becomes selected, and Ctrl on an already
                    // selected item deselects it. This is the only path that falls through to the
                    // anchor update at the end.
                    if( itemContainer.IsSelected ) {
                        // Toggle-select
                        if( ( ModifierKeys.Control & Keyboard.Modifiers ) == ModifierKeys.Control ) {
                            itemContainer.IsSelected = false;
                        }
                    } else {
                        itemContainer.IsSelected = true;
                    }
                    break;
                case SelectionMode.Multiple:
                    // _ToggleSelected already moves the anchor, so this returns rather than
                    // falling through.
                    _ToggleSelected( itemContainer );
                    return;
                case SelectionMode.Extended:
                    // A right press with no Ctrl or Shift keeps an existing selection when the
                    // item is already in it, and only moves the anchor there. Any other non-left
                    // press changes nothing.
                    if( button != MouseButton.Left ) {
                        if( button == MouseButton.Right
                            && ( Keyboard.Modifiers & ( ModifierKeys.Control | ModifierKeys.Shift ) ) == ModifierKeys.None ) {
                            if( itemContainer.IsSelected ) {
                                _updateLastSelectedItem( itemContainer );
                            } else {
                                _SelectOnlyThisItem( itemContainer );
                            }
                        }
                    } else {
                        // Left press in Extended mode. Ctrl and Shift together add the range to
                        // the current selection. Ctrl alone toggles the item, Shift alone replaces
                        // the selection with the range, and no modifier selects only this item.
                        if( ( Keyboard.Modifiers & ( ModifierKeys.Control | ModifierKeys.Shift ) ) != ( ModifierKeys.Control | ModifierKeys.Shift ) ) {
                            if( ( ModifierKeys.Control & Keyboard.Modifiers ) == ModifierKeys.Control ) {
                                // Toggle-select
                                _ToggleSelected( itemContainer );
                                return;
                            }
                            if( ( ModifierKeys.Shift & Keyboard.Modifiers ) == ModifierKeys.Shift ) {
                                _ShiftSelect( itemContainer, true );
                                return;
                            }
                            _SelectOnlyThisItem( itemContainer );
                        } else {
                            _ShiftSelect( itemContainer, false );
                            return;
                        }
                    }
                    return;
                default:
                    return;
            }
            _updateLastSelectedItem( itemContainer );
        }

        /// <summary>
        /// Extends a drag selection. Nothing happens unless this list holds the capture and the
        /// mouse has moved from the position recorded at mouse-down; the item under the pointer is
        /// then navigated to, carrying the current modifiers.
        /// </summary>
        internal void HandleItemMouseMove( ListBoxItem itemContainer ) {
            if( Mouse.Captured != this )
                return;
            if( false == SelectorInternals.GetDidMouseMove( this ) )
                return;

            _NavigateToItem( ItemContainerGenerator.ItemFromContainer( itemContainer ),
                new Primitives.Selector.SelectionEventArgs( Mouse.PrimaryDevice, Keyboard.Modifiers ) );
        }

        /// <summary>
        /// While capture lasts, repeats at the timer interval the same drag-selection update that
        /// OnMouseMove performs, as long as the left button is down.
        /// </summary>
        private void _HandleTick( object sender, EventArgs e ) {
            if( Mouse.LeftButton == MouseButtonState.Pressed ) {
                DragCaptureHelper.UpdateDragSelection( this, FocusedItem );
            }
        }

        /// <summary>
        /// Returns null only to fit DispatcherOperationCallback. A realized container is brought
        /// into view directly. Otherwise, when not grouping, a virtualizing host is asked to scroll
        /// to the item's index; with the default non-virtualizing StackPanel, an item without a
        /// container is not scrolled.
        /// </summary>
        private object _BringItemIntoView( object o ) {
            FrameworkElement e = ItemContainerGenerator.ContainerFromItem( o ) as FrameworkElement;
            if( e != null ) {
                e.BringIntoView();
            } else if( !IsGrouping ) {
                // The container has yet to be created and we are not grouping,
                // so let the items panel bring the item's index into view.
                if( Items.Contains( o ) ) {
                    VirtualizingPanel stackPanel = ItemsHost as VirtualizingPanel;
                    if( null != stackPanel ) {
                        VirtualizingPanelAccess.BringItemIntoView( stackPanel, Items.IndexOf( o ) );
                    }
                }
            }
            return null;
        }

        protected override AutomationPeer OnCreateAutomationPeer() {
            return new Automation.Peers.ListBoxAutomationPeer( this );
        }

        /// <summary>
        /// Coerces the value of the <see cref="SelectionMode"/> property.  When 
        /// <see cref="ShowCheckBoxes"/> is <see langword="true"/>, the <see cref="SelectionMode"/>
        /// is always <see cref="SelectionMode.Multiple"/>.
        /// </summary>
        private static object _CoerceSelectionMode( DependencyObject o, object value ) {
            // With ShowCheckBoxes true, the result is Multiple whatever value was set; otherwise
            // the value passes through unchanged.
            ListBox listBox = (ListBox)o;
            SelectionMode mode = (SelectionMode)value;
            if( listBox.ShowCheckBoxes ) {
                return SelectionMode.Multiple;
            }
            return value;
        }

        /// <summary>
        /// Re-runs coercion on the stored value, so turning checkboxes off restores any
        /// SelectionMode that was set while they were on.
        /// </summary>
        private static void _OnShowCheckBoxesChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            ( d as ListBox ).CoerceValue( SelectionModeProperty );
        }

        /// <summary>
        /// Reacts only to focus that keyboard input moved. The new focus must be one of this list's
        /// containers, and the old focus must be the list itself or inside it. A ContentElement old
        /// focus is first mapped to its parent UIElement. So arrowing between items updates the
        /// selection, while tabbing in from outside does not.
        /// </summary>
        private static void _HandleGotKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e ) {
            ListBox listBox = (ListBox)sender;

            if( false == KeyboardNavigationInternals.IsKeyboardMostRecentInput() ) {
                return;
            }

            ListBoxItem newContainerFocus = e.NewFocus as ListBoxItem;

            if( null != newContainerFocus
                && ItemsControl.ItemsControlFromItemContainer( newContainerFocus ) == listBox ) {
                DependencyObject oldFocus = e.OldFocus as DependencyObject;
                Visual sourceVisual = oldFocus as Visual;
                if( null == sourceVisual ) {
                    ContentElement ce = oldFocus as ContentElement;
                    if( null != ce ) {
                        sourceVisual = KeyboardNavigationInternals.GetParentUIElementFromContent( ce );
                    }
                }

                // The && binds tighter than ||: either the old focus lay inside the list, or the
                // old focus was the list itself.
                if( ( null != sourceVisual )
                    && listBox.IsAncestorOf( sourceVisual )
                    || oldFocus == listBox) {
                    listBox.ActiveItemContainer = newContainerFocus;
                    listBox._UpdateSelectionStatus( newContainerFocus );
                }
            }
        }

        /// <summary>
        /// A single timer at SystemIdle priority runs for as long as capture lasts. The null check
        /// stops a second capture notification from creating a second timer, and losing capture
        /// stops the timer and drops it.
        /// </summary>
        protected override void OnIsMouseCapturedChanged( DependencyPropertyChangedEventArgs e ) {
            if( IsMouseCaptured ) {
                if( null == _dispatchTimer ) {
                    _dispatchTimer = new DispatcherTimer( DispatcherPriority.SystemIdle );
                    _dispatchTimer.Interval = DragCaptureHelper.TimerInterval;
                    _dispatchTimer.Tick += _HandleTick;
                    _dispatchTimer.Start();
                }
            } else {
                if( null != _dispatchTimer ) {
                    _dispatchTimer.Stop();
                    _dispatchTimer = null;
                }
            }

            base.OnIsMouseCapturedChanged( e );
        }

        /// <summary>
        /// Keys this method handles are marked Handled; any key it leaves unhandled is passed to
        /// the base in the final step.
        /// </summary>
        protected override void OnKeyDown( KeyEventArgs e ) {
            bool handled = true;
            switch( e.Key ) {
                case Key.Space:
                case Key.Return:
                    // Return counts as selection only when AcceptsReturn is set on the list;
                    // otherwise it is left to the base.
                    if( e.Key == Key.Return ) {
                        if( false == (bool)GetValue( KeyboardNavigation.AcceptsReturnProperty ) ) {
                            handled = false;
                            break;
                        }
                    }
                    ListBoxItem focusItem = e.OriginalSource as ListBoxItem;
                    // Alt without Ctrl is left unhandled, so Alt key combinations pass through.
                    if( ( Keyboard.Modifiers & ( ModifierKeys.Alt | ModifierKeys.Control ) ) == ModifierKeys.Alt ) {
                        handled = false;
                        break;
                    }
                    // While a text-search prefix is being typed, Space belongs to the search text
                    // rather than to selection.
                    if( IsTextSearchEnabled ) {
                        if( Keyboard.Modifiers == ModifierKeys.None ) {
                            TextSearch textSearch = TextSearchAccess.EnsureTextSearch( this );
                            if( null != textSearch ) {
                                if( TextSearchAccess.GetCurrentPrefix( textSearch ) != string.Empty ) {
                                    handled = false;
                                    break;
                                }
                            }
                        }
                    }

                    // The key must come from one of this list's own containers; a Space in a
                    // nested list's item or in another element is not handled here.
                    if( null == focusItem
                        || ItemsControl.ItemsControlFromItemContainer( focusItem ) != this ) {
                        handled = false;
                        break;
                    }

                    switch( SelectionMode ) {
                        case SelectionMode.Single:
                            if( ( Keyboard.Modifiers & ModifierKeys.Control ) != ModifierKeys.Control ) {
                                _SelectOnlyThisItem( focusItem );
                            } else {
                                _ToggleSelected( focusItem );
                            }
                            break;
                        case SelectionMode.Multiple:
                            _ToggleSelected( focusItem );
                            break;
                        // Extended: Ctrl alone toggles, Shift alone selects a range replacing the
                        // selection, and no modifier selects only this item. Ctrl and Shift
                        // together reach the last branch and are left unhandled.
                        case SelectionMode.Extended:
                            if( ( Keyboard.Modifiers & ( ModifierKeys.Control | ModifierKeys.Shift ) ) ==
                                ModifierKeys.Control ) {
                                _ToggleSelected( focusItem );
                            } else if( ( Keyboard.Modifiers & ( ModifierKeys.Control | ModifierKeys.Shift ) ) ==
                                ModifierKeys.Shift ) {
                                _ShiftSelect( focusItem, true );
                            } else if( ( Keyboard.Modifiers & ModifierKeys.Shift ) != ModifierKeys.Shift ) {
                                _SelectOnlyThisItem( focusItem );
                            } else {
                                handled = false;
                            }
                            break;
                    }
                    break;
                // PageUp, PageDown, Home and End are passed to base selector helpers with the
                // key's device and modifiers.
                case Key.PageUp:
                    _RaiseSelectionChangeWithKeyboard( FocusNavigationDirection.Up, new Primitives.Selector.SelectionEventArgs( e.Device,
                        Keyboard.Modifiers ) );
                    break;
                case Key.PageDown:
                    _RaiseSelectionChangeWithKeyboard( FocusNavigationDirection.Down, new Primitives.Selector.SelectionEventArgs( e.Device,
                        Keyboard.Modifiers ) );
                    break;
                case Key.End:
                    _MakeSureLastItemSelected( new Primitives.Selector.SelectionEventArgs( e.Device, Keyboard.Modifiers ) );
                    break;
                case Key.Home:
                    _MakeSureFirstItemSelected( new Primitives.Selector.SelectionEventArgs( e.Device, Keyboard.Modifiers ) );
                    break;
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    KeyboardNavigationInternals.ShowFocusVisual();
                    // A key across the logical orientation scrolls the viewer instead of moving
                    // focus, as long as there is room to scroll. Example: in a horizontal list
                    // with VerticalOffset 0 and ScrollableHeight 40, Down scrolls; at offset 40 it
                    // moves focus.
                    bool scrolled = null != _scrollInfoViewer;
                    if( scrolled ) {
                        scrolled = ( e.Key == Key.Down && IsLogicalHorizontal &&
                          DoubleComparer.IsGreaterThan( _scrollInfoViewer.ScrollableHeight, _scrollInfoViewer.VerticalOffset ) ) ||
                          ( e.Key == Key.Up && IsLogicalHorizontal &&
                          DoubleComparer.IsGreaterThan( _scrollInfoViewer.VerticalOffset, 0d ) ) ||
                          ( e.Key == Key.Right && IsLogicalVertical &&
                          DoubleComparer.IsGreaterThan( _scrollInfoViewer.ScrollableWidth, _scrollInfoViewer.HorizontalOffset ) ) ||
                          ( e.Key == Key.Left && IsLogicalVertical &&
                          DoubleComparer.IsGreaterThan( _scrollInfoViewer.HorizontalOffset, 0d ) );
                    }
                    if( scrolled ) {
                        ScrollViewerAccess.ScrollByKey( _scrollInfoViewer, e );
                    } else {
                        ListBoxItem focusItem1 = e.OriginalSource as ListBoxItem;
                        if( null != focusItem1
                            && ItemsControl.ItemsControlFromItemContainer( focusItem1 ) == this ) {
                            // Focus moves from the item in the key's direction; if no element
                            // accepts focus, the key is left unhandled for the base.
                            if( focusItem1.MoveFocus( new TraversalRequest(
                                KeyboardNavigationInternals.ToFocusDirection( e.Key ) ) ) ) {
                                break;
                            }
                            handled = false;
                        } else if( e.OriginalSource == this ) {
                            _MakeSureFirstItemSelected( Primitives.Selector.SelectionEventArgs.Empty );
                        } else {
                            handled = false;
                        }
                    }
                    break;
                case Key.Divide:
                case Key.Oem2:
                    // Ctrl with either of these keys selects all, but only in Extended mode.
                    if( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control
                        && SelectionMode == SelectionMode.Extended ) {
                        SelectAll();
                    } else {
                        handled = false;
                    }
                    break;
                case Key.Oem5:
                    // Ctrl with Oem5 in Extended mode collapses the selection to the focused
                    // item's container. It does nothing when that item has no container.
                    if( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control
                        && SelectionMode == SelectionMode.Extended ) {
                        ListBoxItem item = ItemContainerGenerator.ContainerFromItem( FocusedItem ) as ListBoxItem;
                        if( null == item )
                            break;
                        _SelectOnlyThisItem( item );
                    } else {
                        handled = false;
                    }
                    break;
                default:
                    handled = false;
                    break;
            }
            if( handled ) {
                e.Handled = true;
            } else {
                base.OnKeyDown( e );
            }
        }

        /// <summary>
        /// Registered with handledEventsToo, so a left-button release ends capture and drag
        /// selection even when an item has marked the event handled. Losing capture also stops the
        /// tick timer.
        /// </summary>
        private static void _HandleMouseUp( object sender, MouseButtonEventArgs e ) {
            if( e.ChangedButton == MouseButton.Left ) {
                ListBox listBox = (ListBox)sender;
                listBox.ReleaseMouseCapture();
                SelectorInternals.ResetMousePosition( listBox );
            }
        }

        /// <summary>
        /// Acts only when the move starts on the list itself, not on an item, while this list holds
        /// capture. If the left button is down, the drag selection continues; if it was released
        /// without a mouse-up reaching the list, capture is released here.
        /// </summary>
        protected override void OnMouseMove( MouseEventArgs e ) {
            if( e.OriginalSource == this && Mouse.Captured == this ) {
                if( Mouse.LeftButton == MouseButtonState.Pressed ) {
                    DragCaptureHelper.UpdateDragSelection( this, FocusedItem );
                } else {
                    ReleaseMouseCapture();
                    SelectorInternals.ResetMousePosition( this );
                }
            }

            base.OnMouseMove( e );
        }

        /// <summary>
        /// CanExecute is set only in Extended mode; in the other modes it keeps the default of
        /// false.
        /// </summary>
        private static void _HandleSelectAllCanExecute( object target, CanExecuteRoutedEventArgs args ) {
            if( ( target as ListBox ).SelectionMode == SelectionMode.Extended ) {
                args.CanExecute = true;
            }
        }

        /// <summary>
        /// The mode is checked again, so a direct execution in another mode does nothing instead of
        /// reaching SelectAll's exception.
        /// </summary>
        private static void _HandleSelectAllCommand( object target, ExecutedRoutedEventArgs args ) {
            ListBox listBox = target as ListBox;
            if( listBox.SelectionMode == SelectionMode.Extended ) {
                listBox.SelectAll();
            }
        }

        /// <summary>
        /// In Single mode SelectedItem can change through the public API without any click, so the
        /// anchor and tab-once element are moved to its container here. The item is used directly
        /// when it is a ListBoxItem itself.
        /// </summary>
        protected override void OnSelectionChanged( SelectionChangedEventArgs e ) {
            base.OnSelectionChanged( e );

            // In 'Single' selection mode, update the selection when SelectedItem changes. 
            // SelectedItem can be changed independently via the public API
            if( SelectionMode == SelectionMode.Single && null != SelectedItem ) {
                ListBoxItem item = SelectedItem as ListBoxItem;
                if( null == item ) {
                    item = ItemContainerGenerator.ContainerFromItem( SelectedItem ) as ListBoxItem;
                }
                if( null != item ) {
                    _updateLastSelectedItem( item );
                }
            }

            // The automation peer is fetched and selection events raised only when some automation
            // client listens for one of these events.
            if( AutomationPeer.ListenerExists( AutomationEvents.SelectionPatternOnInvalidated ) ||
              AutomationPeer.ListenerExists( AutomationEvents.SelectionItemPatternOnElementSelected ) ||
              AutomationPeer.ListenerExists( AutomationEvents.SelectionItemPatternOnElementAddedToSelection ) ||
              AutomationPeer.ListenerExists( AutomationEvents.SelectionItemPatternOnElementRemovedFromSelection ) ) {
                System.Windows.Automation.Peers.ListBoxAutomationPeer listBoxPeer = UIElementAutomationPeer.CreatePeerForElement( this )
                    as System.Windows.Automation.Peers.ListBoxAutomationPeer;
                if( null != listBoxPeer ) {
                    AutomationNotifier.RaiseSelectionEvents( listBoxPeer, e );
                }
            }
        }

        protected override void PrepareContainerForItemOverride( DependencyObject element, object item ) {
            base.PrepareContainerForItemOverride( element, item );

            // A Separator item gets its container prepared by a separate helper.
            if( item is System.Windows.Controls.Separator ) {
                SeparatorAccess.PrepareSeparatorContainer( element as Control );
            }
        }

        /// <summary>
        /// If containers are still being generated, the scroll is posted at Loaded priority so it
        /// runs after generation; otherwise it runs at once.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public void ScrollIntoView( object item ) {
            if( ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated ) {
                this.Dispatcher.BeginInvoke( DispatcherPriority.Loaded, new DispatcherOperationCallback( _BringItemIntoView ), item );
            } else {
                _BringItemIntoView( item );
            }
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        public void SelectAll() {
            if( !_isMultiSelect ) {
                throw new NotSupportedException( ResourceStrings.GetResourceString( "ListBoxSelectAllSelectionMode" ) );
            }

            if( ShowCheckBoxes ) {
                if( null != _selectAllCheckBox ) {
                    _selectAllCheckBox.IsChecked = true;
                    return;
                }
            }
            SelectorInternals.SelectAllItems( this );
        }

        /// <summary>
        /// Returns the base helper's result for replacing the whole selection with the given items.
        /// </summary>
        protected bool SetSelectedItems( IEnumerable selectedItems ) {
            return SelectorInternals.SetSelectedItems( this, selectedItems );
        }

        /// <summary>
        /// Unlike SelectAll, this runs in every mode. With the checkbox present, unchecking it
        /// deselects the realized, enabled containers.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public void UnselectAll() {
            if( ShowCheckBoxes ) {
                if( null != _selectAllCheckBox ) {
                    _selectAllCheckBox.IsChecked = false;
                    return;
                }
            }

            SelectorInternals.UnselectAllItems( this );
        }

        #region private properties

        /// <summary>
        /// Setting null still creates a WeakReference, with a null target, so the getter returns
        /// null.
        /// </summary>
        internal object SelectedItemRef {
            get {
                return _GetWeakReference( ref _anchorItemWeak );
            }
            set {
                _anchorItemWeak = new WeakReference( value );
            }
        }

        /// <summary>
        /// Tells the template's ScrollViewer that the list handles scrolling keys itself, as
        /// OnKeyDown does through ScrollByKey.
        /// </summary>
        protected override bool HandlesScrolling {
            get {
                return true;
            }
        }

        /// <summary>
        /// Returns null once the container is collected or was never set, and also when the target
        /// is not a ListBoxItem.
        /// </summary>
        internal ListBoxItem ActiveItemContainer {
            get {
                return _GetWeakReference( ref _lastSelectedWeak ) as ListBoxItem;
            }
            set {
                _lastSelectedWeak = new WeakReference( value );
            }
        }

        #endregion //private properties

        #region IItemDragDropHandler Members

        /// <summary>
        /// Drag-over and drop share one path; the flag selects between showing the indicator and
        /// moving the item.
        /// </summary>
        void IItemDragDropHandler.OnItemDragOver( ItemDragOverEventArgs e ) {
            _HandleItemDragEvent( e, false );
        }

        void IItemDragDropHandler.OnItemDrop( ItemDropEventArgs e ) {
            _HandleItemDragEvent( e, true );
        }

        RoutedEvent IItemDragDropHandler.DragOverEvent() {
            return ItemDragOverEvent;
        }

        RoutedEvent IItemDragDropHandler.DropEvent() {
            return ItemDropEvent;
        }

        /// <summary>
        /// Cancels when the drop is not allowed or the item is dropped onto its own container.
        /// Otherwise the public event is raised so handlers can still cancel. The second target
        /// container, when present, is the insertion point, and targetLast2 becomes the container
        /// just before it, so the item lands between the two.
        /// </summary>
        private void _HandleItemDragEvent( ItemDragOverEventArgs args, bool isDrop ) {
            if( !ItemDragSource.IsDropAllowed( args.TargetItemContainer1, args.TargetItemContainer2 != null, true ) ) {
                args.Canceled = true;
                return;
            }

            if( args.SourceItemContainer == args.TargetItemContainer1 ) {
                args.Canceled = true;
                return;
            }

            RaiseEvent( args );

            if( false == args.Canceled ) {
                UIElement targetContainer = null != args.TargetItemContainer2 ?
                    args.TargetItemContainer2 : args.TargetItemContainer1;
                int targetIndex = ItemsControlHelper.IndexFromContainer( targetContainer );
                UIElement targetLast2 = null;
                // At index 0 (or -1), there is no previous container. If the cursor is below the
                // screen bottom of the last container, the last container stands in as the
                // previous one, so that a drop past the end is placed after it.
                if( targetIndex > 0 ) {
                    targetLast2 = ItemsControlHelper.ContainerFromIndex(
                        this, targetIndex - 1 );
                } else {
                    IntPoint position = new IntPoint();
                    DropTargetStateHelper.GetCursorPosition( ref position );
                    UIElement lastItem = ItemsControlHelper.ContainerFromIndex(
                        this, Items.Count - 1 );
                    if( null != lastItem ) {
                        Rect r = LayoutExtensions.GetScreenBounds( lastItem );
                        if( position.Y > r.Bottom ) {
                            targetLast2 = lastItem;
                        }
                    }
                }

                if( isDrop ) {
                    ListBoxItem newTargetItemContainer = null;
                    IItemsHost itemData = args.SourceItemContainer as IItemsHost;
                    if( null != itemData ) {
                        //Move the item
                        bool srcItemRemoved = false;
                        ItemsControl sourceOwner = itemData.GetParentItemsControl();
                        // The source is removed from its owner unless a drag is active with the
                        // copy modifier held, in which case the original stays.
                        if( ! itemData.IsDragActive()
                            || ! ItemDragSource.IsCopyModifierPressed( args ) ) {
                            srcItemRemoved = ItemsControlHelper.RemoveItem( sourceOwner,
                                args.SourceItem ) >= 0;
                        }
                        // Plain data items are inserted in all cases, but a ListBoxItem only after
                        // its removal succeeded, since one element cannot sit in two item
                        // collections at once. Other UIElements are not inserted. The new
                        // container is then selected.
                        if( ! ( args.SourceItem is UIElement )
                            || ( args.SourceItem is ListBoxItem && srcItemRemoved ) ) {
                            if( null != targetContainer ) {
                                // Insert item when has target
                                newTargetItemContainer = (ListBoxItem)ItemsControlHelper.InsertItemBetween(
                                    args.SourceItem, targetLast2, targetContainer );
                            } else {
                                // Append
                                newTargetItemContainer = (ListBoxItem)ItemsControlHelper.AddItem(
                                    this, args.SourceItem );
                            }
                            if( null != newTargetItemContainer ) {
                                newTargetItemContainer.IsSelected= true;
                            }
                        }
                    }
                } else {
                    // Drag-over only moves the indicator between the computed neighbours; the
                    // items are not changed.
                    _dropAnimHelper.ShowBetween( (IItemsHost)targetLast2,
                        (IItemsHost)targetContainer );
                }
            }
        }

        Brush IItemDragDropHandler.GetDropIndicatorBrush() {
            return DropHighlightBrush;
        }

        /// <summary>
        /// Hides the drop indicator once the drag state is cleared.
        /// </summary>
        void IItemDragDropHandler.ClearDragState() {
            _dropAnimHelper.Hide();
        }
        #endregion

        /// <summary>
        /// Derives the checkbox state from the counts: all selected gives checked, none gives
        /// unchecked, and anything else gives indeterminate. For example, 3 of 5 gives null. An
        /// empty list meets the first test, 0 == 0, so the box reads checked.
        /// </summary>
        internal void UpdateSelectAllState() {
            if( null != _selectAllCheckBox ) {
                // The flag makes the Checked, Unchecked or Indeterminate events raised by these
                // writes return early in OnSelectAllCheckBoxChanged. The finally block resets it
                // even if a write throws.
                _isUpdatingAllSelectionState = true;
                try {
                    if( SelectedItems.Count == Items.Count ) {
                        _selectAllCheckBox.IsChecked = true;
                    } else if( SelectedItems.Count == 0 ) {
                        _selectAllCheckBox.IsChecked = false;
                    } else {
                        _selectAllCheckBox.IsChecked = null;
                    }
                } finally {
                    _isUpdatingAllSelectionState = false;
                }
            }
        }

        protected override void OnItemsChanged( NotifyCollectionChangedEventArgs e ) {
            base.OnItemsChanged( e );
            // Adding or removing items changes the total that the select-all state compares
            // against, so the state is recomputed after the base has processed the change.
            UpdateSelectAllState();
        }
    }
}
