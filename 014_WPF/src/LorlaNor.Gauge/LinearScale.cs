/*
 * A linear gauge scale that builds its range bar, items host and four tick bars only when they are
 * first read, then keeps reusing them. A null RangeBarOptions is coerced to
 * LinearRangeBarOptions.Default. When the options object changes, the range bar's StartSize and
 * EndSize bindings to the old options are cleared and new ones are made to the new options. Only
 * Marker and ProgressIndicator value indicators are accepted. The default style key points at this
 * type, and theme registration runs before base initialization.
 */
using Controls.Internal;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorlaNor.Gauge
{
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [System.Windows.StyleTypedProperty(Property = "LineStyle", StyleTargetType = typeof(System.Windows.Shapes.Rectangle))]
    public class LinearScale : LinearScaleBase, IThemedControl
    {
        #region RangeBarOptions

        /// <summary>Defines the <see cref="RangeBarOptions"/> property.</summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RangeBarOptionsProperty = DependencyProperty.Register("RangeBarOptions",
            typeof(LinearRangeBarOptions), typeof(LinearScale), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure,
            LinearScaleCallbacks.Instance.OnRangeBarOptionsChanged, LinearScaleCallbacks.Instance.CoerceRangeBarOptions));

        /// <summary>
        /// Describes the visual appearance of the range bar.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public LinearRangeBarOptions RangeBarOptions
        {
            get { return (LinearRangeBarOptions)GetValue(RangeBarOptionsProperty); }
            set { SetValue(RangeBarOptionsProperty, value); }
        }

        #endregion RangeBarOptions

        /// <summary>
        /// Backing fields for the parts below. Each stays null until its property is first read,
        /// and the same object is returned from then on.
        /// </summary>
        private LinearRangeBar rangeBarCore;
        private ItemsControl itemsControlCore;
        private LinearTickBar linearTickBarCore;
        private LinearTickBar linearMinorTickBarCore;
        private LinearTickBar linearInverseTickBarCore;
        private LinearTickBar linearMinorInverseTickBarCore;

        internal override LinearRangeBar RangeBar
        {
            get { return rangeBarCore ?? (rangeBarCore = new LinearRangeBar()); }
        }

        internal override ItemsControl ItemsHost
        {
            get
            {
                if (itemsControlCore != null)
                {
                    return itemsControlCore;
                }
                // On first access the inherited ItemHost gets an items panel template that creates
                // a LinearScalePanel, and it is then cached. Later reads return the cached control
                // without assigning the panel again.
                var template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(LinearScalePanel)));
                ItemHost.ItemsPanel = template;
                itemsControlCore = ItemHost;
                return itemsControlCore;
            }
        }

        internal override TickBarBase MajorLabelBar
        {
            // The major label bar and the major tick bar are built the same way: a plain
            // LinearTickBar whose Scale is this scale.
            get { return linearTickBarCore ?? (linearTickBarCore = new LinearTickBar { Scale = this }); }
        }

        internal override TickBarBase MinorLabelBar
        {
            get
            {
                // This bar shows minor ticks and sets MinorTicksOnly.
                return linearMinorTickBarCore ?? (linearMinorTickBarCore = new LinearTickBar
                {
                    TicksDisplay = TicksDisplay.Minor,
                    MinorTicksOnly = true,
                    Scale = this
                });
            }
        }

        internal override TickBarBase MajorTickBar
        {
            get { return linearInverseTickBarCore ?? (linearInverseTickBarCore = new LinearTickBar { Scale = this }); }
        }

        internal override TickBarBase MinorTickBar
        {
            get
            {
                // This bar shows minor ticks too, but sets IsReversed instead of MinorTicksOnly.
                return linearMinorInverseTickBarCore ?? (linearMinorInverseTickBarCore = new LinearTickBar
                {
                    TicksDisplay = TicksDisplay.Minor,
                    IsReversed = true,
                    Scale = this
                });
            }
        }

        static LinearScale()
        {
            // Without this override the control would look up the base type's default style
            // instead of the one keyed by LinearScale.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearScale), new FrameworkPropertyMetadata(typeof(LinearScale)));
        }

        /// <summary>
        /// Raises the <see cref="F:System.Windows.FrameworkElement.Initialized" /> event. 
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            // Ensures the theme is registered before the base call raises Initialized.
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        protected override bool ValidateValueIndicator(ValueIndicator valueIndicator, out string errorMsg)
        {
            bool flag;
            // Only these two indicator types are accepted; any other ValueIndicator subclass is
            // rejected.
            if (valueIndicator is Marker || valueIndicator is ProgressIndicator)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            // On success errorMsg is the empty string, and on rejection it names the accepted
            // types.
            errorMsg = flag ? string.Empty : "Cannot add this value indicator to the 'LinearScale', only the 'Marker' or 'ProgressIndicator' is accepted.";
            return flag;
        }

        [Serializable]
        private sealed class LinearScaleCallbacks
        {
            public static readonly LinearScaleCallbacks Instance = new LinearScaleCallbacks();

            internal void OnRangeBarOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                // If the same options object is set again, the method returns early. This avoids
                // clearing and rebuilding the same bindings.
                if (e.OldValue == e.NewValue)
                {
                    return;
                }
                var scale = (LinearScale)d;
                var oldOptions = (LinearRangeBarOptions)e.OldValue;
                var newOptions = (LinearRangeBarOptions)e.NewValue;
                // The old value can be null, for example while the property still holds its unset
                // null default. Hence the null check before clearing the range bar's bindings.
                if (oldOptions != null)
                {
                    BindingOperations.ClearBinding(scale.RangeBar, LinearRangeBar.StartSizeProperty);
                    BindingOperations.ClearBinding(scale.RangeBar, LinearRangeBar.EndSizeProperty);
                }
                if (newOptions != null)
                {
                    // The range bar's StartSize and EndSize are linked to the new options'
                    // properties of the same names. Each new options object replaces the previous
                    // links.
                    BindingHelper.BindTwoWay(newOptions, LinearRangeBarOptions.StartSizeProperty, scale.RangeBar, LinearRangeBar.StartSizeProperty);
                    BindingHelper.BindTwoWay(newOptions, LinearRangeBarOptions.EndSizeProperty, scale.RangeBar, LinearRangeBar.EndSizeProperty);
                }
            }

            internal object CoerceRangeBarOptions(DependencyObject d, object value)
            {
                if (value == null)
                {
                    // Null is replaced by the shared LinearRangeBarOptions.Default, so the scale
                    // still has range bar options after RangeBarOptions is cleared.
                    return LinearRangeBarOptions.Default;
                }
                return value;
            }
        }
    }
}
