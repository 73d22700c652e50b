using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// A value that specifies the collapse state of the splitter.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum SplitterCollapseState
    {
        /// <summary>
        /// The top or left view is collapsed.
        /// </summary>
        TopLeft,

        /// <summary>
        /// The bottom or right view is collapsed.
        /// </summary>
        BottomRight,

        /// <summary>
        /// None of the two views is collapsed. The splitter is in its middle position.
        /// </summary>
        Middle,
    }
}
