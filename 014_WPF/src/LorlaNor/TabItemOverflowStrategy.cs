using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// Defines values that specifies the strategy to deal with the tab items overflow.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum TabItemOverflowStrategy
    {
        /// <summary>
        /// Wrap the tabs.
        /// This is the default value.
        /// </summary>
        Wrap,

        /// <summary>
        /// Clip the tabs.
        /// </summary>
        Clip,

        /// <summary>
        /// Scroll the tabs.
        /// </summary>
        Scroll,

        /// <summary>
        /// Shrinks tabs to fit the available space.
        /// </summary>
        Shrink,
    }
}
