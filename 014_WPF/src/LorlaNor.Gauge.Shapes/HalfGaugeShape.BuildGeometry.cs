/*
 * Builds the outline of a half-circle gauge as one WPF geometry: a closed path whose top is a
 * semicircular arc and whose lower corners round into a flat base, unioned with a circular cap
 * near the bottom centre. BuildGeometry also reports a vertical offset through location, and the
 * static constructor gives this type its own CapOffset default of 30.
 */
using System;
using System.Windows.Media;
using System.Windows;
using LorlaNor.Internal;
using System.Windows.Controls;

namespace LorlaNor.Gauge.Shapes
{
    /// <summary> 
    /// HalfGaugeShape generate half circle shape.
    /// </summary>
    public class HalfGaugeShape : BaseGaugeShape
    {
        static HalfGaugeShape()
        {
            CapOffsetProperty.OverrideMetadata(typeof(HalfGaugeShape), new FrameworkPropertyMetadata(30.0));
        }

        protected override Geometry BuildGeometry(double size, double strokeThickness, TransformGroup tg, ref Point location)
        {
            double capOffset = CapOffset;
            double capRadius = Math.Max(0, CapRadius - strokeThickness);
            // The cap is centred horizontally, capRadius + strokeThickness above the bottom, with
            // its radius reduced by strokeThickness; the Math.Max clamps stop negative values when
            // size is small.
            Point cap = new Point(Math.Max(0, size / 2), Math.Max(0, size - capRadius - strokeThickness));

            CombinedGeometry cgg = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Union, Geometry1 = new EllipseGeometry(cap, capRadius, capRadius) };

            PathGeometry geometry = new PathGeometry();
            double y = Math.Max(0, size - capOffset - strokeThickness);
            Point start = new Point(size / 2, y);
            PathFigure pathFigure = new PathFigure() { IsFilled = true, IsClosed = true, StartPoint = start };

            // Example with size 100, strokeThickness 2 and CapOffset 30: y = 68, so the path
            // starts at (50, 68); d1 = 28 is the corner radius and y1 = 40. The left line runs to
            // (30, 68), then a small clockwise arc turns up to (2, 40).
            double d1 = Math.Max(0, capOffset - strokeThickness);
            double y1 = Math.Max(0, y - d1);
            var leftLineSegment = new LineSegment(new Point(strokeThickness + d1, y), true);
            var leftArcSegment = new ArcSegment(
                                                    new Point(strokeThickness, y1),
                                                    new Size(d1, d1), 0, false, SweepDirection.Clockwise, true
                                                 );

            // s1 = 48 in the example; the large clockwise arc from (2, 40) to (98, 40) spans 96 =
            // 2 * s1, a semicircle centred at (50, 40) whose top is at y = -8.
            double s1 = Math.Max(0, size / 2 - strokeThickness);
            var bottomArcSegment = new ArcSegment(
                                                    new Point(size - strokeThickness, y1),
                                                    new Size(s1, s1), 0, true, SweepDirection.Clockwise, true
                                                 );
            var rightArcSegment = new ArcSegment(
                                                    new Point(size - strokeThickness - d1, size - capOffset - strokeThickness),
                                                    new Size(d1, d1), 0, false, SweepDirection.Clockwise, true
                                                 );
            var rightLineSegment = new LineSegment(start, true);

            pathFigure.Segments.Add(leftLineSegment);
            pathFigure.Segments.Add(leftArcSegment);
            pathFigure.Segments.Add(bottomArcSegment);
            pathFigure.Segments.Add(rightArcSegment);
            pathFigure.Segments.Add(rightLineSegment);
            geometry.Figures.Add(pathFigure);
            cgg.Geometry2 = geometry;
            // This offset moves the arc's top (y1 - s1) to y = strokeThickness: 48 - 40 + 2 = 10
            // in the example.
            location = new Point(0, s1 - y1 + strokeThickness);
            return cgg;
        }
    }
}
