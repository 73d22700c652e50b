/*
 * Places value indicators along the LinearScale returned by des, turning each value into a pixel
 * offset in a TranslateTransform. Measure sizes the children and reports a size only across the
 * scale. Arrange anchors each non-progress child at the scale's start edge, then shifts it by that
 * offset. G later moves a marker's existing transform to its current value, either animated or at
 * once.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LorlaNor.Gauge
{
    internal sealed class LinearMarkerBarPanel:IndicatorsPanel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
			if(InternalChildren.Count == 0)
			{
			    return base.MeasureOverride(availableSize);
			}

			LinearScale linearScaleBase = this.des<LinearScale>();;

			if(linearScaleBase == null)
			{
				return base.MeasureOverride(availableSize);
			}

			foreach(UIElement child in InternalChildren)
			{
				child.Measure(availableSize);
			}             

			// The panel claims no length along the scale axis, only the full cross extent.
			if(linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal)
			{
				return new Size(0,availableSize.Height);
			}
			else
			{
				return new Size(availableSize.Width,0);
			}
        }


		protected override Size ArrangeOverride(Size arrangeSize)
        {
            LinearScale linearScaleBase;
            if (InternalChildren.Count == 0)
            {
                return base.ArrangeOverride(arrangeSize);
            }

            linearScaleBase = this.des<LinearScale>();;
            if (linearScaleBase == null)
            {
                return base.ArrangeOverride(arrangeSize);
            }

            // Every child must be a ValueIndicator, or Cast throws while the loop enumerates.
            var items = from x in InternalChildren.Cast<ValueIndicator>()
                        select x;
            double totalRange = linearScaleBase.Maximum - linearScaleBase.Minimum;
            // Pixels per scale unit. For example, width 200 with Minimum 0 and Maximum 100 gives
            // 2, so Value 25 becomes a length of 50.
            double TicksPerUnit = linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal ? arrangeSize.Width / totalRange : arrangeSize.Height / totalRange;
            foreach (var child in items)
            {
                if (child is ProgressIndicator)
                {                    
                    // Progress indicators fill the whole panel and get no translation.
                    child.Arrange(new Rect(arrangeSize));
                    continue;
                }

                double length = (child.Value - linearScaleBase.Minimum) * TicksPerUnit;
                Size v;
                // Half the child's size along the axis, so the child's center, not its edge, lands
                // on the value.
                double delta = linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal ? child.DesiredSize.Width * 0.5 : child.DesiredSize.Height * 0.5;

                TranslateTransform translation = new TranslateTransform();
                if (linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    translation.X = linearScaleBase.IsDirectionReversed ? -length : length;
                    // A 10-wide child is arranged at -5. Translated by 50, its center sits at 50.
                    // When reversed, the anchor is the right edge and the shift runs leftward.
                    Point location = linearScaleBase.IsDirectionReversed ? new Point(arrangeSize.Width - delta, (double)0) : new Point(-delta, (double)0);
                    v = new Size(child.DesiredSize.Width, arrangeSize.Height);
                    child.Arrange(new Rect(location, v));
                }
                else
                {
                    // Vertical scales grow upward from the bottom edge, so the shift is negative.
                    // When reversed, they grow downward from the top.
                    translation.Y = linearScaleBase.IsDirectionReversed ? length : -length;
                    Point point2 = linearScaleBase.IsDirectionReversed ? new Point(0.0, -delta) : new Point(0.0, arrangeSize.Height - delta);
                    v = new Size(arrangeSize.Width, child.DesiredSize.Height);
                    child.Arrange(new Rect(point2, v));
                }
                // A fresh transform is assigned on every arrange, replacing any earlier one; G
                // retargets this object.
                child.RenderTransform = translation;
            }

            return arrangeSize;
        }

        internal override void G(Marker marker)
        {
            LinearScale linearScaleBase = this.des<LinearScale>();
            if (marker == null || linearScaleBase == null)
            {
                return;
            }

            // Only a marker that already carries a TranslateTransform from arrange can be moved.
            TranslateTransform transform = marker.RenderTransform as TranslateTransform;
            if (transform == null)
            {
                return;
            }

			Size renderSize;
            double totalSize;
            if (linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                // Uses the size from the last layout pass, so results match arrange only once
                // layout has run.
                renderSize = this.RenderSize;
                totalSize = renderSize.Width;
            }
            else
            {
                renderSize = this.RenderSize;
                totalSize = renderSize.Height;
            }

            double totalRange = linearScaleBase.Maximum - linearScaleBase.Minimum;
            double ticksPerUnit = totalSize / totalRange;
            double toValue = (marker.Value - linearScaleBase.Minimum) * ticksPerUnit;
         if (marker.EnableAnimation)
            {
                // The target uses the same sign rules as arrange. With no From, the animation
                // starts from the current position.
                DoubleAnimation animation = new DoubleAnimation() { Duration=marker.Duration, To=new double?(linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal ? (linearScaleBase.IsDirectionReversed ? -toValue : toValue) : (linearScaleBase.IsDirectionReversed ? toValue : -toValue))};
                // SnapshotAndReplace stops any running animation on the property and continues
                // from its current value.
                transform.BeginAnimation(linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal ? TranslateTransform.XProperty : TranslateTransform.YProperty, animation, HandoffBehavior.SnapshotAndReplace);
            }
            else
            {

                if (linearScaleBase.Orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    transform.X = linearScaleBase.IsDirectionReversed ? -toValue : toValue;
                }
                else
                {
                    transform.Y = linearScaleBase.IsDirectionReversed ? toValue : -toValue;
                }
            }
        }
    }
}
