/*
 * Lays out the markers of a rolling scale as a sliding window. Only markers whose Value falls
 * within ViewPortSize, centred on the owner's Value, are placed, spaced along the scale in
 * proportion to their value. All other markers get an empty rectangle. Both layout passes look up
 * the nearest RollingScale ancestor each time and fall back to the base panel behaviour when there
 * is none. Measuring reports only the largest size across the scale, while arranging sizes each
 * visible marker and turns its value into a pixel offset through GetArrangedPoint.
 * InvalidateMarker lets a child marker ask for a new arrange pass.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using LorlaNor.Gauge;

namespace Controls.Internal
{
    /// <summary>
    /// Represents a custom panel that arranges label and tickmark within a <see cref="RollingScale"/>.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    internal class RollingPanel : MarkerPanelBase
    {
        /// <inheritdoc/>
        protected override Size MeasureOverride( Size availableSize )
        {
            var owner = VisualTreeFinder.FindAncestor<RollingScale>( this );
            if ( owner == null )
            {
                return base.MeasureOverride( availableSize );
            }

            // Only the dimension across the scale grows here; the length along the scale stays 0,
            // so the panel asks for no length of its own in that direction.
            var maxSize = new Size();
            foreach ( UIElement elem in InternalChildren )
            {
                elem.Measure( availableSize );
                if ( owner.Orientation == Orientation.Horizontal )
                {
                    if ( elem.DesiredSize.Height > maxSize.Height )
                    {
                        maxSize.Height = elem.DesiredSize.Height;
                    }
                }
                else
                {
                    if ( elem.DesiredSize.Width > maxSize.Width )
                    {
                        maxSize.Width = elem.DesiredSize.Width;
                    }
                }
            }


            return maxSize;
        }

        /// <inheritdoc/>
        protected override Size ArrangeOverride( Size finalSize )
        {
            var owner = VisualTreeFinder.FindAncestor<RollingScale>( this );
            if ( owner == null )
            {
                return base.ArrangeOverride( finalSize );
            }

            // Length of the scale in pixels: the width when horizontal, the height when vertical.
            double finalSizeCoerce = owner.Orientation == Orientation.Horizontal ? finalSize.Width : finalSize.Height;
            // The window is centred on Value, and both ends are included; Value 50 with
            // ViewPortSize 20 gives 40 to 60.
            var minValue = owner.Value - owner.ViewPortSize / 2;
            var maxValue = minValue + owner.ViewPortSize;
            // Every child must be a Marker, or the cast throws.
            var matchedElems = InternalChildren.Cast<Marker>()
                .Where( x => x.Value >= minValue && x.Value <= maxValue )
                .Cast<UIElement>()
                .ToList();

            // Pixels per value unit, so 200 px over a viewport of 20 gives 10. singleTickSize
            // splits the length evenly among the visible markers (5 markers give 40 px) and caps
            // each marker's length. With no visible markers it is infinite but never used.
            var viewportTickSize = finalSizeCoerce / owner.ViewPortSize;
            var singleTickSize = finalSizeCoerce / matchedElems.Count;

            foreach ( Marker elem in InternalChildren )
            {
                if ( !matchedElems.Contains( elem ) )
                {
                    // Markers outside the window are arranged into an empty rect, so they take no
                    // space.
                    elem.Arrange( new Rect() );
                    continue;
                }

                var measureSize = new Size();                
                if ( owner.Orientation == Orientation.Horizontal )
                {
                    measureSize.Width = elem.DesiredSize.Width < singleTickSize ? elem.DesiredSize.Width : singleTickSize;
                    measureSize.Height = finalSize.Height;
                }
                else
                {
                    measureSize.Width = finalSize.Width;
                    measureSize.Height = elem.DesiredSize.Height < singleTickSize ? elem.DesiredSize.Height : singleTickSize;
                }
                // A marker at 45 in the 40 to 60 window with 10 px per unit lands 50 px from the
                // start.
                var tickPosition = ( elem.Value - minValue ) * viewportTickSize;
                elem.Arrange( new Rect( GetArrangedPoint( owner, owner.Orientation == Orientation.Horizontal ? measureSize.Width : measureSize.Height, finalSizeCoerce, tickPosition ), measureSize ) );
            }


            return finalSize;
        }

        /// <summary>
        ///  Calculate the arranged point for <see cref="RollingScale"/> child.
        /// </summary>
        /// <param name="scaleSize">scale's real size.</param>
        /// <param name="tickPosition">value of tick mark's offset from the min value.</param>
        private Point GetArrangedPoint( RollingScale owner, double elemSize, double scaleSize, double tickPosition )
        {
            if ( owner.Orientation == Orientation.Horizontal )
            {
                // Centres the element on its tick: a 30 px marker at 50 px starts at 35, or at 200
                // - 65 = 135 when the direction is reversed.
                return new Point( owner.IsDirectionReversed ? scaleSize - ( tickPosition + elemSize / 2 ) : tickPosition - ( elemSize / 2 ), 0 );
            }
            else
            {
                // Vertically the default measures from the bottom edge, so higher values sit
                // higher up; reversing measures from the top.
                var y = owner.IsDirectionReversed ? tickPosition - ( elemSize / 2 ) : scaleSize - ( tickPosition + elemSize / 2 );
                return new Point( 0, y );
            }
        }

        internal override void InvalidateMarker( Marker element )
        {
            // Markers that are not children of this panel are ignored, and only arrange is
            // invalidated, so a value change moves a marker without a new measure pass.
            if ( !InternalChildren.Contains( element ) )
            {
                return;
            }
            InvalidateArrange();
        }
    }
}
