/*
 * Builds the outline of a quarter-circle gauge: a closed path with a large arc around the top-left
 * and small rounded corners, unioned with a circular cap at the bottom-right. The path's straight
 * edges run up the right side and along the bottom toward the cap.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LorlaNor.Internal;

namespace LorlaNor.Gauge.Shapes
{
    /// <summary>
    /// QuarterGaugeShape generate quarter circle shape.
    /// </summary>
    public class QuarterGaugeShape : BaseGaugeShape 
    {
        protected override Geometry BuildGeometry(double size, double strokeThickness, TransformGroup tg, ref Point location)
        {
            double hook = CapOffset * 2;
            double capRadius = CapRadius;
            double capRadius1 = Math.Max(0, capRadius - strokeThickness);
            double capRadius2 = Math.Max(0, capRadius - strokeThickness);
            // The cap centre sits capRadius in from the bottom-right corner, and its radius drops
            // by strokeThickness.
            Point cap = new Point(Math.Max(0, size - capRadius), Math.Max(0, size - capRadius));


            var cgg = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Union, Geometry1 = new EllipseGeometry(cap, capRadius1, capRadius2) };

            var pathGeometry = new PathGeometry();
            // Example with size 100, strokeThickness 2 and CapOffset 10 (hook 20): the path starts
            // at (88, 88), runs up to (88, 20), then a counterclockwise arc of radius 18 turns to
            // (70, 2).
            double rightBottomPointX = Math.Max(0, size - hook / 2 - strokeThickness);
            double rightBottomPointY = Math.Max(0, size - hook / 2 - strokeThickness);
            Point rightBottomPoint = new Point(rightBottomPointX, rightBottomPointY);
            PathFigure figure = new PathFigure() { IsFilled = true, IsClosed = true, StartPoint = rightBottomPoint };

            var rightLine = new LineSegment(new Point(rightBottomPointX, hook), true);
            Size topRightSize = new Size(Math.Max(0, hook - strokeThickness), Math.Max(0, hook- strokeThickness));
            var topRightArc = new ArcSegment(new Point(Math.Max(0, size - hook / 2 - hook), strokeThickness),
                                             topRightSize, 0, false, SweepDirection.Counterclockwise, true);

            // In the example the big arc has radius 68 and goes counterclockwise from (70, 2) to
            // (2, 70); another radius-18 corner reaches (20, 88), and the last line closes along
            // the bottom.
            double leftBottomRadius = Math.Max(0, size - hook / 2 - hook - strokeThickness);
            // The final false is isStroked: this arc is filled but draws no outline.
            var leftBottomArc = new ArcSegment(new Point(strokeThickness, size - hook / 2 - hook),
                                                new Size(leftBottomRadius, leftBottomRadius), 0, false, SweepDirection.Counterclockwise, false);
            var leftTopArc = new ArcSegment(new Point(hook, rightBottomPointY), topRightSize, 0, false, SweepDirection.Counterclockwise, true);
            var lastLineSegment = new LineSegment(rightBottomPoint, true);

            figure.Segments.Add(rightLine);
            figure.Segments.Add(topRightArc);
            figure.Segments.Add(leftBottomArc);
            figure.Segments.Add(leftTopArc);
            figure.Segments.Add(lastLineSegment);
            pathGeometry.Figures.Add(figure);

            cgg.Geometry2 = pathGeometry;

            return cgg;
        }
    }
}
