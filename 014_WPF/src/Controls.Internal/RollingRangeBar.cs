/*
 * Draws the coloured ranges of a rolling gauge through a window ViewPortSize units wide, centred
 * on CurrentValue, so the bands scroll as the value changes. BindToScale ties both properties
 * two-way to the owning RollingScale. On each render, OnRender resets the shared rangeIndex cursor
 * and pulls ranges one at a time from TryGetNextRange. That method clips each valid range to the
 * window, or yields null for a range to skip. OnRender maps the result to pixels and fills it. The
 * cursor must be reset before the loop; otherwise a later render would start past the last range
 * and draw nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using LorlaNor.Gauge;

namespace Controls.Internal
{
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]

    internal class RollingRangeBar : LinearRangeBar
    {
        /// <summary>
        /// Width of the visible window in value units, 5 by default. CoerceViewPortSize keeps it
        /// positive and no larger than Maximum, and a change forces a redraw.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ViewPortSizeProperty =
            DependencyProperty.Register("ViewPortSize",
                typeof (double),
                typeof (RollingRangeBar),
                new FrameworkPropertyMetadata(5d, FrameworkPropertyMetadataOptions.AffectsRender, null,
                    CoerceViewPortSize));
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public double ViewPortSize
        {
            get { return (double)GetValue(ViewPortSizeProperty); }
            set { SetValue(ViewPortSizeProperty, value); }
        }

        /// <summary>
        /// Shares the identity of RangeBase.ValueProperty under a new owner. It is the centre of
        /// the visible window, and a change redraws the bar.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        internal static readonly DependencyProperty CurrentValueProperty =
            RangeBase.ValueProperty.AddOwner(typeof(RollingRangeBar),
                new FrameworkPropertyMetadata(0d,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        /// <summary>
        /// Runs the base binding first, then binds the scale's ViewPortSize and Value two-way to
        /// this bar so the window follows the scale.
        /// </summary>
        internal override void BindToScale(LinearScaleBase scale)
        {
            base.BindToScale(scale);
            BindingHelper.BindTwoWay(scale, RollingScale.ViewPortSizeProperty, this, ViewPortSizeProperty);
            BindingHelper.BindTwoWay(scale, RollingScale.ValueProperty, this, CurrentValueProperty);
        }

        protected override void OnRender(DrawingContext dc)
        {
            int orientationFlag;
            if (
                (
                    (Orientation == System.Windows.Controls.Orientation.Horizontal) ? 0 : 1) == 0)
            {
                orientationFlag = 0;
            }
            else
            {
                orientationFlag = 1;
            }

            // Length along the scale axis, in pixels.
            double length = orientationFlag == 0 ? ActualWidth : ActualHeight;

            // Restarts the range cursor used by TryGetNextRange, so each render walks all ranges
            // from the first one.
            rangeIndex = -1;
            // Pixels per value unit. Example: width 200 and ViewPortSize 20 give 10; with
            // CurrentValue 50 the window starts at 40, so a range 45..55 maps to pixels 50..150.
            double scale = length / ViewPortSize;
            double viewStart = CurrentValue - ViewPortSize / 2d;
            Range range;
            while (
                (
                    !TryGetNextRange(out range,
                        viewStart) ? 0 : 1) !=
                0)
            {
                int skipFlag;
                // A null range means the candidate was invalid or outside the window; it is
                // skipped, but iteration continues.
                if (range != null)
                {
                    skipFlag = 0;
                }
                else
                {
                    skipFlag = 1;
                }

                if (
                    (
                        skipFlag) == 0)
                {
                    Rect rect;
                    if (((Orientation == System.Windows.Controls.Orientation.Horizontal) ? 0 : 1) == 0)
                    {
                        double start = scale * (range.StartValue - viewStart);
                        double end = scale * (range.EndValue - viewStart);

                        int reverseFlag = IsDirectionReversed ? 0 : 1;
                        // Horizontal bars mirror only when the direction is reversed, so values
                        // grow from left to right by default.
                        if (reverseFlag == 0)
                        {
                            start = length - start;
                            end = length - end;
                        }

                        rect = new Rect(new Point(start, 0), new Point(end, ActualHeight));
                    }
                    else
                    {
                        double start = scale * (range.StartValue - viewStart);
                        double end = scale * (range.EndValue - viewStart);

                        // Vertical bars mirror when the direction is not reversed, which puts
                        // higher values toward the top because screen Y grows downward.
                        if ((!IsDirectionReversed ? 0 : 1) == 0)
                        {
                            start = length - start;
                            end = length - end;
                        }

                        rect = new Rect(new Point(0, start), new Point(ActualWidth, end));
                    }
                    // No outline pen is used. Rect built from two points spans both corners, so
                    // mirrored start and end values still give a valid rectangle.
                    dc.DrawRectangle(range.Fill, null, rect);
                }
            }
        }

        private static object CoerceViewPortSize
            (DependencyObject d, object value)
        {
            RollingRangeBar bar = (RollingRangeBar)d;
            double size = (double)value;
            // A non-positive size would make the pixel scale in OnRender infinite or negative, so
            // it becomes 1; sizes above Maximum are capped to Maximum.
            if (size <= 0.0)
            {
                return 1d;
            }
            if (size > bar.Maximum)
            {
                return bar.Maximum;
            }
            return value;
        }

        /// <summary>
        /// Cursor into Ranges shared by OnRender and TryGetNextRange; -1 means before the first
        /// range.
        /// </summary>
        private int rangeIndex = -1;
        /// <summary>
        /// Returns false only once every range has been consumed. Otherwise it advances one range
        /// and returns true, with visibleRange set to the part inside [viewStart, viewStart +
        /// ViewPortSize], or null when nothing should be drawn.
        /// </summary>
        private bool TryGetNextRange(out Range visibleRange, double viewStart)
        {
            visibleRange = null;
            if (rangeIndex >= Ranges.Count - 1)
            {
                return false;
            }
            Range candidate =
                    Ranges[++rangeIndex];
            int invalidFlag;
            if (IsValidRange(candidate))
            {
                invalidFlag = 0;
            }
            else
            {
                invalidFlag = 1;
            }

            if (
                (
                    invalidFlag) == 0)
            {
                double viewEnd = viewStart + ViewPortSize;
                // The range lies fully inside the window, so it is drawn unchanged.
                if (candidate.StartValue >= viewStart && candidate.EndValue <= viewEnd)
                {
                    visibleRange = candidate;
                }
                else
                {
                    // The range covers the whole window, so only the window itself is drawn.
                    if (viewStart >= candidate.StartValue && viewEnd <= candidate.EndValue)
                    {
                        visibleRange = new Range(viewStart, viewEnd, candidate.Fill);
                        return true;
                    }
                    // The range lies entirely before or after the window, so there is nothing to
                    // draw.
                    if (candidate.StartValue <= viewStart && candidate.EndValue <= viewStart || candidate.StartValue >= viewEnd && candidate.EndValue >= viewEnd)
                    {
                        return true;
                    }
                    // The range overlaps the window's start; for example, window 40..60 and range
                    // 30..50 give 40..50.
                    if (candidate.StartValue < viewStart && candidate.EndValue <= viewEnd)
                    {
                        visibleRange = new Range(viewStart, candidate.EndValue, candidate.Fill);
                        return true;
                    }
                    // The range overlaps the window's end; for example, window 40..60 and range
                    // 50..70 give 50..60.
                    if (candidate.StartValue >= viewStart && candidate.EndValue > viewEnd)
                    {
                        visibleRange = new Range(candidate.StartValue, viewEnd, candidate.Fill);
                        return true;
                    }
                }
            }
            return true;
        }
    }

}
