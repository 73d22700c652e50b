/*
 * Places gauge indicators along a straight horizontal or vertical scale: each one is arranged
 * centered on the scale's starting edge, and a TranslateTransform shifts it by the distance
 * matching its value, while progress indicators fill the panel. UpdateMarker later moves a marker
 * by setting or animating that same transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LorlaNor.Gauge;

namespace Controls.Internal{
	[System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
	class LinearScalePanel : MarkerPanelBase{
		/// <summary>
		/// The panel asks for no length along the scale and the full cross size of the constraint.
		/// </summary>
		protected override Size MeasureOverride(Size constraint) {
			LinearScale scale = VisualTreeFinder.FindAncestor<LinearScale>(this);
			if (InternalChildren.Count == 0 || scale == null)
				return base.MeasureOverride(constraint);

			foreach (UIElement child in InternalChildren)
				child.Measure(constraint);

			if (scale.Orientation == Orientation.Horizontal)
				return new Size(0, constraint.Height);
			else
				return new Size(constraint.Width, 0);
		}

		protected override Size ArrangeOverride(Size finalSize) {
			LinearScale scale = VisualTreeFinder.FindAncestor<LinearScale>(this);
			if (InternalChildren.Count == 0 || scale == null)
				return base.ArrangeOverride(finalSize);

			// Every child must be a ValueIndicator, as Cast throws otherwise.
			List<ValueIndicator> items = InternalChildren.Cast<ValueIndicator>().ToList();
			Double lengthInValue = scale.Maximum - scale.Minimum;
			// Pixels per value unit: a width of 200 over 0 to 100 gives 2, so a value of 25 shifts
			// an item by 50.
			Double lengthScale = scale.Orientation == Orientation.Horizontal ? finalSize.Width / lengthInValue : finalSize.Height / lengthInValue;
			foreach (ValueIndicator item in items) {
				if (item is ProgressIndicator) {
					item.Arrange(new Rect(finalSize));
					continue;
				}
				Double value = (item.Value - scale.Minimum) * lengthScale;
				Double lengthHalf = scale.Orientation == Orientation.Horizontal
					? item.DesiredSize.Width * 0.5
					: item.DesiredSize.Height * 0.5;

				Point location;
				TranslateTransform transform = new TranslateTransform();

				// Horizontal scales run left to right, or right to left when reversed; vertical
				// ones run bottom to top, or top to bottom when reversed, which sets the
				// translation's sign.
				if (scale.Orientation == Orientation.Horizontal) {
					location = scale.IsDirectionReversed ? new Point(finalSize.Width - lengthHalf, 0) : new Point(-lengthHalf, 0);
					transform.X = scale.IsDirectionReversed ? -value : value;
				} else {
					location = scale.IsDirectionReversed ? new Point(0, -lengthHalf) : new Point(0, finalSize.Height - lengthHalf);
					transform.Y = scale.IsDirectionReversed ? value : -value;
				}

				item.RenderTransform = transform;

				Size renderSize = scale.Orientation == Orientation.Horizontal
					? new Size(item.DesiredSize.Width, finalSize.Height)
					: new Size(finalSize.Width, item.DesiredSize.Height);

				item.Arrange(new Rect(location, renderSize));
			}

			return finalSize;
		}

		/// <summary>
		/// Updates the position of the Marker, animating it when animation is enabled.
		/// </summary>
		internal override void UpdateMarker(Marker marker) {
			LinearScale scale = VisualTreeFinder.FindAncestor<LinearScale>(this);
			if (marker == null || scale == null)
				return;
			// Works only on markers already given a TranslateTransform by ArrangeOverride.
			TranslateTransform translate = marker.RenderTransform as TranslateTransform;
			if (translate == null)
				return;

			// Uses the panel's last rendered size, so positions match the last arrange.
			Double lengthDesired = scale.Orientation == Orientation.Horizontal ? this.RenderSize.Width : this.RenderSize.Height;
			Double scaleLength = lengthDesired / (scale.Maximum - scale.Minimum);
			Double value = (marker.Value - scale.Minimum) * scaleLength;
			if (!marker.EnableAnimation) {
				if (scale.Orientation == Orientation.Horizontal)
					translate.X = scale.IsDirectionReversed ? -value : value;
				else
					translate.Y = scale.IsDirectionReversed ? value : -value;
				return;
			}

			// Same sign rules as ArrangeOverride: negate for reversed horizontal and for
			// non-reversed vertical scales.
			if (scale.Orientation == Orientation.Horizontal && scale.IsDirectionReversed == true)
				value = -value;
			if (scale.Orientation == Orientation.Vertical && scale.IsDirectionReversed == false)
				value = -value;

			DoubleAnimation animation = new DoubleAnimation() {
				Duration = marker.Duration,
				To = value,
			};
			// SnapshotAndReplace starts the new animation from the current animated value, so a
			// move that interrupts another continues smoothly.
			translate.BeginAnimation(
				scale.Orientation == Orientation.Horizontal ? TranslateTransform.XProperty : TranslateTransform.YProperty,
				animation,
				HandoffBehavior.SnapshotAndReplace);
		}
	}
}
