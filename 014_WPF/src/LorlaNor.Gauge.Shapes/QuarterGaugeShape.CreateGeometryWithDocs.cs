using System;
using System.Windows;
using System.Windows.Media;

namespace LorlaNor.Gauge.Shapes
{
    /// <summary>
    ///     A gauge that looks like a quarter of a circle
    /// </summary>
    public class QuarterGaugeShape : BaseGaugeShape
    {
        /// <summary>
        ///     Returns the geometry to use for rendering the gauge.
        /// </summary>
        /// <param name="totalLength">
        ///     The size of the gauge.
        /// </param>
        /// <param name="strokeThickness">
        ///     The thickness of the stroke.
        /// </param>
        /// <param name="transformGroup">
        ///     The current transform applied to rendering code.
        /// </param>
        /// <param name="renderingOffset">
        ///     The offset to apply when rendering.
        /// </param>
        /// <returns>
        ///     Returns a geometry used for rendering.
        /// </returns>
        protected override Geometry CreateGeometry(double totalLength,
                                                   double strokeThickness, TransformGroup transformGroup,
                                                   ref Point renderingOffset)
        {
            var num = CapOffset * 2.0;
            var num2 = CapRadius;
            var val = Math.Max(0.0, (num2 - strokeThickness));
            var val2 = Math.Max(0.0, (num2 - strokeThickness));
            var point = new Point(Math.Max(0.0, (totalLength - num2)), Math.Max(0.0, (totalLength - num2)));
            var combinedGeometry = new CombinedGeometry
            {
                GeometryCombineMode = GeometryCombineMode.Union,
                Geometry1 = new EllipseGeometry(point, val, val2)
            };
            var pathGeometry = new PathGeometry();
            var num3 = Math.Max(0.0, (totalLength - (num / 2.0) - strokeThickness));
            var num4 = Math.Max(0.0, (totalLength - (num / 2.0) - strokeThickness));
            var point2 = new Point(num3, num4);
            var pathFigure = new PathFigure
            {
                IsFilled = true,
                IsClosed = true,
                StartPoint = point2
            };
            var lineSegment = new LineSegment(new Point(num3, num), true);
            var size = new Size(Math.Max(0.0, (num - strokeThickness)), Math.Max(0.0, (num - strokeThickness)));
            var arcSegment = new ArcSegment(
                new Point(Math.Max(0.0, (totalLength - (num / 2.0) - num)), strokeThickness), size, 0.0,
                false, SweepDirection.Counterclockwise, true);
            var arcSegment2 = new ArcSegment(new Point(strokeThickness, totalLength - (num / 2.0) - num),
                                             new Size(Math.Max(0.0, (totalLength - (num / 2.0) - num - strokeThickness)),
                                                 Math.Max(0.0, (totalLength - (num / 2.0) - num - strokeThickness))),
                                             0.0, false, SweepDirection.Counterclockwise, false);
            var arcSegment3 = new ArcSegment(new Point(num, num4), size, 0.0, false,
                                             SweepDirection.Counterclockwise, true);
            var lineSegment2 = new LineSegment(point2, true);
            pathFigure.Segments.Add(lineSegment);
            pathFigure.Segments.Add(arcSegment);
            pathFigure.Segments.Add(arcSegment2);
            pathFigure.Segments.Add(arcSegment3);
            pathFigure.Segments.Add(lineSegment2);
            pathGeometry.Figures.Add(pathFigure);
            combinedGeometry.Geometry2 = pathGeometry;
            return combinedGeometry;
        }
    }
}
