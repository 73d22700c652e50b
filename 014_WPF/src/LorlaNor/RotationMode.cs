using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// Specifies how to rotate the image.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public enum RotationMode
    {
        /// <summary>
        /// No rotation. This is the default value.
        /// </summary>
        None,

        /// <summary>
        /// Rotates about axes parallel to the radii. 
        /// </summary>
        Radial,
        
        /// <summary>
        /// Rotates about axes tangent to the circular frame.
        /// </summary>
        Circular,
    }
}
