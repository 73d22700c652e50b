/*
 * Defines a rolling variant of the linear scale, with its own viewport size, current value and
 * out-of-range flag, plus lazily created rolling parts: a range bar, a marker panel and four tick
 * bars. Changing ViewPortSize or Value calls ResetMarkers(false). Value reuses
 * RangeBase.ValueProperty through AddOwner instead of registering a new property. RangeBarOptions
 * holds RollingRangeBarOptions and has no change callback, and a null value is coerced to
 * RollingRangeBarOptions.Default. Only markers pass OnValidIndicator.
 */
namespace LorlaNor.Gauge {
    using VELTELIX.Internal;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Represent a rolling scale. 
    /// </summary>    
    public partial class RollingScale : LinearScaleBase {
        /// <summary>
        /// Specifies the size, in device-independent pixels (1/96-inch), of the viewable area in which markers should appear.
        /// </summary>
        public double ViewPortSize {
            get { return (double)GetValue(ViewPortSizeProperty); }
            set { SetValue(ViewPortSizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the value of the scale.
        /// </summary>
        public double Value {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Gets or sets whether to allow out-of-range values to be displayed on the scale. 
        /// </summary>
        /// <remarks>
        ///  By default, the scale ignores values which are out of the specified range defined by Minimum and Maximum properties.
        /// </remarks>
        [Bindable(true)]
        public bool IncludeOutRangeValues {
            get { return (bool)GetValue(IncludeOutRangeValuesProperty); }
            set { SetValue(IncludeOutRangeValuesProperty, value); }
        }
        static RollingScale() {
            // The viewport defaults to 20 device-independent pixels, and every change calls
            // ResetMarkers(false).
            ViewPortSizeProperty = DependencyProperty.Register("ViewPortSize",
                typeof(double), typeof(RollingScale),
                new FrameworkPropertyMetadata(20d, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                    ((RollingScale)d).ResetMarkers(false);
                }));
            // AddOwner shares the RangeBase identifier but supplies this type's own metadata, with
            // a default of 0 and the same ResetMarkers(false) callback.
            ValueProperty = RangeBase.ValueProperty.AddOwner(typeof(RollingScale),
                new FrameworkPropertyMetadata(0d, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                    ((RollingScale)d).ResetMarkers(false);
                }));
            // Defaults to false and has no change callback here.
            IncludeOutRangeValuesProperty = DependencyProperty.Register("IncludeOutRangeValues",
                typeof(Boolean), typeof(RollingScale),
                new FrameworkPropertyMetadata(Boxes.False));
            // The owner type passed here is LinearScaleBase, and any options change invalidates
            // measure, while null is coerced to RollingRangeBarOptions.Default.
            RangeBarOptionsProperty = DependencyProperty.Register("RangeBarOptions",
                typeof(RollingRangeBarOptions), typeof(LinearScaleBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, null, delegate(DependencyObject d, Object value) {
                    return value == null ? RollingRangeBarOptions.Default : value;
                }));

            // Makes WPF look up the default style keyed by RollingScale.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RollingScale), new FrameworkPropertyMetadata(typeof(RollingScale)));
        }
        /// <summary>
        /// Specifies the rendering options of the range bar used by this scale.
        /// </summary>
        public RollingRangeBarOptions RangeBarOptions {
            get { return (RollingRangeBarOptions)GetValue(RangeBarOptionsProperty); }
            set { SetValue(RangeBarOptionsProperty, value); }
        }
        internal override LinearRangeBar RangeBar {
            get {
                // A RollingRangeBar is stored in the _rangeBar field and returned through the
                // LinearRangeBar type.
                return _rangeBar ?? (_rangeBar = new RollingRangeBar());
            }
        }
        internal override ItemsControl MarkerBarsPanel {
            get {
                if (_markerBarsPanel == null) {
                    ItemsControl itemsControl = new ItemsControl();
                    // The factory makes this ItemsControl lay out its items with a
                    // RollingMarkerBarPanel.
                    itemsControl.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(RollingMarkerBarPanel)));
                    _markerBarsPanel = itemsControl;
                }

                return _markerBarsPanel;
            }
        }
        internal override TickBarBase MajorTickBar {
            get {
                // Unlike the linear scale, the rolling tick bars are created without setting
                // Scale.
                return _majorTickBar ?? (_majorTickBar = new RollingTickBar());
            }
        }
        internal override TickBarBase MajorLabelBar {
            get {
                return _majorLabelBar ?? (_majorLabelBar = new RollingTickBar());
            }
        }
        internal override TickBarBase MinorTickBar {
            get {
                // The minor tick and label bars are separate instances that both display Minor
                // ticks.
                return _minorTickBar ?? (_minorTickBar = new RollingTickBar() { TicksDisplay = TicksDisplay.Minor });
            }
        }
        internal override TickBarBase MinorLabelBar {
            get {
                return _minorLabelBar ?? (_minorLabelBar = new RollingTickBar() { TicksDisplay = TicksDisplay.Minor });
            }
        }

        protected override void OnInitialized(EventArgs e) {
            // The template is applied before the base call raises Initialized, the same as on the
            // linear scale.
            this.ApplyTemplate();
            base.OnInitialized(e);
        }
        protected override bool OnValidIndicator(ValueIndicator i, out string reason) {
            // Progress indicators, which the linear scale accepts, fail here with
            // Strings.MarkersOnly as the reason.
            bool satisfy = i is Marker;

            reason = satisfy ? string.Empty : Strings.MarkersOnly;

            return satisfy;
        }
    }
}
