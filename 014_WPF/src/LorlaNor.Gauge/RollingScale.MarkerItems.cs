/*
 * Rolling variant of the linear scale. Like LinearScale, it lazily creates and caches a range bar,
 * a marker host panel and four tick bars behind internal overrides. It also carries a viewport
 * length and its own Value, and changing either calls Relayout(false). RangeBarOptions only
 * coerces null to a default and sets up no bindings, and ValidateIndicator accepts markers alone.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.Contracts;
using LorlaNor.Internal.Core;
using LorlaNor.Internal;


namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a RollingScale control.
    /// </summary>
    public class RollingScale : LinearScaleBase, ILicenseVerifier
    {
        /// <summary>
        /// Each is created on first use by its matching property and kept for the life of the
        /// control.
        /// </summary>
        private RollingRangeBar m_rangeBar;
        private ItemsControl m_markerPanel;
        private RollingTickBar m_minorLabelTickBar;
        private RollingTickBar m_majorLabelTickBar;
        private RollingTickBar m_minorTickBar;
        private RollingTickBar m_majorTickBar;

        /// <summary>
        /// Identifies the <see cref="ViewPortSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewPortSizeProperty =
            DependencyProperty.Register(
                "ViewPortSize",
            typeof(double),
            typeof(RollingScale),
            new FrameworkPropertyMetadata(
                20.0,
                (d, e) =>
                {
                    ((RollingScale)d).Relayout(false);
                }));

        /// <summary>
        /// Gets and sets the length of the scale viewport.
        /// </summary>
        public double ViewPortSize
        {
            // Defaults to 20; every change calls Relayout(false), so the layout follows the
            // viewport length.
            get { return (double)GetValue(ViewPortSizeProperty); }
            set { SetValue(ViewPortSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static new readonly DependencyProperty ValueProperty =
            RangeBase.ValueProperty.AddOwner(typeof(RollingScale),
            new FrameworkPropertyMetadata(
                0.0,
                (d, e) =>
                {
                    ((RollingScale)d).Relayout(false);
                }));

        /// <summary>
        /// Gets and sets the current value of the ruler.
        /// </summary>
        public new double Value
        {
            // ValueProperty is RangeBase.ValueProperty added to this type with its own metadata:
            // default 0, and Relayout(false) on change. The new keyword hides inherited members of
            // the same names.
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="IncludeOutRangeValues"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IncludeOutRangeValuesProperty =
            DependencyProperty.Register("IncludeOutRangeValues",
            typeof(bool),
            typeof(RollingScale),
            new FrameworkPropertyMetadata(
                Boxes.False
                ));

        /// <summary>
        /// Gets or sets a Boolean value that indicates whether to set the property value and event location as 
        /// a part of the pointer indicator when the value is out of the maximum and minimum range of the scale.
        /// </summary>
        [Bindable(true)]
        public bool IncludeOutRangeValues
        {
            // Defaults to false and has no change callback, so setting it does not trigger
            // Relayout.
            get { return (bool)GetValue(IncludeOutRangeValuesProperty); }
            set { SetValue(IncludeOutRangeValuesProperty, Boxes.Box(value)); }
        }

        /// <summary>
        /// Identifies the <see cref="RangeBarOptions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeBarOptionsProperty =
            DependencyProperty.Register(
                "RangeBarOptions",
            typeof(RollingRangeBarOptions),
            typeof(LinearScaleBase),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure,
                null,
                (d, a) =>
                {
                    // Null becomes RollingRangeBarOptions.Default. With no change callback, these
                    // options create no size bindings on the range bar here.
                    return a != null ? a : RollingRangeBarOptions.Default;
                }));

        /// <summary>
        /// Gets and sets the RollingRangeBarOptions.
        /// </summary>
        public RollingRangeBarOptions RangeBarOptions
        {
            get { return (RollingRangeBarOptions)GetValue(RangeBarOptionsProperty); }
            set { SetValue(RangeBarOptionsProperty, value); }
        }

        static RollingScale()
        {
            // Makes default style lookup use RollingScale rather than an inherited key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RollingScale), new FrameworkPropertyMetadata(typeof(RollingScale)));
        }

        internal override LinearRangeBar RangeBar
        {
            get
            {
                // Returns a RollingRangeBar through the LinearRangeBar return type.
                return m_rangeBar ?? (m_rangeBar = new RollingRangeBar());
            }
        }

        internal override ItemsControl MarkerItems
        {
            get
            {
                if (m_markerPanel == null)
                {
                    // MarkerItemsHost must be non-null on first access; its panel becomes a
                    // RollingMarkerBarPanel once.
                    m_markerPanel = MarkerItemsHost;
                    m_markerPanel.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(RollingMarkerBarPanel)));
                }
                return m_markerPanel;
            }
        }

        internal override TickBarBase MinorLabelTicks
        {
            get
            {
                if (m_minorLabelTickBar == null)
                {
                    // Both minor tick bars here use TicksDisplay.Minor, but unlike LinearScale
                    // they get no Owner and no minor-label or minor-tick flags.
                    m_minorLabelTickBar = new RollingTickBar() {  TicksDisplay = TicksDisplay.Minor };
                }
                return m_minorLabelTickBar;
            }
        }

        internal override TickBarBase MajorTicks
        {
            get
            {
                // MajorTicks and BaseTicks each keep their own default RollingTickBar.
                return m_majorLabelTickBar ?? (m_majorLabelTickBar = new RollingTickBar());
            }
        }

        internal override TickBarBase MinorTicks
        {
            get
            {
                if (m_minorTickBar == null)
                {
                    m_minorTickBar = new RollingTickBar() {  TicksDisplay = TicksDisplay.Minor };
                }
                return m_minorTickBar;
            }
        }

        internal override TickBarBase BaseTicks
        {
            get
            {
                return m_majorTickBar ?? (m_majorTickBar = new RollingTickBar());
            }
        }

        ///<summary>Handles the <seealso cref="FrameworkElement.Initialized" />  event.</summary>
        protected override void OnInitialized(EventArgs e)
        {
            // Runs before base.OnInitialized, which raises Initialized.
            LicenseChecker.Verify(this);
            base.OnInitialized(e);
        }

        protected override bool ValidateIndicator(ValueIndicator vi, out string reason)
        {
            // Only Marker passes; ProgressIndicator, which LinearScale accepts, is rejected here
            // with the message below.
            bool valid = vi is Marker;
            reason = valid ? string.Empty : "Only Marker is allowed.";
            return valid;
        }
    }
}
