/*
 * Builds a half-disc gauge outline as the union of a round cap and a closed path. The path starts
 * at the bottom centre, runs left along the base, and rounds the left corner. It then sweeps a
 * large clockwise arc over the top to the right edge, rounds the right corner and closes back to
 * the start. Every size comes from the width w and padding p and is clamped at zero. The out point
 * o gets a vertical offset.
 */
namespace LorlaNor.Gauge.Shapes {
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public class HalfGaugeShape : BaseGaugeShape {
        /// <summary>
        /// Gives this shape its own CapOffset default of 30.
        /// </summary>
        static HalfGaugeShape() {
            BaseGaugeShape.CapOffsetProperty.OverrideMetadata(typeof(HalfGaugeShape), new FrameworkPropertyMetadata(30.0));
        }

        protected override Geometry GetGeometry(double w, double p, TransformGroup t, ref Point o) {
            double capOffset = base.CapOffset;
            double capRadius = Math.Max(0.0, base.CapRadius - p);
            // The cap is centred horizontally and sits near the bottom. With w 200, CapRadius 20
            // and p 2, the radius is 18 and the centre is at (100, 180), so the bottom edge is at
            // 198.
            Point center = new Point(Math.Max(0.0, w / 2.0), Math.Max(0.0, (w - capRadius) - p));
            CombinedGeometry geometry = new CombinedGeometry();
            geometry.GeometryCombineMode = GeometryCombineMode.Union;
            geometry.Geometry1 = new EllipseGeometry(center, capRadius, capRadius);
            PathGeometry path = new PathGeometry();
            // With w 200, CapOffset 30 and p 2, baseY is 168, cornerRadius is 28 and arcY is 140.
            double baseY = Math.Max(0.0, (w - capOffset) - p);
            Point startPoint = new Point(w / 2.0, baseY);
            PathFigure figure = new PathFigure {
                IsFilled = true,
                IsClosed = true,
                StartPoint = startPoint
            };
            double cornerRadius = Math.Max(0.0, capOffset - p);
            double arcY = Math.Max(0.0, baseY - cornerRadius);
            LineSegment line = new LineSegment(new Point(p + cornerRadius, baseY), true);
            ArcSegment leftCorner = new ArcSegment(new Point(p, arcY), new Size(cornerRadius, cornerRadius), 0.0, false, SweepDirection.Clockwise, true);
            double radius = Math.Max(0.0, (w / 2.0) - p);
            // The radius is w/2 - p, which is half the chord between (p, arcY) and (w - p, arcY);
            // for example 98 for a chord of 196. So the large clockwise arc is exactly a half
            // circle over the top.
            ArcSegment arc = new ArcSegment(new Point(w - p, arcY), new Size(radius, radius), 0.0, true, SweepDirection.Clockwise, true);
            // The end y uses the unclamped form of baseY, so it matches baseY whenever that value
            // is not negative.
            ArcSegment rightCorner = new ArcSegment(new Point((w - p) - cornerRadius, (w - capOffset) - p), new Size(cornerRadius, cornerRadius), 0.0, false, SweepDirection.Clockwise, true);
            LineSegment closingLine = new LineSegment(startPoint, true);
            figure.Segments.Add(line);
            figure.Segments.Add(leftCorner);
            figure.Segments.Add(arc);
            figure.Segments.Add(rightCorner);
            figure.Segments.Add(closingLine);
            path.Figures.Add(figure);
            geometry.Geometry2 = path;
            // With the numbers above, o is (0, 98 - 140 + 2) = (0, -40).
            o = new Point(0.0, (radius - arcY) + p);
            return geometry;
        }
    }
}
