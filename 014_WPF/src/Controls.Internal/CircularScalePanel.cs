/*
 * Lays out the children of a circular gauge scale: markers sit on elliptical rings at the angle
 * matching their value, needles are pinned at the scale's origin, and other children fill the
 * panel. During arrange, UpdateMarkers rebuilds the markers dictionary with each marker's angle,
 * orbit size and arrange size. ArrangeMarker then uses those entries to give each marker a
 * rotate-then-translate transform, registered under "Translate" in the marker's own name scope.
 * UpdateMarker later reads the same entries and transforms to move a marker to a new value, either
 * at once or by animating along an arc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LorlaNor;
using LorlaNor.Gauge;

namespace Controls.Internal{
	/// <summary>
	/// Represents a circular panel in a Gauge.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
	class CircularScalePanel : MarkerPanelBase{

		/// <summary>
		/// Children are measured with unlimited space so their DesiredSize is their natural size,
		/// which ArrangeOverride and UpdateMarkers read; the panel itself reports a zero size.
		/// </summary>
		protected override Size MeasureOverride(Size constraint) {
			if (InternalChildren.Count == 0)
				return base.MeasureOverride(constraint);

			Size size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

			// Update Children
			foreach (UIElement item in InternalChildren)
				item.Measure(size);

			return new Size();
		}

		/// <summary>
		/// Arranges the content of a <see cref="T:System.Windows.Controls.Panel"/>.
		/// </summary>
		/// <returns>
		/// The actual size that is used after the <see cref="T:System.Windows.Controls.Panel"/> element arranges its content.
		/// </returns>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		protected override Size ArrangeOverride(Size finalSize) {

			if (InternalChildren.Count == 0)
				return base.ArrangeOverride(finalSize);

			// Markers are only laid out when this panel hosts the items of an ItemsControl whose
			// logical parent is a CircularScale; otherwise the base arrange is used.
			ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
			if (itemsControl == null)
				return base.ArrangeOverride(finalSize);

			CircularScale scale = itemsControl.Parent as CircularScale;
			if (scale == null)
				return base.ArrangeOverride(finalSize);

			Point center = scale.GetOriginPoint(finalSize);
			Rect rectangle = new Rect(finalSize);
			// Layouts must be computed before the loop below, because ArrangeMarker looks each
			// marker up in the dictionary that UpdateMarkers fills.
			IEnumerable<Marker> markers = InternalChildren.Cast<UIElement>().OfType<Marker>();
			//  Update Markers
			this.UpdateMarkers(markers, scale, center);

			foreach (UIElement item in InternalChildren) {
				// Treat needles specially
				if (item is Needle) {
					// The needle's left edge is placed at the origin with its vertical middle on
					// the origin's Y, so it extends rightward from the center.
					Point point = new Point(center.X, center.Y - item.DesiredSize.Height / 2);
					item.Arrange(new Rect(point, item.DesiredSize));
					continue;
				}
				Marker pointer = item as Marker;
				if (pointer != null) {
					this.ArrangeMarker(pointer, center);
					continue;
				}

				item.Arrange(rectangle);
			}
			return finalSize;
		}

		/// <summary>
		/// Arranges Markers to specific Radiuses.
		/// </summary>
		void ArrangeMarker(Marker marker, Point center) {
			MarkerLayout markerInfo = this.markers[marker];

			// A fresh name scope on each arrange lets "Translate" be registered again, since
			// registering a name already present in a NameScope throws; the storyboard in
			// UpdateMarker resolves that name through this scope.
			NameScope.SetNameScope(marker, new NameScope());

			// Arranging the marker centered on (0,0) makes the rotation below turn it about its
			// own center before the translation moves it onto the ellipse.
			Point translateOrigin = new Point(-markerInfo.ArrangeSize.Width * 0.5, -markerInfo.ArrangeSize.Height * 0.5);
			marker.Arrange(new Rect(translateOrigin, markerInfo.ArrangeSize));

			Point point = ArcGeometry.GetPointOnEllipse(markerInfo.Angle, markerInfo.OrbitSize, center);

			TranslateTransform translate = new TranslateTransform(){
				X = point.X,
				Y = point.Y,
			};
			marker.RegisterName("Translate", translate);

			// Rotation must come first: UpdateMarker expects the RotateTransform at index 0 and
			// the TranslateTransform at index 1.
			RotateTransform rotate = new RotateTransform(markerInfo.Angle);
			TransformGroup transformGroup = new TransformGroup();
			transformGroup.Children.Add(rotate);
			transformGroup.Children.Add(translate);
			marker.RenderTransform = transformGroup;
		}

		/// <summary>
		/// The dictionary is cleared first, so markers no longer in the panel leave no stale
		/// entries.
		/// </summary>
		void UpdateMarkers(IEnumerable<Marker> markers, CircularScale scale, Point center) {
			this.markers.Clear();

			Double startAngle, endAngle;
			ArcGeometry.NormalizeAngles(scale, out startAngle, out endAngle);

			// Degrees per value unit: angles 0 to 270 over a range of 0 to 100 give 2.7, so a
			// value of 50 maps to 135 degrees.
			Double step = (endAngle - startAngle) / (scale.Maximum - scale.Minimum);
			foreach (Marker marker in markers) {
				marker.CoerceValue(ValueIndicator.ValueProperty);

				Double angle = startAngle + (marker.Value - scale.Minimum) * step;
				Int32 ring = RadialPanel.GetRing(marker);

				RingInfo ringInfo = scale.GetRingGeometry(ring);
				Size outer = ringInfo.OuterRadius;
				Size inner = ringInfo.InnerRadius;

				Point innerPoint = ArcGeometry.GetPointOnEllipse(angle, inner, center);
				Point outerPoint = ArcGeometry.GetPointOnEllipse(angle, outer, center);
				// Distance between the ring's inner and outer edges along this angle, i.e. the
				// ring's thickness there; for circular radii of 80 and 100 it is 20.
				Double diagonal = Math.Sqrt(Math.Pow(innerPoint.X - outerPoint.X, 2) + Math.Pow(innerPoint.Y - outerPoint.Y, 2));
				Size diagonalSize = new Size(diagonal, diagonal);
				marker.Measure(diagonalSize);

				RingAlignment ringAlignment = RadialPanel.GetRingAlignment(marker);

				Size originalSize = new Size();
				Size arrangedSize = new Size();
				Double horizontalHalf = marker.DesiredSize.Width * 0.5;
				Double verticalHalf = marker.DesiredSize.Height * 0.5;
				// The orbit size is the ellipse the marker's center travels on: Inward keeps its
				// inner edge on the inner ring, Outward keeps its outer edge on the outer ring,
				// and Stretch and Center put its center midway through the ring, Stretch also
				// sizing it to the ring thickness. With radii 80 and 100 a Center marker orbits at
				// 90.
				switch (ringAlignment) {
					case RingAlignment.Inward:
						arrangedSize = marker.DesiredSize;
						originalSize = new Size(inner.Width + horizontalHalf, inner.Height + verticalHalf);
						break;
					case RingAlignment.Outward:
						arrangedSize = marker.DesiredSize;
						originalSize = new Size(outer.Width - horizontalHalf, outer.Height - verticalHalf);
						break;
					case RingAlignment.Stretch:
						arrangedSize = diagonalSize;
						originalSize = new Size(inner.Width + diagonal * 0.5, inner.Height + diagonal * 0.5);
						break;
					case RingAlignment.Center:
						arrangedSize = marker.DesiredSize;
						originalSize = new Size(inner.Width + diagonal * 0.5, inner.Height + diagonal * 0.5);
						break;
				}

				this.markers.Add(marker, new MarkerLayout() {
					ArrangeSize = arrangedSize,
					Angle = angle,
					OrbitSize = originalSize,
				});
			}
		}

		/// <summary>
		/// Per-marker layout from the last arrange pass, shared between ArrangeOverride and
		/// UpdateMarker.
		/// </summary>
		Dictionary<Marker, MarkerLayout> markers = new Dictionary<Marker, MarkerLayout>();

		class MarkerLayout {
			public Size ArrangeSize { get; set; }
			public Double Angle { get; set; }
			public Size OrbitSize { get; set; }
		}

		/// <summary>
		/// Updates the position of a Marker, animating it when animation is enabled.
		/// </summary>
		internal override void UpdateMarker(Marker marker) {
			AngleAnimationState data = new AngleAnimationState();
			//  Preconditions
			CircularScale scale = LayoutExtensions.FindAncestor<CircularScale>(this);
			// Nothing can move until an arrange pass has filled the dictionary and set up the
			// marker's transforms.
			if (scale == null || this.markers.Count == 0)
				return;

			MarkerLayout markerInfo;
			if (!this.markers.TryGetValue(marker, out markerInfo))
				return;

			Double startAngle, endAngle;
			ArcGeometry.NormalizeAngles(scale, out startAngle, out endAngle);
			Double step = (endAngle - startAngle) / (scale.Maximum - scale.Minimum);
			Double angle = startAngle + (marker.Value - scale.Minimum) * step;

			// Clamp the angle to the range of the scale
			if (!scale.IsDirectionReversed) { // Clockwise
				if (!(angle >= startAngle && angle <= endAngle))
					angle = angle > endAngle ? endAngle : startAngle;
			}
			if (scale.IsDirectionReversed) { // Counter-clockwise
				if (!(angle <= startAngle && angle >= endAngle))
					angle = angle >= startAngle ? startAngle : endAngle;
			}

			data.FromAngle = markerInfo.Angle;
			data.ToAngle = angle;

			TransformGroup group = marker.RenderTransform as TransformGroup;
			if (group == null)
				return;

			data.Rotation = group.Children[0] as RotateTransform;
			TranslateTransform translate = group.Children[1] as TranslateTransform;

			if (translate == null || data.Rotation == null)
				return;

			Point center = scale.GetOriginPoint(this.RenderSize);
			//  Hardcode the value if it is not animated
			if (!marker.EnableAnimation) {
				Point point = ArcGeometry.GetPointOnEllipse(angle, markerInfo.OrbitSize, center);
				data.Rotation.Angle = angle;
				translate.X = point.X;
				translate.Y = point.Y;
				return;
			}
			Point from = ArcGeometry.GetPointOnEllipse(data.FromAngle, markerInfo.OrbitSize, center);
			Point to = ArcGeometry.GetPointOnEllipse(data.ToAngle, markerInfo.OrbitSize, center);
			// Decreasing angles run counterclockwise; a change of 180 degrees or more needs the
			// large-arc flag so the arc takes the long way round.
			SweepDirection sweepDirection = data.FromAngle > data.ToAngle ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

			PathGeometry pathGeometry = CreateArcCustomSweepPath(from, to, markerInfo.OrbitSize, Math.Abs(data.ToAngle - data.FromAngle) >= 180, sweepDirection);

			// Stored so the next animated update starts from this angle.
			markerInfo.Angle = angle;
			DoubleAnimationUsingPath animationX = new DoubleAnimationUsingPath() {
				PathGeometry = pathGeometry,
				Duration = marker.Duration,
				Source = PathAnimationSource.X
			};
			// The name resolves through the marker's name scope set in ArrangeMarker, because the
			// storyboard is begun on the marker.
			Storyboard.SetTargetName(animationX, "Translate");

			Storyboard.SetTargetProperty(animationX, new PropertyPath(TranslateTransform.XProperty));
			DoubleAnimationUsingPath animationY = new DoubleAnimationUsingPath() {
				PathGeometry = pathGeometry,
				Duration = marker.Duration,
				Source = PathAnimationSource.Y
			};
			Storyboard.SetTargetName(animationY, "Translate");
			Storyboard.SetTargetProperty(animationY, new PropertyPath(TranslateTransform.YProperty));

			Storyboard anim = new Storyboard();
			// The path animations move only the translation; the rotation is stepped from this
			// callback as the storyboard's time changes.
			anim.CurrentTimeInvalidated += data.OnProgressChanged;

			anim.Children.Add(animationX);
			anim.Children.Add(animationY);
			anim.Begin(marker);
		}

		/// <summary>
		/// Creates an arc path between two points.
		/// </summary>
		private PathGeometry CreateArcCustomSweepPath(Point from, Point to, Size repaceSize, Boolean isLargeArc, SweepDirection sweepDirection) {
			// Both path animations share this geometry, which is frozen once built.
			PathGeometry geometry = new PathGeometry();
			PathFigure figure = new PathFigure() {
				StartPoint = from,
			};
			ArcSegment arc = new ArcSegment(to, repaceSize, 0, isLargeArc, sweepDirection, true);
			figure.Segments.Add(arc);
			geometry.Figures.Add(figure);
			geometry.Freeze();

			return geometry;
		}

		sealed class AngleAnimationState {
			public Double ToAngle;

			public Double FromAngle;

			public RotateTransform Rotation;

			internal void OnProgressChanged(object sender, EventArgs e) {
				Double progress = ((ClockGroup)sender).CurrentProgress.Value;
				// Linear interpolation: from 30 to 120 degrees at progress 0.5 gives 75.
				Double delta = (ToAngle - FromAngle) * progress;
				Rotation.Angle = FromAngle + delta;
			}
		}
	}
}
