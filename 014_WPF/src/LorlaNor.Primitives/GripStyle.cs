using System.Reflection;

namespace LorlaNor.Primitives
{
    /// <summary>
    /// Grip style.
    /// </summary>
    [Obfuscation(Feature = "rename", ApplyToMembers = true)]
    public enum GripStyle
    {
        /// <summary>
        /// No Grip.
        /// </summary>
        Blank,

        /// <summary>
        /// Multiple vertical 3D lines.
        /// </summary>
        Vertical3DLines,

        /// <summary>
        /// Multiple horizontal 3D lines.
        /// </summary>
        Horizontal3DLines,
    }
}
