using System.Reflection;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// A value that specifies how to align the tick label to the tick.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public enum LabelPlacement
    {
        /// <summary>
        /// Label's bottom-right corner is at TickPoint + LabelOffset.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Label's top-left corner is at TickPoint + LabelOffset.
        /// This is the defalut value.
        /// </summary>
        BottomRight,

        /// <summary>The default placement (top or left).</summary>
        Default = TopLeft
    }
}
