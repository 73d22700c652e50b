/*
 * A tick bar that shows the ticks of a rolling scale through a window of the scale that moves with
 * the current value. Its items panel is a RollingTicksPanel, and its Ticks collection becomes its
 * ItemsSource, so each tick is shown as an item. BindToScaleAndOptions ties ViewPortSize, Value
 * and IncludeOutRangeValues two-way to the scale. OnApplyTemplate passes these on to the panel,
 * together with orientation and direction. Value is coerced into the Minimum–Maximum range, and
 * changing the viewport size or the out-of-range setting rebuilds the ticks.
 */
namespace LorlaNor.Gauge
{
    using Controls.Internal;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public class RollingTickBar : TickBarBase
    {
        /// <summary>
        /// Defaults to true, and each change rebuilds the ticks.
        /// </summary>
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty IncludeOutRangeValuesProperty = DependencyProperty.Register("IncludeOutRangeValues", typeof(bool), typeof(RollingTickBar), new FrameworkPropertyMetadata(BoxedBooleans.TrueValue, CallbackHandlers.Instance.OnIncludeOutRangeValuesChanged));
        /// <summary>
        /// Shares the Value property with RangeBase but starts at 0.0 and has a coercion callback
        /// that clamps it, with no change callback.
        /// </summary>
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty ValueProperty = RangeBase.ValueProperty.AddOwner(typeof(RollingTickBar), new FrameworkPropertyMetadata(0.0, null, CallbackHandlers.Instance.CoerceValue));
        /// <summary>
        /// Defaults to 10.0, and each change rebuilds the ticks.
        /// </summary>
        [Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty ViewPortSizeProperty = DependencyProperty.Register("ViewPortSize", typeof(double), typeof(RollingTickBar), new FrameworkPropertyMetadata(10.0, CallbackHandlers.Instance.OnViewPortSizeChanged));

        static RollingTickBar()
        {
            // One items panel template is built once for the type and set as the ItemsPanel
            // default for every instance. It is sealed first so that this shared template can no
            // longer be changed.
            ItemsPanelTemplate template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(RollingTicksPanel)));
            template.Seal();
            ItemsControl.ItemsPanelProperty.OverrideMetadata(typeof(RollingTickBar), new FrameworkPropertyMetadata(template));
        }

        internal override void BindToScaleAndOptions(LinearScaleBase scale, Options options)
        {
            // The base bindings come first, then the three properties that only a rolling scale
            // has.
            base.BindToScaleAndOptions(scale, options);
            BindingHelper.BindTwoWay(scale, RollingScale.ViewPortSizeProperty, this, ViewPortSizeProperty);
            BindingHelper.BindTwoWay(scale, RollingScale.ValueProperty, this, ValueProperty);
            BindingHelper.BindTwoWay(scale, RollingScale.IncludeOutRangeValuesProperty, this, IncludeOutRangeValuesProperty);
        }

        internal override void ClearBindings()
        {
            // Clears the same three properties that BindToScaleAndOptions binds, after the base
            // class clears its own bindings.
            base.ClearBindings();
            BindingOperations.ClearBinding(this, IncludeOutRangeValuesProperty);
            BindingOperations.ClearBinding(this, ViewPortSizeProperty);
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Only TickmarkPresenter containers follow the bar's content alignment. Other
            // containers get only the base preparation.
            if (element is TickmarkPresenter)
            {
                BindingHelper.BindTwoWay(this, Control.HorizontalContentAlignmentProperty, element, FrameworkElement.HorizontalAlignmentProperty);
                BindingHelper.BindTwoWay(this, Control.VerticalContentAlignmentProperty, element, FrameworkElement.VerticalAlignmentProperty);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template's root is searched for the panel. When there is no root, the panel
            // bindings are skipped, but Ticks is still bound to ItemsSource.
            Visual visualChild = base.GetVisualChild(0);
            if (visualChild != null)
            {
                RollingTicksPanel panel = VisualTreeFinder.FindDescendant<RollingTicksPanel>(visualChild);
                if (panel != null)
                {
                    // These four bindings let the panel lay out ticks with the same orientation,
                    // direction, window size and position as the bar.
                    BindingHelper.BindTwoWay(this, TickBarBase.OrientationProperty, panel, RollingTicksPanel.OrientationProperty);
                    BindingHelper.BindTwoWay(this, TickBarBase.IsDirectionReversedProperty, panel, RollingTicksPanel.IsDirectionReversedProperty);
                    BindingHelper.BindTwoWay(this, ViewPortSizeProperty, panel, RollingTicksPanel.ViewPortSizeProperty);
                    BindingHelper.BindTwoWay(this, ValueProperty, panel, RollingTicksPanel.ValueProperty);
                }
            }
            BindingHelper.BindTwoWay(this, TickBarBase.TicksProperty, this, ItemsControl.ItemsSourceProperty);
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public bool IncludeOutRangeValues
        {
            get
            {
                return (bool) base.GetValue(IncludeOutRangeValuesProperty);
            }
            set
            {
                base.SetValue(IncludeOutRangeValuesProperty, BoxedBooleans.GetBoxed(value));
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public double Value
        {
            get
            {
                return (double) base.GetValue(ValueProperty);
            }
            set
            {
                base.SetValue(ValueProperty, value);
            }
        }

        [Obfuscation(Exclude=true, Feature="rename")]
        public double ViewPortSize
        {
            get
            {
                return (double) base.GetValue(ViewPortSizeProperty);
            }
            set
            {
                base.SetValue(ViewPortSizeProperty, value);
            }
        }

        [Serializable]
        private sealed class CallbackHandlers
        {
            /// <summary>
            /// One stateless instance supplies the callbacks used in the static property
            /// registrations above.
            /// </summary>
            public static readonly CallbackHandlers Instance = new CallbackHandlers();

            internal void OnViewPortSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ((RollingTickBar) d).RebuildTicks();
            }

            /// <summary>
            /// Clamps to the bar's Minimum and Maximum. For example, with Minimum 0 and Maximum
            /// 100, 120 becomes 100, −5 becomes 0, and 50 is returned as the original boxed value.
            /// </summary>
            internal object CoerceValue(DependencyObject d, object baseValue)
            {
                RollingTickBar tickBar = (RollingTickBar) d;
                double value = (double) baseValue;
                if (value < tickBar.Minimum)
                {
                    return tickBar.Minimum;
                }
                if (value > tickBar.Maximum)
                {
                    return tickBar.Maximum;
                }
                return baseValue;
            }

            internal void OnIncludeOutRangeValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ((RollingTickBar) d).RebuildTicks();
            }
        }
    }
}
