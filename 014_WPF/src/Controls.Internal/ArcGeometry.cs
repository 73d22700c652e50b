using System;
using System.Windows;
using System.Windows.Media;

namespace Controls.Internal
{
    /// <summary>
    /// Angle and arc arithmetic of the radial layouts and circular gauges. Angles are in degrees,
    /// counter-clockwise from the positive x axis (y grows upward).
    /// </summary>
    internal static class ArcGeometry
    {
        internal static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Gets the start and end angle of a range so that end is not below start; a reversed
        /// range runs from its end angle back to its start angle.
        /// </summary>
        internal static void NormalizeAngles(IAngleRange range, out double startAngle, out double endAngle)
        {
            startAngle = range.StartAngle2;
            endAngle = range.EndAngle2;
            while (endAngle < startAngle)
                endAngle += 360.0;
            if (range.IsDirectionReversed2)
            {
                double swap = startAngle;
                startAngle = endAngle;
                endAngle = swap;
            }
        }

        internal static Point GetPointOnEllipse(double angle, Size radius, Point origin)
        {
            double radians = ToRadians(angle);
            return new Point(origin.X + radius.Width * Math.Cos(radians), origin.Y - radius.Height * Math.Sin(radians));
        }

        static void AddArc(PathFigure figure, double fromAngle, double toAngle, Point center, Size radius)
        {
            figure.Segments.Add(new ArcSegment(GetPointOnEllipse(toAngle, radius, center), radius, 0,
                Math.Abs(toAngle - fromAngle) > 180.0,
                toAngle > fromAngle ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true));
        }

        /// <summary>Gets the open arc of an ellipse between two angles.</summary>
        internal static Geometry CreateArcOutline(double startAngle, double endAngle, Point center, Size radius)
        {
            if (Math.Abs(endAngle - startAngle) >= 360.0)
                return new EllipseGeometry(center, radius.Width, radius.Height);
            PathFigure figure = new PathFigure { StartPoint = GetPointOnEllipse(startAngle, radius, center), IsClosed = false };
            AddArc(figure, startAngle, endAngle, center, radius);
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>Gets the ring segment between two angles and two radii.</summary>
        internal static Geometry CreateArcGeometry(double startAngle, double endAngle, bool isDirectionReversed, Point center, Size outerRadius, Size innerRadius)
        {
            if (isDirectionReversed)
            {
                double swap = startAngle;
                startAngle = endAngle;
                endAngle = swap;
            }
            if (Math.Abs(endAngle - startAngle) >= 360.0)
                return new CombinedGeometry(GeometryCombineMode.Exclude,
                    new EllipseGeometry(center, outerRadius.Width, outerRadius.Height),
                    new EllipseGeometry(center, innerRadius.Width, innerRadius.Height));
            PathFigure figure = new PathFigure { StartPoint = GetPointOnEllipse(startAngle, outerRadius, center), IsClosed = true, IsFilled = true };
            AddArc(figure, startAngle, endAngle, center, outerRadius);
            figure.Segments.Add(new LineSegment(GetPointOnEllipse(endAngle, innerRadius, center), true));
            AddArc(figure, endAngle, startAngle, center, innerRadius);
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }
    }
}
