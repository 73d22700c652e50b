/*
 * Concrete linear scale control that lazily creates and caches its range bar, marker host panel
 * and four tick bars, exposing them through internal overrides of LinearScaleBase. It binds the
 * range bar's start and end sizes to whichever RangeBarOptions is set. The static constructor
 * points the default style at this type, and OnInitialized runs LicenseChecker.Verify first.
 * ValidateIndicator accepts only markers and progress indicators.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using LorlaNor.Internal.Core;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents the LinearScale control.
    /// Implements <see cref="ILicenseVerifier" />
    /// </summary>
    [StyleTypedProperty(Property = "LineStyle", StyleTargetType = typeof(System.Windows.Shapes.Rectangle))]
    public class LinearScale : LinearScaleBase, ILicenseVerifier
    {
        /// <summary>
        /// Each field is filled on first access of its matching property and reused afterwards, so
        /// every caller gets the same instance.
        /// </summary>
        private LinearRangeBar m_rangeBar;
        private ItemsControl m_markerPanel;
        private LinearTickBar m_tickBar;
        private LinearTickBar m_minorLabelTickBar;
        private LinearTickBar m_majorTickBar;
        private LinearTickBar m_minorTickBar;

        /// <summary>
        /// Identifies the <see cref="RangeBarOptions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeBarOptionsProperty =
            DependencyProperty.Register(
            "RangeBarOptions",
            typeof(LinearRangeBarOptions),
            typeof(LinearScale),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) =>
                {
                    LinearScale o = (LinearScale)d;

                    LinearRangeBarOptions oldValue = (LinearRangeBarOptions)e.OldValue;
                    LinearRangeBarOptions newValue = (LinearRangeBarOptions)e.NewValue;

                    // On a change, the old size bindings are cleared before new ones are made, so
                    // the range bar follows only the current options object.
                    if (oldValue != e.NewValue)
                    {
                        if (oldValue != null)
                        {
                            // Reading o.RangeBar creates the bar on first use, so this callback
                            // works even if nothing else has touched it yet.
                            BindingOperations.ClearBinding(o.RangeBar, LinearRangeBar.StartSizeProperty);
                            BindingOperations.ClearBinding(o.RangeBar, LinearRangeBar.EndSizeProperty);
                        }
                        if (newValue != null)
                        {
                            TempValue.BindSizeProperty(newValue, LinearRangeBarOptions.StartSizeProperty, o.RangeBar, LinearRangeBar.StartSizeProperty);
                            TempValue.BindSizeProperty(newValue, LinearRangeBarOptions.EndSizeProperty, o.RangeBar, LinearRangeBar.EndSizeProperty);
                        }
                    }
                }, (d, a) =>
                {
                    // Coercion replaces a null value with LinearRangeBarOptions.Default.
                    return a != null ? a : LinearRangeBarOptions.Default;
                }));

        /// <summary>
        /// Gets and sets the LinearRangeBarOptions.
        /// </summary>
        public LinearRangeBarOptions RangeBarOptions
        {
            get { return (LinearRangeBarOptions)GetValue(RangeBarOptionsProperty); }
            set { SetValue(RangeBarOptionsProperty, value); }
        }

        static LinearScale()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearScale), new FrameworkPropertyMetadata(typeof(LinearScale)));
        }

        internal override LinearRangeBar RangeBar
        {
            get
            {
                return m_rangeBar ?? (m_rangeBar = new LinearRangeBar());
            }
        }

        internal override ItemsControl MarkerItems
        {
            get
            {
                if (m_markerPanel == null)
                {
                    // MarkerItemsHost must be non-null the first time this runs; its ItemsPanel is
                    // replaced once with a LinearMarkerBarPanel, and later calls reuse the cached
                    // control.
                    m_markerPanel = MarkerItemsHost;
                    m_markerPanel.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(LinearMarkerBarPanel)));
                }
                return m_markerPanel;
            }
        }

        internal override TickBarBase MajorTicks
        {
            get
            {
                if (m_tickBar == null)
                {
                    m_tickBar = new LinearTickBar() { Owner = this };
                }
                return m_tickBar;
            }
        }

        internal override TickBarBase MinorLabelTicks
        {
            get
            {
                if (m_minorLabelTickBar == null)
                {
                    // Flagged as minor and for minor labels; Owner links each tick bar back to
                    // this scale.
                    m_minorLabelTickBar = new LinearTickBar() { TicksDisplay = TicksDisplay.Minor, IsForMinorLabels = true, Owner = this };
                }
                return m_minorLabelTickBar;
            }
        }

        internal override TickBarBase BaseTicks
        {
            get
            {
                if (m_majorTickBar == null)
                {
                    // This is a separate instance from MajorTicks, even though both are created
                    // with the same settings.
                    m_majorTickBar = new LinearTickBar() { Owner = this };
                }
                return m_majorTickBar;
            }
        }

        internal override TickBarBase MinorTicks
        {
            get
            {
                if (m_minorTickBar == null)
                {
                    m_minorTickBar = new LinearTickBar() { TicksDisplay = TicksDisplay.Minor, IsForMinorTicks = true, Owner = this };
                }
                return m_minorTickBar;
            }
        }

        ///<summary>Handles the <seealso cref="FrameworkElement.Initialized" />  event.</summary>
        protected override void OnInitialized(EventArgs e)
        {
            // Runs before base.OnInitialized, which raises the Initialized event.
            LicenseChecker.Verify(this);
            base.OnInitialized(e);
        }

        protected override bool ValidateIndicator(ValueIndicator vi, out string reason)
        {
            // reason is empty when the indicator is accepted, and holds a message naming the
            // allowed kinds otherwise.
            bool valid = vi is Marker || vi is ProgressIndicator;
            reason = valid ? string.Empty : "Are allowed indicators: Marker, Progress only.";
            return valid;
        }
    }
}
