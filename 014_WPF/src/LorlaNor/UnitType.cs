using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// A value that indicates what kind of units is FixedSize.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum UnitType
    {
        /// <summary>
        /// The FixedSize is in pixels. This is the default value.
        /// </summary>
        Fixed,

        /// <summary>
        /// The FixedSize is fraction of available space.
        /// </summary>
        Percentage,
    
    }
}
