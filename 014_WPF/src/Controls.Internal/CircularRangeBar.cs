/*
 * Draws one filled arc band for each valid range of the CircularScale that is its logical parent.
 * When it gets a new visual parent, it clears the bindings it had to an earlier scale. It then
 * two-way binds its minimum, maximum, angles, origin and direction to the new scale and binds its
 * Ranges to the scale's Ranges. On render, it asks the scale for the origin point and the ring
 * that RangeBarRing names. It then maps each range's values linearly onto the angle span and fills
 * the arc between that ring's outer and inner radius. Changes to the Ring attached property
 * trigger a redraw.
 */
using LorlaNor;
using LorlaNor.Gauge;
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Reflection;

namespace Controls.Internal
{
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    internal class CircularRangeBar : RangeBarBase, IAngleRange
    {
        /// <summary>
        /// The scale found in OnVisualParentChanged. It is null when the logical parent is not a
        /// CircularScale, and then no bindings are made and nothing is drawn.
        /// </summary>
        private CircularScale scale;

        /// <summary>
        /// Shares the scale's EndAngle property identity, so the two-way binding links like-named
        /// values. The default is 180 degrees, and any change forces OnRender to run again.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EndAngleProperty = CircularScale.EndAngleProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(180.0, FrameworkPropertyMetadataOptions.AffectsRender));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StartAngleProperty = CircularScale.StartAngleProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The origin defaults to 50% of the width, matching OriginY's 50% of the height, so the
        /// arcs center on the control unless the scale binds other values.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty OriginXProperty = RadialPanel.OriginXProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(new Unit(0.5, UnitType.Percentage), FrameworkPropertyMetadataOptions.AffectsRender));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty OriginYProperty = RadialPanel.OriginYProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(new Unit(0.5, UnitType.Percentage), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Wrapper over EndAngleProperty. IAngleRange.EndAngle2 goes through it, so angle
        /// normalization reads the bound value.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double EndAngle2
        {
            get
            {
                return (double)GetValue(EndAngleProperty);
            }
            set
            {
                SetValue(EndAngleProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public double StartAngle2
        {
            get
            {
                return (double)GetValue(StartAngleProperty);
            }
            set
            {
                SetValue(StartAngleProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public global::LorlaNor.Unit OriginX
        {
            get
            {
                return (global::LorlaNor.Unit)GetValue(OriginXProperty);
            }
            set
            {
                SetValue(OriginXProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public global::LorlaNor.Unit OriginY
        {
            get
            {
                return (global::LorlaNor.Unit)GetValue(OriginYProperty);
            }
            set
            {
                SetValue(OriginYProperty, value);
            }
        }

        static CircularRangeBar()
        {
            // Clipping is on by default for this type, so any arc part that falls outside the
            // render bounds is cut off.
            UIElement.ClipToBoundsProperty.OverrideMetadata(typeof(CircularRangeBar), new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));
        }

        public CircularRangeBar()
        {
            // Listens for changes to the Ring attached property on this instance, so a new ring
            // selection redraws the bar.
            DependencyPropertyDescriptor.FromProperty(RadialPanel.RingProperty, typeof(CircularRangeBar)).AddValueChanged(this, new EventHandler(OnRingChanged));
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            DependencyPropertyDescriptor ringDescriptor = DependencyPropertyDescriptor.FromProperty(RadialPanel.RingProperty, typeof(CircularRangeBar));
            // The handler is removed before it is re-added, so repeated reparenting keeps at most
            // one subscription. Delegates to the same instance method compare equal, so the
            // removal matches. An instance with no visual parent stays unsubscribed.
            ringDescriptor.RemoveValueChanged(this, new EventHandler(OnRingChanged));
            if (VisualTreeHelper.GetParent(this) != null)
            {
                ringDescriptor.AddValueChanged(this, new EventHandler(OnRingChanged));
            }
            if (oldParent != null)
            {
                // Drops the links to the previous scale before binding to the new one, so that old
                // scale's values no longer flow into this bar.
                this.ClearBindings();
            }
            // Parent is the logical parent. A non-scale parent leaves scale null.
            this.scale = (base.Parent as CircularScale);
            this.BindToScale();
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (this.scale == null)
            {
                return;
            }
            // The center point comes from the scale's origin, resolved against this control's
            // current size.
            Point relativeCenter = this.scale.GetOriginPoint(base.RenderSize);
            RingInfo ringInfo = this.scale.GetRingGeometry(this.scale.RangeBarRing);
            if (ringInfo == null)
            {
                return;
            }
            // Gets the start and end angles from this control through its IAngleRange
            // implementation.
            ArcGeometry.NormalizeAngles(this, out double num, out double num2);
            // Degrees per value unit. For example, with angles 0 and 180 and a range of 0 to 100,
            // this is 1.8, so a range from 25 to 50 maps to 45 through 90 degrees.
            double num3 = (num2 - num) / (base.Maximum - base.Minimum);
            using (var enumerator = base.Ranges.GetEnumerator())
            {
                global::LorlaNor.Gauge.Range range;

                while (enumerator.MoveNext())
                {
                    range = enumerator.Current;
                    // Ranges that IsValidRange rejects are skipped and leave no arc.
                    if (IsValidRange(range))
                    {
                        double startAngle = num + (range.StartValue - base.Minimum) * num3;
                        double endAngle = num + (range.EndValue - base.Minimum) * num3;
                        Geometry geometry = ArcGeometry.CreateArcGeometry(startAngle, endAngle, base.IsDirectionReversed, relativeCenter, ringInfo.OuterRadius, ringInfo.InnerRadius);
                        // Only a fill is drawn, with no outline pen.
                        dc.DrawGeometry(range.Fill, null, geometry);
                    }
                }
            }
        }

        private void ClearBindings()
        {
            BindingOperations.ClearBinding(this, CircularRangeBar.StartAngleProperty);
            BindingOperations.ClearBinding(this, CircularRangeBar.EndAngleProperty);
            BindingOperations.ClearBinding(this, RangeBarBase.IsDirectionReversedProperty);
            BindingOperations.ClearBinding(this, CircularRangeBar.OriginXProperty);
            BindingOperations.ClearBinding(this, CircularRangeBar.OriginYProperty);
            BindingOperations.ClearBinding(this, RangeBarBase.MinimumProperty);
            BindingOperations.ClearBinding(this, RangeBarBase.MaximumProperty);
        }

        private void BindToScale()
        {
            if (this.scale == null)
            {
                return;
            }
            // Two-way bindings let a change on either the scale or the bar reach the other side.
            BindingHelper.BindTwoWay(this.scale, ScaleBase.MinimumProperty, this, RangeBarBase.MinimumProperty);
            BindingHelper.BindTwoWay(this.scale, ScaleBase.MaximumProperty, this, RangeBarBase.MaximumProperty);
            BindingHelper.BindTwoWay(this.scale, CircularScale.StartAngleProperty, this, CircularRangeBar.StartAngleProperty);
            BindingHelper.BindTwoWay(this.scale, CircularScale.EndAngleProperty, this, CircularRangeBar.EndAngleProperty);
            BindingHelper.BindTwoWay(this.scale, CircularScale.OriginXProperty, this, CircularRangeBar.OriginXProperty);
            BindingHelper.BindTwoWay(this.scale, CircularScale.OriginYProperty, this, CircularRangeBar.OriginYProperty);
            BindingHelper.BindTwoWay(this.scale, ScaleBase.IsDirectionReversedProperty, this, RangeBarBase.IsDirectionReversedProperty);
            // Ranges is bound by path to the scale, so the bar draws the scale's own range
            // collection.
            Binding binding = new Binding();
            binding.Source = this.scale;
            binding.Path = new global::System.Windows.PropertyPath("Ranges", new object[0]);
            Binding binding2 = binding;
            base.SetBinding(RangeBarBase.RangesProperty, binding2);
        }

        /// <summary>
        /// Only forces a new render. Ring geometry is looked up fresh in each OnRender.
        /// </summary>
        private void OnRingChanged(object sender, EventArgs e)
        {
            base.InvalidateVisual();
        }

        /// <summary>
        /// These explicit interface members forward to the dependency-property wrappers, so
        /// IAngleRange callers read and write the bound values.
        /// </summary>
        double IAngleRange.StartAngle2
        {
            get
            {
                return this.StartAngle2;
            }
            set
            {
                this.StartAngle2 = value;
            }
        }

        double IAngleRange.EndAngle2
        {
            get
            {
                return this.EndAngle2;
            }
            set
            {
                this.EndAngle2 = value;
            }
        }

        bool IAngleRange.IsDirectionReversed2
        {
            get
            {
                return base.IsDirectionReversed;
            }
            set
            {
                base.IsDirectionReversed = value;
            }
        }
    }
}
