using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// Specifies how to align a gradient ring marker to the inner arc.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public enum RingAlignment
    {
        /// <summary>
        /// The starting angle aligns to the start angle of the arc, and the marker extends towards the inner arc.
        /// If this is the last marker, its ending angle aligns to the end angle of the arc.
        /// This is the default value.
        /// </summary>
        Inward,

        /// <summary>
        /// The starting angle aligns to the start angle of the arc, and the marker extends towards the outer arc.
        /// If this is the last marker, its ending angle aligns to the end angle of the arc.
        /// </summary>
        Outward,

        /// <summary>
        /// The bisecting angle of the starting and ending angles aligns to the bisecting angle of the arc.
        /// </summary>
        Center,

        /// <summary>
        /// The starting angle aligns to the start angle of the arc;
        /// the ending angle aligns to the end angle of the arc.
        /// </summary>
        Stretch,
    }
}
