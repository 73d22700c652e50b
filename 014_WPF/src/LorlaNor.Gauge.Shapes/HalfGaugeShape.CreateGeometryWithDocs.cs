using System;
using System.Windows;
using System.Windows.Media;

namespace LorlaNor.Gauge.Shapes
{
    /// <summary>
    ///     A gauge that looks like a half-circle.
    /// </summary>
    public class HalfGaugeShape : BaseGaugeShape
    {
        /// <summary>
        ///     Initializes the static members of the <see cref="HalfGaugeShape" /> class.
        /// </summary>
        static HalfGaugeShape()
        {
            CapOffsetProperty.OverrideMetadata(typeof (HalfGaugeShape),
                                               new FrameworkPropertyMetadata(30.0));
        }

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
        ///     Receives the offset to apply when rendering.
        /// </param>
        /// <returns>
        ///     Returns a geometry used for rendering.
        /// </returns>
        protected override Geometry CreateGeometry(double totalLength,
                                                   double strokeThickness, TransformGroup transformGroup,
                                                   ref Point renderingOffset)
        {
            var capOffset = CapOffset;
            var val = Math.Max(0.0, CapRadius - strokeThickness);
            var point = new Point(Math.Max(0.0, totalLength / 2.0),
                                  Math.Max(0.0, totalLength - val - strokeThickness));
            var combinedGeometry = new CombinedGeometry
            {
                GeometryCombineMode = GeometryCombineMode.Union,
                Geometry1 = new EllipseGeometry(point, val, val)
            };
            var pathGeometry = new PathGeometry();
            var val2 = Math.Max(0.0, totalLength - capOffset - strokeThickness);
            var point2 = new Point(totalLength / 2.0, val2);
            var pathFigure = new PathFigure
            {
                IsFilled = true,
                IsClosed = true,
                StartPoint = point2
            };
            var val3 = Math.Max(0.0, capOffset - strokeThickness);
            var val4 = Math.Max(0.0, val2 - val3);
            var lineSegment = new LineSegment(new Point(strokeThickness + val3, val2), true);
            var arcSegment = new ArcSegment(new Point(strokeThickness, val4), new Size(val3, val3), 0.0, false,
                                            SweepDirection.Clockwise, true);
            var val5 = Math.Max(0.0, totalLength / 2.0 - strokeThickness);
            var arcSegment2 = new ArcSegment(new Point(totalLength - strokeThickness, val4),
                                             new Size(val5, val5), 0.0, true, SweepDirection.Clockwise, true);
            var arcSegment3 = new ArcSegment(
                new Point(totalLength - strokeThickness - val3, totalLength - capOffset - strokeThickness),
                new Size(val3, val3), 0.0, false, SweepDirection.Clockwise, true);
            var lineSegment2 = new LineSegment(point2, true);
            pathFigure.Segments.Add(lineSegment);
            pathFigure.Segments.Add(arcSegment);
            pathFigure.Segments.Add(arcSegment2);
            pathFigure.Segments.Add(arcSegment3);
            pathFigure.Segments.Add(lineSegment2);
            pathGeometry.Figures.Add(pathFigure);
            combinedGeometry.Geometry2 = pathGeometry;
            renderingOffset = new Point(0.0, val5 - val4 + strokeThickness);
            return combinedGeometry;
        }
    }
}
