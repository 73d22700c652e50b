/*
 * Defines the linear scale's range-bar options and its lazily created parts: a range bar, an
 * ItemsControl laid out by a LinearMarkerBarPanel, and four tick bars. When RangeBarOptions
 * changes, its callback clears the range bar's StartSize and EndSize bindings and rebinds them to
 * the new options object, while a coerce step turns null into LinearRangeBarOptions.Default. Each
 * part is built the first time its property is read and is then cached in a field, so every later
 * read returns that same instance. Only markers and progress indicators pass OnValidIndicator.
 */
namespace LorlaNor.Gauge {
    using VELTELIX.Internal;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Shapes;

    /// <summary>
    /// Represent a linear scale. 
    /// </summary>    
    [StyleTypedPropertyAttribute(Property = "LineStyle", StyleTargetType = typeof(Rectangle))]
    public partial class LinearScale : LinearScaleBase {
        /// <summary>
        /// Specifies the rendering options of the range bar used by this scale.
        /// </summary>
        public LinearRangeBarOptions RangeBarOptions {
            get { return (LinearRangeBarOptions)GetValue(RangeBarOptionsProperty); }
            set { SetValue(RangeBarOptionsProperty, value); }
        }
        static LinearScale() {
            // AffectsMeasure makes any options change trigger a new layout measure pass, and the
            // coerce delegate at the end replaces null with LinearRangeBarOptions.Default.
            RangeBarOptionsProperty = DependencyProperty.Register("RangeBarOptions",
                typeof(LinearRangeBarOptions), typeof(LinearScale),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                    // This is a reference comparison, so assigning the same options object again
                    // skips rebinding.
                    if (e.OldValue == e.NewValue)
                        return;

                    LinearScale scale = (LinearScale)d;
                    LinearRangeBarOptions oldOptions = (LinearRangeBarOptions)e.OldValue;
                    LinearRangeBarOptions newOptions = (LinearRangeBarOptions)e.NewValue;

                    // The old bindings are removed first so that the range bar does not stay tied
                    // to the previous options.
                    if (oldOptions != null) {
                        BindingOperations.ClearBinding(scale.RangeBar, LinearRangeBar.StartSizeProperty);
                        BindingOperations.ClearBinding(scale.RangeBar, LinearRangeBar.EndSizeProperty);
                    }

                    // Because of coercion, a null assignment arrives here as
                    // LinearRangeBarOptions.Default, so the range bar is still bound to an options
                    // object.
                    if (newOptions != null) {
                        // Links each size property of the options to the matching property on the
                        // range bar, which the RangeBar getter creates if it does not exist yet.
                        newOptions.Bind(LinearRangeBarOptions.StartSizeProperty, scale.RangeBar, LinearRangeBar.StartSizeProperty);
                        newOptions.Bind(LinearRangeBarOptions.EndSizeProperty, scale.RangeBar, LinearRangeBar.EndSizeProperty);
                    }
                }, delegate(DependencyObject d, Object value) { return value == null ? LinearRangeBarOptions.Default : value; }));

            // Makes WPF look up the default style keyed by LinearScale instead of the one for the
            // base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearScale), new FrameworkPropertyMetadata(typeof(LinearScale)));
        }

        internal override LinearRangeBar RangeBar {
            //
            // Summary:
            //     Gets the linear range bar
            get {
                // Built on first read, then reused from _rangeBar.
                return _rangeBar ?? (_rangeBar = new LinearRangeBar());
            }
        }
        internal override ItemsControl MarkerBarsPanel {
            get {
                if (_markerBarPanel == null) {
                    ItemsControl itemsControl = new ItemsControl();
                    // The factory makes this ItemsControl lay out its items with a
                    // LinearMarkerBarPanel.
                    itemsControl.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(LinearMarkerBarPanel)));
                    _markerBarPanel = itemsControl;
                }

                return _markerBarPanel;
            }
        }
        internal override TickBarBase MajorTickBar {
            get {
                // Each tick and label bar created here gets a back reference to this scale through
                // Scale.
                return _majorTickBar ?? (_majorTickBar = new LinearTickBar() { Scale = this });
            }
        }
        internal override TickBarBase MinorTickBar {
            get {
                // The minor bars differ from the major ones by showing Minor ticks and by setting
                // their minor-related flag.
                return _minorTickBar ?? (_minorTickBar = new LinearTickBar() { TicksDisplay = TicksDisplay.Minor, IsForMinorLabels = true, Scale = this });
            }
        }
        internal override TickBarBase MajorLabelBar {
            get {
                return _majorLabelBar ?? (_majorLabelBar = new LinearTickBar() { Scale = this });
            }
        }
        internal override TickBarBase MinorLabelBar {
            get {
                return _minorLabelBar ?? (_minorLabelBar = new LinearTickBar() { TicksDisplay = TicksDisplay.Minor, IsForMinorTicks = true, Scale = this });
            }
        }

        protected override void OnInitialized(EventArgs e) {
            // The template is applied before the base call, so the template's visual tree exists
            // before the Initialized event is raised.
            this.ApplyTemplate();
            base.OnInitialized(e);
        }
        protected override bool OnValidIndicator(ValueIndicator i, out string reason) {
            // reason is empty for accepted indicators and Strings.MarkersOnly for everything else.
            bool valid = i is Marker || i is ProgressIndicator;

            reason = valid ? string.Empty : Strings.MarkersOnly;

            return valid;
        }
    }
}
