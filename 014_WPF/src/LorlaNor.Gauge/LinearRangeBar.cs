/*
 * Draws the ranges of a linear gauge scale as filled polygons whose outer edge follows a straight
 * line set by StartSize and EndSize. BindToScale ties the bar's range, orientation, direction,
 * visibility and Ranges to a LinearScaleBase. OnRender then picks DrawHorizontal or DrawVertical
 * by Orientation. Each of these works out the edge line once, then builds one closed four-point
 * figure per valid range with the matching Create…Geometry method. A negative StartSize draws the
 * shapes from the opposite edge. SizeCallbacks keeps StartSize within -1 to 1 and EndSize within 0
 * to 1.
 */
using Controls.Internal;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Paints in OnRender rather than through child elements. Minimum, Maximum,
    /// IsDirectionReversed, Ranges and IsValidRange are inherited.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    internal class LinearRangeBar : RangeBarBase
    {
        #region Orientation

        /// <summary>Defines the <see cref="Orientation"/> property.</summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LinearRangeBar),
            new FrameworkPropertyMetadata(System.Windows.Controls.Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Determines whether the range bar is drawn horizontally or vertically in the scale.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion

        #region StartSize

        /// <summary>Defines the <see cref="StartSize"/> property.</summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StartSizeProperty = DependencyProperty.Register("StartSize",
            typeof(double), typeof(LinearRangeBar), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender, null, SizeCallbacks.Instance.CoerceStartSize));

        /// <summary>
        /// The start size of the range bar.
        /// </summary>
        /// <remarks>
        /// This property can be set to any value between -1 and 1. 1 represents the full width/height of
        /// the range bar and a negative value anchors the range bar to the opposite edge.
        /// </remarks>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public double StartSize
        {
            get { return (double)GetValue(StartSizeProperty); }
            set { SetValue(StartSizeProperty, value); }
        }

        #endregion StartSize

        #region EndSize

        /// <summary>Defines the <see cref="EndSize"/> property.</summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EndSizeProperty = DependencyProperty.Register("EndSize",
            typeof(double), typeof(LinearRangeBar), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender, null, SizeCallbacks.Instance.CoerceEndSize));

        /// <summary>
        /// The end size of the range bar.
        /// </summary>
        /// <remarks>
        /// This property can be set to any value between 0 and 1. 1 represents the full width/height of
        /// the range bar and 0 represents no width/height.
        /// </remarks>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public double EndSize
        {
            get { return (double)GetValue(EndSizeProperty); }
            set { SetValue(EndSizeProperty, value); }
        }

        #endregion EndSize

        /// <summary>
        /// Binds Minimum, Maximum, Orientation and IsDirectionReversed two-way to the scale.
        /// ShowRangeBar is mapped to Visibility through BooleanToVisibilityConverter, so false
        /// collapses the bar.
        /// </summary>
        internal virtual void BindToScale(LinearScaleBase scale)
        {
            BindingHelper.BindTwoWay(scale, LinearScaleBase.MinimumProperty, this, MinimumProperty);
            BindingHelper.BindTwoWay(scale, LinearScaleBase.MaximumProperty, this, MaximumProperty);
            BindingHelper.BindTwoWay(scale, LinearScaleBase.OrientationProperty, this, OrientationProperty);
            BindingHelper.BindTwoWay(scale, LinearScaleBase.IsDirectionReversedProperty, this, IsDirectionReversedProperty);
            BindingHelper.BindTwoWay(scale, LinearScaleBase.ShowRangeBarProperty, this, VisibilityProperty, new BooleanToVisibilityConverter());

            // Ranges is bound by path name with a plain Binding whose source is the scale, rather
            // than through BindingHelper.
            var binding = new Binding
            {
                Source = scale,
                Path = new PropertyPath("Ranges"),
            };
            SetBinding(RangesProperty, binding);
        }

        /// <summary>
        /// unitLength is pixels per scale unit along the bar: a width of 200 with Minimum 0 and
        /// Maximum 100 gives 2. A negative StartSize selects the flipped drawing.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            var renderSize = RenderSize;
            var isFlipped = StartSize < 0d;
            if (Orientation == Orientation.Horizontal)
            {
                DrawHorizontal(renderSize.Width / (Maximum - Minimum), renderSize, dc, isFlipped);
                return;
            }
            DrawVertical(renderSize.Height / (Maximum - Minimum), renderSize, dc, isFlipped);
        }

        private void DrawHorizontal(double unitLength, Size size, DrawingContext dc, bool isFlipped)
        {
            var startHeight = System.Math.Abs(StartSize) * size.Height;
            var endHeight = EndSize * size.Height;
            // When flipped, only endHeight is measured from the bottom edge; startHeight keeps its
            // plain value.
            if (isFlipped)
            {
                endHeight = size.Height - endHeight;
            }
            // The edge is the line y = slope * x + offset, and offset works out to startHeight, so
            // it runs from (0, startHeight) to (width, endHeight). Example: height 20, width 200,
            // StartSize 0.5 and EndSize 1 give 10, 20 and slope 0.05, so x = 100 meets the edge at
            // y = 15.
            var slope = (startHeight - endHeight) / -size.Width;
            var offset = endHeight - slope * size.Width;
            foreach (var range in Ranges)
            {
                // Ranges rejected by IsValidRange are not drawn.
                if (!IsValidRange(range))
                {
                    continue;
                }
                var pathGeometry = CreateHorizontalGeometry(range, unitLength, size, slope, offset, isFlipped);
                dc.DrawGeometry(range.Fill, null, pathGeometry);
            }
        }

        private void DrawVertical(double unitLength, Size size, DrawingContext dc, bool isFlipped)
        {
            var startWidth = System.Math.Abs(StartSize) * size.Width;
            var endWidth = EndSize * size.Width;
            if (isFlipped)
            {
                endWidth = size.Width - endWidth;
            }
            // The edge line passes through (startWidth, 0) and (endWidth, height), and x is later
            // solved from y. Example: width 20, height 200, StartSize 0.5 and EndSize 1 give slope
            // 20 and offset -200, so y = 100 maps to x = 15. Equal widths with a nonzero height
            // make slope infinite.
            var slope = -size.Height / (startWidth - endWidth);
            var offset = -(slope * startWidth);
            foreach (var range in Ranges)
            {
                if (!IsValidRange(range))
                {
                    continue;
                }
                var geometry = CreateVerticalGeometry(range, unitLength, size, slope, offset, isFlipped);
                dc.DrawGeometry(range.Fill, null, geometry);
            }
        }

        /// <summary>
        /// Traces the base at startX, goes up to the edge, runs along the edge to endX, then comes
        /// back down to the base; IsClosed joins the last point to the first. The segments are
        /// unstroked and OnRender passes no pen, so only the fill shows.
        /// </summary>
        private PathGeometry CreateHorizontalGeometry(Range range, double unitLength, Size size, double slope, double offset, bool isFlipped)
        {
            var pathGeometry = new PathGeometry();
            var startX = unitLength * (range.StartValue - Minimum);
            var startY = slope * startX + offset;
            var endX = unitLength * (range.EndValue - Minimum);
            var endY = slope * endX + offset;
            // Edge heights come from the unmirrored positions, so with IsDirectionReversed the
            // taper stays tied to values and the StartSize end moves to the right along with
            // Minimum.
            if (IsDirectionReversed)
            {
                startX = size.Width - startX;
                endX = size.Width - endX;
            }
            var pathFigure = new PathFigure();
            // The base line is y = 0, or y = height when flipped.
            pathFigure.StartPoint = new Point(startX, isFlipped ? size.Height : 0);
            pathFigure.IsClosed = true;
            pathFigure.Segments.Add(new LineSegment(new Point
            {
                X = startX,
                Y = startY
            }, false));
            pathFigure.Segments.Add(new LineSegment(new Point
            {
                X = endX,
                Y = endY
            }, false));
            pathFigure.Segments.Add(new LineSegment(new Point
            {
                X = endX,
                Y = isFlipped ? size.Height : 0
            }, false));
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }

        /// <summary>
        /// Builds the same figure as the horizontal case, with values along y. Edge x is found from
        /// the unmirrored y, and positions are then mirrored unless IsDirectionReversed, which puts
        /// Minimum at the bottom.
        /// </summary>
        private PathGeometry CreateVerticalGeometry(Range range, double unitLength, Size size, double slope, double offset, bool isFlipped)
        {
            var pathGeometry = new PathGeometry();
            var startY = unitLength * (range.StartValue - Minimum);
            // An infinite slope means a vertical edge, so every point gets the constant width
            // |StartSize| * width instead of dividing by slope.
            var startX = double.IsInfinity(slope) ? System.Math.Abs(StartSize) * size.Width : (startY - offset) / slope;
            var endY = unitLength * (range.EndValue - Minimum);
            var endX = double.IsInfinity(slope) ? System.Math.Abs(StartSize) * size.Width : (endY - offset) / slope;
            if (!IsDirectionReversed)
            {
                startY = size.Height - startY;
                endY = size.Height - endY;
            }
            var pathFigure = new PathFigure();
            // The base line is x = 0, or x = width when flipped.
            pathFigure.StartPoint = new Point(isFlipped ? size.Width : 0, startY);
            pathFigure.IsClosed = true;
            pathFigure.Segments.Add(new LineSegment(new Point
            {
                X = startX,
                Y = startY
            }, false));
            pathFigure.Segments.Add(new LineSegment(new Point
            {
                X = endX,
                Y = endY
            }, false));
            pathFigure.Segments.Add(new LineSegment(new Point
            {
                X = isFlipped ? size.Width : 0,
                Y = endY
            }, false));
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }

        [Serializable]
        private sealed class SizeCallbacks
        {
            /// <summary>
            /// A single shared instance whose methods serve as the coercion callbacks in the
            /// StartSize and EndSize metadata.
            /// </summary>
            public static readonly SizeCallbacks Instance = new SizeCallbacks();

            /// <summary>
            /// Clamps to -1..1: for example, 1.5 becomes 1 and -3 becomes -1. A value already in
            /// range is returned as the incoming boxed value unchanged.
            /// </summary>
            internal object CoerceStartSize(DependencyObject d, object value)
            {
                var size = (double)value;
                if (size < -1d)
                {
                    return -1d;
                }
                if (size > 1d)
                {
                    return 1d;
                }
                return value;
            }

            /// <summary>
            /// Clamps to 0..1, so negatives become 0 and only StartSize can select the flipped
            /// drawing.
            /// </summary>
            internal object CoerceEndSize(DependencyObject d, object value)
            {
                var size = (double)value;
                if (size < 0d)
                {
                    return 0d;
                }
                if (size > 1d)
                {
                    return 1d;
                }
                return value;
            }
        }
    }
}
