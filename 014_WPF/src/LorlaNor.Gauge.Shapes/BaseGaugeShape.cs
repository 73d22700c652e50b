/*
 * An abstract WPF Shape base that sizes and places a gauge figure whose outline comes from a
 * subclass. ArrangeOverride stores a layout rectangle inset by half the stroke thickness.
 * DefiningGeometry turns that rectangle into geometry through GetLayoutGeometry, which calls the
 * subclass's GetGeometry twice: once without padding to measure the bounds, then with padding to
 * build the geometry that gets the Stretch transform. OnRender draws the result with a pen built
 * from the Shape stroke properties, and Rotation sets the element's LayoutTransform.
 */
namespace LorlaNor.Gauge.Shapes {
    using Controls.Internal;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public abstract class BaseGaugeShape : Shape {
        private Rect _layoutRect;
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(double), typeof(BaseGaugeShape), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null, new CoerceValueCallback((d, value) => ((double) value < 0.0) ? 0.0 : value)));
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(Rotation), typeof(BaseGaugeShape), new FrameworkPropertyMetadata(Rotation.Rotate0, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(BaseGaugeShape.OnRotationChanged)));
        public static readonly DependencyProperty CapRadiusProperty = DependencyProperty.Register("CapRadius", typeof(double), typeof(BaseGaugeShape), new FrameworkPropertyMetadata(60.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty CapOffsetProperty = DependencyProperty.Register("CapOffset", typeof(double), typeof(BaseGaugeShape), new FrameworkPropertyMetadata(40.0, FrameworkPropertyMetadataOptions.AffectsRender));

        static BaseGaugeShape() {
            // Stretch defaults to None here rather than Shape's own default, so a gauge is
            // uniformly scaled with its vertical offset taken from the subclass origin unless
            // Stretch is set.
            Shape.StretchProperty.OverrideMetadata(typeof(BaseGaugeShape), new FrameworkPropertyMetadata(Stretch.None, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Subclasses build the figure for a square of side width, may add children to transform,
        /// and may set origin; only origin.Y is read back, and only for Stretch.None.
        /// </summary>
        protected abstract Geometry GetGeometry(double width, double padding, TransformGroup transform, ref Point origin);

        [Obfuscation(Feature="rename", Exclude=true)]
        public double Padding {
            get {
                return (double) base.GetValue(PaddingProperty);
            }
            set {
                base.SetValue(PaddingProperty, value);
            }
        }

        internal static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Only the three listed angles map to a rotation; Rotate0 or any other value falls
            // through to a 0 degree transform.
            FrameworkElement element = (FrameworkElement) d;
            switch (((Rotation) e.NewValue)) {
                case Rotation.Rotate90:
                    element.LayoutTransform = new RotateTransform(90.0);
                    return;

                case Rotation.Rotate180:
                    element.LayoutTransform = new RotateTransform(180.0);
                    return;

                case Rotation.Rotate270:
                    element.LayoutTransform = new RotateTransform(270.0);
                    return;
            }
            element.LayoutTransform = new RotateTransform(0.0);
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public Rotation Rotation {
            get {
                return (Rotation) base.GetValue(RotationProperty);
            }
            set {
                base.SetValue(RotationProperty, value);
            }
        }

        public double CapRadius {
            get {
                return (double) base.GetValue(CapRadiusProperty);
            }
            set {
                base.SetValue(CapRadiusProperty, value);
            }
        }

        public double CapOffset {
            get {
                return (double) base.GetValue(CapOffsetProperty);
            }
            set {
                base.SetValue(CapOffsetProperty, value);
            }
        }

        protected override Geometry DefiningGeometry {
            get {
                // Before the first arrange the rectangle is zero-sized rather than empty, so
                // GetLayoutGeometry then returns a default RectangleGeometry.
                if (this._layoutRect.IsEmpty) {
                    return Geometry.Empty;
                }
                return this.GetLayoutGeometry(this._layoutRect);
            }
        }

        public override Transform GeometryTransform {
            get {
                // Identity is returned because GetLayoutGeometry already puts the full stretch
                // transform on the geometry itself.
                return Transform.Identity;
            }
        }

        public override Geometry RenderedGeometry {
            get {
                return this.DefiningGeometry;
            }
        }

        protected override Size MeasureOverride(Size availableSize) {
            // The desired size ignores the available size and asks only for twice the stroke
            // thickness, so the parent's arrange decides the real size; thickness 3 requests 6 by
            // 6.
            double thickness = Math.Abs(base.StrokeThickness);
            return new Size(thickness * 2.0, thickness * 2.0);
        }

        protected override Size ArrangeOverride(Size finalSize) {
            double halfThickness = Math.Abs(base.StrokeThickness) * 0.5;
            // With final size 200 by 100 and thickness 4 the rectangle is (2, 2, 198, 98): the
            // origin shifts by half the stroke, but the width and height drop only by that half,
            // and they are clamped at zero.
            this._layoutRect = new Rect(halfThickness, halfThickness, Math.Max(0.0, finalSize.Width - halfThickness), Math.Max(0.0, finalSize.Height - halfThickness));
            return finalSize;
        }

        protected override void OnRender(DrawingContext dc) {
            if (this._layoutRect.IsEmpty) {
                return;
            }
            Geometry definingGeometry = this.DefiningGeometry;
            dc.DrawGeometry(base.Fill, this.CreatePen(), definingGeometry);
        }

        private Pen CreatePen() {
            Pen pen = new Pen {
                Thickness = Math.Abs(base.StrokeThickness),
                Brush = base.Stroke,
                StartLineCap = base.StrokeStartLineCap,
                EndLineCap = base.StrokeEndLineCap,
                DashCap = base.StrokeDashCap,
                LineJoin = base.StrokeLineJoin,
                MiterLimit = base.StrokeMiterLimit
            };
            DoubleCollection strokeDashArray = null;
            // A dash array is taken only when it was set away from its default value.
            if (DependencyPropertyHelper.GetValueSource(this, Shape.StrokeDashArrayProperty).BaseValueSource != BaseValueSource.Default) {
                strokeDashArray = base.StrokeDashArray;
            }
            // A DashStyle is attached only when there is a dash array or a non-zero dash offset,
            // so plain strokes keep a solid pen.
            if ((strokeDashArray != null) || !DoubleComparer.IsZero(base.StrokeDashOffset)) {
                pen.DashStyle = new DashStyle(strokeDashArray, base.StrokeDashOffset);
            }
            return pen;
        }

        private Geometry GetLayoutGeometry(Rect rcLayout) {
            if (double.IsInfinity(rcLayout.Width) || double.IsInfinity(rcLayout.Height)) {
                return new RectangleGeometry();
            }
            double width = rcLayout.Width;
            double height = rcLayout.Height;
            // Padding is removed only to test that some room is left, then added back, because
            // GetGeometry takes the padding as its own argument.
            width -= this.Padding * 2.0;
            height -= this.Padding * 2.0;
            if (DoubleComparer.LessThanOrClose(width, 0.0) || DoubleComparer.LessThanOrClose(height, 0.0)) {
                return new RectangleGeometry();
            }
            Point origin = new Point();
            TransformGroup transform = new TransformGroup();
            width += this.Padding * 2.0;
            height += this.Padding * 2.0;
            double size = Math.Min(width, height);
            // The first pass uses zero padding and applies the subclass transform, so Bounds
            // measures the unpadded figure that the scale factors are based on.
            Geometry geo = this.GetGeometry(size, 0.0, transform, ref origin);
            geo.Transform = transform;
            Rect bounds = geo.Bounds;
            // With a 198 by 98 rectangle, size is 98; if the bounds are 98 by 49 at (0,0), then
            // scaleX is about 2.02 and scaleY is 2.
            double scaleX = width / bounds.Width;
            double scaleY = height / bounds.Height;
            origin = new Point();
            transform = new TransformGroup();
            // A fresh transform and origin are used so the second pass does not stack on the first
            // pass's transforms.
            geo = this.GetGeometry(size, this.Padding, transform, ref origin);
            switch (base.Stretch) {
                case Stretch.Fill:
                    // Fill scales each axis on its own and shifts the measured top-left corner to
                    // (0,0); the subclass's transforms stay first in the group.
                    transform.Children.Add(new ScaleTransform(scaleX, scaleY));
                    transform.Children.Add(new TranslateTransform(-bounds.Left * scaleX, -bounds.Top * scaleY));
                    break;

                case Stretch.Uniform:
                case Stretch.UniformToFill:
                case Stretch.None: {
                    // Stretch.None still scales, using the smaller factor like Uniform; in the
                    // example Uniform picks 2, while UniformToFill picks 2.02 and overflows
                    // horizontally.
                    scaleX = (base.Stretch == Stretch.UniformToFill) ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
                    transform.Children.Add(new ScaleTransform(scaleX, scaleX));
                    TransformCollection children = transform.Children;
                    // The figure is centred horizontally: (198 - 98 * 2) / 2 - 0 = 1. Vertically
                    // it is centred the same way, giving 0, except under None, where it is moved
                    // by the subclass origin.Y times the scale.
                    Transform item = new TranslateTransform(((width - (bounds.Width * scaleX)) / 2.0) - (bounds.Left * scaleX), (base.Stretch == Stretch.None) ? (origin.Y * scaleX) : (((height - (bounds.Height * scaleX)) / 2.0) - (bounds.Top * scaleX)));
                    children.Add(item);
                    break;
                }
            }
            // This assignment replaces any transform GetGeometry set on the geometry, so subclass
            // transforms take effect only through the group.
            geo.Transform = transform;
            return geo;
        }
    }
}
