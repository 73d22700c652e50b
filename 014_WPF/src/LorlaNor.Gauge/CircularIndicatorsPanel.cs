/*
 * Positions the children of a gauge's circular scale: needles are anchored at a point obtained
 * from the owning CircularScale, markers are placed and turned by angle, and any other child fills
 * the panel. Placement data for each marker is read from the markerInfos dictionary. ArrangeMarker
 * gives each marker a rotate-then-translate transform with a named translate part. G later reuses
 * that transform to move the marker to the angle for its current Value, either at once or by
 * animating it along an arc.
 */
#pragma warning disable
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LorlaNor.Gauge {
    /// <summary>
    /// Arranges needles and markers based on the angle.
    /// </summary>
    sealed partial class CircularIndicatorsPanel : IndicatorsPanel {
        protected override Size MeasureOverride(Size availableSize) {
            if (InternalChildren.Count == 0) {
                return base.MeasureOverride(availableSize);
            }
            // Children are measured with unbounded space so DesiredSize reflects their natural
            // size, which ArrangeOverride uses for needles.
            Size size = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement unit in InternalChildren) {
                unit.Measure(size);
            }
            return new Size();
        }
        protected override Size ArrangeOverride(Size finalSize) {
            if (InternalChildren.Count == 0) {
                return base.ArrangeOverride(finalSize);
            }
            ItemsControl itemsOwner = ItemsControl.GetItemsOwner(this);
            if (itemsOwner == null) {
                return base.ArrangeOverride(finalSize);
            }
            CircularScale circularScale = itemsOwner.Parent as CircularScale;
            if (circularScale == null) {
                return base.ArrangeOverride(finalSize);
            }
            // The layout falls back to the base panel unless the items owner's parent is a
            // CircularScale.
            Point focusPoint = circularScale.X(finalSize);
            Rect finalRect = new Rect(finalSize);
            // All markers are handed to k before the arrange loop runs.
            IEnumerable<Marker> enumerable = InternalChildren.Cast<UIElement>().OfType<Marker>();
            k((IEnumerable<Marker>)enumerable, circularScale, focusPoint);
            foreach (UIElement unit in InternalChildren) {
                if (unit is Needle) {
                    // A needle's left edge sits on focusPoint and it is centred on it vertically,
                    // so a rotation about its left-middle turns it around that point.
                    Point needleLocation = new Point(focusPoint.X, focusPoint.Y - unit.DesiredSize.Height / 2);
                    unit.Arrange(new Rect(needleLocation, unit.DesiredSize));
                    continue;
                }
                Marker marker = unit as Marker;
                if (marker != null) {
                    ArrangeMarker(marker, focusPoint);
                    continue;
                }
                // Children that are neither needles nor markers get the whole panel rect.
                unit.Arrange(finalRect);
                continue;
            }
            return finalSize;
        }
        void ArrangeMarker(Marker marker, Point focusPoint) {
            // The marker must already have an entry in markerInfos, because the dictionary indexer
            // throws when the key is absent.
            MarkerInfo markerInfo = markerInfos[marker];
            // A fresh name scope on every arrange lets "transformCurrent" be registered again
            // without a duplicate-name error. It also lets Storyboard.Begin(marker) in G resolve
            // that name inside the marker.
            NameScope.SetNameScope(marker, new NameScope());
            Size size = markerInfo.MarkerSize;
            double left = -size.Width * 0.5;
            size = markerInfo.MarkerSize;
            // The marker is arranged centred on (0,0), so the RotateTransform spins it about its
            // own centre before the TranslateTransform moves it out to its spot.
            Point topLeft = new Point(left, -size.Height * 0.5);
            marker.Arrange(new Rect(topLeft, (Size)markerInfo.MarkerSize));
            // Calculate the rotation
            Point rotationOrigin = LorlaNor.Internal.R.Wa.o(markerInfo.Angle, (markerInfo.ArcSize), focusPoint);
            TranslateTransform transformCurrent = new TranslateTransform(){X = rotationOrigin.X, Y = rotationOrigin.Y};
            marker.RegisterName("transformCurrent", transformCurrent);
            RotateTransform rotateTransform = new RotateTransform(markerInfo.Angle);
            TransformGroup transformGroup = new TransformGroup();
            // G relies on this order: it reads Children[0] as the rotation and Children[1] as the
            // translation.
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(transformCurrent);
            marker.RenderTransform = transformGroup;
        }
        internal override void G(Marker marker) {
            CircularScale circularScale = LorlaNor.Internal.R.Tg.j<CircularScale>(this);
            if (circularScale == null) {
                return;
            }
            // G does nothing unless ArrangeMarker has already run for this marker and set up its
            // TransformGroup.
            if (markerInfos.Count == 0) {
                return;
            }
            MarkerInfo markerInfo;
            if (!markerInfos.TryGetValue(marker, out markerInfo)) {
                return;
            }
            // Convert the value to angle.
            double startAngle, endAngle;
            LorlaNor.Internal.R.Wa.A(circularScale, out startAngle, out endAngle);
            // The angle is mapped linearly. For example, start 0, end 270, Minimum 0 and Maximum
            // 100 give 2.7 degrees per unit, so a Value of 50 lands at 135.
            double anglePerUnit = (endAngle - startAngle) / (circularScale.Maximum - circularScale.Minimum);
            double angle = startAngle + (marker.Value - circularScale.Minimum) * anglePerUnit;
            // Adjust the destination angle.
            if (circularScale.IsDirectionReversed) {
                if (angle > startAngle) {
                    angle = startAngle;
                } else if (angle < endAngle) {
                    angle = endAngle;
                }
            } else {
                if (angle < startAngle || angle > endAngle) {
                    angle = angle > endAngle ? endAngle : startAngle;
                }
            }
            double fromAngle = markerInfo.Angle;
            double toAngle = angle;
            TransformGroup transformGroup = marker.RenderTransform as TransformGroup;
            if (transformGroup == null) {
                return;
            }
            RotateTransform rotateTransform = transformGroup.Children[0] as RotateTransform;
            TranslateTransform translate = transformGroup.Children[1] as TranslateTransform;
            if (translate == null) {
                return;
            }
            if (rotateTransform == null) {
                return;
            }
            Point srcOrigin, destOrigin;
            Point focusPoint = circularScale.X(RenderSize);
            if (marker.EnableAnimation) {
                srcOrigin = LorlaNor.Internal.R.Wa.o(fromAngle, markerInfo.ArcSize, focusPoint);
                destOrigin = LorlaNor.Internal.R.Wa.o(toAngle, markerInfo.ArcSize, focusPoint);
                // The arc sweeps clockwise when the angle grows, and it uses the large-arc flag
                // when the turn is 180 degrees or more.
                SweepDirection rotationDir = fromAngle > toAngle ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                PathGeometry pg = CreateArcPath(srcOrigin, destOrigin, markerInfo.ArcSize,
                    System.Math.Abs(toAngle - fromAngle) >= 180,
                    rotationDir);
                // The stored angle becomes the target right away, so a later call starts from this
                // target even if the animation is still running.
                markerInfo.Angle = angle;
                DoubleAnimationUsingPath animationTranslateX = new DoubleAnimationUsingPath(){PathGeometry = pg, Duration = marker.Duration, Source = PathAnimationSource.X};
                Storyboard.SetTargetName(animationTranslateX, "transformCurrent");
                Storyboard.SetTargetProperty(animationTranslateX, new PropertyPath(TranslateTransform.XProperty));
                DoubleAnimationUsingPath animationTranslateY = new DoubleAnimationUsingPath(){PathGeometry = pg, Duration = marker.Duration, Source = PathAnimationSource.Y};
                Storyboard.SetTargetName(animationTranslateY, "transformCurrent");
                Storyboard.SetTargetProperty(animationTranslateY, new PropertyPath(TranslateTransform.YProperty));
                var storyboard = new Storyboard();
                // The translation follows the arc path, while the rotation is interpolated
                // linearly from the storyboard clock's progress, keeping the marker's turn in step
                // with its travel.
                storyboard.CurrentTimeInvalidated +=(s, a) => {
                    var progress = ((ClockGroup)s).CurrentProgress;
                    var fraction = (progress).Value;
                    var delta = (toAngle - fromAngle) * fraction;
                    rotateTransform.Angle = fromAngle + delta;
                };
                storyboard.Children.Add(animationTranslateX);
                storyboard.Children.Add(animationTranslateY);
                storyboard.Begin(marker);
            } else {
                // Without animation, both the rotation and the position jump straight to the
                // target. markerInfo.Angle is left unchanged on this path.
                destOrigin = LorlaNor.Internal.R.Wa.o(angle, (markerInfo.ArcSize), focusPoint);
                // do the rotation
                rotateTransform.Angle = angle;
                translate.X = destOrigin.X;
                translate.Y = destOrigin.Y;
            }
        }
        private PathGeometry CreateArcPath(Point from, Point to, Size markerSize,
            bool isLargeArc, SweepDirection sweepDirection) {
            // The path is a single arc whose radii are the marker's ArcSize, with no ellipse
            // rotation and a stroked segment. It is frozen so the two path animations can share it
            // as an immutable geometry.
            PathGeometry animationPath = new PathGeometry();
            var pathFigure = new PathFigure(){StartPoint = from};
            ArcSegment arcSegment1 = new ArcSegment(to, markerSize, 0, isLargeArc,
                sweepDirection, true);
            pathFigure.Segments.Add(arcSegment1);
            animationPath.Figures.Add(pathFigure);
            animationPath.Freeze();
            return animationPath;
        }
        /// <summary>
        /// MarkerInfo holds per-marker layout state. MarkerSize is the arranged size, Angle is the
        /// last angle set, and ArcSize is passed both to Wa.o and as the arc radii.
        /// </summary>
        sealed class MarkerInfo {
            public Size MarkerSize { get; set; }
            /// <summary>
            /// The angle of the marker.
            /// </summary>
            public double Angle { get; set; }
            public Size ArcSize { get; set; }
        }
        /// <summary>
        /// The dictionary is keyed by Marker instance, and ArrangeMarker and G both read it.
        /// </summary>
        readonly Dictionary<Marker, MarkerInfo> markerInfos = new Dictionary<Marker, MarkerInfo>();
    }
}
