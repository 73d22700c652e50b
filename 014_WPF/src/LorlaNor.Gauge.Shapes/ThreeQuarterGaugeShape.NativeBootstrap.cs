/*
 * Builds the outline of a three-quarter-circle gauge as one WPF geometry. The outline joins a
 * central disc, two rounded bars running right and down from the centre, and a closed path whose
 * outer edge is a large arc. The static constructor sets up the type, and BuildGeometry fills in
 * the caller's transform group and centre point.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LorlaNor.Internal.Support;

namespace LorlaNor.Gauge.Shapes
{
    /// <summary>
    /// Represents a gauge shape with three quarter circle.
    /// </summary>
    public class ThreeQuarterGaugeShape : BaseGaugeShape
    {
        [System.Security.SecuritySafeCritical]
        static ThreeQuarterGaugeShape()
        {
            // Runs once per type, before the metadata override below.
            NativeBootstrap.Initialize();

            // Gives this shape a default CapOffset of 25.0 in place of the inherited default;
            // other shapes keep their own.
            CapOffsetProperty.OverrideMetadata(typeof(ThreeQuarterGaugeShape),
                new FrameworkPropertyMetadata(25.0));
        }

        protected override Geometry BuildGeometry(double dim, double half, TransformGroup xf, ref Point center)
        {
            // Clamping keeps the disc radius from going negative when half is larger than
            // CapRadius.
            double innerRadius = System.Math.Max(0, CapRadius - half);
            double outerRadius = CapRadius;

            // Because center is passed by ref, the caller receives this point.
            center = new Point(dim / 2, dim / 2);

            // Sets the bar half-thickness and corner radius. With CapRadius 30 and half 5 it is
            // 30/3 - 5 = 5; with dim 200 each bar is then 95 long and 10 thick.
            double markerPtDim = System.Math.Max(0, (outerRadius) / 3 - half);

            Rect rectTcLR = new Rect(center.X,
             System.Math.Max(0, center.Y - markerPtDim), System.Math.Max(0, dim / 2 - half), markerPtDim * 2);
            Rect rectLCTB = new Rect(
                System.Math.Max(0, center.X - markerPtDim), center.Y, markerPtDim * 2, System.Math.Max(0, dim / 2 - half));

            CombinedGeometry cg = new CombinedGeometry()
            {
                GeometryCombineMode = GeometryCombineMode.Union,
                Geometry1 = new EllipseGeometry(center, innerRadius, innerRadius),
                Geometry2 = new CombinedGeometry()
                {
                    GeometryCombineMode = GeometryCombineMode.Union,
                    Geometry1 = new RectangleGeometry()
                    {
                        Rect = rectTcLR,
                        RadiusX = markerPtDim,
                        RadiusY = markerPtDim
                    },
                    Geometry2 = new RectangleGeometry()
                    {
                        Rect = rectLCTB,
                        RadiusX = markerPtDim,
                        RadiusY = markerPtDim
                    }
                }
            };

            PathFigure figure = new PathFigure()
             {
                 IsFilled = true,
                 IsClosed = true,
                 StartPoint = new Point(center.X + markerPtDim, center.Y + markerPtDim)
             };
            // This is the far edge of the path, which is dim - half (195 in the example above).
            double triangleSize = System.Math.Max(0, dim - half);
            figure.Segments.Add(new LineSegment(new Point(center.X + markerPtDim,
                triangleSize - markerPtDim), true));
            figure.Segments.Add(new ArcSegment(new Point(center.X, triangleSize),
                new Size(markerPtDim, markerPtDim), 0.0, false, SweepDirection.Clockwise, true));
            // The large-arc flag makes the clockwise sweep from the bottom point to the right
            // point take the long way round. That long path forms the three-quarter rim.
            figure.Segments.Add(new ArcSegment(new Point(triangleSize, center.Y), new Size(
                rectTcLR.Width, rectLCTB.Height), 0.0, true, SweepDirection.Clockwise, true));
            figure.Segments.Add(new ArcSegment(new Point(triangleSize - markerPtDim,
                 center.Y + markerPtDim), new Size(markerPtDim, markerPtDim), 0.0, false, SweepDirection.Clockwise, true));

            PathGeometry triangleGeometry = new PathGeometry();
            triangleGeometry.Figures.Add(figure);

            CombinedGeometry totalGeometry = new CombinedGeometry();
            totalGeometry.GeometryCombineMode = GeometryCombineMode.Union;
            totalGeometry.Geometry1 = cg;
            totalGeometry.Geometry2 = triangleGeometry;

            // These are appended in order: first the centre moves to the origin, then the shape
            // rotates 45 degrees about it. Swapping the two would rotate about the original corner
            // instead.
            xf.Children.Add(new TranslateTransform(-dim / 2, -dim / 2));
            xf.Children.Add(new RotateTransform(45.0));

            return totalGeometry;
        }
    }
}
