/*
 * Builds a quarter-gauge outline as the union of an elliptical cap near the lower-right corner and
 * a closed path. The path is made of a vertical edge, a small corner arc, a long arc, a second
 * corner arc and a closing line. All distances come from the radius, the line width and twice
 * CapOffset, and each is clamped at zero. Unlike the half and three-quarter shapes, this override
 * leaves both geometryTransform and desiredTranslateTransform untouched.
 */
namespace LorlaNor.Gauge.Shapes {
    using VELTELIX.Internal;
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    public class QuarterGaugeShape : BaseGaugeShape {
        protected override Geometry CreateGeometry(double radius, double lineWidth, TransformGroup geometryTransform, ref Point desiredTranslateTransform) {
            // offset is twice CapOffset; e.g. CapOffset 10 gives offset 20, so the start point
            // sits offset/2 = 10 plus one stroke in from the far edges.
            Double offset = CapOffset * 2, capDiameter = CapRadius, capSize = Math.Max(0, capDiameter - lineWidth),
                capSizeHalf = Math.Max(0, capDiameter - lineWidth);
            // The cap centre sits CapRadius in from both the right and bottom edges, and each
            // coordinate is clamped at zero.
            Point point = new Point(Math.Max(0, radius - capDiameter), Math.Max(0, radius - capDiameter));
            CombinedGeometry geometry = new CombinedGeometry() {
                GeometryCombineMode = GeometryCombineMode.Union,
                Geometry1 = new EllipseGeometry(point, capSize, capSizeHalf)
            };

            PathGeometry pathGeometry = new PathGeometry();

            // left and join hold the same value, so the start point lies on the diagonal; e.g.
            // radius 100, offset 20 and lineWidth 2 give (88, 88).
            double left = Math.Max(0, radius - offset / 2 - lineWidth),
                join = Math.Max(0, radius - offset / 2 - lineWidth);

            Point startPoint = new Point(left, join);

            PathFigure figure = new PathFigure() {
                IsFilled = true,
                IsClosed = true,
                StartPoint = startPoint
            };

            // Runs straight up from the start point to the row y = offset.
            LineSegment leftLine = new LineSegment(new Point(left, offset), true);
            Size arcSize = new Size(Math.Max(0, offset - lineWidth), Math.Max(0, offset - lineWidth));
            ArcSegment topArc = new ArcSegment(new Point(Math.Max(0, radius - offset / 2 - offset), lineWidth),
                arcSize, 0, false, SweepDirection.Counterclockwise, true);

            double arcSizeBottom = Math.Max(0, radius - offset / 2 - offset - lineWidth);

            // Its last argument is false, so this arc is not stroked, although it still bounds the
            // filled area.
            ArcSegment bottomArc = new ArcSegment(new Point(lineWidth, radius - offset / 2 - offset), new Size(arcSizeBottom, arcSizeBottom),
                0, false, SweepDirection.Counterclockwise, false);
            // Brings the outline back to the start row at x = offset, and rightLine then closes it
            // at the start point.
            ArcSegment rightArc = new ArcSegment(new Point(offset, join), arcSize, 0, false, SweepDirection.Counterclockwise, true);
            LineSegment rightLine = new LineSegment(startPoint, true);

            figure.Segments.Add(leftLine);
            figure.Segments.Add(topArc);
            figure.Segments.Add(bottomArc);
            figure.Segments.Add(rightArc);
            figure.Segments.Add(rightLine);

            pathGeometry.Figures.Add(figure);

            geometry.Geometry2 = pathGeometry;

            return geometry;
        }
    }
}
