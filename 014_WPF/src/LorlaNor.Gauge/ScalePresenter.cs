/*
 * Lays out a linear gauge scale as one element. The scale's range bar, its major and minor label
 * bars, its major and minor tick bars, a rectangle line and the marker bar are hosted as visual
 * children, with their visibility, style and first/last flags bound to properties of the scale.
 * MeasureOverride measures each bar and gathers cross-axis sizes and offsets into a fresh
 * LayoutInfo. ArrangeOverride reads that LayoutInfo to stack the top labels, the tick band and the
 * bottom labels, then places the range and marker bars either over the tick band or at their own
 * offsets. Arrange therefore relies on the LayoutInfo built by the preceding measure pass, and
 * along the scale's axis every child gets the full final length.
 */
using LorlaNor.Internal;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorlaNor.Gauge
{
	internal sealed class ScalePresenter : FrameworkElement
	{
		/// <summary>
		/// Supplies every hosted bar and all bound properties; its Orientation decides whether
		/// heights (horizontal) or widths (vertical) form the cross-axis stack.
		/// </summary>
		private readonly LinearScaleBase _scale;

		/// <summary>
		/// Created with this element as both visual parent and logical parent; the insertion order
		/// in the constructor fixes drawing order, with later children drawn above earlier ones.
		/// </summary>
		private readonly UIElementCollection _visualChildren;

		/// <summary>
		/// Spans the tick band; its whole appearance comes from the bindings set up in BindLine.
		/// </summary>
		private readonly Rectangle _line;
		private readonly BooleanToVisibilityConverter _visibilityConverter = new BooleanToVisibilityConverter(); // to show or hide the visibility of scale elements.

		public ScalePresenter(LinearScaleBase scale)
		{
			this._scale = scale;
			this._visualChildren = new UIElementCollection(this, this);
			this._line = new Rectangle();

			// The range bar goes in first so it is drawn underneath, and the line and marker bar
			// go in last so they are drawn above the ticks and labels.
			this.InsertChild(this._scale.RangeBar, 0);
			this._scale.RangeBar.SetScale(this._scale);
			this.InsertChild(this._scale.MajorLabelBar, 1);
			this.InsertChild(this._scale.MajorTickBar, 2);
			this.InsertChild(this._scale.MinorLabelBar, 3);
			this.InsertChild(this._scale.MinorTickBar, 4);
			this.InsertChild(this._line, 5);
			this.InsertChild(this._scale.MarkerBar, 6);

			// Every TickBarBase child is passed, but BindTickBar wires ShowFirst and ShowLast only
			// for the major tick bar and the major label bar.
			EnumerableHelper.ForEach(this._visualChildren.OfType<TickBarBase>(), this.BindTickBar);
			this.BindLine();

			// BooleanToVisibilityConverter maps false to Collapsed, so a switched-off bar measures
			// to zero and its band drops out of the size sums in MeasureOverride.
			BindingHelper.Bind(this._scale, ScaleBase.ShowMajorLabelsProperty, this._scale.MajorLabelBar, UIElement.VisibilityProperty, this._visibilityConverter);
			BindingHelper.Bind(this._scale, ScaleBase.ShowMinorLabelsProperty, this._scale.MinorLabelBar, UIElement.VisibilityProperty, this._visibilityConverter);
			BindingHelper.Bind(this._scale, ScaleBase.ShowMajorTicksProperty, this._scale.MajorTickBar, UIElement.VisibilityProperty, this._visibilityConverter);
			BindingHelper.Bind(this._scale, ScaleBase.ShowMinorTicksProperty, this._scale.MinorTickBar, UIElement.VisibilityProperty, this._visibilityConverter);

			// Forces the options properties through coercion before the first layout pass;
			// MeasureOverride repeats this for the label options if they are still null.
			this._scale.CoerceValue(LinearScaleBase.MajorTickOptionsProperty);
			this._scale.CoerceValue(LinearScaleBase.MajorLabelOptionsProperty);
			this._scale.CoerceValue(LinearScaleBase.MinorTickOptionsProperty);
			this._scale.CoerceValue(LinearScaleBase.MinorLabelOptionsProperty);
		}

		/// <summary>
		/// A null element is skipped rather than inserted.
		/// </summary>
		private void InsertChild(UIElement element, int index)
		{
			if (element != null)
				this._visualChildren.Insert(index, element);
		}

		/// <summary>
		/// Once bound, changing LineStyle, the line alignments or ShowLine on the scale restyles or
		/// hides the line with no further code here.
		/// </summary>
		private void BindLine()
		{
			if (this._line != null)
			{
				BindingHelper.Bind(this._scale, LinearScaleBase.LineStyleProperty, this._line, FrameworkElement.StyleProperty);
				BindingHelper.Bind(this._scale, LinearScaleBase.LineVerticalAlignmentProperty, this._line, FrameworkElement.VerticalAlignmentProperty);
				BindingHelper.Bind(this._scale, LinearScaleBase.LineHorizontalAlignmentProperty, this._line, FrameworkElement.HorizontalAlignmentProperty);
				BindingHelper.Bind(this._scale, LinearScaleBase.ShowLineProperty, this._line, UIElement.VisibilityProperty, this._visibilityConverter);
			}
		}

		/// <summary>
		/// Only the major tick and major label bars follow the scale's ShowFirst and ShowLast; any
		/// other bar passed in is left unbound.
		/// </summary>
		private void BindTickBar(TickBarBase bar)
		{
			if (bar != null)
			{
				if (ReferenceEquals(bar, this._scale.MajorTickBar) || ReferenceEquals(bar, this._scale.MajorLabelBar))
				{
					BindingHelper.Bind(this._scale, ScaleBase.ShowFirstProperty, bar, TickBarBase.ShowFirstProperty);
					BindingHelper.Bind(this._scale, ScaleBase.ShowLastProperty, bar, TickBarBase.ShowLastProperty);
				}
			}
		}

		/// <summary>
		/// When base reports exactly one visual child of its own, that child is index 0 and the
		/// hosted children are shifted up by one; otherwise indices map straight onto
		/// _visualChildren. Indices outside the hosted range throw ArgumentOutOfRangeException.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			int visualChildrenCount = base.VisualChildrenCount;

			if (visualChildrenCount == 1)
			{
				if (index == 0)
					return base.GetVisualChild(index);

				index--;
			}

			if (index < 0 || index >= this._visualChildren.Count)
				throw new ArgumentOutOfRangeException("index");

			return this._visualChildren[index];
		}

		/// <summary>
		/// Must stay in step with GetVisualChild: hosted children plus whatever base already
		/// counts.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get
			{
				int count = base.VisualChildrenCount;
				return this._visualChildren.Count + count;
			}
		}

		protected override IEnumerator LogicalChildren
		{
			get
			{
				// Base entries are copied only up to the first null; the seven scale parts are
				// then appended so walks over the logical tree reach them.
				var collection = base.LogicalChildren;
				var result = new ArrayList();

				if (collection != null)
				{
					while (collection.MoveNext())
					{
						if (collection.Current == null)
							break;

						result.Add(collection.Current);
					}
				}

				result.Add(this._scale.MajorLabelBar);
				result.Add(this._scale.MajorTickBar);
				result.Add(this._scale.MinorLabelBar);
				result.Add(this._scale.MinorTickBar);
				result.Add(this._scale.RangeBar);
				result.Add(this._line);
				result.Add(this._scale.MarkerBar);

				return result.GetEnumerator();
			}
		}

		/// <summary>
		/// Cross-axis measurements of one measure pass; replaced at the start of each
		/// MeasureOverride and read by every Arrange method, which never rebuilds it.
		/// </summary>
		private LayoutInfo _layout;

		protected override Size MeasureOverride(Size availableSize)
		{
			this._layout = new LayoutInfo();

			// The label options are read without null checks below and again during arrange, so a
			// null value is coerced first.
			if (this._scale.MajorLabelOptions == null)
				this._scale.CoerceValue(LinearScaleBase.MajorLabelOptionsProperty);

			var majorLabelOptions = this._scale.MajorLabelOptions;

			if (this._scale.MinorLabelOptions == null)
				this._scale.CoerceValue(LinearScaleBase.MinorLabelOptionsProperty);

			var minorLabelOptions = this._scale.MinorLabelOptions;

			// Labels and ticks are measured without limits so their natural cross-axis sizes drive
			// the layout; the order matters, because MeasureMarkerBar uses the TickSize found by
			// MeasureTickBars.
			var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
			var rangeBarOptions = this.GetRangeBarOptions();

			this.MeasureMajorLabels((LinearLabelOptions)majorLabelOptions, size);
			this.MeasureMinorLabels(minorLabelOptions, size);
			this.MeasureTickBars(size);
			this.MeasureRangeBar(availableSize, rangeBarOptions);
			this.MeasureMarkerBar(availableSize);
			// All three values are distances from the start of the tick band: d is where the
			// bottom labels end, num is where the marker bar ends, and num2 is where the range bar
			// ends.
			var d = this._layout.TickSize + this._layout.BottomLabelSize;
			var num = this._layout.MarkerBarOffset + this._scale.MarkerBarSize;
			var num2 = this._layout.RangeBarOffset + rangeBarOptions.Size;

			// ExtraSize covers a marker or range bar that reaches past the bottom labels. Example:
			// TickSize 10 and BottomLabelSize 5 give d 15; MarkerBarOffset 12 and MarkerBarSize 8
			// give num 20 and num3 5; a range bar at offset 0 with size 6 gives num4 -9. The
			// marker case wins, and ExtraSize is min(5, 8) = 5.
			if (d < num || d < num2)
			{
				var num3 = num - d;
				var num4 = num2 - d;
				this._layout.ExtraSize = num3 >= num4 && num > d ? (num3 < this._scale.MarkerBarSize ? num3 : this._scale.MarkerBarSize) : (num4 < rangeBarOptions.Size ? num4 : rangeBarOptions.Size);
			}

			double num5;
			double num6;

			if (this._scale.Orientation == ScaleOrientation.Horizontal)
			{
				// Along the axis the scale asks for the available length, or 300 when that is
				// unbounded; across the axis it asks for TotalSize.
				if (!double.IsInfinity(availableSize.Width))
					num5 = availableSize.Width;
				else
					num5 = 300d;

				num6 = this._layout.TotalSize;
			}
			else
			{
				if (!double.IsInfinity(availableSize.Height))
					num6 = availableSize.Height;
				else
					num6 = 300d;

				num5 = this._layout.TotalSize;
			}

			return new Size(num5, num6);
		}

		/// <summary>
		/// TickSize is the larger cross-axis desired size of the major and minor tick bars, so both
		/// share one band.
		/// </summary>
		private void MeasureTickBars(Size size)
		{
			this._scale.MajorTickBar.Measure(size);
			this._scale.MinorTickBar.Measure(size);
			var num = this._scale.Orientation == ScaleOrientation.Horizontal ? this._scale.MajorTickBar.DesiredSize.Height : this._scale.MajorTickBar.DesiredSize.Width;
			var num2 = this._scale.Orientation == ScaleOrientation.Horizontal ? this._scale.MinorTickBar.DesiredSize.Height : this._scale.MinorTickBar.DesiredSize.Width;
			this._layout.TickSize = ((num > num2) ? num : num2);
		}

		/// <summary>
		/// A TopLeft placement can only raise LabelSize, and a BottomRight placement can only raise
		/// BottomLabelSize; any other placement adds nothing. Because major labels are measured
		/// first, each side ends up as the larger of the two bars on that side.
		/// </summary>
		private void MeasureMinorLabels(LinearLabelOptions options, Size size)
		{
			this._scale.MinorLabelBar.Measure(size);
			var num = this._scale.Orientation == ScaleOrientation.Horizontal ? this._scale.MinorLabelBar.DesiredSize.Height : this._scale.MinorLabelBar.DesiredSize.Width;

			if (options.Placement == LabelPlacement.TopLeft)
			{
				if (num > this._layout.LabelSize)
					this._layout.LabelSize = num;
			}
			else if (options.Placement == LabelPlacement.BottomRight)
			{
				if (num > this._layout.BottomLabelSize)
					this._layout.BottomLabelSize = num;
			}
		}

		private void MeasureMajorLabels(LinearLabelOptions options, Size size)
		{
			this._scale.MajorLabelBar.Measure(size);
			var num = this._scale.Orientation == ScaleOrientation.Horizontal ? this._scale.MajorLabelBar.DesiredSize.Height : this._scale.MajorLabelBar.DesiredSize.Width;

			if (options.Placement == LabelPlacement.TopLeft)
			{
				if (num > this._layout.LabelSize)
					this._layout.LabelSize = num;
			}
			else if (options.Placement == LabelPlacement.BottomRight)
			{
				if (num > this._layout.BottomLabelSize)
					this._layout.BottomLabelSize = num;
			}
		}

		/// <summary>
		/// With default size and cross-axis offset, the marker bar is fitted to the tick band's
		/// thickness; otherwise it gets MarkerBarSize across and the available length along. Only a
		/// custom setup records an offset, a negative one as its magnitude in
		/// MarkerBarNegativeOffset, which pushes the label area outward.
		/// </summary>
		private void MeasureMarkerBar(Size availableSize)
		{
			// Both IsDefaultValue calls are evaluated because & does not short-circuit; the flag
			// is true only when the size and the orientation's cross-axis offset are both unset.
			var flag = true & PropertyHelper.IsDefaultValue(this._scale, LinearScaleBase.MarkerBarSizeProperty) & ((this._scale.Orientation == ScaleOrientation.Horizontal) ? PropertyHelper.IsDefaultValue(this._scale, LinearScaleBase.MarkerBarVerticalOffsetProperty) : PropertyHelper.IsDefaultValue(this._scale, LinearScaleBase.MarkerBarHorizontalOffsetProperty));

			Size size;

			if (flag)
			{
				if (this._scale.Orientation == ScaleOrientation.Horizontal)
					size = new Size(double.PositiveInfinity, this._layout.TickSize);
				else
					size = new Size(this._layout.TickSize, double.PositiveInfinity);
			}
			else if (this._scale.Orientation == ScaleOrientation.Horizontal)
				size = new Size(availableSize.Width, this._scale.MarkerBarSize);
			else
				size = new Size(this._scale.MarkerBarSize, availableSize.Height);

			this._scale.MarkerBar.Measure(size);

			if (!flag)
			{
				double num;

				if (this._scale.Orientation == ScaleOrientation.Horizontal)
					num = this._scale.MarkerBarVerticalOffset;
				else
					num = this._scale.MarkerBarHorizontalOffset;

				if (num < 0d)
					this._layout.MarkerBarNegativeOffset = Math.Abs(num);
				else
					this._layout.MarkerBarOffset = num;
			}
		}

		/// <summary>
		/// Mirrors MeasureMarkerBar using the range bar options, except that the default case
		/// measures without any limit instead of fitting the tick band.
		/// </summary>
		private void MeasureRangeBar(Size availableSize, RangeBarOptionsBase options)
		{
			var flag = true & PropertyHelper.IsDefaultValue(options, RangeBarOptionsBase.SizeProperty) & ((this._scale.Orientation == ScaleOrientation.Horizontal) ? PropertyHelper.IsDefaultValue(options, RangeBarOptionsBase.VerticalOffsetProperty) : PropertyHelper.IsDefaultValue(options, RangeBarOptionsBase.HorizontalOffsetProperty));

			if (flag)
			{
				this._scale.RangeBar.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			}
			else
			{
				this._scale.RangeBar.Measure((this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(availableSize.Width, options.Size) : new Size(options.Size, availableSize.Height));
			}

			if (!flag)
			{
				double num;

				if (this._scale.Orientation == ScaleOrientation.Horizontal)
					num = options.VerticalOffset;
				else
					num = options.HorizontalOffset;

				if (num < 0d)
					this._layout.RangeBarNegativeOffset = Math.Abs(num);
				else
					this._layout.RangeBarOffset = num;
			}
		}

		/// <summary>
		/// Children are placed from the origin using the offsets in _layout, so this depends on
		/// MeasureOverride having run; the returned size has the final length along the axis and
		/// TotalSize across it.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			Size result = default(Size);
			var x = 0d;
			var y = 0d;

			this.ArrangeMajorLabels(x, y, finalSize);
			this.ArrangeMinorLabels(x, y, finalSize);
			this.ArrangeRangeBar(x, y, finalSize);
			this.ArrangeTickBars(x, y, finalSize);

			// The line shares the tick band's rectangle, at TickOffset with thickness TickSize.
			var num = (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Point(x, this._layout.TickOffset + y) : new Point(x + this._layout.TickOffset, y);

			this._line.Arrange(new Rect(num, (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(finalSize.Width, this._layout.TickSize) : new Size(this._layout.TickSize, finalSize.Height)));

			this.ArrangeMarkerBar(x, y, finalSize);

			if (this._scale.Orientation == ScaleOrientation.Horizontal)
			{
				result.Width += finalSize.Width;
				result.Height += this._layout.TotalSize;
			}
			else
			{
				result.Width += this._layout.TotalSize;
				result.Height += finalSize.Height;
			}

			return result;
		}

		/// <summary>
		/// Major and minor ticks are given the same rectangle, overlaying one another within the
		/// band.
		/// </summary>
		private void ArrangeTickBars(double x, double y, Size finalSize)
		{
			var rect = new Rect(this._scale.Orientation == ScaleOrientation.Horizontal ? new Point(x, y + this._layout.TickOffset) : new Point(x + this._layout.TickOffset, y), (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(finalSize.Width, this._layout.TickSize) : new Size(this._layout.TickSize, finalSize.Height));

			this._scale.MinorTickBar.Arrange(rect);
			this._scale.MajorTickBar.Arrange(rect);
		}

		/// <summary>
		/// MinorLabelOptions is read without coercion here; this relies on MeasureOverride having
		/// already filled it. Any placement other than TopLeft uses the bottom slot.
		/// </summary>
		private void ArrangeMinorLabels(double x, double y, Size finalSize)
		{
			var options = this._scale.MinorLabelOptions;
			var num = options.Placement == LabelPlacement.TopLeft ? this._layout.LabelSize : this._layout.BottomLabelSize;
			var num2 = options.Placement == LabelPlacement.TopLeft ? this._layout.LabelOffset : this._layout.BottomLabelOffset;

			var rect = new Rect(this._scale.Orientation == ScaleOrientation.Horizontal ? new Point(x, y + num2) : new Point(x + num2, y), (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(finalSize.Width, num) : new Size(num, finalSize.Height));

			this._scale.MinorLabelBar.Arrange(rect);
		}

		private void ArrangeMajorLabels(double x, double y, Size finalSize)
		{
			var options = this._scale.MajorLabelOptions;
			var num = options.Placement == LabelPlacement.TopLeft ? this._layout.LabelSize : this._layout.BottomLabelSize;
			var num2 = options.Placement == LabelPlacement.TopLeft ? this._layout.LabelOffset : this._layout.BottomLabelOffset;
			var size = (this._scale.Orientation != ScaleOrientation.Horizontal) ? new Size(num, finalSize.Height) : new Size(finalSize.Width, num);

			Rect rect;

			if (this._scale.Orientation == ScaleOrientation.Horizontal)
				rect = new Rect(x, y + num2, size.Width, size.Height);
			else
				rect = new Rect(x + num2, y, size.Width, size.Height);

			this._scale.MajorLabelBar.Arrange(rect);
		}

		/// <summary>
		/// With a custom offset, only one of MarkerBarOffset and MarkerBarNegativeOffset is
		/// non-zero after measure. Example: TickOffset 20 and a vertical offset of -20 give
		/// MarkerBarNegativeOffset 20 and a position of 20 - 20 = 0, while an offset of 6 gives 26.
		/// </summary>
		private void ArrangeMarkerBar(double x, double y, Size finalSize)
		{
			var flag = true & PropertyHelper.IsDefaultValue(this._scale, LinearScaleBase.MarkerBarSizeProperty) & ((this._scale.Orientation == ScaleOrientation.Horizontal) ? PropertyHelper.IsDefaultValue(this._scale, LinearScaleBase.MarkerBarVerticalOffsetProperty) : PropertyHelper.IsDefaultValue(this._scale, LinearScaleBase.MarkerBarHorizontalOffsetProperty));

			Point point;

			if (flag)
			{
				point = (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Point(x, y + this._layout.TickOffset) : new Point(x + this._layout.TickOffset, y);
				this._scale.MarkerBar.Arrange(new Rect(point, (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(finalSize.Width, this._layout.TickSize) : new Size(this._layout.TickSize, finalSize.Height)));
				return;
			}

			double num;

			if (DoubleUtil.IsZero(this._layout.MarkerBarOffset))
				num = this._layout.TickOffset - this._layout.MarkerBarNegativeOffset;
			else
				num = this._layout.TickOffset + this._layout.MarkerBarOffset;

			point = ((this._scale.Orientation == ScaleOrientation.Horizontal) ? new Point(x, y + num) : new Point(x + num, y));

			this._scale.MarkerBar.Arrange(new Rect(point, (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(finalSize.Width, this._scale.MarkerBarSize) : new Size(this._scale.MarkerBarSize, finalSize.Height)));
		}

		/// <summary>
		/// Same placement rule as ArrangeMarkerBar, using the range bar options' size and offsets.
		/// </summary>
		private void ArrangeRangeBar(double x, double y, Size finalSize)
		{
			var rangeBarOptions = this.GetRangeBarOptions();
			var flag = true & PropertyHelper.IsDefaultValue(rangeBarOptions, RangeBarOptionsBase.SizeProperty) & ((this._scale.Orientation == ScaleOrientation.Horizontal) ? PropertyHelper.IsDefaultValue(rangeBarOptions, RangeBarOptionsBase.VerticalOffsetProperty) : PropertyHelper.IsDefaultValue(rangeBarOptions, RangeBarOptionsBase.HorizontalOffsetProperty));

			Point point;

			if (flag)
			{
				point = (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Point(x, y + this._layout.TickOffset) : new Point(x + this._layout.TickOffset, y);
				this._scale.RangeBar.Arrange(new Rect(point, (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(finalSize.Width, this._layout.TickSize) : new Size(this._layout.TickSize, finalSize.Height)));
				return;
			}

			double num;

			if (DoubleUtil.IsZero(this._layout.RangeBarOffset))
				num = this._layout.TickOffset - this._layout.RangeBarNegativeOffset;
			else
				num = this._layout.TickOffset + this._layout.RangeBarOffset;

			point = ((this._scale.Orientation == ScaleOrientation.Horizontal) ? new Point(x, num + y) : new Point(x + num, y));

			this._scale.RangeBar.Arrange(new Rect(point, (this._scale.Orientation == ScaleOrientation.Horizontal) ? new Size(finalSize.Width, rangeBarOptions.Size) : new Size(rangeBarOptions.Size, finalSize.Height)));
		}

		/// <summary>
		/// Ensures the options of a LinearScale or RollingScale are coerced if still null; for any
		/// other scale type it returns null.
		/// </summary>
		private RangeBarOptionsBase GetRangeBarOptions()
		{
			var linearScale = this._scale as LinearScale;

			if (linearScale != null)
			{
				if (linearScale.RangeBarOptions == null)
					linearScale.CoerceValue(LinearScale.RangeBarOptionsProperty);

				return linearScale.RangeBarOptions;
			}

			var rollingScale = this._scale as RollingScale;

			if (rollingScale != null)
			{
				if (rollingScale.RangeBarOptions == null)
					rollingScale.CoerceValue(RollingScale.RangeBarOptionsProperty);

				return rollingScale.RangeBarOptions;
			}

			return null;
		}

		/// <summary>
		/// Holds cross-axis distances stacked in this order: top labels, tick band, bottom labels,
		/// with negative bar offsets enlarging the top region and positive ones the bottom.
		/// </summary>
		private sealed class LayoutInfo
		{
			private double _labelSize;

			/// <summary>
			/// Gap before the top labels, large enough for a bar with a negative offset to fit
			/// above the tick band. Example: LabelSize 12 and MarkerBarNegativeOffset 20 give
			/// LabelOffset 8 and TickOffset 20.
			/// </summary>
			public double LabelOffset => System.Math.Max(System.Math.Max(0.0, this.RangeBarNegativeOffset - this.LabelSize), this.MarkerBarNegativeOffset - this.LabelSize);

			public double TickOffset => this.LabelOffset + this.LabelSize;

			public double BottomLabelOffset => this.TickOffset + this.TickSize;

			public double LabelSize { get => this._labelSize; set => this._labelSize = value; }

			public double TickSize { get; set; }

			public double BottomLabelSize { get; set; }

			/// <summary>
			/// The first term equals TickOffset, because max(LabelSize, R, M) = max(0, R -
			/// LabelSize, M - LabelSize) + LabelSize. It is then extended by the farther of the
			/// bottom labels' end and either positive bar offset, plus ExtraSize.
			/// </summary>
			public double TotalSize
			{
				get
				{
					var num = System.Math.Max(System.Math.Max(this.LabelSize, this.RangeBarNegativeOffset), this.MarkerBarNegativeOffset);
					var num2 = this.TickSize;
					var num3 = this.BottomLabelSize;
					return num + System.Math.Max(System.Math.Max(num2 + num3, this.RangeBarOffset), this.MarkerBarOffset) + this.ExtraSize;
				}
			}

			public double RangeBarNegativeOffset { get; set; }

			public double RangeBarOffset { get; set; }

			public double MarkerBarNegativeOffset { get; set; }

			public double MarkerBarOffset { get; set; }

			public double ExtraSize { get; set; }
		}
	}
}
