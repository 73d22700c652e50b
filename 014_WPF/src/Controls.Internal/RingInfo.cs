using System;
using System.Windows;

namespace Controls.Internal
{
    /// <summary>
    /// The computed layout of one ring of a radial panel: its thickness and outer radius in both
    /// directions.
    /// </summary>
    internal sealed class RingInfo
    {
        internal int RingIndex { get; set; }

        /// <summary>Thickness of the ring along x.</summary>
        internal double Width { get; set; }

        /// <summary>Thickness of the ring along y.</summary>
        internal double Height { get; set; }

        internal double OuterRadiusWidth { get; set; }

        internal double OuterRadiusHeight { get; set; }

        internal Size OuterRadius
        {
            get { return new Size(Math.Max(0, OuterRadiusWidth), Math.Max(0, OuterRadiusHeight)); }
        }

        internal Size InnerRadius
        {
            get { return new Size(Math.Max(0, OuterRadiusWidth - Width), Math.Max(0, OuterRadiusHeight - Height)); }
        }
    }
}
