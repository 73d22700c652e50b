/*
 * Builds a three-quarter-circle gauge: a central cap circle joined to two rounded bars reaching
 * right and down from the centre, unioned with a closed path that traces a 270-degree outer arc
 * between those bars. BuildGeometry sets location to the centre and appends to tg a translation
 * and rotation about that centre.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LorlaNor.Internal;

namespace LorlaNor.Gauge.Shapes
{
    /// <summary> 
    /// ThreeQuarterGaugeShape generate three-quarter circle shape.
    /// </summary>
    public class ThreeQuarterGaugeShape : BaseGaugeShape
    {
        static ThreeQuarterGaugeShape()
        {
            CapOffsetProperty.OverrideMetadata(typeof(ThreeQuarterGaugeShape), new FrameworkPropertyMetadata(25.0));
        }

        protected override Geometry BuildGeometry(double size, double strokeThickness, TransformGroup tg, ref Point location)
        {
            double radiusX = CapRadius; double radiusY = CapRadius;
            var capRadius1 = Math.Max(0, radiusX - strokeThickness);
            var center = new Point(size / 2, size / 2);
            location = center;
            // Bar half-thickness; with CapRadius 30 and strokeThickness 2 it is 30 / 3 - 2 = 8.
            var capWidth = Math.Max(0, radiusY / 3 - strokeThickness);
            // r1 runs from the centre to the right edge and r2 from the centre to the bottom edge,
            // each 2 * capWidth thick with fully rounded ends.
            Rect r1 = new Rect(center.X, Math.Max(0, center.Y - capWidth), Math.Max(0, size / 2 - strokeThickness), capWidth * 2);
            Rect r2 = new Rect(Math.Max(0, (center.X - capWidth)), center.Y, capWidth * 2, Math.Max(0, size / 2 - strokeThickness));
            CombinedGeometry cgg = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Union
                , Geometry1 = new EllipseGeometry(center, capRadius1, capRadius1)
                , Geometry2 = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Union , 
                                                       Geometry1 = new RectangleGeometry(){Rect = r1, RadiusX = capWidth , RadiusY = capWidth},
                                                       Geometry2 = new RectangleGeometry(){Rect = r2, RadiusX = capWidth , RadiusY = capWidth}
                }
            };
            double yx = Math.Max(0, size - strokeThickness);

            // With size 100, strokeThickness 2 and capWidth 8: the path starts at (58, 58), goes
            // down to (58, 90), rounds to (50, 98), and sweeps the large clockwise arc of radius
            // 48 past the left and top to (98, 50). It then rounds to (90, 58) and closes.
            PathFigure figure = new PathFigure() { IsFilled = true, IsClosed = true, StartPoint = new Point(center.X + capWidth, center.Y + capWidth) };
            figure.Segments.Add(new LineSegment(new Point(center.X + capWidth, yx - capWidth), true));
            figure.Segments.Add(new ArcSegment(new Point(center.X, yx), new Size(capWidth, capWidth), 0, false, SweepDirection.Clockwise, true));
            figure.Segments.Add(new ArcSegment(new Point(yx, center.Y), new Size(r1.Width, r2.Height), 0, true, SweepDirection.Clockwise, true));
            figure.Segments.Add(new ArcSegment(new Point(yx - capWidth, center.Y + capWidth), new Size(capWidth, capWidth), 0, false, SweepDirection.Clockwise, true));
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(figure);

            CombinedGeometry cgg2 = new CombinedGeometry();
            cgg2.GeometryCombineMode = GeometryCombineMode.Union;
            cgg2.Geometry1 = cgg;
            cgg2.Geometry2 = pathGeometry;

            // Translating first makes the 45-degree clockwise rotation pivot on the centre,
            // turning the gap from the bottom-right quadrant to face straight down.
            tg.Children.Add(new TranslateTransform(-size / 2, -size / 2));
            tg.Children.Add(new RotateTransform(45));

            return cgg2;
        }
    }
}
