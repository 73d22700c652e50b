/*
 * Builds a three-quarter gauge outline around the centre point of a w-by-w square. It joins a cap
 * circle, two rounded arms running right and down from the centre, and a closed path. The path
 * follows the down arm, sweeps a large clockwise arc round to the right arm, and closes. The
 * centre is returned in o. Transforms are appended to t that move the centre to the origin and
 * then turn the shape by 45 degrees.
 */
namespace LorlaNor.Gauge.Shapes {
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public class ThreeQuarterGaugeShape : BaseGaugeShape {
        static ThreeQuarterGaugeShape() {
            BaseGaugeShape.CapOffsetProperty.OverrideMetadata(typeof(ThreeQuarterGaugeShape), new FrameworkPropertyMetadata(25.0));
        }

        protected override Geometry GetGeometry(double w, double p, TransformGroup t, ref Point o) {
            double capRadius = base.CapRadius;
            double baseRadius = base.CapRadius;
            capRadius = Math.Max(0.0, baseRadius - p);
            o = new Point(w / 2.0, w / 2.0);
            // The arms are one third of CapRadius, minus the padding. With w 200, CapRadius 30 and
            // p 2, the arm radius is 8 and the arms are 16 thick.
            double armRadius = Math.Max(0.0, (baseRadius / 3.0) - p);
            // Both arms run from the centre to w - p. With the numbers above, they are (100, 92,
            // 98, 16) going right and (92, 100, 16, 98) going down.
            Rect horizontalRect = new Rect(o.X, Math.Max(0.0, o.Y - armRadius), Math.Max(0.0, (w / 2.0) - p), armRadius * 2.0);
            Rect verticalRect = new Rect(Math.Max(0.0, o.X - armRadius), o.Y, armRadius * 2.0, Math.Max(0.0, (w / 2.0) - p));
            CombinedGeometry geometry = new CombinedGeometry();
            geometry.GeometryCombineMode = GeometryCombineMode.Union;
            geometry.Geometry1 = new EllipseGeometry(o, capRadius, capRadius);
            geometry.Geometry2 = new CombinedGeometry { GeometryCombineMode = GeometryCombineMode.Union, Geometry1 = new RectangleGeometry { Rect = horizontalRect, RadiusX = armRadius, RadiusY = armRadius }, Geometry2 = new RectangleGeometry { Rect = verticalRect, RadiusX = armRadius, RadiusY = armRadius } };
            double extent = Math.Max(0.0, w - p);
            PathFigure figure = new PathFigure {
                IsFilled = true,
                IsClosed = true,
                StartPoint = new Point(o.X + armRadius, o.Y + armRadius)
            };
            figure.Segments.Add(new LineSegment(new Point(o.X + armRadius, extent - armRadius), true));
            figure.Segments.Add(new ArcSegment(new Point(o.X, extent), new Size(armRadius, armRadius), 0.0, false, SweepDirection.Clockwise, true));
            // The radii equal the arm lengths, 98 in the example. So the large clockwise arc from
            // the bottom (100, 198) to the right (198, 100) passes left and over the top, sweeping
            // three quarters of a circle.
            figure.Segments.Add(new ArcSegment(new Point(extent, o.Y), new Size(horizontalRect.Width, verticalRect.Height), 0.0, true, SweepDirection.Clockwise, true));
            figure.Segments.Add(new ArcSegment(new Point(extent - armRadius, o.Y + armRadius), new Size(armRadius, armRadius), 0.0, false, SweepDirection.Clockwise, true));
            PathGeometry path = new PathGeometry();
            path.Figures.Add(figure);
            CombinedGeometry result = new CombinedGeometry();
            result.GeometryCombineMode = GeometryCombineMode.Union;
            result.Geometry1 = geometry;
            result.Geometry2 = path;
            // Children of a TransformGroup apply in order: the centre moves to the origin first,
            // then the shape turns 45 degrees clockwise on screen. This turns the open quarter
            // from the lower right to straight down.
            t.Children.Add(new TranslateTransform(-w / 2.0, -w / 2.0));
            t.Children.Add(new RotateTransform(45.0));
            return result;
        }
    }
}
