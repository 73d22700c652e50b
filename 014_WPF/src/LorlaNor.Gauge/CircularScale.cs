/*
 * Draws a value scale along an arc. It builds a list of tick values from Minimum, Maximum,
 * MajorInterval and MinorInterval, and hosts four children that all share the same bounds: a range
 * bar, a RadialPanel holding the ring definitions, an item host that lays out the ticks, and a
 * line element. Nearly every property that affects the ticks calls UpdateVirtualLabelItems. That
 * method rebuilds the ScaleTick list, clears the tick collection and re-adds every tick in one
 * batch. The resulting Reset notification releases the existing tick presenters, and the Add
 * notification asks the renderer to refresh them. Angle, origin, direction and ring visibility are
 * bound two-way into the RadialPanel so both objects hold the same values. A null options property
 * is coerced to a default instance, and each options object receives a back-reference to its
 * owning scale.
 */
namespace LorlaNor.Gauge
{
    using Controls.Internal;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    ///     The CircularScale represents a arc which can be divided into segments of equal size, it will
    ///     generate tickmarks and labels automatically according to some criterions, such as the 'Minimum',
    ///     'Maximum' and other properties which specifies various appearance properties, the CircularScale
    ///     also contains a set of 'RingDefinition' which divided the arc into fan-shaped regions, each region
    ///     can be customized its size and color, this can be used to indicate a good/poor region.
    /// </summary>
    [Obfuscation( Feature = "rename", Exclude = true, ApplyToMembers = false )]
    public class CircularScale : ScaleBase, IAngleRange, IThemedControl
    {
        /// <summary>
        /// ObservableCollection variant that appends a whole batch with a single set of
        /// notifications and reports a clear as one Reset.
        /// </summary>
        internal class ScaleTickCollection : System.Collections.ObjectModel.ObservableCollection<ScaleTick>
        {
            /// <summary>
            /// Inserts straight into the inner Items list, which skips the per-item events, and
            /// then raises the three notifications once. The Add event carries the entire Items
            /// list with no start index, not just the new ticks. OnTickCollectionChanged ignores
            /// the items it reports and only refreshes. An empty input still raises all three
            /// events.
            /// </summary>
            public void AddRange( IEnumerable<ScaleTick> collection )
            {
                if( Items.IsReadOnly )
                    throw new System.NotSupportedException( "ReadOnlyCollection" );

                // Appends after the existing items in enumeration order; with Count 3 and two
                // incoming ticks they land at indexes 3 and 4.
                int index = Count;
                foreach( ScaleTick item in collection )
                {
                    Items.Insert( index, item );
                    index++;
                }
                // "Count" and "Item[]" are the property names that WPF bindings on an
                // ObservableCollection listen for, so bound views re-read the size and the
                // indexer.
                OnPropertyChanged( new PropertyChangedEventArgs( "Count" ) );
                OnPropertyChanged( new PropertyChangedEventArgs( "Item[]" ) );
                OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, Items ) );
            }

            /// <summary>
            /// Clear() ends up here. The Reset event it raises makes OnTickCollectionChanged
            /// release every tick presenter.
            /// </summary>
            protected override void ClearItems()
            {
                // Throws if a CollectionChanged handler tries to change the collection while a
                // notification with several listeners is in progress.
                CheckReentrancy();
                Items.Clear();
                OnPropertyChanged( new PropertyChangedEventArgs( "Count" ) );
                OnPropertyChanged( new PropertyChangedEventArgs( "Item[]" ) );
                OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
            }
        }

        /// <summary>
        /// One position on the scale. It is a value type, so the list holds copies. IsFirst is set
        /// only on the Minimum tick, and IsLast only on a Maximum tick that CreateMajors appends;
        /// minors leave all three flags false.
        /// </summary>
        internal struct ScaleTick
        {
            double _value;
            bool _isMajor;
            bool _isFirst;
            bool _isLast;

            public double Value
            {
                get
                {
                    return _value;
                }

                set
                {
                    _value = value;
                }
            }

            public bool IsMajor
            {
                get
                {
                    return _isMajor;
                }

                set
                {
                    _isMajor = value;
                }
            }

            public bool IsFirst
            {
                get
                {
                    return _isFirst;
                }

                set
                {
                    _isFirst = value;
                }
            }

            public bool IsLast
            {
                get
                {
                    return _isLast;
                }

                set
                {
                    _isLast = value;
                }
            }
        }

        /// <summary>
        /// Default 0. A change rebuilds the ticks and has the base class re-coerce the value
        /// indicators.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty StartAngleProperty
            = DependencyProperty.Register( "StartAngle", typeof( double ), typeof( CircularScale ), new FrameworkPropertyMetadata(
                0.0, new PropertyChangedCallback( OnStartAngleChanged ) ) );

        /// <summary>
        /// Default 360, so with a StartAngle of 0 the scale spans a full circle until either angle
        /// is changed.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty EndAngleProperty
            = DependencyProperty.Register( "EndAngle", typeof( double ), typeof( CircularScale ), new FrameworkPropertyMetadata(
                360.0, new PropertyChangedCallback( OnEndAngleChanged ) ) );

        /// <summary>
        /// Has no change callback. The constructor binds it to the line element's Visibility, so
        /// false collapses the line.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty ShowLineProperty
            = DependencyProperty.Register( "ShowLine", typeof( bool ), typeof( CircularScale ),
                new FrameworkPropertyMetadata( BoxedBooleans.FalseValue ) );

        /// <summary>
        /// Default 1. It is bound to the range bar's RadialPanel.Ring attached property, which
        /// picks the ring the range bar is drawn on.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty RangeBarRingProperty = DependencyProperty.Register( "RangeBarRing", typeof( int ),
            typeof( CircularScale ), new FrameworkPropertyMetadata( 1 ) );

        /// <summary>
        /// Default 50%, which centres the arc horizontally. GetOriginPoint resolves the unit
        /// against the render size.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty OriginXProperty
            = DependencyProperty.Register( "OriginX", typeof( Unit ), typeof( CircularScale ), new FrameworkPropertyMetadata(
                new Unit(1 / 2.0, UnitType.Percentage), new PropertyChangedCallback( OnOriginXChanged ) ) );

        /// <summary>
        /// Vertical counterpart of OriginX with the same 50% default. A change only invalidates
        /// drawing and does not rebuild the ticks.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty OriginYProperty = DependencyProperty.Register( "OriginY", typeof( Unit ),
            typeof( CircularScale ),
            new FrameworkPropertyMetadata(new Unit(1 / 2.0, UnitType.Percentage), new PropertyChangedCallback( OnOriginYChanged ) ) );

        /// <summary>
        /// The metadata default is one CircularLineOptions object, and WPF shares that object
        /// across every scale that keeps the default. Coercion turns an explicit null into
        /// CircularLineOptions.Default.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty LineOptionsProperty
            = DependencyProperty.Register( "LineOptions", typeof( CircularLineOptions ), typeof( CircularScale ),
                new FrameworkPropertyMetadata( new CircularLineOptions(),
                    new PropertyChangedCallback( OnLineOptionsChanged ),
                    new CoerceValueCallback( OnCoerceLineOptions ) ) );

        /// <summary>
        /// Defaults to null. The constructor's CoerceValue call replaces null with
        /// MajorCircularLabelOptions.DefaultInstance, and the other three options properties below
        /// follow the same pattern.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty MajorLabelOptionsProperty
            = DependencyProperty.Register( "MajorLabelOptions", typeof( MajorCircularLabelOptions ), typeof( CircularScale ),
                new FrameworkPropertyMetadata(
                    null,
                    new PropertyChangedCallback( OnMajorLabelOptionsChanged ),
                    new CoerceValueCallback( OnCoerceMajorLabelOptions ) ) );

        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty MajorTickOptionsProperty
            = DependencyProperty.Register( "MajorTickOptions", typeof( MajorCircularTickOptions ), typeof( CircularScale ),
                new FrameworkPropertyMetadata(
                    null,
                    new PropertyChangedCallback( OnMajorTickOptionsChanged ),
                    new CoerceValueCallback( OnCoerceMajorTickOptions ) ) );

        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty MinorLabelOptionsProperty
            = DependencyProperty.Register( "MinorLabelOptions", typeof( MinorCircularLabelOptions ), typeof( CircularScale ),
                new FrameworkPropertyMetadata(
                    null,
                    new PropertyChangedCallback( OnMinorLabelOptionsChanged ),
                    new CoerceValueCallback( OnCoerceMinorLabelOptions ) ) );

        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty MinorTickOptionsProperty
            = DependencyProperty.Register( "MinorTickOptions", typeof( MinorCircularTickOptions ), typeof( CircularScale ),
                new FrameworkPropertyMetadata(
                    null,
                    new PropertyChangedCallback( OnMinorTickOptionsChanged ),
                    new CoerceValueCallback( OnCoerceMinorTickOptions ) ) );

        /// <summary>
        /// Reuses RadialPanel's identifier through AddOwner, and the constructor binds it two-way
        /// to the panel, which shows or hides the rings.
        /// </summary>
        public static readonly DependencyProperty ShowRingsProperty = RadialPanel.ShowRingsProperty.AddOwner( typeof( CircularScale ) );

        /// <summary>
        /// Holds the ring definitions exposed by RingDefinitions, and receives the angle, origin,
        /// direction and ShowRings bindings.
        /// </summary>
        readonly RadialPanel _radialPanel;
        /// <summary>
        /// Line element whose Visibility follows ShowLine. It is redrawn when LineOptions or the
        /// origin changes.
        /// </summary>
        readonly CircularLineElement _ringBands;
        readonly CircularRangeBar _rangeBarRingPanel;
        /// <summary>
        /// Created lazily by LabelHost, which then keeps reusing it.
        /// </summary>
        CircularScaleRenderer _labelHost;

        /// <summary>
        /// Owns the visual children in insertion order, which WPF uses as drawing order: range bar,
        /// radial panel, item host, then the line element on top.
        /// </summary>
        readonly UIElementCollection _visualChildren;
        static readonly Type _thisType;
        /// <summary>
        /// Created lazily by TickCollection. The constructor subscribes to it before the first
        /// rebuild.
        /// </summary>
        ScaleTickCollection _tickCollection;

        /// <summary>
        ///     Gets or sets the start angle which the scale starts on the circular scale.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public double StartAngle
        {
            get
            {
                return (double)GetValue( StartAngleProperty );
            }

            set
            {
                SetValue( StartAngleProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the end angle which the scale ends on the circular scale.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public double EndAngle
        {
            get
            {
                return (double)GetValue( EndAngleProperty );
            }

            set
            {
                SetValue( EndAngleProperty, value );
            }
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        public bool ShowLine
        {
            get
            {
                return (bool)GetValue( ShowLineProperty );
            }

            set
            {
                // Passes a cached boxed boolean so setting the property does not allocate a new
                // box each time.
                SetValue( ShowLineProperty, BoxedBooleans.GetBoxed( value ) );
            }
        }

        [Obfuscation( Feature = "rename", Exclude = true )]
        public int RangeBarRing
        {
            get
            {
                return (int)GetValue( RangeBarRingProperty );
            }

            set
            {
                SetValue( RangeBarRingProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the DestroyWindowHandle-coordinate of the origin point of the arc.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public Unit OriginX
        {
            get
            {
                return (Unit)GetValue( OriginXProperty );
            }

            set
            {
                SetValue( OriginXProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the Y-coordinate of the origin point of the arc.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public Unit OriginY
        {
            get
            {
                return (Unit)GetValue( OriginYProperty );
            }

            set
            {
                SetValue( OriginYProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the options which are used to build the circular line of a 'CircularScale'.
        /// </summary>
        [Bindable( true )]
        [Obfuscation( Feature = "rename", Exclude = true )]
        public CircularLineOptions LineOptions
        {
            get
            {
                return (CircularLineOptions)GetValue( LineOptionsProperty );
            }

            set
            {
                SetValue( LineOptionsProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the options used to build the labels which are aligned with major tickmarks.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public MajorCircularLabelOptions MajorLabelOptions
        {
            get
            {
                return (MajorCircularLabelOptions)GetValue( MajorLabelOptionsProperty );
            }

            set
            {
                SetValue( MajorLabelOptionsProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the options used to draw the major tickmarks.
        /// </summary>
        [Bindable( true )]
        [Obfuscation( Feature = "rename", Exclude = true )]
        public MajorCircularTickOptions MajorTickOptions
        {
            get
            {
                return (MajorCircularTickOptions)GetValue( MajorTickOptionsProperty );
            }

            set
            {
                SetValue( MajorTickOptionsProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the options used to build the labels which are in the middle of major labels.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public MinorCircularLabelOptions MinorLabelOptions
        {
            get
            {
                return (MinorCircularLabelOptions)GetValue( MinorLabelOptionsProperty );
            }

            set
            {
                SetValue( MinorLabelOptionsProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets the options used to draw the minor tickmarks.
        /// </summary>
        [Bindable( true )]
        [Obfuscation( Feature = "rename", Exclude = true )]
        public MinorCircularTickOptions MinorTickOptions
        {
            get
            {
                return (MinorCircularTickOptions)GetValue( MinorTickOptionsProperty );
            }

            set
            {
                SetValue( MinorTickOptionsProperty, value );
            }
        }

        /// <summary>
        ///     Gets or sets whether the rings are shown.
        /// </summary>
        public bool ShowRings
        {
            get
            {
                return (bool)GetValue( ShowRingsProperty );
            }

            set
            {
                SetValue( ShowRingsProperty, value );
            }
        }

        internal RadialPanel ScalePanel
        {
            get
            {
                return _radialPanel;
            }
        }

        internal bool IsUpdating { get; set; }

        /// <summary>
        /// Lazily builds the renderer for this scale. The first tick rebuild in the constructor can
        /// be what creates it, through OnTickCollectionChanged.
        /// </summary>
        internal CircularScaleRenderer LabelHost
        {
            get
            {
                if( _labelHost == null )
                {
                    _labelHost = new CircularScaleRenderer( this );
                }
                return _labelHost;
            }
        }

        internal ScaleTickCollection TickCollection
        {
            get
            {
                if( _tickCollection == null )
                {
                    _tickCollection = new ScaleTickCollection();
                }
                return _tickCollection;
            }
        }

        /// <summary>
        ///     Gets the collection of definitions for drawing the tickmarks, labels or text boxes.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        public RingDefinitionCollection RingDefinitions
        {
            // The definitions live on the RadialPanel, so adding rings here changes the panel
            // directly. Content serialization writes the items rather than replacing the
            // collection.
            get
            {
                return _radialPanel.RingDefinitions;
            }
        }

        /// <summary>
        /// Overrides the base properties' metadata for this type to attach change callbacks, so the
        /// ticks rebuild when range, interval, direction or visibility settings change. ShowFirst
        /// and ShowLast default to true on this type.
        /// </summary>
        static CircularScale()
        {
            // Makes theme style lookup use CircularScale as the key instead of the base class.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( CircularScale ),
                new FrameworkPropertyMetadata( typeof( CircularScale ) ) );

            _thisType = typeof( CircularScale );
            MinimumProperty.OverrideMetadata( _thisType, new FrameworkPropertyMetadata( OnMinimumChanged ) );
            MaximumProperty.OverrideMetadata( _thisType, new FrameworkPropertyMetadata( OnMaximumChanged ) );
            IsDirectionReversedProperty.OverrideMetadata( _thisType, new FrameworkPropertyMetadata( OnIsDirectionReversedChanged ) );
            MajorIntervalProperty.OverrideMetadata( _thisType, new FrameworkPropertyMetadata( OnMajorIntervalChanged ) );
            MinorIntervalProperty.OverrideMetadata( _thisType, new FrameworkPropertyMetadata( OnMinorIntervalChanged ) );
            ShowMajorTicksProperty.OverrideMetadata( typeof( CircularScale ),
                new FrameworkPropertyMetadata( OnShowMajorTicksChanged ) );
            ShowMinorTicksProperty.OverrideMetadata( typeof( CircularScale ),
                new FrameworkPropertyMetadata( OnShowMinorTicksChanged ) );
            ShowMajorLabelsProperty.OverrideMetadata( typeof( CircularScale ),
                new FrameworkPropertyMetadata( OnShowMajorLabelsChanged ) );
            ShowMinorLabelsProperty.OverrideMetadata( typeof( CircularScale ),
                new FrameworkPropertyMetadata( OnShowMinorLabelsChanged ) );
            ShowFirstProperty.OverrideMetadata( _thisType,
                new FrameworkPropertyMetadata( BoxedBooleans.TrueValue, OnShowFirstChanged ) );
            ShowLastProperty.OverrideMetadata( _thisType,
                new FrameworkPropertyMetadata( BoxedBooleans.TrueValue, OnShowLastChanged ) );
        }

        /// <summary>
        ///     Initializes a new instance of the 'CircularScale' class.
        /// </summary>
        public CircularScale()
        {
            // This control is both visual and logical parent of every element added to this
            // collection.
            _visualChildren = new UIElementCollection( this, this );

            _radialPanel = new RadialPanel { ClipToBounds = false };
            _rangeBarRingPanel = new CircularRangeBar();
            _ringBands = new CircularLineElement();

            // BooleanToVisibilityConverter maps false to Collapsed, so the line takes no layout
            // space when hidden.
            BindingHelper.BindTwoWay( this, ShowLineProperty, _ringBands, VisibilityProperty, new BooleanToVisibilityConverter() );
            BindingHelper.BindTwoWay( this, RangeBarRingProperty, _rangeBarRingPanel, RadialPanel.RingProperty );

            // The range bar goes in first so it draws beneath the radial panel, which
            // InitRadialPanel adds next.
            _visualChildren.Add( _rangeBarRingPanel );
            InitRadialPanel();
            // Ticks are laid out by a CircularScalePanel. InvalidateIndicators later finds it with
            // a visual tree search, because it exists only once the item host generates its panel.
            ItemHost.ItemsPanel = new ItemsPanelTemplate( new FrameworkElementFactory( typeof( CircularScalePanel ) ) );
            _visualChildren.Add( ItemHost );
            _visualChildren.Add( _ringBands );

            // Subscribing before UpdateVirtualLabelItems runs means the very first build already
            // goes through the Reset and Add handling.
            TickCollection.CollectionChanged += OnTickCollectionChanged;

            // Turns the null defaults of the four tick and label options into their default
            // instances. When coercion changes the effective value, WPF runs the change callback,
            // which assigns Scale and rebuilds the ticks.
            CoerceValue( LineOptionsProperty );
            CoerceValue( MajorLabelOptionsProperty );
            CoerceValue( MajorTickOptionsProperty );
            CoerceValue( MinorLabelOptionsProperty );
            CoerceValue( MinorTickOptionsProperty );

            // First build, using whatever Minimum, Maximum and interval values apply at
            // construction.
            UpdateVirtualLabelItems();
        }

        protected override void OnInitialized( EventArgs e )
        {
            base.OnInitialized( e );
            // Runs after base initialization, so the theme is registered once the control's
            // initial properties have been applied.
            ThemeHelper.EnsureThemeRegistered( this );
        }

        /// <summary>
        /// Two-way bindings keep the scale and the panel in step; a value set on either object
        /// shows up on the other. The panel joins the visual children after the range bar.
        /// </summary>
        void InitRadialPanel()
        {
            BindingHelper.BindTwoWay( this, StartAngleProperty, _radialPanel, RadialPanel.StartAngleProperty );
            BindingHelper.BindTwoWay( this, EndAngleProperty, _radialPanel, RadialPanel.EndAngleProperty );
            BindingHelper.BindTwoWay( this, OriginXProperty, _radialPanel, RadialPanel.OriginXProperty );
            BindingHelper.BindTwoWay( this, OriginYProperty, _radialPanel, RadialPanel.OriginYProperty );
            BindingHelper.BindTwoWay( this, IsDirectionReversedProperty, _radialPanel, RadialPanel.IsDirectionReversedProperty );
            BindingHelper.BindTwoWay( this, ShowRingsProperty, _radialPanel, RadialPanel.ShowRingsProperty );

            _visualChildren.Add( _radialPanel );
        }

        /// <summary>
        /// Returns the layout of the requested ring. With no definitions it builds one ring that
        /// fills the panel: a 200x100 render size gives Width 100, Height 50 and the same outer
        /// radii. An index past the end is clamped to the last ring, so ring 5 with three
        /// definitions returns ring 2.
        /// </summary>
        internal RingInfo GetRingGeometry( int ring )
        {
            if( _radialPanel == null )
                return null;

            RingDefinitionCollection rings = _radialPanel.GetRingDefinitions();
            if( rings.Count == 0 )
            {
                // RenderSize is zero before the first layout pass, so calls made that early
                // produce a ring of zero size.
                double half = _radialPanel.RenderSize.Width * .5d;
                double halfh = _radialPanel.RenderSize.Height * .5d;

                return new RingInfo { RingIndex = 0, Width = half, Height = halfh, OuterRadiusWidth = half, OuterRadiusHeight = halfh };
            }

            if( ring >= rings.Count )
            {
                ring = rings.Count - 1;
            }

            RingDefinition rd = rings[ ring ];
            return rd.LayoutInfo;
        }

        /// <summary>
        /// Reports this control's own child collection, so WPF walks exactly the four elements
        /// added in the constructor.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return _visualChildren.Count;
            }
        }

        /// <summary>
        /// Rejects indexes outside the children before reading the collection.
        /// </summary>
        protected override Visual GetVisualChild( int index )
        {
            if( index < 0 || index >= _visualChildren.Count )
                throw new ArgumentOutOfRangeException( "index" );

            return _visualChildren[ index ];
        }

        /// <summary>
        /// Lists the radial panel, range bar and item host as logical children; the line element is
        /// not listed.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                var items = new ArrayList();
                items.Add( _radialPanel );
                items.Add( _rangeBarRingPanel );
                items.Add( ItemHost );

                return items.GetEnumerator();
            }
        }

        /// <summary>
        /// Accepts only Marker, ProgressIndicator and Needle. The message is empty on success and
        /// explains the allowed types otherwise.
        /// </summary>
        protected override bool ValidateValueIndicator( ValueIndicator valueIndicator, out string errorMsg )
        {
            bool result = valueIndicator is Marker || valueIndicator is ProgressIndicator || valueIndicator is Needle;

            errorMsg = result
                ? string.Empty
                : "Cannot add this value indicator to the 'CircularScale', only the 'Marker', 'ProgressIndicator' or the 'Needle' is accepted.";
            return result;
        }

        // Override measure and arrange to ensure the child are measured and arranged
        protected override Size MeasureOverride( Size constraint )
        {
            // Only the radial panel's desired size decides the scale's size. The item host is
            // measured with unlimited space so each tick presenter takes its natural size
            // regardless of the constraint.
            _radialPanel.Measure( constraint );
            Size result = _radialPanel.DesiredSize;

            Size infinity = new Size( double.PositiveInfinity, double.PositiveInfinity );
            ItemHost.Measure( infinity );

            return result;
        }

        protected override Size ArrangeOverride( Size arrangeBounds )
        {
            // Every child gets the same full rectangle, so all layers share one coordinate space
            // and one origin point.
            Rect rect = new Rect( arrangeBounds );

            _radialPanel.Arrange( rect );
            _rangeBarRingPanel.Arrange( rect );
            ItemHost.Arrange( rect );
            _ringBands.Arrange( rect );

            return arrangeBounds;
        }

        /// <summary>
        /// Called after an origin change. It redraws the line and the range bar, re-arranges the
        /// tick panel so ticks move to the new centre, and notifies each progress indicator. The
        /// null checks cover the tick panel not having been generated yet.
        /// </summary>
        internal void InvalidateIndicators()
        {
            _ringBands?.InvalidateVisual();
            _rangeBarRingPanel?.InvalidateVisual();

            CircularScalePanel scalePanel = VisualTreeFinder.FindDescendant<CircularScalePanel>( ItemHost );
            scalePanel?.InvalidateArrange();

            ValueIndicators.OfType<ProgressIndicator>().ForEach( p => p.OnIndicatorChanged() );
        }

        /// <summary>
        /// A Fixed unit is used directly as a pixel offset, and any other unit type is multiplied
        /// by the render size. If EffectivePercentValue is 0.5 on a 300x200 render size, the origin
        /// is (150, 100).
        /// </summary>
        internal Point GetOriginPoint( Size renderSize )
        {
            double cx = OriginX.UnitType == UnitType.Fixed ? OriginX.Value : OriginX.EffectivePercentValue * renderSize.Width;
            double cy = OriginY.UnitType == UnitType.Fixed ? OriginY.Value : OriginY.EffectivePercentValue * renderSize.Height;

            return new Point( cx, cy );
        }

        /// <summary>
        /// Only Reset and Add need handling, because the tick collection only changes through Clear
        /// and AddRange. Any other action is ignored.
        /// </summary>
        void OnTickCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            NotifyCollectionChangedAction action = e.Action;
            if( action == NotifyCollectionChangedAction.Reset )
            {
                // Reset comes first in every rebuild, so existing presenters are released before
                // the refresh that follows the Add.
                ResetChildren();
            }

            if( action == NotifyCollectionChangedAction.Add )
            {
                LabelHost.RefreshTicks();
            }
        }

        /// <summary>
        /// Hands every child of the radial panel to the renderer for release. Cast requires every
        /// child to be a TickmarkPresenter; any other child type throws once ReleaseTicks
        /// enumerates.
        /// </summary>
        void ResetChildren()
        {
            if( ScalePanel != null )
            {
                UIElementCollection children = ScalePanel.Children;

                LabelHost.ReleaseTicks( children.Cast<TickmarkPresenter>() );
            }
        }

        /// <summary>
        /// Rebuilds the ticks, minors first and majors after them. With Minimum 0, Maximum 100,
        /// MajorInterval 20 and MinorInterval 5, the majors are 0, 20, 40, 60, 80 and 100, and the
        /// minors are the 15 multiples of 5 between 5 and 95 that are not majors, giving 21 ticks.
        /// </summary>
        void UpdateVirtualLabelItems()
        {
            IList<ScaleTick> majorItems = CreateMajors();
            IList<ScaleTick> minorItems = CreateMinors( majorItems );

            IEnumerable<ScaleTick> items;
            if( minorItems != null )
            {
                // Concat is lazy, so nothing is read until AddRange enumerates it after the Clear.
                items = minorItems.Concat( majorItems );
            }
            else
            {
                items = majorItems;
            }

            // Clear must precede AddRange. Clear raises the Reset that releases old presenters,
            // and AddRange raises the Add that builds the new ones.
            TickCollection.Clear();
            TickCollection.AddRange( items );
        }

        /// <summary>
        /// Minimum is always the first major, flagged IsFirst. A zero MajorInterval skips the loop,
        /// leaving only Minimum and Maximum. When Minimum equals Maximum a single tick results,
        /// because the closeness check finds the last tick already at Maximum.
        /// </summary>
        IList<ScaleTick> CreateMajors()
        {
            IList<ScaleTick> result = new List<ScaleTick>();

            double min = Minimum + MajorInterval;

            result.Add( new ScaleTick { Value = Minimum, IsFirst = true, IsMajor = true } );
            // Values are accumulated with +=, so they can drift. From 0 to 1 in steps of 0.1, the
            // last loop value is 0.9999999999999999, which is still below 1 and so becomes a
            // major.
            for( double n = min; n < Maximum && !DoubleComparer.IsZero( MajorInterval ); n += MajorInterval )
            {
                var labelItem = new ScaleTick { Value = n, IsMajor = true };
                result.Add( labelItem );
            }

            // The list is never empty here, because Minimum was added before the loop.
            ScaleTick lastLabelItem = result[ result.Count - 1 ];
            // Maximum is appended with IsLast only when the last value is not already close to it.
            // With 0 to 100 in steps of 25 the loop ends at 75, so 100 is added. In the 0.1-step
            // case the drifted 0.9999999999999999 is close to 1, so no separate Maximum tick is
            // added and no tick carries IsLast.
            if( !DoubleUtil2.AreClose( lastLabelItem.Value, Maximum ) )
            {
                result.Add( new ScaleTick { Value = Maximum, IsLast = true, IsMajor = true } );
            }

            return result;
        }

        /// <summary>
        ///     Creates the minor items without the major items
        /// </summary>
        /// <param name="majorItems">The major items.</param>
        /// <returns>The minor items</returns>
        IList<ScaleTick> CreateMinors( IList<ScaleTick> majorItems )
        {
            // A zero MinorInterval means no minors. Returning null tells the caller to use the
            // majors alone.
            if( DoubleComparer.IsZero( MinorInterval ) )
                return null;

            IList<ScaleTick> result = new List<ScaleTick>();

            double min = Minimum + MinorInterval;
            double max = Maximum;
            // Walks from one step above Minimum up to, but not including, Maximum, accumulating in
            // the same way as the majors.
            for( double n = min; n < max; n += MinorInterval )
            {
                // Skips any value that lands on a major. Only majors at or below n are compared,
                // and every step scans the whole major list.
                if( !majorItems.Where( item => item.Value <= n ).Any( item => DoubleUtil2.AreClose( n, item.Value ) ) )
                {
                    var item = new ScaleTick { Value = n };
                    result.Add( item );
                }
            }

            return result;
        }

        #region Handle Dependecy Properties

        /// <summary>
        /// A range limit moves every tick value, so the whole list is rebuilt.
        /// </summary>
        static void OnMinimumChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnMaximumChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        /// <summary>
        /// Rebuilds the ticks, then has the base class re-coerce the value indicators for the new
        /// arc.
        /// </summary>
        static void OnStartAngleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
            scale.CoerceIndicators( false );
        }

        static void OnEndAngleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
            scale.CoerceIndicators( false );
        }

        /// <summary>
        /// The origin does not change tick values, so this only redraws the layers and re-arranges
        /// the ticks.
        /// </summary>
        static void OnOriginXChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.InvalidateIndicators();
        }

        static void OnOriginYChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.InvalidateIndicators();
        }

        /// <summary>
        /// The panel already receives the new direction through its binding; this handler rebuilds
        /// the ticks.
        /// </summary>
        static void OnIsDirectionReversedChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnMajorIntervalChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnMinorIntervalChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        /// <summary>
        /// This and the following visibility and ShowFirst/ShowLast handlers all trigger a full
        /// rebuild.
        /// </summary>
        static void OnShowMajorTicksChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnShowMinorTicksChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnShowMajorLabelsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnShowMinorLabelsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnShowFirstChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        static void OnShowLastChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;
            scale.UpdateVirtualLabelItems();
        }

        /// <summary>
        /// Redraws only the line element, which is the layer drawn from these options. A null value
        /// is coerced to the default before it reaches this handler.
        /// </summary>
        static void OnLineOptionsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;

            if( e.NewValue is CircularLineOptions )
            {
                scale._ringBands.InvalidateVisual();
            }
        }

        /// <summary>
        /// Guarantees LineOptions never reads as null.
        /// </summary>
        static object OnCoerceLineOptions( DependencyObject d, object basevalue )
        {
            if( basevalue == null )
            {
                return CircularLineOptions.Default;
            }
            return basevalue;

        }

        /// <summary>
        /// Clears the old options object's back-reference and points the new one at this scale.
        /// Scale is set before Template and Style are re-coerced, so coercion sees the new owner.
        /// The ticks are then rebuilt.
        /// </summary>
        static void OnMajorLabelOptionsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;

            var oldV = e.OldValue as MajorCircularLabelOptions;
            if( oldV != null )
            {
                oldV.Scale = null;
            }
            var newV = e.NewValue as MajorCircularLabelOptions;
            if( newV != null )
            {
                newV.Scale = scale;
                newV.CoerceValue( MajorCircularLabelOptions.TemplateProperty );
                newV.CoerceValue( MajorCircularLabelOptions.StyleProperty );
            }

            scale.UpdateVirtualLabelItems();
        }

        /// <summary>
        /// Guarantees MajorLabelOptions never reads as null.
        /// </summary>
        static object OnCoerceMajorLabelOptions( DependencyObject d, object basevalue )
        {
            if( basevalue == null )
            {
                return MajorCircularLabelOptions.DefaultInstance;
            }
            return basevalue;
        }

        /// <summary>
        /// Same attach, detach and re-coerce sequence as the major label options, applied to major
        /// tick options.
        /// </summary>
        static void OnMajorTickOptionsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;

            var oldV = e.OldValue as MajorCircularTickOptions;
            if( oldV != null )
            {
                oldV.Scale = null;
            }
            var newV = e.NewValue as MajorCircularTickOptions;
            if( newV != null )
            {
                newV.Scale = scale;
                newV.CoerceValue( MajorCircularTickOptions.TemplateProperty );
                newV.CoerceValue( MajorCircularTickOptions.StyleProperty );
            }

            scale.UpdateVirtualLabelItems();
        }

        /// <summary>
        /// Guarantees MajorTickOptions never reads as null.
        /// </summary>
        static object OnCoerceMajorTickOptions( DependencyObject d, object basevalue )
        {
            if( basevalue == null )
            {
                return MajorCircularTickOptions.DefaultInstance;
            }
            return basevalue;
        }

        /// <summary>
        /// Same attach, detach and re-coerce sequence, applied to minor label options.
        /// </summary>
        static void OnMinorLabelOptionsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;

            var oldV = e.OldValue as MinorCircularLabelOptions;
            if( oldV != null )
            {
                oldV.Scale = null;
            }
            var newV = e.NewValue as MinorCircularLabelOptions;
            if( newV != null )
            {
                newV.Scale = scale;
                newV.CoerceValue( MinorCircularLabelOptions.TemplateProperty );
                newV.CoerceValue( MinorCircularLabelOptions.StyleProperty );
            }

            scale.UpdateVirtualLabelItems();
        }

        /// <summary>
        /// Guarantees MinorLabelOptions never reads as null.
        /// </summary>
        static object OnCoerceMinorLabelOptions( DependencyObject d, object basevalue )
        {
            if( basevalue == null )
            {
                return MinorCircularLabelOptions.DefaultInstance;
            }
            return basevalue;
        }

        /// <summary>
        /// Same attach, detach and re-coerce sequence, applied to minor tick options.
        /// </summary>
        static void OnMinorTickOptionsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scale = (CircularScale)d;

            var oldV = e.OldValue as MinorCircularTickOptions;
            if( oldV != null )
            {
                oldV.Scale = null;
            }
            var newV = e.NewValue as MinorCircularTickOptions;
            if( newV != null )
            {
                newV.Scale = scale;
                newV.CoerceValue( MinorCircularTickOptions.TemplateProperty );
                newV.CoerceValue( MinorCircularTickOptions.StyleProperty );
            }

            scale.UpdateVirtualLabelItems();
        }

        /// <summary>
        /// Guarantees MinorTickOptions never reads as null.
        /// </summary>
        static object OnCoerceMinorTickOptions( DependencyObject d, object basevalue )
        {
            if( basevalue == null )
            {
                return MinorCircularTickOptions.DefaultInstance;
            }
            return basevalue;
        }

        #endregion

        #region IAngleRange Members

        /// <summary>
        /// These explicit interface members forward to the dependency properties. Setting them
        /// through IAngleRange runs the same callbacks and bindings as setting the public
        /// properties.
        /// </summary>
        double IAngleRange.StartAngle2
        {
            get
            {
                return StartAngle;
            }
            set
            {
                StartAngle = value;
            }
        }

        double IAngleRange.EndAngle2
        {
            get
            {
                return EndAngle;
            }
            set
            {
                EndAngle = value;
            }
        }

        bool IAngleRange.IsDirectionReversed2
        {
            get
            {
                return IsDirectionReversed;
            }
            set
            {
                IsDirectionReversed = value;
            }
        }

        #endregion
    }
}
