/*
 * Hosts a linear scale's range bar, the major and minor label bars, the major and minor tick bars,
 * a line rectangle and the marker items host as its own visual children, and stacks them in bands
 * across the scale's cross axis. The cross axis is height for a horizontal scale and width for a
 * vertical one. The constructor inserts the children at fixed indices and binds the scale's
 * dependency properties to their visibility, style, alignment and first/last flags.
 * MeasureOverride fills a fresh LayoutMetrics with the thickness and offset of each band.
 * ArrangeOverride reads those metrics back to place each child, so arranging relies on the figures
 * from the most recent measure pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using LorlaNor.Gauge;

namespace Controls.Internal
{
    /// <summary>
    /// Used for handling visual children manually.
    /// </summary>
    internal class LinearScaleHost : FrameworkElement
    {
        /// <summary>
        /// Created with this element as both visual and logical parent; GetVisualChild indexes into
        /// it after any base visual child.
        /// </summary>
        private readonly UIElementCollection children;
        /// <summary>
        /// The scale line is a rectangle owned by this host rather than by the scale; BindLine
        /// gives it its style, alignment and visibility.
        /// </summary>
        private readonly Rectangle lineRectangle;
        /// <summary>
        /// Replaced at the start of every measure pass and read by every Arrange method.
        /// </summary>
        private LayoutMetrics metrics;
        private readonly LinearScaleBase scale;
        /// <summary>
        /// Shared by every show-flag binding: true maps to Visible and false to Collapsed.
        /// </summary>
        private readonly BooleanToVisibilityConverter visibilityConverter = new BooleanToVisibilityConverter();

        public LinearScaleHost(LinearScaleBase owner)
        {
            scale = owner;
            children = new UIElementCollection(this, this);
            lineRectangle = new Rectangle();
            // The insertion indices fix the drawing order, and later children draw over earlier
            // ones. The range bar is therefore lowest and the items host, which carries the
            // markers, is on top.
            AddChild(scale.RangeBar, 0);
            scale.RangeBar.BindToScale(scale);
            AddChild(scale.MajorLabelBar, 1);
            AddChild(scale.MajorTickBar, 2);
            AddChild(scale.MinorLabelBar, 3);
            AddChild(scale.MinorTickBar, 4);
            AddChild(lineRectangle, 5);
            AddChild(scale.ItemsHost, 6);
            // Passes every TickBarBase child to BindFirstLast, which keeps only the major tick bar
            // and the major label bar.
            LayoutExtensions.ForEach<TickBarBase>(children.OfType<TickBarBase>(), BindFirstLast);
            BindLine();
            //Bind the tick and label visibility.
            BindingHelper.BindTwoWay(scale, ScaleBase.ShowMajorLabelsProperty, scale.MajorLabelBar, VisibilityProperty, visibilityConverter);
            BindingHelper.BindTwoWay(scale, ScaleBase.ShowMinorLabelsProperty, scale.MinorLabelBar, VisibilityProperty, visibilityConverter);
            BindingHelper.BindTwoWay(scale, ScaleBase.ShowMajorTicksProperty, scale.MajorTickBar, VisibilityProperty, visibilityConverter);
            BindingHelper.BindTwoWay(scale, ScaleBase.ShowMinorTicksProperty, scale.MinorTickBar, VisibilityProperty, visibilityConverter);
            // Re-runs the scale's coercion for the four options properties now that the bars
            // exist; MeasureOverride repeats this for the label options if they are still null
            // when measuring.
            scale.CoerceValue(LinearScaleBase.MajorTickOptionsProperty);
            scale.CoerceValue(LinearScaleBase.MajorLabelOptionsProperty);
            scale.CoerceValue(LinearScaleBase.MinorTickOptionsProperty);
            scale.CoerceValue(LinearScaleBase.MinorLabelOptionsProperty);
        }

        /// <summary>
        /// A null child is skipped without an error, so a scale that lacks one of its bars still
        /// gets a host.
        /// </summary>
        private void AddChild(UIElement child, int index)
        {
            if (child == null)
            {
                return;
            }
            children.Insert(index, child);
        }

        /// <summary>
        /// Binds the line rectangle's style, both alignments and its visibility, through the shared
        /// converter, to the scale's line properties.
        /// </summary>
        private void BindLine()
        {
            if (lineRectangle == null)
            {
                return;
            }
            //Line bar properties binding.
            BindingHelper.BindTwoWay(scale, LinearScaleBase.LineStyleProperty, lineRectangle, StyleProperty);
            BindingHelper.BindTwoWay(scale, LinearScaleBase.LineVerticalAlignmentProperty, lineRectangle, VerticalAlignmentProperty);
            BindingHelper.BindTwoWay(scale, LinearScaleBase.LineHorizontalAlignmentProperty, lineRectangle, HorizontalAlignmentProperty);
            BindingHelper.BindTwoWay(scale, LinearScaleBase.ShowLineProperty, lineRectangle, VisibilityProperty, visibilityConverter);
        }

        /// <summary>
        /// Only the major tick bar and the major label bar follow the scale's ShowFirst and
        /// ShowLast; the minor bars keep their own values.
        /// </summary>
        private void BindFirstLast(TickBarBase tickBar)
        {
            if (tickBar == null)
            {
                return;
            }
            //Binding show first and show last properties.//
            if (tickBar == scale.MajorTickBar || tickBar == scale.MajorLabelBar)
            {
                BindingHelper.BindTwoWay(scale, ScaleBase.ShowFirstProperty, tickBar, TickBarBase.ShowFirstProperty);
                BindingHelper.BindTwoWay(scale, ScaleBase.ShowLastProperty, tickBar, TickBarBase.ShowLastProperty);
            }
        }

        /// <summary>
        /// Any base visual child comes first. When the base reports exactly one child, index 0
        /// returns it and higher indices shift down by one into children. For example, with one
        /// base child and seven hosted children, index 3 returns children[2]. With no base child,
        /// the index maps straight into children, and an index outside children throws.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            int visualChildrenCount = base.VisualChildrenCount;
            if (visualChildrenCount == 1 && index == 0)
            {
                return base.GetVisualChild(index);
            }
            if (visualChildrenCount == 1 && index > 0)
            {
                --index;
            }
            if (index < 0 || index >= children.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return children[index];
        }

        /// <summary>
        /// Reports the hosted children plus whatever the base class reports, matching the index
        /// mapping in GetVisualChild.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                int visualChildrenCount = base.VisualChildrenCount;
                return children.Count + visualChildrenCount;
            }
        }

        /// <summary>
        /// Carries over at most the first, non-null item of the base enumerator, then lists the
        /// scale's parts and the line rectangle in a fixed order that differs from their visual
        /// order.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                IEnumerator logicalChildren = base.LogicalChildren;
                ArrayList list = new ArrayList();
                if (logicalChildren != null && logicalChildren.MoveNext() && logicalChildren.Current != null)
                {
                    list.Add(logicalChildren.Current);
                }
                list.Add(scale.MajorLabelBar);
                list.Add(scale.MajorTickBar);
                list.Add(scale.MinorLabelBar);
                list.Add(scale.MinorTickBar);
                list.Add(scale.RangeBar);
                list.Add(lineRectangle);
                list.Add(scale.ItemsHost);
                return list.GetEnumerator();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // A new instance is needed each pass because the label measurements only raise stored
            // sizes when a new value is larger, so stale values would otherwise persist.
            metrics = new LayoutMetrics();
            // Both label measurement methods read Placement from these options, so they are
            // coerced first when null.
            if (scale.MajorLabelOptions == null)
            {
                scale.CoerceValue(LinearScaleBase.MajorLabelOptionsProperty);
            }
            MajorLinearLabelOptions majorLabelOptions = scale.MajorLabelOptions;
            if (scale.MinorLabelOptions == null)
            {
                scale.CoerceValue(LinearScaleBase.MinorLabelOptionsProperty);
            }
            MinorLinearLabelOptions minorLabelOptions = scale.MinorLabelOptions;
            // Labels and ticks are measured unconstrained so that their desired size gives their
            // natural cross-axis thickness.
            Size sz = new Size(double.PositiveInfinity, double.PositiveInfinity);
            RangeBarOptionsBase rangeBarOptions = GetRangeBarOptions();
            MeasureMajorLabels(majorLabelOptions, sz);
            MeasureMinorLabels(minorLabelOptions, sz);
            // Ticks must be measured before markers: with default marker settings, MeasureMarkers
            // uses metrics.TickSize as the marker constraint.
            MeasureTicks(sz);
            MeasureRangeBar(availableSize, rangeBarOptions);
            MeasureMarkers(availableSize);
            // Each extent is a band's far edge measured from ScaleStart. For example, TickSize 10
            // plus MinorLabelSize 12 gives tickExtent 22; MarkerBarOffset 20 plus MarkerBarSize 8
            // gives markerExtent 28; RangeBarSize 0 plus a range bar Size of 5 gives rangeExtent
            // 5.
            var tickExtent = metrics.TickSize + metrics.MinorLabelSize;
            var markerExtent = metrics.MarkerBarOffset + scale.MarkerBarSize;
            var rangeExtent = metrics.RangeBarSize + rangeBarOptions.Size;
            if (!(tickExtent >= markerExtent && tickExtent >= rangeExtent))
            {
                var markerOverflow = markerExtent - tickExtent;
                var rangeOverflow = rangeExtent - tickExtent;
                // The overflow past tickExtent is charged to the marker bar when it overflows at
                // least as much as the range bar, otherwise to the range bar, and it is capped at
                // that bar's own size. In the example, markerOverflow 6 beats rangeOverflow -17
                // and is below the marker size 8, so MarkerBarExtra becomes 6.
                metrics.MarkerBarExtra = markerOverflow >= rangeOverflow && markerExtent > tickExtent ? ((markerOverflow < scale.MarkerBarSize) ? markerOverflow : scale.MarkerBarSize) : ((rangeOverflow < rangeBarOptions.Size) ? rangeOverflow : rangeBarOptions.Size);
            }
            // Along the scale the host takes all the available length, falling back to 300 when
            // that length is unbounded.
            double length = (scale.Orientation == Orientation.Horizontal) ? ((double.IsInfinity(availableSize.Width)) ? 300.0 : availableSize.Width) : ((double.IsInfinity(availableSize.Height)) ? 300.0 : availableSize.Height);
            if (scale.Orientation == Orientation.Horizontal)
            {
                return new Size(length, metrics.TotalExtent);
            }
            return new Size(metrics.TotalExtent, length);
        }

        /// <summary>
        /// Both tick bars are later arranged in the same rectangle, so the tick band is as thick as
        /// the thicker of the two.
        /// </summary>
        private void MeasureTicks(Size constraint)
        {
            scale.MajorTickBar.Measure(constraint);
            scale.MinorTickBar.Measure(constraint);
            double majorTickSize = (scale.Orientation == Orientation.Horizontal) ? scale.MajorTickBar.DesiredSize.Height : scale.MajorTickBar.DesiredSize.Width;
            double minorTickSize = (scale.Orientation == Orientation.Horizontal) ? scale.MinorTickBar.DesiredSize.Height : scale.MinorTickBar.DesiredSize.Width;
            metrics.TickSize = ((majorTickSize > minorTickSize) ? majorTickSize : minorTickSize);
        }

        /// <summary>
        /// Default placement counts the minor labels toward the band before the ticks, and
        /// BottomRight counts them toward the band after the ticks. Any other placement adds
        /// nothing. Each band keeps the larger value, so minor labels 10 thick beside major labels
        /// 14 thick, both Default, leave MajorLabelSize at 14.
        /// </summary>
        private void MeasureMinorLabels(LinearLabelOptions options, Size constraint)
        {
            scale.MinorLabelBar.Measure(constraint);
            double labelSize = (scale.Orientation == Orientation.Horizontal) ? scale.MinorLabelBar.DesiredSize.Height : scale.MinorLabelBar.DesiredSize.Width;
            if (options.Placement == LabelPlacement.Default)
            {
                if (labelSize > metrics.MajorLabelSize)
                {
                    metrics.MajorLabelSize = labelSize;
                }
            }
            else if (options.Placement == LabelPlacement.BottomRight && labelSize > metrics.MinorLabelSize)
            {
                metrics.MinorLabelSize = labelSize;
            }
        }

        /// <summary>
        /// Uses the same placement rule as the minor labels; it runs first, so the minor labels can
        /// only enlarge what it records.
        /// </summary>
        private void MeasureMajorLabels(LinearLabelOptions options, Size constraint)
        {
            scale.MajorLabelBar.Measure(constraint);
            double labelSize = (scale.Orientation == Orientation.Horizontal) ? scale.MajorLabelBar.DesiredSize.Height : scale.MajorLabelBar.DesiredSize.Width;
            if (options.Placement == LabelPlacement.Default)
            {
                if (labelSize > metrics.MajorLabelSize)
                {
                    metrics.MajorLabelSize = labelSize;
                }
            }
            else if (options.Placement == LabelPlacement.BottomRight && labelSize > metrics.MinorLabelSize)
            {
                metrics.MinorLabelSize = labelSize;
            }
        }

        /// <summary>
        /// Measure the marker.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        private void MeasureMarkers(Size availableSize)
        {
            // Markers use default layout only when PropertyValueChecks reports both the marker bar
            // size and the cross-axis offset as default.
            bool useDefaults = PropertyValueChecks.IsDefaultValue(scale, LinearScaleBase.MarkerBarSizeProperty) && ((scale.Orientation == Orientation.Horizontal) ? PropertyValueChecks.IsDefaultValue(scale, LinearScaleBase.MarkerBarVerticalOffsetProperty) : PropertyValueChecks.IsDefaultValue(scale, LinearScaleBase.MarkerBarHorizontalOffsetProperty));
            // In default layout, markers are limited to the tick band's thickness; otherwise they
            // get MarkerBarSize across and the available length along.
            Size markerConstraint = useDefaults ? ((scale.Orientation == Orientation.Horizontal) ? new Size(double.PositiveInfinity, metrics.TickSize) : new Size(metrics.TickSize, double.PositiveInfinity)) : ((scale.Orientation == Orientation.Horizontal) ? new Size(availableSize.Width, scale.MarkerBarSize) : new Size(scale.MarkerBarSize, availableSize.Height));
            scale.ItemsHost.Measure(markerConstraint);
            // Default markers record no offsets and are later arranged inside the tick band.
            if (useDefaults)
            {
                return;
            }
            double offset = (scale.Orientation == Orientation.Horizontal) ? scale.MarkerBarVerticalOffset : scale.MarkerBarHorizontalOffset;
            // A negative offset is stored as a positive magnitude, measured before the ticks; zero
            // or a positive offset is stored as MarkerBarOffset, measured after ScaleStart. An
            // offset of -6 becomes MarkerNegativeOffset 6.
            if (offset < 0.0)
            {
                metrics.MarkerNegativeOffset = Math.Abs(offset);
            }
            else
            {
                metrics.MarkerBarOffset = offset;
            }
        }

        /// <summary>
        /// Measures the range bar.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <param name="options">The range bar options.</param>
        private void MeasureRangeBar(Size availableSize, RangeBarOptionsBase options)
        {
            // Both default checks are evaluated. In the default case the range bar is measured
            // unconstrained and no range offset enters the metrics.
            if (PropertyValueChecks.IsDefaultValue(options, RangeBarOptionsBase.SizeProperty) & ((scale.Orientation == Orientation.Horizontal) ? PropertyValueChecks.IsDefaultValue(options, RangeBarOptionsBase.VerticalOffsetProperty) : PropertyValueChecks.IsDefaultValue(options, RangeBarOptionsBase.HorizontalOffsetProperty)))
            {
                scale.RangeBar.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return;
            }
            scale.RangeBar.Measure((scale.Orientation == Orientation.Horizontal) ? new Size(availableSize.Width, options.Size) : new Size(options.Size, availableSize.Height));
            double offset = (scale.Orientation == Orientation.Horizontal) ? options.VerticalOffset : options.HorizontalOffset;
            // As with markers, a negative offset becomes a leading size before the ticks and any
            // other offset is measured from ScaleStart.
            if (offset < 0.0)
            {
                metrics.MarkerLeadingSize = Math.Abs(offset);
            }
            else
            {
                metrics.RangeBarSize = offset;
            }
        }

        /// <summary>
        /// Arrange children.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Every band is placed from the origin, offset along the cross axis by values from the
            // metrics.
            var x = 0.0;
            var y = 0.0;
            ArrangeMajorLabels(x, y, arrangeBounds);
            ArrangeMinorLabels(x, y, arrangeBounds);
            ArrangeRangeBar(x, y, arrangeBounds);
            ArrangeTicks(x, y, arrangeBounds);
            Point point = (scale.Orientation == Orientation.Horizontal) ? new Point(x, metrics.ScaleStart + y) : new Point(x + metrics.ScaleStart, y);
            // The line rectangle covers exactly the tick band, from ScaleStart and TickSize thick.
            lineRectangle.Arrange(new Rect(point, (scale.Orientation == Orientation.Horizontal) ? new Size(arrangeBounds.Width, metrics.TickSize) : new Size(metrics.TickSize, arrangeBounds.Height)));
            ArrangeMarkers(x, y, arrangeBounds);
            // The returned size takes the full arranged length along the scale and TotalExtent
            // across it, matching MeasureOverride.
            Size result = default(Size);
            if (scale.Orientation == Orientation.Horizontal)
            {
                result.Width += arrangeBounds.Width;
                result.Height += metrics.TotalExtent;
            }
            else
            {
                result.Width += metrics.TotalExtent;
                result.Height += arrangeBounds.Height;
            }
            return result;
        }

        private void ArrangeTicks(double x, double y, Size finalSize)
        {
            // Minor and major ticks share one rectangle, so they overlap in the same band.
            Point point = (scale.Orientation == Orientation.Horizontal) ? new Point(x, y + metrics.ScaleStart) : new Point(x + metrics.ScaleStart, y);
            Rect finalRect = new Rect(point, (scale.Orientation == Orientation.Horizontal) ? new Size(finalSize.Width, metrics.TickSize) : new Size(metrics.TickSize, finalSize.Height));
            scale.MinorTickBar.Arrange(finalRect);
            scale.MajorTickBar.Arrange(finalRect);
        }

        private void ArrangeMinorLabels(double x, double y, Size finalSize)
        {
            MinorLinearLabelOptions minorLabelOptions = scale.MinorLabelOptions;
            // With Default placement the labels sit before the ticks, at LabelSpacing with
            // MajorLabelSize thickness. Any other placement puts them after the ticks, at ScaleEnd
            // with MinorLabelSize thickness.
            double num = (minorLabelOptions.Placement == LabelPlacement.Default) ? metrics.MajorLabelSize : metrics.MinorLabelSize;
            double num2 = (minorLabelOptions.Placement == LabelPlacement.Default) ? metrics.LabelSpacing : metrics.ScaleEnd;
            Point point = (scale.Orientation == Orientation.Horizontal) ? new Point(x, y + num2) : new Point(x + num2, y);
            Rect finalRect = new Rect(point, (scale.Orientation == Orientation.Horizontal) ? new Size(finalSize.Width, num) : new Size(num, finalSize.Height));
            scale.MinorLabelBar.Arrange(finalRect);
        }

        private void ArrangeMajorLabels(double x, double y, Size finalSize)
        {
            MajorLinearLabelOptions majorLabelOptions = scale.MajorLabelOptions;
            // Applies the same placement rule as the minor labels, so major and minor labels with
            // equal placement share one band.
            double num = (majorLabelOptions.Placement == LabelPlacement.Default) ? metrics.MajorLabelSize : metrics.MinorLabelSize;
            double num2 = (majorLabelOptions.Placement == LabelPlacement.Default) ? metrics.LabelSpacing : metrics.ScaleEnd;
            Size size = (scale.Orientation == Orientation.Horizontal) ? new Size(finalSize.Width, num) : new Size(num, finalSize.Height);
            Rect rect = (scale.Orientation == Orientation.Horizontal) ? new Rect(x, y + num2, size.Width, size.Height) : new Rect(x + num2, y, size.Width, size.Height);
            scale.MajorLabelBar.Arrange(rect);
        }

        private void ArrangeMarkers(double x, double y, Size finalSize)
        {
            // With default marker settings the items host fills the tick band, the same rectangle
            // given to the ticks and the line.
            if (PropertyValueChecks.IsDefaultValue(scale, LinearScaleBase.MarkerBarSizeProperty) && ((scale.Orientation == Orientation.Horizontal) ? PropertyValueChecks.IsDefaultValue(scale, LinearScaleBase.MarkerBarVerticalOffsetProperty) : PropertyValueChecks.IsDefaultValue(scale, LinearScaleBase.MarkerBarHorizontalOffsetProperty)))
            {
                Point point = (scale.Orientation == Orientation.Horizontal) ? new Point(x, metrics.ScaleStart + y) : new Point(metrics.ScaleStart + x, y);
                scale.ItemsHost.Arrange(new Rect(point, (scale.Orientation == Orientation.Horizontal) ? new Size(finalSize.Width, metrics.TickSize) : new Size(metrics.TickSize, finalSize.Height)));
                return;
            }
            // A non-zero MarkerBarOffset is added to ScaleStart; otherwise the negative magnitude
            // is subtracted. With MajorLabelSize 14 and MarkerNegativeOffset 6, ScaleStart is 14
            // and the markers start at 8. With 20 instead, LabelSpacing grows to 6, ScaleStart to
            // 20, and the markers start at 0.
            double offset = DoubleComparer.IsZero(metrics.MarkerBarOffset) ? (metrics.ScaleStart - metrics.MarkerNegativeOffset) : (metrics.ScaleStart + metrics.MarkerBarOffset);
            Point point2 = (scale.Orientation == Orientation.Horizontal) ? new Point(x, y + offset) : new Point(x + offset, y);
            scale.ItemsHost.Arrange(new Rect(point2, (scale.Orientation == Orientation.Horizontal) ? new Size(finalSize.Width, scale.MarkerBarSize) : new Size(scale.MarkerBarSize, finalSize.Height)));
        }

        private void ArrangeRangeBar(double x, double y, Size finalSize)
        {
            Point point;
            var rangeBarOptions = GetRangeBarOptions();
            if (PropertyValueChecks.IsDefaultValue(rangeBarOptions, RangeBarOptionsBase.SizeProperty) & ((scale.Orientation == Orientation.Horizontal) ? PropertyValueChecks.IsDefaultValue(rangeBarOptions, RangeBarOptionsBase.VerticalOffsetProperty) : PropertyValueChecks.IsDefaultValue(rangeBarOptions, RangeBarOptionsBase.HorizontalOffsetProperty)))
            {
                point = (scale.Orientation == Orientation.Horizontal) ? new Point(x, metrics.ScaleStart + y) : new Point(x + metrics.ScaleStart, y);
                scale.RangeBar.Arrange(new Rect(point, (scale.Orientation == Orientation.Horizontal) ? new Size(finalSize.Width, metrics.TickSize) : new Size(metrics.TickSize, finalSize.Height)));
                return;
            }
            // Applies the same rule as the markers, using RangeBarSize for a positive offset and
            // MarkerLeadingSize for a negative one.
            double offset = DoubleComparer.IsZero(metrics.RangeBarSize) ? (metrics.ScaleStart - metrics.MarkerLeadingSize) : (metrics.ScaleStart + metrics.RangeBarSize);
            point = ((scale.Orientation == Orientation.Horizontal) ? new Point(x, offset + y) : new Point(x + offset, y));
            scale.RangeBar.Arrange(new Rect(point, (scale.Orientation == Orientation.Horizontal) ? new Size(finalSize.Width, rangeBarOptions.Size) : new Size(rangeBarOptions.Size, finalSize.Height)));
        }

        private RangeBarOptionsBase GetRangeBarOptions()
        {
            // Only LinearScale and RollingScale supply range bar options; coercion is attempted
            // first when the value is null, and any other scale type gets null.
            var linearScale = scale as LinearScale;
            if (linearScale != null)
            {
                if (linearScale.RangeBarOptions == null)
                {
                    linearScale.CoerceValue(LinearScale.RangeBarOptionsProperty);
                }
                return linearScale.RangeBarOptions;
            }
            var rollingScale = scale as RollingScale;
            if (rollingScale != null)
            {
#pragma warning disable 612
                // Warning 612, the obsolete-member warning, is silenced around this RollingScale
                // member.
                if (rollingScale.RangeBarOptions == null)
                {
                    rollingScale.CoerceValue(RollingScale.RangeBarOptionsProperty);
                }
                return rollingScale.RangeBarOptions;
#pragma warning restore 612
            }
            return null;
        }

        /// <summary>
        /// Keeps the size of every element.
        /// </summary>
        private class LayoutMetrics
        {
            /// <summary>
            /// Gets the space before the major labels.
            /// </summary>
            public double LabelSpacing
            {
                // Adds room before the major labels only when a negative range bar or marker
                // offset reaches past them. MarkerLeadingSize 20 against MajorLabelSize 14 gives
                // 6, and the result is never below zero.
                get { return Math.Max(Math.Max(0.0, MarkerLeadingSize - MajorLabelSize), MarkerNegativeOffset - MajorLabelSize); }
            }

            /// <summary>
            /// Gets the position where the ticks start.
            /// </summary>
            public double ScaleStart
            {
                // Always equals the largest of MajorLabelSize, MarkerLeadingSize and
                // MarkerNegativeOffset, the same leading part that TotalExtent adds up.
                get { return LabelSpacing + MajorLabelSize; }
            }

            /// <summary>
            /// Gets the position where the ticks end.
            /// </summary>
            public double ScaleEnd
            {
                // The minor-label band for BottomRight placement begins here.
                get { return ScaleStart + TickSize; }
            }

            /// <summary>
            /// Gets or sets the major label size.
            /// </summary>
            public double MajorLabelSize { get; set; }

            /// <summary>
            /// Gets or sets the tick size.
            /// </summary>
            public double TickSize { get; set; }

            /// <summary>
            /// Gets or sets the minor label size.
            /// </summary>
            public double MinorLabelSize { get; set; }

            /// <summary>
            /// Gets the control size.
            /// </summary>
            public double TotalExtent
            {
                get
                {
                    // The leading part covers whatever lies before the ticks. The trailing part
                    // covers the farthest of ticks plus minor labels, the range bar offset and the
                    // marker offset, and MarkerBarExtra adds any bar size reaching beyond it.
                    // Continuing the MeasureOverride example: 14 + max(22, 0, 20) + 6 = 42.
                    return Math.Max(Math.Max(MajorLabelSize, MarkerLeadingSize), MarkerNegativeOffset) + Math.Max(Math.Max(TickSize + MinorLabelSize, RangeBarSize), MarkerBarOffset) + MarkerBarExtra;
                }
            }

            /// <summary>
            /// Gets or sets the negative offset of the range bar.
            /// </summary>
            public double MarkerLeadingSize { get; set; }

            /// <summary>
            /// Gets or sets the positive offset of the range bar.
            /// </summary>
            public double RangeBarSize { get; set; }
            /// <summary>
            /// Negative marker bar offset
            /// </summary>
            public double MarkerNegativeOffset { get; set; }
            /// <summary>
            /// Positive marker bar offset
            /// </summary>
            public double MarkerBarOffset { get; set; }
            /// <summary>
            /// Extra size needed by the marker bar or the range bar
            /// </summary>
            public double MarkerBarExtra { get; set; }
        }
    }
}
