using System.Reflection;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// The type of tickmark marker.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public enum TickmarkType
    {
        /// <summary>
        /// Tickmark marker is not displayed.
        /// </summary>
        None,

        /// <summary>
        /// Tickmark marker is an ellipse. This is the defalut value.
        /// </summary>
        Ellipse,

        /// <summary>
        /// Tickmark marker is a rectangle.
        /// </summary>
        Rectangle,

        /// <summary>
        /// Tickmark marker is a triangle.
        /// </summary>
        Triangle,

        /// <summary>
        /// Tickmark marker is a diamond.
        /// </summary>
        Diamond,
    }
}
