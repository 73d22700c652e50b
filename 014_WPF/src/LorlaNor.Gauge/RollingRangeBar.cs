using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using LorlaNor.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a range bar that contains multiple ranges along a number line.
    /// </summary>
    sealed class RollingRangeBar : LinearRangeBar
    {
        /// <summary>
        /// Identifies the ViewPortSize dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewPortSizeProperty;

        /// <summary>
        /// Gets or sets the ViewPortSize property. This dependency
        /// property indicates the view window to draw the bars.
        /// </summary>
        public double ViewPortSize
        {
            get { return (double)GetValue(ViewPortSizeProperty); }
            set { SetValue(ViewPortSizeProperty, value); }
        }


        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        internal static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// Gets or sets the Value property. This dependency property
        /// indicates the middle of the current view window.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private int _vicinityIndex = -1;

        internal override void AttachScale(LinearScaleBase scale)
        {
            base.AttachScale(scale);
            BindingHelper.Bind(scale, RollingScale.ViewPortSizeProperty, this, ViewPortSizeProperty);
            BindingHelper.Bind(scale, RollingScale.ValueProperty, this, ValueProperty);
        }

        /// <summary>
        /// Initializes the <see cref="RollingRangeBar"/> class.
        /// </summary>
        static RollingRangeBar()
        {
            ViewPortSizeProperty = DependencyProperty.Register("ViewPortSize", typeof(double), typeof(RollingRangeBar),
               new FrameworkPropertyMetadata(5.0, FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceViewPortSize));

            ValueProperty = RangeBase.ValueProperty.AddOwner(typeof(RollingRangeBar),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RollingRangeBar"/> class.
        /// </summary>
        public RollingRangeBar()
        {
        }

        /// <summary>
        /// Renders the parts of the ranges that fall inside the current view window.
        /// </summary>
        /// <param name="drawingContext">The <see cref="DrawingContext"/> to use while rendering.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            double size;
            switch (Orientation)
            {
                // width
                case System.Windows.Controls.Orientation.Horizontal:
                    size = RenderSize.Width;
                    break;
                // height
                default:
                    size = RenderSize.Height;
                    break;
            }

            _vicinityIndex = -1;
            var displayUnit = size / ViewPortSize;
            var viewPortStart = Value - ViewPortSize / 2;

            Range range;
            while (GetRangeInScope(out range, viewPortStart))
            {
                if (range == null)
                {
                    continue;
                }

                double start;
                double end;
                if (Orientation == Orientation.Horizontal)
                {
                    start = displayUnit * (range.StartValue - viewPortStart);
                    end = displayUnit * (range.EndValue - viewPortStart);

                    if (IsDirectionReversed)
                    {
                        start = (size - start);
                        end = (size - end);
                    }

                    var rectangle = new Rect(new Point(start, 0), new Point(end, RenderSize.Height));
                    drawingContext.DrawRectangle(range.Fill, null, rectangle);
                }
                else
                {
                    start = displayUnit * (range.StartValue - viewPortStart);
                    end = displayUnit * (range.EndValue - viewPortStart);
                    if (IsDirectionReversed == false)
                    {
                        start = (size - start);
                        end = (size - end);
                    }

                    var rectangle = new Rect(new Point(0, start), new Point(RenderSize.Width, end));
                    drawingContext.DrawRectangle(range.Fill, null, rectangle);
                }
            }
        }

        /// <summary>
        /// Coerces the ViewPortSize so that it is positive and not greater than Maximum.
        /// </summary>
        private static object CoerceViewPortSize(DependencyObject d, object ArgCount)
        {
            // keep 'ViewPortSize' positive and not greater than the maximum
            RollingRangeBar element = (RollingRangeBar)d;
            double coercedValue = (double)ArgCount;

            if (coercedValue <= 0)
            {
                coercedValue = 1;
            }
            else if (coercedValue > element.Maximum)
            {
                coercedValue = element.Maximum;
            }

            return coercedValue;
        }

        private bool GetRangeInScope(out Range correctRange, double viewPortStart)
        {
            correctRange = null;
            if (_vicinityIndex >= Ranges.Count - 1)
            {
                return false;
            }

            Range selectedRange = Ranges[++_vicinityIndex];

            if (!RangeInScope(selectedRange))
            {
                return true;
            }

            double viewPortEnd = viewPortStart + ViewPortSize;

            if (selectedRange.StartValue >= viewPortStart && selectedRange.EndValue <= viewPortEnd)
            {
                correctRange = selectedRange;
                return true;
            }
            else if (viewPortStart >= selectedRange.StartValue && viewPortEnd <= selectedRange.EndValue)
            {
                correctRange = new Range(viewPortStart, viewPortEnd, selectedRange.Fill);
                return true;
            }
            else if (selectedRange.StartValue <= viewPortStart && selectedRange.EndValue <= viewPortStart)
            {
                return true;
            }
            else if (selectedRange.StartValue >= viewPortEnd && selectedRange.EndValue >= viewPortEnd)
            {
                return true;
            }
            else if (selectedRange.StartValue < viewPortStart && selectedRange.EndValue <= viewPortEnd)
            {
                correctRange = new Range(viewPortStart, selectedRange.EndValue, selectedRange.Fill);
                return true;
            }
            else if (selectedRange.StartValue >= viewPortStart && selectedRange.EndValue > viewPortEnd)
            {
                correctRange = new Range(selectedRange.StartValue, viewPortEnd, selectedRange.Fill);
                return true;
            }

            return true;
        }
    }
}
