/*
 * Draws an arc line for a parent CircularScale. It mirrors the scale's start angle, end angle and
 * direction through two-way bindings. When the element moves to a new visual parent, bindings to
 * the old scale are cleared. If the new Parent is a CircularScale, it is cached and bound again.
 * Rendering reads the cached scale's line options, origin and ring geometry, picks a radius from
 * the ring alignment, and strokes an arc outline. All three angle properties are AffectsRender, so
 * changing any of them redraws the line.
 */
namespace Controls.Internal {
    using LorlaNor;
    using LorlaNor.Gauge;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=false)]
    internal class CircularLineElement : FrameworkElement, IAngleRange {
        /// <summary>
        /// Set on each visual-parent change from Parent; when it is null, OnRender draws nothing.
        /// </summary>
        private CircularScale _scale;
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(CircularLineElement), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The defaults of 0 and 360 describe a full circle until the bindings to a scale take
        /// over.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(CircularLineElement), new FrameworkPropertyMetadata(360.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty IsDirectionReversedProperty = DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(CircularLineElement), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// These members implement IAngleRange, and this element is passed as that interface to
        /// ArcGeometry.NormalizeAngles during rendering.
        /// </summary>
        public double StartAngle2 {
            get {
                return (double) base.GetValue(StartAngleProperty);
            }
            set {
                base.SetValue(StartAngleProperty, value);
            }
        }

        public double EndAngle2 {
            get {
                return (double) base.GetValue(EndAngleProperty);
            }
            set {
                base.SetValue(EndAngleProperty, value);
            }
        }

        public bool IsDirectionReversed2 {
            get {
                return (bool) base.GetValue(IsDirectionReversedProperty);
            }
            set {
                base.SetValue(IsDirectionReversedProperty, BoxedBooleans.GetBoxed(value));
            }
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent) {
            base.OnVisualParentChanged(oldParent);
            // Bindings from the previous scale are dropped first, so the element doesn't stay tied
            // to a scale it has left.
            if (oldParent != null) {
                BindingOperations.ClearBinding(this, StartAngleProperty);
                BindingOperations.ClearBinding(this, EndAngleProperty);
                BindingOperations.ClearBinding(this, IsDirectionReversedProperty);
            }
            // If Parent is not a CircularScale, _scale becomes null, nothing is bound, and
            // OnRender exits early.
            this._scale = base.Parent as CircularScale;
            if (this._scale != null) {
                // Two-way bindings push changes either way, so the scale and this element keep the
                // same angles and direction.
                BindingHelper.BindTwoWay(this._scale, CircularScale.StartAngleProperty, this, StartAngleProperty);
                BindingHelper.BindTwoWay(this._scale, CircularScale.EndAngleProperty, this, EndAngleProperty);
                BindingHelper.BindTwoWay(this._scale, ScaleBase.IsDirectionReversedProperty, this, IsDirectionReversedProperty);
            }
        }

        protected override void OnRender(DrawingContext dc) {
            if ((this._scale == null) || !this._scale.ShowLine) {
                return;
            }
            CircularLineOptions lineOptions = this._scale.LineOptions;
            // A scale without line options still draws, using CircularLineOptions.Default.
            if (lineOptions == null) {
                lineOptions = CircularLineOptions.Default;
            }
            CircularLineOptions options = lineOptions;
            Point point = this._scale.GetOriginPoint(base.RenderSize);
            double startAngle;
            double endAngle;
            ArcGeometry.NormalizeAngles(this, out startAngle, out endAngle);
            RingInfo ring = this._scale.GetRingGeometry(options.Ring);
            // With no ring geometry for the requested ring there is no radius to draw at, so
            // nothing is rendered.
            if (ring == null) {
                return;
            }
            // The radius stays Size.Empty if RingAlignment matches none of the cases below.
            Size sz = Size.Empty;
            switch (options.RingAlignment) {
                // A pen's stroke is centred on the path, so half the pen width is added to put the
                // stroke's inner edge on the inner radius. For example, inner 50 and width 4 give
                // a radius of 52, and the stroke covers 50 to 54.
                case RingAlignment.Inward: {
                    Size innerSize = ring.InnerRadius;
                    sz = new Size(innerSize.Width + (options.Width * 0.5), innerSize.Height + (options.Width * 0.5));
                    break;
                }
                // Half the pen width is taken off so the stroke's outer edge lies on the outer
                // radius. For example, outer 100 and width 4 give 98, and the stroke covers 96 to
                // 100.
                case RingAlignment.Outward: {
                    Size outerSize = ring.OuterRadius;
                    sz = new Size(outerSize.Width - (options.Width * 0.5), outerSize.Height - (options.Width * 0.5));
                    break;
                }
                case RingAlignment.Center:
                case RingAlignment.Stretch: {
                    Size innerSize = ring.InnerRadius;
                    Size outerSize = ring.OuterRadius;
                    // Only the width difference is used, and it is added to both axes. Max stops a
                    // ring whose outer radius is smaller than its inner one from going inward. For
                    // example, inner 50 and outer 80 give a half width of 15 and a radius of 65.
                    double halfRingWidth = Math.Max(0.0, outerSize.Width - innerSize.Width) * 0.5;
                    sz = new Size(innerSize.Width + halfRingWidth, innerSize.Height + halfRingWidth);
                    break;
                }
            }
            Geometry geo = ArcGeometry.CreateArcOutline(startAngle, endAngle, point, sz);
            // A null brush means the arc outline is only stroked, never filled.
            dc.DrawGeometry(null, new Pen(options.Fill, options.Width), geo);
        }
    }
}
