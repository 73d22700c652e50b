using System;
using System.Reflection;
using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Indicates the shape of stencil frame.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum FrameKind
    {
        /// <summary>
        /// Arc from StartAngle=180 to EndAngle=360.
        /// </summary>
        Half,
        
        /// <summary>
        /// Arc from StartAngle=270 to EndAngle=360.
        /// </summary>
        Quarter,
        
        /// <summary>
        /// Arc from StartAngle=135 to EndAngle=405. This is the default value.
        /// </summary>
        ThreeQuarter,
        
        /// <summary>
        /// Arc from StartAngle=0 to EndAngle=360.
        /// </summary>
        Circle,
    }
}
