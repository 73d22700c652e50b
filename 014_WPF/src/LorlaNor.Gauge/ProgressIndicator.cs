/*
 * Draws a progress bar on a gauge scale, filling the range from AnchorValue up to Value. Every
 * trigger (template applied, load, resize, ring change, Value or AnchorValue change) ends in
 * UpdateIndicator, which looks up the nearest linear or circular ancestor scale and redraws. On a
 * linear scale the PART_Indicator element is aligned to the scale's start side, pushed in by a
 * margin for the anchor and sized for the span, with an optional animation. On a circular scale a
 * private InnerValue is moved (or animated) towards Value, and each change rebuilds the control's
 * Clip as an arc of the current ring. Value and AnchorValue coerce each other so the anchor never
 * exceeds the value.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Reflection;
using Controls.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Templates are expected to provide a FrameworkElement named PART_Indicator; without it only
    /// the coercion part of an update runs.
    /// </summary>
    [TemplatePart(Name = "PART_Indicator", Type = typeof(FrameworkElement))]
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    [StyleTypedProperty(Property = "IndicatorStyle", StyleTargetType = typeof(System.Windows.Shapes.Rectangle))]
    public class ProgressIndicator : ValueIndicator, IThemedControl
    {
        private FrameworkElement indicatorElement;

        /// <summary>
        /// Scale found by the latest UpdateIndicator; the InnerValue callback reads it, so it must
        /// be set before a circular animation starts.
        /// </summary>
        private ScaleBase currentScale;

        /// <summary>
        /// Start of the filled range, default 0; clamped between the scale minimum and Value once a
        /// linear or circular scale is an ancestor.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty AnchorValueProperty = DependencyProperty.Register("AnchorValue", typeof(double), typeof(ProgressIndicator), new FrameworkPropertyMetadata(0.0, ProgressCallbacks.Instance.OnAnchorValueChanged, ProgressCallbacks.Instance.CoerceAnchorValue));

        /// <summary>
        /// Private animation target for circular scales: it trails Value while a DoubleAnimation
        /// runs, and each change redraws the arc clip.
        /// </summary>
        private static readonly DependencyProperty InnerValueProperty = DependencyProperty.Register("InnerValue", typeof(double), typeof(ProgressIndicator), new FrameworkPropertyMetadata(0.0, ProgressCallbacks.Instance.OnInnerValueChanged));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public double AnchorValue
        {
            get
            {
                return (double)GetValue(AnchorValueProperty);
            }
            set
            {
                SetValue(AnchorValueProperty, value);
            }
        }

        private double InnerValue
        {
            get
            {
                return (double)GetValue(InnerValueProperty);
            }
            set
            {
                SetValue(InnerValueProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Style IndicatorStyle
        {
            get
            {
                return (Style)GetValue(IndicatorStyleProperty);
            }
            set
            {
                SetValue(IndicatorStyleProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IndicatorStyleProperty = DependencyProperty.Register("IndicatorStyle", typeof(Style), typeof(ProgressIndicator), new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        static ProgressIndicator()
        {
            // The default Clip is a fresh RectangleGeometry rather than null; the linear path sets
            // Clip to null and the circular path replaces it with an arc.
            UIElement.ClipProperty.OverrideMetadata(typeof(ProgressIndicator), new FrameworkPropertyMetadata(new RectangleGeometry()));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressIndicator), new FrameworkPropertyMetadata(typeof(ProgressIndicator)));
            // Adds a change callback and a coerce callback for Value on this type; unset metadata
            // fields such as the default value are merged from the base registration.
            ValueIndicator.ValueProperty.OverrideMetadata(typeof(ProgressIndicator), new FrameworkPropertyMetadata(ProgressCallbacks.Instance.OnValueChanged, ProgressCallbacks.Instance.CoerceValueOverride));
        }

        public ProgressIndicator()
        {
            Loaded += new RoutedEventHandler(OnLoaded);
            SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            Unloaded += new RoutedEventHandler(OnUnloaded);
            // Ring is an attached RadialPanel property, so its changes are observed through a
            // descriptor; OnLoaded and OnUnloaded manage this subscription later.
            DependencyPropertyDescriptor.FromProperty(RadialPanel.RingProperty, typeof(ProgressIndicator)).AddValueChanged(this, new EventHandler(OnRingChanged));
        }

        protected override void OnInitialized(global::System.EventArgs e)
        {
            base.OnInitialized(e);
            ThemeHelper.EnsureThemeRegistered(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast leaves the field null when the part is missing or not a
            // FrameworkElement, which makes the drawing steps return early.
            this.indicatorElement = (base.GetTemplateChild("PART_Indicator") as FrameworkElement);
            this.UpdateIndicator();
        }

        private ScaleBase FindScale()
        {
            ScaleBase scaleBase = VisualTreeFinder.FindAncestor<ScaleBase>(this);
            // Scales other than LinearScale and CircularScale are treated as no scale, so the
            // indicator is not drawn at all.
            if (scaleBase == null || (!(scaleBase is LinearScale) && !(scaleBase is CircularScale)))
            {
                return null;
            }
            return scaleBase;
        }

        private void UpdateIndicator()
        {
            // Anchor is re-coerced first because its clamp depends on the ancestor scale, which
            // may only be reachable after loading or re-parenting.
            base.CoerceValue(ProgressIndicator.AnchorValueProperty);
            this.currentScale = this.FindScale();
            if (this.currentScale == null || this.indicatorElement == null)
            {
                return;
            }
            this.ResetAlignment();
            LinearScale linearScale = this.currentScale as LinearScale;
            if (linearScale != null)
            {
                this.Clip = null;
                this.ResetLinearSize();
                this.UpdateLinear(linearScale);
                return;
            }
            // FindScale returns only the two supported types, so the scale here is a
            // CircularScale.
            this.UpdateCircular(this.currentScale as CircularScale);
        }

        private void UpdateLinear(LinearScale linearScale)
        {
            if (this.indicatorElement == null)
            {
                return;
            }
            // Pixels per scale unit along the scale's axis. Example: width 200 on a 0–100
            // horizontal scale gives 2; AnchorValue 20 then yields a 40 px margin and Value 70 a
            // width of (70-20)*2 = 100 px.
            double num = ((linearScale.Orientation == Orientation.Horizontal) ? this.ActualWidth : this.ActualHeight) / (linearScale.Maximum - linearScale.Minimum);
            double num2 = (this.AnchorValue - linearScale.Minimum) * num;
            double num3 = (this.Value - this.AnchorValue) * num;
            if (linearScale.Orientation == Orientation.Horizontal)
            {
                // The margin goes on the side the bar grows from, matching the Left/Right
                // alignment set in ResetAlignment.
                this.indicatorElement.Margin = ((!linearScale.IsDirectionReversed) ? new Thickness(num2, 0.0, 0.0, 0.0) : new Thickness(0.0, 0.0, num2, 0.0));
            }
            else
            {
                // Vertical bars grow upward from the bottom unless reversed, in which case they
                // hang from the top.
                this.indicatorElement.Margin = ((!linearScale.IsDirectionReversed) ? new Thickness(0.0, 0.0, 0.0, num2) : new Thickness(0.0, num2, 0.0, 0.0));
            }
            if (!this.EnableAnimation)
            {
                if (linearScale.Orientation == Orientation.Horizontal)
                {
                    this.indicatorElement.Width = num3;
                    return;
                }
                this.indicatorElement.Height = num3;
                return;
            }
            else
            {
                DoubleAnimation da = new DoubleAnimation
                {
                    To = new double?(num3),
                    Duration = this.Duration
                };
                // SnapshotAndReplace starts the new animation from the current animated size, so a
                // value change mid-animation continues smoothly instead of jumping.
                this.indicatorElement.BeginAnimation((linearScale.Orientation == Orientation.Horizontal) ? FrameworkElement.WidthProperty : FrameworkElement.HeightProperty, da, HandoffBehavior.SnapshotAndReplace);
                return;
            }
        }

        private void UpdateCircular(CircularScale circularScale)
        {
            // The context captures the scale so that the completion handler redraws against the
            // same scale the animation began with.
            AnimationContext context = new AnimationContext();
            context.Owner = this;
            context.Scale = circularScale;
            if (!this.EnableAnimation)
            {
                // Setting InnerValue redraws only when it actually changes; the explicit call
                // below also covers resizes and ring changes where Value stays the same.
                this.InnerValue = this.Value;
                this.UpdateCircularClip(circularScale);
                return;
            }
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                To = new double?(this.Value),
                Duration = this.Duration
            };
            // A final redraw after the animation ends makes sure the clip matches the end value.
            doubleAnimation.Completed += new EventHandler(context.OnAnimationCompleted);
            this.BeginAnimation(ProgressIndicator.InnerValueProperty, doubleAnimation);
        }

        private void UpdateCircularClip(CircularScale circularScale)
        {
            int ring = RadialPanel.GetRing(this);
            // Without geometry for this ring the previous Clip is left unchanged.
            RingInfo ringInfo = circularScale.GetRingGeometry(ring);
            if (ringInfo == null)
            {
                return;
            }
            Point point = circularScale.GetOriginPoint(circularScale.RenderSize);
            ArcGeometry.NormalizeAngles(circularScale, out double num, out double num2);
            // Angle per scale unit between the normalized start and end angles. Example: angles 0
            // and 270 over 0–100 give 2.7, so InnerValue 50 maps to 135.
            double num3 = (num2 - num) / (circularScale.Maximum - circularScale.Minimum);
            double num4 = num + (this.InnerValue - circularScale.Minimum) * num3;
            // In the forward direction the end angle is clamped into [start, end]; with the
            // numbers above, InnerValue 120 maps to 324 and is cut to 270.
            if (!circularScale.IsDirectionReversed && (!(num4 >= num) || !(num4 <= num2)))
            {
                num4 = ((num4 > num2) ? num2 : num);
            }
            // When reversed the start angle is the larger one, so the clamp range flips to [end,
            // start].
            if (circularScale.IsDirectionReversed && (!(num4 <= num) || !(num4 >= num2)))
            {
                num4 = ((num4 >= num) ? num : num2);
            }
            // The start angle moves only for a locally set AnchorValue; e.g. AnchorValue 20 shifts
            // it from 0 to 54 with the numbers above.
            if (PropertyValueChecks.HasLocalValue(this, ProgressIndicator.AnchorValueProperty))
            {
                num += (this.AnchorValue - circularScale.Minimum) * num3;
            }
            this.Clip = ArcGeometry.CreateArcGeometry(num, num4, circularScale.IsDirectionReversed, point, ringInfo.OuterRadius, ringInfo.InnerRadius);
        }

        internal override void OnIndicatorChanged()
        {
            this.UpdateIndicator();
        }

        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            this.UpdateIndicator();
        }

        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            this.UpdateIndicator();
        }

        /// <summary>
        /// Replaces the default NaN width or height with 0 so the bar starts empty and an animation
        /// has a numeric starting point; a size set elsewhere is kept.
        /// </summary>
        private void ResetLinearSize()
        {
            if (this.indicatorElement == null)
            {
                return;
            }
            LinearScale linearScale = this.currentScale as LinearScale;
            if (linearScale == null)
            {
                return;
            }
            if (linearScale.Orientation == Orientation.Horizontal && PropertyValueChecks.IsDefaultValue(this.indicatorElement, FrameworkElement.WidthProperty))
            {
                this.indicatorElement.Width = 0.0;
            }
            if (linearScale.Orientation == Orientation.Vertical && PropertyValueChecks.IsDefaultValue(this.indicatorElement, FrameworkElement.HeightProperty))
            {
                this.indicatorElement.Height = 0.0;
            }
        }

        private void ResetAlignment()
        {
            if (this.indicatorElement == null)
            {
                return;
            }
            // Circular mode clears every layout value the linear mode may have set, so the element
            // fills the control and the clip alone shapes it.
            if (this.currentScale is CircularScale)
            {
                this.indicatorElement.ClearValue(FrameworkElement.WidthProperty);
                this.indicatorElement.ClearValue(FrameworkElement.HeightProperty);
                this.indicatorElement.ClearValue(FrameworkElement.VerticalAlignmentProperty);
                this.indicatorElement.ClearValue(FrameworkElement.HorizontalAlignmentProperty);
                this.indicatorElement.ClearValue(FrameworkElement.MarginProperty);
                return;
            }
            LinearScale linearScale = (LinearScale)this.currentScale;
            if (linearScale.Orientation == Orientation.Horizontal)
            {
                this.indicatorElement.ClearValue(FrameworkElement.VerticalAlignmentProperty);
                // Anchors the bar at the scale's start so that margin plus width reproduce the
                // scale positions computed in UpdateLinear.
                this.indicatorElement.HorizontalAlignment = (linearScale.IsDirectionReversed ? global::System.Windows.HorizontalAlignment.Right : global::System.Windows.HorizontalAlignment.Left);
                return;
            }
            this.indicatorElement.ClearValue(FrameworkElement.HorizontalAlignmentProperty);
            this.indicatorElement.VerticalAlignment = (linearScale.IsDirectionReversed ? global::System.Windows.VerticalAlignment.Top : global::System.Windows.VerticalAlignment.Bottom);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(RadialPanel.RingProperty, typeof(ProgressIndicator));
            // Removing before adding keeps a single subscription after repeated Load events;
            // removal matches because delegates with the same target and method compare equal.
            descriptor.RemoveValueChanged(this, new EventHandler(OnRingChanged));
            descriptor.AddValueChanged(this, new EventHandler(OnRingChanged));
            this.UpdateIndicator();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(RadialPanel.RingProperty, typeof(ProgressIndicator)).RemoveValueChanged(this, new EventHandler(OnRingChanged));
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateIndicator();
        }

        private void OnRingChanged(object sender, global::System.EventArgs e)
        {
            this.UpdateIndicator();
        }

        [Serializable]
        private sealed class ProgressCallbacks
        {
            public static readonly ProgressIndicator.ProgressCallbacks Instance = new ProgressIndicator.ProgressCallbacks();

            internal void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ((ProgressIndicator)d).OnIndicatorChanged();
            }

            /// <summary>
            /// Value is first raised to AnchorValue, then capped at the ancestor scale's Maximum.
            /// Example: AnchorValue 20 turns 10 into 20; on a 0–100 scale, 150 becomes 100. Without
            /// a scale only the anchor floor applies.
            /// </summary>
            internal object CoerceValueOverride(DependencyObject d, object baseValue)
            {
                ProgressIndicator progressIndicator = (ProgressIndicator)d;
                double num = (double)baseValue;
                if (num < progressIndicator.AnchorValue)
                {
                    return progressIndicator.AnchorValue;
                }
                ScaleBase scaleBase = LayoutExtensions.FindAncestor<ScaleBase>(progressIndicator);
                if (scaleBase == null)
                {
                    return baseValue;
                }
                if (num > scaleBase.Maximum)
                {
                    return scaleBase.Maximum;
                }
                return baseValue;
            }

            internal void OnAnchorValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ProgressIndicator progressIndicator = (ProgressIndicator)d;
                // Re-coercing Value is needed because its floor is the anchor; raising AnchorValue
                // may lift Value with it.
                progressIndicator.CoerceValue(ValueIndicator.ValueProperty);
                progressIndicator.UpdateIndicator();
            }

            /// <summary>
            /// Clamps only when a linear or circular scale is an ancestor: below Minimum gives
            /// Minimum, above the current Value gives Value, so the anchor can never pass the bar's
            /// end.
            /// </summary>
            internal object CoerceAnchorValue(DependencyObject d, object baseValue)
            {
                ProgressIndicator progressIndicator = (ProgressIndicator)d;
                ScaleBase scaleBase = LayoutExtensions.FindAncestor<ScaleBase>(progressIndicator);
                if (scaleBase == null || (!(scaleBase is LinearScale) && !(scaleBase is CircularScale)))
                {
                    return baseValue;
                }
                double num = (double)baseValue;
                if (num < scaleBase.Minimum)
                {
                    return scaleBase.Minimum;
                }
                if (num > progressIndicator.Value)
                {
                    return progressIndicator.Value;
                }
                return baseValue;
            }

            internal void OnInnerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ProgressIndicator progressIndicator = (ProgressIndicator)d;
                // Redraws against the scale stored by the latest UpdateIndicator, which is what a
                // running animation advances.
                progressIndicator.UpdateCircularClip(progressIndicator.currentScale as CircularScale);
            }
        }

        private sealed class AnimationContext
        {
            public ProgressIndicator Owner;

            public CircularScale Scale;

            internal void OnAnimationCompleted(object sender, global::System.EventArgs e)
            {
                this.Owner.UpdateCircularClip(this.Scale);
            }
        }
    }
}
