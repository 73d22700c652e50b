/*
 * Builds a half-gauge outline as the union of a circular cap and a closed path. The path runs from
 * a join point along a straight edge, through a rounded corner, over a large upper arc, through a
 * second corner and back to the start. Every size is derived from the radius and line width passed
 * in, inset by lineWidth and clamped at zero, so small inputs collapse instead of producing
 * negative coordinates. The method also hands back a vertical shift through
 * desiredTranslateTransform for the caller to apply.
 */
namespace LorlaNor.Gauge.Shapes {
    using VELTELIX.Internal;
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    public class HalfGaugeShape : BaseGaugeShape {
        static HalfGaugeShape() {
            // Half gauges default CapOffset to 30, which sets how far above the bottom edge the
            // straight join edge sits.
            CapOffsetProperty.OverrideMetadata(typeof(HalfGaugeShape),new FrameworkPropertyMetadata(30d));
        }
        protected override Geometry CreateGeometry(double radius, double lineWidth, TransformGroup geometryTransform, ref Point desiredTranslateTransform) {
            // capSize is the cap radius less one stroke; e.g. CapRadius 10 with lineWidth 2 gives
            // an 8-unit circle, and it never drops below 0.
            Double offset = CapOffset, capSize = Math.Max(0, CapRadius - lineWidth);

            // The cap is centred horizontally at radius/2, with its bottom one stroke above y =
            // radius.
            Point point = new Point(
                Math.Max(0, radius / 2),
                Math.Max(0, radius - capSize - lineWidth)
                );
            
            CombinedGeometry geometry = new CombinedGeometry() {
                GeometryCombineMode = GeometryCombineMode.Union,
                Geometry1 = new EllipseGeometry(point, capSize, capSize)
            };

            PathGeometry pathGeometry = new PathGeometry();

            // joinY is the height of the straight edge; e.g. radius 200, offset 30 and lineWidth 2
            // give 168.
            double joinY = Math.Max(0, radius - offset - lineWidth);
            Point startPoint = new Point(radius / 2, joinY);

            PathFigure figure = new PathFigure() {
                IsFilled = true,
                IsClosed = true,
                StartPoint = startPoint
            };

            // cornerSize is the radius of the two rounded corners, and widthLimit is the height
            // where those corners meet the upper arc.
            double cornerSize = Math.Max(0, offset - lineWidth),
                widthLimit = Math.Max(0, joinY - cornerSize);

            LineSegment left = new LineSegment(new Point(lineWidth + cornerSize, joinY), true);
            ArcSegment arcSegmentLeft = new ArcSegment(new Point(lineWidth, widthLimit),
                new Size(cornerSize, cornerSize), 0, false, SweepDirection.Clockwise, true);
            double arcRadiusUpper = Math.Max(0, radius / 2 - lineWidth);
            // isLargeArc is true, so the upper arc takes the long way over the top of the shape
            // between the two corner ends.
            ArcSegment arcSegmentTop = new ArcSegment(new Point(radius - lineWidth, widthLimit), new Size(arcRadiusUpper, arcRadiusUpper), 0, true, SweepDirection.Clockwise, true);
            ArcSegment arcSegmentRight = new ArcSegment(new Point(radius - lineWidth - cornerSize, radius - offset - lineWidth),
                new Size(cornerSize, cornerSize), 0, false, SweepDirection.Clockwise, true);
            LineSegment right = new LineSegment(startPoint, true);

            figure.Segments.Add(left);
            figure.Segments.Add(arcSegmentLeft);
            figure.Segments.Add(arcSegmentTop);
            figure.Segments.Add(arcSegmentRight);
            figure.Segments.Add(right);

            pathGeometry.Figures.Add(figure);
            geometry.Geometry2 = pathGeometry;

            // With radius 200, offset 30 and lineWidth 2, arcRadiusUpper is 98, cornerSize 28 and
            // widthLimit 140, so the shift is 98 - 140 + 2 = -40.
            desiredTranslateTransform = new Point(0, arcRadiusUpper - widthLimit + lineWidth);

            return geometry;
        }
    }
}
