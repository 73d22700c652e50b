/*
 * Base control for gauge indicators that show a single number, with the value, animation settings
 * and stacking order as properties. A new value is clamped to the Minimum and Maximum of the
 * nearest ScaleBase ancestor when one is found. After clamping, each change to the value calls
 * OnIndicatorChanged, which subclasses override to update their display. EnableAnimation and
 * Duration are only stored here, and nothing in this class reads them.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Controls.Internal;

namespace LorlaNor.Gauge {
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public abstract class ValueIndicator: Control {

        #region Value

        /// <summary>
        /// Shares RangeBase's Value property identity but gives it its own metadata: a default of
        /// 0, a change callback and a clamping coercion.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ValueProperty = RangeBase.ValueProperty.AddOwner(typeof(ValueIndicator),
            new FrameworkPropertyMetadata(0.0,OnValueChanged,OnCoerceValue));

        /// <summary>
        /// Static callback that turns a property change into a call to the instance hook.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ValueIndicator rect = (ValueIndicator)d;
            rect.OnIndicatorChanged();
        }

        /// <summary>
        /// Clamps to the ancestor scale's range: with Minimum 0 and Maximum 100, 150 becomes 100,
        /// -5 becomes 0 and 40 passes through. If no ScaleBase ancestor is found, the value is
        /// returned unchanged.
        /// </summary>
        private static Object OnCoerceValue(DependencyObject d, Object value) {
            ScaleBase scale = LayoutExtensions.FindAncestor<ScaleBase>(d);
            if (scale == null) {
                return value;
            }
            // The cast holds because the property is registered as Double.
            Double num = (Double)value;
            if (num < scale.Minimum) {
                return scale.Minimum;
            }
            if (num > scale.Maximum) {
                return scale.Maximum;
            }
            return value;
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Double Value
        {
            get { return (Double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region EnableAnimation

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.Register("EnableAnimation",
                                                                              typeof(Boolean), typeof(ValueIndicator),
                                                                              new FrameworkPropertyMetadata(false));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean EnableAnimation {
            get { return (Boolean)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }
        #endregion

        #region Duration

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration",
                                                                              typeof(TimeSpan), typeof(ValueIndicator),
                                                                              new FrameworkPropertyMetadata(TimeSpan.FromMilliseconds(250)));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public TimeSpan Duration {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
        #endregion

        #region ZIndex

        /// <summary>
        /// Wraps Panel's attached ZIndex, so the value only affects drawing order when the parent
        /// is a Panel.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public int ZIndex
        {
            get { return Panel.GetZIndex(this); }
            set { Panel.SetZIndex(this, value); }
        }

        #endregion

        /// <summary>
        /// Empty by default, so subclasses choose how to react to a new value.
        /// </summary>
        internal virtual void OnIndicatorChanged() {
        }

        protected ValueIndicator() {
        }
    }
}
