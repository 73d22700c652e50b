using System.Reflection;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// A value that specifies what kinds of ticks are displayed.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public enum TicksDisplay
    {
        /// <summary>
        /// Only major ticks are displayed.
        /// This is the default value.
        /// </summary>
        Major,

        /// <summary>
        /// Both major and minor ticks are displayed.
        /// </summary>
        Minor,

        /// <summary>No ticks are shown.</summary>
        None,
    }
}
