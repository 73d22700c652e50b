/*
 * Builds a three-quarter gauge from a circular cap, two rounded bars reaching right and down from
 * the cap centre, and a closed path that traces the outer arc with rounded ends, all merged
 * through nested Union geometries. The cap centre is placed at (radius/2, radius/2) and also
 * returned through desiredTranslateTransform. A translation by -radius/2 on both axes, then a
 * 45-degree rotation, are appended to geometryTransform so the shape turns about the cap centre.
 * The order of these two children matters, because the rotation acts on the already shifted shape.
 */
namespace LorlaNor.Gauge.Shapes {
    using VELTELIX.Internal;
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    public class ThreeQuarterGaugeShape : BaseGaugeShape {
        static ThreeQuarterGaugeShape() {
            // Overrides the inherited CapOffset default to 25 for this shape type.
            CapOffsetProperty.OverrideMetadata(typeof(ThreeQuarterGaugeShape), new FrameworkPropertyMetadata(25.0));
        }

        protected override Geometry CreateGeometry(double radius, double lineWidth, TransformGroup geometryTransform, ref Point desiredTranslateTransform) {
            Double capDiameter = CapRadius, capRectSize = Math.Max(0, capDiameter - lineWidth);
            // A single assignment sets both the local centre and the ref output.
            Point capPoint = desiredTranslateTransform = new Point(radius / 2, radius / 2);
            // linePadding is half the bar thickness and also its corner radius; e.g. CapRadius 30
            // with lineWidth 2 gives 30/3 - 2 = 8, so the bars are 16 thick.
            double linePadding = Math.Max(0, capDiameter / 3 - lineWidth);
            // topRect starts at the centre and reaches right by radius/2 - lineWidth, and leftRect
            // mirrors it downward.
            Rect topRect = new Rect(capPoint.X, Math.Max(0, capPoint.Y - linePadding), Math.Max(0, radius / 2 - lineWidth), linePadding * 2);
            Rect leftRect = new Rect(Math.Max(0, capPoint.X - linePadding), capPoint.Y, linePadding * 2, Math.Max(0, radius / 2 - lineWidth));
            CombinedGeometry geometry = new CombinedGeometry() {
                GeometryCombineMode = GeometryCombineMode.Union,
                Geometry1 = new EllipseGeometry(capPoint, capRectSize, capRectSize),
                Geometry2 = new CombinedGeometry() {
                    GeometryCombineMode = GeometryCombineMode.Union,
                    Geometry1 = new RectangleGeometry() {
                        Rect = topRect,
                        RadiusX = linePadding,
                        RadiusY = linePadding
                    },
                    Geometry2 = new RectangleGeometry {
                        Rect = leftRect,
                        RadiusX = linePadding,
                        RadiusY = linePadding
                    }
                }
            };

            PathFigure figure = new PathFigure() {
                IsFilled = true,
                IsClosed = true,
                StartPoint = new Point(capPoint.X + linePadding, capPoint.Y + linePadding),
            };

            double dimension = Math.Max(0, radius - lineWidth);

            // Runs down the bar's right side to one padding short of the bottom edge at dimension.
            figure.Segments.Add(new LineSegment(new Point(capPoint.X + linePadding, dimension - linePadding), true));

            // Rounds into the lowest point (capPoint.X, dimension).
            figure.Segments.Add(new ArcSegment(new Point(capPoint.X, dimension), new Size(linePadding, linePadding), 0, false, SweepDirection.Clockwise, true));
            // Its radii equal the bar length radius/2 - lineWidth, which is exactly the distance
            // from the cap centre to both end points, so the arc is circular about the cap, and
            // isLargeArc picks the three-quarter sweep.
            figure.Segments.Add(new ArcSegment(new Point(dimension, capPoint.Y), new Size(topRect.Width, leftRect.Height), 0, true, SweepDirection.Clockwise, true));
            // The last corner arc; IsClosed then draws the edge back to the start point.
            figure.Segments.Add(new ArcSegment(new Point(dimension - linePadding, capPoint.Y + linePadding), new Size(linePadding, linePadding), 0, false, SweepDirection.Clockwise, true));

            PathGeometry pathGeometry = new PathGeometry();

            pathGeometry.Figures.Add(figure);

            CombinedGeometry combinedGeometry = new CombinedGeometry();

            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Union;
            combinedGeometry.Geometry1 = geometry;
            combinedGeometry.Geometry2 = pathGeometry;
            // Translating before rotating makes the 45-degree turn pivot on the cap centre rather
            // than on the origin.
            geometryTransform.Children.Add(new TranslateTransform(-radius / 2, -radius / 2));
            geometryTransform.Children.Add(new RotateTransform(45));
            return combinedGeometry;
        }
    }
}
