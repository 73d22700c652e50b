/*
 * Draws a Border whose outline has two sloped, optionally rounded sides, and lays its child out
 * inside that shape. The measure, arrange and render passes each build a fresh BorderLayout from
 * the current size, CornerRadius, BorderThickness, slope angles and Rotation. BorderLayout builds
 * one BorderSide for each sloped side, and each BorderSide builds two CornerInfo objects, one for
 * the upper end and one for the lower end of that side. BorderLayout reports the room the sides
 * and the top border take as Margin, which the layout passes add to Padding. It also emits the
 * outline figures that OnRender fills; all geometry is computed unrotated and turned by a
 * transform while drawing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;
using Controls.Internal;

namespace LorlaNor.Primitives
{
    /// <summary>
    /// Both slope angles are in degrees and default to 90. Rotation defaults to Rotate0.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class TabItemBorder : Border
    {
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty LeftSlopeAngleProperty
            = DependencyProperty.Register("LeftSlopeAngle",
            typeof(double), typeof(TabItemBorder),
            new FrameworkPropertyMetadata(90.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure
            | FrameworkPropertyMetadataOptions.AffectsRender,
            null, delegate(DependencyObject d, object baseValue)
                {
                    // Coercion clamps the value to 1..179, so 0 becomes 1 and 200 becomes 179. The
                    // angle then stays strictly between 0 and 180, and the sin values the corner
                    // geometry divides by are never zero.
                    double value = (double)baseValue;
                    if (value < 1)
                        value = 1;
                    if (value > 179)
                        value = 179;
                    return value;
                }));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public double LeftSlopeAngle
        {
            get { return (double)GetValue(LeftSlopeAngleProperty); }
            set { SetValue(LeftSlopeAngleProperty, value); }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RightSlopeAngleProperty
            = DependencyProperty.Register("RightSlopeAngle",
            typeof(double), typeof(TabItemBorder),
            new FrameworkPropertyMetadata(90.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure
            | FrameworkPropertyMetadataOptions.AffectsRender,
            null, delegate(DependencyObject d, object baseValue)
                {
                    // Same clamp as LeftSlopeAngle. BorderSide later mirrors this side by using
                    // 180 minus the angle.
                    double value = (double)baseValue;
                    if (value < 1)
                        value = 1;
                    if (value > 179)
                        value = 179;
                    return value;
                }));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public double RightSlopeAngle
        {
            get { return (double)GetValue(RightSlopeAngleProperty); }
            set { SetValue(RightSlopeAngleProperty, value); }
        }

        /// <summary>
        /// One of four quarter turns. It affects measure as well as render because BorderLayout
        /// orients the extra padding by rotation.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RotationProperty
            = DependencyProperty.Register("Rotation",
            typeof(Rotation), typeof(TabItemBorder),
            new FrameworkPropertyMetadata(Rotation.Rotate0,
            FrameworkPropertyMetadataOptions.AffectsMeasure
            | FrameworkPropertyMetadataOptions.AffectsRender));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Rotation Rotation
        {
            get { return (Rotation)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        /// <summary>
        /// Measures the child against the constraint minus the padding, then recomputes the padding
        /// from the child's size. The side widths depend on the side height, so the padding found
        /// before the child was measured may not fit the result.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElement child = Child;
            // First pass with an empty child size, only to find the room to withhold from the
            // child.
            BorderLayout gInfo = new BorderLayout(this, constraint, new Size());
            Size thisPadding = LayoutExtensions.ToSize(gInfo.Margin);
            thisPadding = LayoutExtensions.AddSize(thisPadding, LayoutExtensions.ToSize(Padding));
            Size availableSize = LayoutExtensions.SubtractSizeClamped(constraint, thisPadding);

            if (child != null)
            {
                child.Measure(availableSize);
                Size measureSize = child.DesiredSize;
                // With an infinite size, BorderLayout and BorderSide derive the width and height
                // from the child's desired size plus the side and corner extents.
                gInfo = new BorderLayout(this, new Size(double.PositiveInfinity, double.PositiveInfinity), measureSize);
                thisPadding = LayoutExtensions.ToSize(gInfo.Margin);
                thisPadding = LayoutExtensions.AddSize(thisPadding, LayoutExtensions.ToSize(Padding));
                return LayoutExtensions.AddSize(measureSize, thisPadding);
            }
            else
            {
                // With no child, the element takes all of the finite room it is given. An infinite
                // dimension counts as 0, so it takes only the padding there.
                double desiredWidth = availableSize.Width;
                double desiredHeight = availableSize.Height;

                if (Double.IsInfinity(desiredWidth))
                    desiredWidth = 0;
                if (Double.IsInfinity(desiredHeight))
                    desiredHeight = 0;

                desiredWidth += thisPadding.Width;
                desiredHeight += thisPadding.Height;

                return new Size(desiredWidth, desiredHeight);
            }
        }

        /// <summary>
        /// Gives the child the final rectangle after removing the layout margin, then Padding,
        /// matching the two sizes MeasureOverride added.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElement child = Child;

            if (child != null)
            {
                Rect innerRect = new Rect(new Point(), finalSize);
                // finalSize is finite here, so the child's desired size does not change the
                // computed outline.
                BorderLayout gInfo = new BorderLayout(this, finalSize, child.DesiredSize);

                innerRect = LayoutExtensions.DeflateRect(innerRect, gInfo.Margin);
                innerRect = LayoutExtensions.DeflateRect(innerRect, Padding);
                child.Arrange(innerRect);
            }
            return finalSize;
        }

        /// <summary>
        /// Builds the inner (background) and outer (border) figures in the unrotated frame, then
        /// draws them under a rotation transform.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            Size renderSize = RenderSize;
            UIElement child = Child;
            Size childSize = child == null ? new Size() : child.DesiredSize;
            BorderLayout gInfo = new BorderLayout(this, renderSize, childSize);

            // An identity matrix, so Rotate0 draws with no transform.
            Matrix mat = new Matrix();

            switch (Rotation)
            {
                // Rotating by 90 maps (x, y) to (−y, x), and the translate makes it (Width − y,
                // x), so the unrotated top edge lands on the right edge.
                case Rotation.Rotate90:
                    mat.Rotate(90);
                    mat.Translate(renderSize.Width, 0);
                    break;
                // Maps (x, y) to (Width − x, Height − y).
                case Rotation.Rotate180:
                    mat.Rotate(180);
                    mat.Translate(renderSize.Width, renderSize.Height);
                    break;
                // Maps (x, y) to (y, Height − x).
                case Rotation.Rotate270:
                    mat.Rotate(270);
                    mat.Translate(0, renderSize.Height);
                    break;
            }

            // Popped at the end of the method, after both geometries are drawn.
            dc.PushTransform(new MatrixTransform(mat));

            // Passing false selects each side's inner point set, giving the area the Background
            // fills.
            StreamGeometry backgroundGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = backgroundGeometry.Open())
            {
                gInfo.AppendPath(ctx, false);
            }
            backgroundGeometry.Freeze();

            StreamGeometry borderGeometry = null;
            // The border figure is built only when both render dimensions are above zero.
            if (DoubleComparer.GreaterThan(renderSize.Width, 0) && DoubleComparer.GreaterThan(renderSize.Height, 0))
            {
                // Holds the outer figure (true) followed by the inner one (false). A
                // StreamGeometry defaults to the EvenOdd fill rule, so filling it paints only the
                // band between the two outlines.
                borderGeometry = new StreamGeometry();
                using (StreamGeometryContext ctx = borderGeometry.Open())
                {
                    gInfo.AppendPath(ctx, true);
                    if (backgroundGeometry != null)
                        gInfo.AppendPath(ctx, false);
                }
                borderGeometry.Freeze();
            }

            // The border band is drawn first and the background second. Neither drawing uses a
            // pen; each shape comes entirely from filled geometry.
            Brush brush;
            if (borderGeometry != null && (brush = BorderBrush) != null)
            {
                dc.DrawGeometry(brush, null, borderGeometry);
            }

            if (backgroundGeometry != null && (brush = Background) != null)
            {
                dc.DrawGeometry(brush, null, backgroundGeometry);
            }

            dc.Pop();
        }

        #region BorderLayout (Nested Type)

        /// <summary>
        /// Computes, for one size and child size, the two positioned sides and the padding they
        /// occupy. It is rebuilt on every layout and render pass rather than cached.
        /// </summary>
        class BorderLayout
        {
            TabItemBorder owner;

            /// <summary>
            /// Thickness reserved around the child. It holds the two side widths and
            /// BorderThickness.Top, and nothing on the edge that receives the open bottom.
            /// </summary>
            Thickness extraPadding;

            public Thickness Margin
            {
                get { return extraPadding; }
            }

            Size finalSize;

            BorderSide leftCorner, rightCorner;

            public BorderLayout(TabItemBorder owner,
                Size finalSize, Size childSize)
            {
                this.owner = owner;
                Rotation rotation = owner.Rotation;
                // All later values, including finalSize.Width and Height, are in the unrotated
                // frame of this size.
                this.finalSize = LayoutExtensions.RotateSize(finalSize, rotation);
                CornerRadius cr = owner.CornerRadius;
                Thickness bt = owner.BorderThickness;

                // The left side takes the top and bottom thicknesses, the left thickness as its
                // own width, and the left corner radii.
                this.leftCorner = new BorderSide(false,
                    owner.LeftSlopeAngle,
                    this.finalSize.Height,
                    bt.Top, bt.Bottom,
                    bt.Left,
                    cr.TopLeft, cr.BottomLeft,
                    childSize.Height);

                this.rightCorner = new BorderSide(true,
                    owner.RightSlopeAngle,
                    this.finalSize.Height,
                    bt.Top, bt.Bottom,
                    bt.Right,
                    cr.TopRight, cr.BottomRight,
                    childSize.Height);

                // When the width is unbounded (as during measure), the width becomes both side
                // widths plus the child's width.
                if (Double.IsInfinity(this.finalSize.Width))
                    this.finalSize = new Size(
                        leftCorner.SideWidth + rightCorner.SideWidth
                        + childSize.Width,
                        this.finalSize.Height);

                // PositionSide moves the left side to start at x = 0 and the right side to end at
                // x = finalSize.Width.
                leftCorner.PositionSide(this.finalSize.Width, false);
                rightCorner.PositionSide(this.finalSize.Width, true);

                // Rotates the default padding (left side, top border, right side, 0) so each value
                // sits on the edge that the render transform maps it to.
                switch (owner.Rotation)
                {
                    case Rotation.Rotate90:
                        extraPadding = new Thickness(
                                0,
                                leftCorner.SideWidth,
                                bt.Top,
                                rightCorner.SideWidth);
                        break;
                    case Rotation.Rotate180:
                        extraPadding = new Thickness(
                                rightCorner.SideWidth,
                                0,
                                leftCorner.SideWidth,
                                bt.Top);
                        break;
                    case Rotation.Rotate270:
                        extraPadding = new Thickness(
                                bt.Top,
                                rightCorner.SideWidth,
                                0,
                                leftCorner.SideWidth);
                        break;
                    default:
                        extraPadding = new Thickness(
                                leftCorner.SideWidth,
                                bt.Top,
                                rightCorner.SideWidth,
                                0);
                        break;
                }
            }

            /// <summary>
            /// Appends one closed figure. Passing true gives the outer outline, and false gives the
            /// inner one.
            /// </summary>
            public void AppendPath(StreamGeometryContext ctx, bool border)
            {
                BorderSide.AppendOutline(ctx, finalSize.Width, leftCorner, rightCorner, border);
            }
        }

        #endregion BorderLayout (Nested Type)

        #region CornerInfo (Nested Type)

        /// <summary>
        /// Geometry for one end of a sloped side, starting at the origin with y growing downward.
        /// Four outer points come from the corner radius, and four inner points are offset by the
        /// side and end thicknesses. Index 0 starts the curve, index 1 is its control point, index
        /// 2 ends it, and index 3 continues along the side down to Height.
        /// </summary>
        class CornerInfo
        {
            /// <summary>
            /// Height is the larger of the two curves' end Y values. Both index 3 points sit at
            /// this Y.
            /// </summary>
            double height;
            Point[] points = new Point[4];
            Point[] points2 = new Point[4];

            public CornerInfo(double angle,
                double borderThickness,
                double borderThicknessSide,
                double cornerRadius)
            {
                // The angle arrives in radians from BorderSide.
                double sin = Math.Sin(angle), cos = Math.Cos(angle);
                Point p0 = new Point();
                Size size2 = ProcessCornerRadius(
                    cornerRadius, angle);
                Point p1 = new Point(p0.X - size2.Width,
                    p0.Y + size2.Height);
                // The control point is where the side line through p1 meets y = 0. It is the
                // intersection of the two tangents the curve joins.
                Point p2 = new Point(p1.X + p1.Y * cos / sin, 0);
                points[0] = p0;
                points[2] = p1;
                points[1] = p2;

                // The inner curve starts one end thickness below the origin. Its side point is
                // moved by the side thickness along (sin, cos), perpendicular to the sloped side.
                p0 = new Point(0, borderThickness);
                p1 = new Point(p1.X + borderThicknessSide * sin,
                    p1.Y + borderThicknessSide * cos);
                // p3 is where the inner side line crosses y = borderThickness.
                Point p3 = new Point(p1.X
                    + (p1.Y - p0.Y) * cos / sin, p0.Y);

                // The inner corner is rounded only when p1 lies below the inner start and p3 lies
                // left of it. Otherwise all three points collapse to p3, leaving a sharp inner
                // corner.
                if (!DoubleComparer.LessThanOrClose(p1.Y, p0.Y) && !DoubleComparer.GreaterThanOrClose(p3.X, p0.X))
                {
                    points2[0] = p0;
                    points2[1] = p3;
                    points2[2] = p1;
                }
                else
                {
                    // Example at π/2 with end thickness 2, side thickness 3 and radius 0: p0 = (0,
                    // 2), p1 = (3, 0) and p3 = (3, 2). Since 0 ≤ 2, every inner point becomes (3,
                    // 2), Height is 2, and the outer index 3 becomes (0, 2).
                    points2[0] = points2[1] = points2[2] = p3;
                }

                height = Math.Max(points[2].Y, points2[2].Y);

                // If a curve ends above Height, it is extended along the side slope, moving x by
                // −dy·cos/sin, until it reaches Height.
                points[3] = DoubleComparer.GreaterThanOrClose(points[2].Y, height)
                    ? points[2]
                    : new Point(points[2].X
                        - (height - points[2].Y) * cos / sin, height);
                points2[3] = DoubleComparer.GreaterThanOrClose(points2[2].Y, height)
                    ? points2[2]
                    : new Point(points2[2].X
                        - (height - points2[2].Y) * cos / sin, height);
            }

            static Size ProcessCornerRadius(double cornerRadius, double angle)
            {
                if (DoubleComparer.AreClose(cornerRadius, 0))
                    return new Size();
                if (DoubleComparer.AreClose(angle, 0))
                    return new Size();
                if (DoubleComparer.AreClose(angle, 90))
                    return new Size(cornerRadius, cornerRadius);

                // Gives the horizontal and vertical distance from the curve's start to its end on
                // the side. For π/2 and radius 4 this is (4, 4), so p1 = (−4, 4) and the control
                // point is (−4, 0).
                return new Size(cornerRadius * Math.Sin(angle),
                    cornerRadius - cornerRadius * Math.Cos(angle));
            }

            /// <summary>
            /// Flips the inner and outer points together. Used to turn the lower end upside down.
            /// </summary>
            public void FlipPoints(bool reverseX, bool reverseY)
            {
                FlipPoints(points2, reverseX, reverseY);
                FlipPoints(points, reverseX, reverseY);
            }

            void FlipPoints(Point[] points, bool reverseX, bool reverseY)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    Point p = points[i];
                    if (reverseX)
                        p.X = -p.X;
                    if (reverseY)
                        p.Y = -p.Y;
                    points[i] = p;
                }
            }

            public void Offset(double x, double y)
            {
                Offset(points2, x, y);
                Offset(points, x, y);
            }

            void Offset(Point[] points, double x, double y)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    Point p = points[i];
                    p.X += x;
                    p.Y += y;
                    points[i] = p;
                }
            }

            /// <summary>
            /// PrimaryPoints form the curve through the origin. SecondaryPoints form the curve
            /// offset by the thicknesses.
            /// </summary>
            public Point[] PrimaryPoints
            {
                get { return points; }
            }

            public Point[] SecondaryPoints
            {
                get { return points2; }
            }

            public double Height
            {
                get { return height; }
            }
        }

        #endregion CornerInfo (Nested Type)

        #region BorderSide (Nested Type)

        /// <summary>
        /// One sloped side built from an upper and a lower CornerInfo joined by a straight run. It
        /// keeps two eight-point edges and the horizontal extent they cover.
        /// </summary>
        class BorderSide
        {
            CornerInfo leftCorner;
            CornerInfo rightCorner;
            /// <summary>
            /// leftPoints holds leftCorner's PrimaryPoints followed by rightCorner's
            /// SecondaryPoints in reverse order. rightPoints holds leftCorner's SecondaryPoints
            /// followed by rightCorner's PrimaryPoints in reverse order.
            /// </summary>
            Point[] leftPoints;
            Point[] rightPoints;
            double minX;
            double maxX;

            public BorderSide(bool isRight,
                double slopeAngle, double finalSizeHeight,
                double borderThicknessTop, double borderThicknessBottom,
                double borderThicknessSide, double cornerRadiusTop,
                double cornerRadiusBottom,
                double childDesiredSizeHeight)
            {
                // The right side is computed as if it were a left side with the supplementary
                // angle. It is then mirrored in X by Reverse further down.
                if (isRight)
                    slopeAngle = 180 - slopeAngle;
                slopeAngle = slopeAngle * Math.PI / 180.0;
                double sin = Math.Sin(slopeAngle), cos = Math.Cos(slopeAngle);
                // leftCorner is the upper end, built with the top thickness and radius.
                // rightCorner is the lower end, built with the bottom thickness and radius.
                this.leftCorner = new CornerInfo(slopeAngle,
                    borderThicknessTop,
                    borderThicknessSide,
                    cornerRadiusTop);

                this.rightCorner = new CornerInfo(slopeAngle,
                    borderThicknessBottom,
                    borderThicknessSide,
                    cornerRadiusBottom);

                // An unbounded height becomes both corner heights plus the child's height, leaving
                // the child's height for the straight run.
                if (Double.IsInfinity(finalSizeHeight))
                    finalSizeHeight = leftCorner.Height
                        + rightCorner.Height
                        + childDesiredSizeHeight;

                // The height left for the straight run between the two ends. It is clamped at 0
                // when the ends alone exceed the height.
                double midHeight = finalSizeHeight - leftCorner.Height
                    - rightCorner.Height;
                if (midHeight < 0)
                    midHeight = 0;

                // The horizontal run of the straight part. For π/2 it is about 0.
                double dx = midHeight * cos / sin;
                rightCorner.FlipPoints(true, true);
                // After the flip, offsetting by (−x, h) puts rightCorner's SecondaryPoints[3] at
                // (leftCorner.PrimaryPoints[3].X − dx, leftCorner.Height + midHeight). That point
                // lies on the straight line continuing leftCorner's primary edge.
                double x = -leftCorner.PrimaryPoints[3].X
                    + dx + rightCorner.SecondaryPoints[3].X;
                double h = leftCorner.Height + midHeight + rightCorner.Height;
                rightCorner.Offset(-x, h);
                this.leftPoints = new Point[]{ 
                    leftCorner.PrimaryPoints[0],
                    leftCorner.PrimaryPoints[1],
                    leftCorner.PrimaryPoints[2],
                    leftCorner.PrimaryPoints[3],

                    rightCorner.SecondaryPoints[3],
                    rightCorner.SecondaryPoints[2],
                    rightCorner.SecondaryPoints[1],
                    rightCorner.SecondaryPoints[0]
                };
                this.rightPoints = new Point[]{
                    leftCorner.SecondaryPoints[0],
                    leftCorner.SecondaryPoints[1],
                    leftCorner.SecondaryPoints[2],
                    leftCorner.SecondaryPoints[3],

                    rightCorner.PrimaryPoints[3],
                    rightCorner.PrimaryPoints[2],
                    rightCorner.PrimaryPoints[1],
                    rightCorner.PrimaryPoints[0]
                };

                // Negates every X, mirroring the side computed from 180 minus the angle.
                if (isRight)
                {
                    Reverse(leftPoints);
                    Reverse(rightPoints);
                }

                // The bounds cover both edges, so SideWidth is the full horizontal extent of the
                // side, curves included.
                Rect b1 = GetBounds(true);
                Rect b2 = GetBounds(false);
                this.minX = Math.Min(b1.Left, b2.Left);
                this.maxX = Math.Max(b1.Right, b2.Right);
            }

            void Reverse(Point[] ps)
            {
                for (int i = 0; i < ps.Length; i++)
                {
                    Point p = ps[i];
                    ps[i] = new Point(-p.X, p.Y);
                }
            }

            public double SideWidth
            {
                get { return maxX - minX; }
            }

            void Build(StreamGeometryContext ctx, bool reverse, bool useLeftPoints, bool fromStart)
            {
                Point[] points = useLeftPoints
                    ? this.leftPoints
                    : this.rightPoints;

                if (reverse)
                {
                    if (fromStart)
                        ctx.BeginFigure(points[7], true, true);
                    if (!DoubleComparer.AreClose(points[7], points[6]))
                        ctx.QuadraticBezierTo(points[6], points[5],
                            true, false);
                    if (!DoubleComparer.AreClose(points[5], points[4]))
                        ctx.LineTo(points[4], true, false);
                    if (!DoubleComparer.AreClose(points[4], points[3]))
                        ctx.LineTo(points[3], true, false);
                    if (!DoubleComparer.AreClose(points[3], points[2]))
                        ctx.LineTo(points[2], true, false);
                    if (!DoubleComparer.AreClose(points[2], points[1]))
                        ctx.QuadraticBezierTo(points[1], points[0],
                            true, false);
                }
                else
                {
                    if (fromStart)
                        ctx.BeginFigure(points[0], true, true);
                    if (!DoubleComparer.AreClose(points[0], points[1]))
                        ctx.QuadraticBezierTo(points[1], points[2],
                            true, false);
                    if (!DoubleComparer.AreClose(points[2], points[3]))
                        ctx.LineTo(points[3], true, false);
                    if (!DoubleComparer.AreClose(points[3], points[4]))
                        ctx.LineTo(points[4], true, false);
                    if (!DoubleComparer.AreClose(points[4], points[5]))
                        ctx.LineTo(points[5], true, false);
                    if (!DoubleComparer.AreClose(points[5], points[6]))
                        ctx.QuadraticBezierTo(points[6], points[7],
                            true, false);
                }
            }

            /// <summary>
            /// Builds the edge as a throwaway geometry and takes its render bounds with no pen, so
            /// no stroke width is included.
            /// </summary>
            Rect GetBounds(bool useLeftPoints)
            {
                StreamGeometry geo = new StreamGeometry();
                using (StreamGeometryContext ctx = geo.Open())
                {
                    Build(ctx, false, useLeftPoints, true);
                }
                return geo.GetRenderBounds(null);
            }

            /// <summary>
            /// Writes one closed figure. It starts at the upper end of the left side, runs across
            /// to the right side, goes down the right side, crosses the bottom, and returns up the
            /// left side in reverse. true uses each side's leftPoints, and false uses its
            /// rightPoints.
            /// </summary>
            public static void AppendOutline(StreamGeometryContext ctx,
                double finalSizeWidth,
                BorderSide leftGeometry,
                BorderSide rightGeometry,
                bool backgroundOrBorder)
            {
                Point[] leftPoints = backgroundOrBorder
                    ? leftGeometry.leftPoints
                    : leftGeometry.rightPoints;
                Point[] rightPoints = backgroundOrBorder
                    ? rightGeometry.leftPoints
                    : rightGeometry.rightPoints;
                ctx.BeginFigure(leftPoints[0], true, true);
                ctx.LineTo(rightPoints[0], true, false);
                rightGeometry.Build(ctx, false, backgroundOrBorder, false);
                // In the outer figure, when a side's two edges end at different Y values, the path
                // runs out to the element's edge (finalSizeWidth on the right, 0 on the left),
                // steps between the two Y values, and comes back. The border band therefore
                // reaches that edge.
                if (backgroundOrBorder)
                {
                    if (!DoubleComparer.AreClose(rightGeometry.leftPoints[7].Y, rightGeometry.rightPoints[7].Y))
                    {
                        if (!DoubleComparer.AreClose(rightGeometry.leftPoints[7].X, finalSizeWidth))
                            ctx.LineTo(new Point(
                                finalSizeWidth,
                                rightGeometry.leftPoints[7].Y),
                                true, false);
                        ctx.LineTo(new Point(finalSizeWidth,
                            rightGeometry.rightPoints[7].Y),
                            true, false);
                        if (!DoubleComparer.AreClose(rightGeometry.rightPoints[7].X, finalSizeWidth))
                            ctx.LineTo(rightGeometry.rightPoints[7],
                                true, false);
                    }
                    // Crosses the bottom from the right side's inner end to the left side's inner
                    // end.
                    ctx.LineTo(leftGeometry.rightPoints[7], true, false);
                    if (DoubleComparer.AreClose(leftGeometry.leftPoints[7].Y, leftGeometry.rightPoints[7].Y))
                        ctx.LineTo(leftGeometry.leftPoints[7], true, false);
                    else
                    {
                        if (!DoubleComparer.AreClose(leftGeometry.rightPoints[7].X, 0))
                            ctx.LineTo(new Point(
                                0,
                                leftGeometry.rightPoints[7].Y),
                                true, false);
                        ctx.LineTo(new Point(0,
                            leftGeometry.leftPoints[7].Y),
                            true, false);
                        if (!DoubleComparer.AreClose(leftGeometry.leftPoints[7].X, 0))
                            ctx.LineTo(leftGeometry.leftPoints[7],
                                true, false);

                    }
                }
                else
                {
                    // The inner figure crosses straight between the two inner ends.
                    ctx.LineTo(rightGeometry.rightPoints[7], true, false);
                    ctx.LineTo(leftGeometry.rightPoints[7], true, false);
                }
                // Walks the left side from 7 back to 0. BeginFigure was opened as closed, so the
                // figure ends back at its start point.
                leftGeometry.Build(ctx, true, backgroundOrBorder, false);
            }

            /// <summary>
            /// Shifts both edges so the left side starts at x = 0 (false) or the right side ends at
            /// finalSizeWidth (true). For example, with minX −5, SideWidth 12 and width 100, the
            /// right side gets dx = 93 and spans 88..100, while the left side gets dx = 5 and spans
            /// 0..12.
            /// </summary>
            public void PositionSide(double finalSizeWidth, bool rightOrLeft)
            {
                double dx = 0;
                if (rightOrLeft)
                    dx = finalSizeWidth - SideWidth;
                dx -= minX;
                MoveX(rightPoints, dx);
                MoveX(leftPoints, dx);
            }

            /// <summary>
            /// Points are structs, so each shifted value is written back into the array.
            /// </summary>
            void MoveX(Point[] ps, double dx)
            {
                for (int i = 0; i < ps.Length; i++)
                {
                    Point p = ps[i];
                    ps[i] = new Point(p.X + dx, p.Y);
                }
            }
        }

        #endregion BorderSide (Nested Type)
    }
}
