/*
 * Builds a quarter-disc gauge outline as the union of a cap circle near the lower-right corner and
 * a closed path. The path goes up the right side, rounds a corner to the top, and sweeps a quarter
 * arc to the left side. It then rounds a corner to the bottom and closes back to the start.
 * CapOffset is doubled before use, and sizes are clamped at zero. The transform t and the point o
 * are left unchanged.
 */
namespace LorlaNor.Gauge.Shapes {
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public class QuarterGaugeShape : BaseGaugeShape {
        protected override Geometry GetGeometry(double w, double p, TransformGroup t, ref Point o) {
            // The offset is doubled, so CapOffset 10 gives 20 here.
            double capOffset = base.CapOffset * 2.0;
            double capRadius = base.CapRadius;
            double radiusX = Math.Max(0.0, capRadius - p);
            double radiusY = Math.Max(0.0, capRadius - p);
            // With w 200 and CapRadius 20, the cap is centred at (180, 180), and p 2 gives it a
            // radius of 18.
            Point center = new Point(Math.Max(0.0, w - capRadius), Math.Max(0.0, w - capRadius));
            CombinedGeometry geometry = new CombinedGeometry();
            geometry.GeometryCombineMode = GeometryCombineMode.Union;
            geometry.Geometry1 = new EllipseGeometry(center, radiusX, radiusY);
            PathGeometry path = new PathGeometry();
            // With w 200, doubled offset 20 and p 2, the path starts at (188, 188) and its
            // straight edge runs up to (188, 20).
            double startX = Math.Max(0.0, (w - (capOffset / 2.0)) - p);
            double startY = Math.Max(0.0, (w - (capOffset / 2.0)) - p);
            Point startPoint = new Point(startX, startY);
            PathFigure figure = new PathFigure();
            figure.IsFilled = true;
            figure.IsClosed = true;
            figure.StartPoint = startPoint;
            LineSegment line = new LineSegment(new Point(startX, capOffset), true);
            Size cornerSize = new Size(Math.Max(0.0, capOffset - p), Math.Max(0.0, capOffset - p));
            // The corner ends at (170, 2), and its radius of 18 is the doubled offset minus the
            // padding.
            ArcSegment firstCorner = new ArcSegment(new Point(Math.Max(0.0, (w - (capOffset / 2.0)) - capOffset), p), cornerSize, 0.0, false, SweepDirection.Counterclockwise, true);
            double radius = Math.Max(0.0, ((w - (capOffset / 2.0)) - capOffset) - p);
            // The radius of 168 is the distance between the endpoints (170, 2) and (2, 170) along
            // each axis, so the arc spans exactly a quarter circle. It is added with isStroked
            // false, so a pen skips it, but it still bounds the fill.
            ArcSegment arc = new ArcSegment(new Point(p, (w - (capOffset / 2.0)) - capOffset), new Size(radius, radius), 0.0, false, SweepDirection.Counterclockwise, false);
            ArcSegment secondCorner = new ArcSegment(new Point(capOffset, startY), cornerSize, 0.0, false, SweepDirection.Counterclockwise, true);
            LineSegment closingLine = new LineSegment(startPoint, true);
            figure.Segments.Add(line);
            figure.Segments.Add(firstCorner);
            figure.Segments.Add(arc);
            figure.Segments.Add(secondCorner);
            figure.Segments.Add(closingLine);
            path.Figures.Add(figure);
            geometry.Geometry2 = path;
            return geometry;
        }
    }
}
