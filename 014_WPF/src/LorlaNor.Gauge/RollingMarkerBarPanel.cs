/*
 * Lays out markers along a rolling scale, showing only those whose value falls in a window of
 * ViewPortSize units centred on the scale's current Value. Measuring reports the width of the
 * widest child, while arranging filters the markers and turns each value into a pixel offset along
 * the scale's orientation. Each visible marker is centred on its offset and the rest collapse to
 * an empty rectangle. Without a RollingScale both passes defer to the base panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;

namespace LorlaNor.Gauge {
    sealed class RollingMarkerBarPanel : IndicatorsPanel {
        protected override Size MeasureOverride(Size availableSize) {
            RollingScale rs = this.GetScale<RollingScale>();
            if (rs == null) return base.MeasureOverride(availableSize);
            //Measure
            Size rtn = new Size();
            foreach (UIElement child in this.InternalChildren) {
                child.Measure(availableSize);
                // Horizontally the bar is as tall as its tallest marker.
                if (rs.Orientation == Orientation.Horizontal) {
                    if (child.DesiredSize.Height > rtn.Height) rtn.Height = child.DesiredSize.Height;
                } else {
                    rtn.Height = child.DesiredSize.Height;
                }
                if (child.DesiredSize.Width > rtn.Width) rtn.Width = child.DesiredSize.Width;
            }
            return rtn;
        }
        protected override Size ArrangeOverride(Size finalSize) {
            RollingScale rs = this.GetScale<RollingScale>();
            if (rs == null) return base.ArrangeOverride(finalSize);
            double total = rs.Orientation == Orientation.Horizontal ? finalSize.Width : finalSize.Height;
            //Filter
            double min = rs.Value - rs.ViewPortSize/2;
            double max = min + rs.ViewPortSize;
            List<UIElement> children = this.InternalChildren.Cast<Marker>().Where(m => m.Value >= min && m.Value <= max).Cast<UIElement>().ToList();
            //Size
            double scale = total/rs.ViewPortSize;
            double shapeSize = total/children.Count;
            //Left Arrange
            foreach (Marker child in this.InternalChildren) {
                if (!children.Contains(child)) {
                    // Markers outside the window get an empty rect, so they take no space.
                    child.Arrange(new Rect());
                    continue;
                }
                //Size
                Size size = new Size() {
                    Width = rs.Orientation == Orientation.Horizontal ? Math.Min(child.DesiredSize.Width, shapeSize) : finalSize.Width, 
                    Height = rs.Orientation == Orientation.Horizontal ? finalSize.Height : Math.Min(child.DesiredSize.Height, shapeSize)
                };
                //Position
                double value = (child.Value - min)*scale;
                Point p = this.GetIndicatorPosition(rs, rs.Orientation == Orientation.Horizontal ? size.Width : size.Height, total, value);
                child.Arrange(new Rect(p, size));
            }
            return finalSize;
        }
        private Point GetIndicatorPosition(RollingScale rs, double indicatorSize, double scaleWidth, double value) {
            if (rs.Orientation == Orientation.Horizontal) {
                // Centres the marker on its offset, and a reversed scale measures from the far
                // end.
                double x = rs.IsDirectionReversed ? scaleWidth - (value + indicatorSize / 2d) : value - indicatorSize / 2d;
                return new Point(x, 0d);
            }
            // Vertically the default runs bottom-up, so higher values sit nearer the top, while a
            // reversed scale runs top-down.
            double y = rs.IsDirectionReversed ? value - indicatorSize / 2d : scaleWidth - (value + indicatorSize / 2d);
            return new Point(0d, y);
        }
        internal override void OnIndicatorChangedInternal(Marker indicator) {
            // Rearranges only for markers this panel holds.
            if (this.InternalChildren.Contains(indicator)) this.InvalidateArrange();
        }
    }
}
