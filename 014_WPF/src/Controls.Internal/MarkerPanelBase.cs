using System.Windows.Controls;
using LorlaNor.Gauge;

namespace Controls.Internal
{
    /// <summary>
    /// Panel that lays out the markers of a scale; a marker whose value changed asks it to place
    /// that marker again.
    /// </summary>
    abstract class MarkerPanelBase : Panel
    {
        /// <summary>Called by a marker whose value or look changed.</summary>
        internal virtual void InvalidateMarker(Marker marker)
        {
            UpdateMarker(marker);
        }

        /// <summary>Places the marker again; by default the panel arranges anew.</summary>
        internal virtual void UpdateMarker(Marker marker)
        {
            InvalidateArrange();
        }
    }
}
