using System.Reflection;

namespace LorlaNor {
    /// <summary>
    /// A value that specifies the operation mode of the splitter control.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum SplitterMode
    {
        /// <summary>
        /// Basic mode. This is the default value.
        /// </summary>
        Basic,

        /// <summary>
        /// Advanced mode.
        /// </summary>
        Advanced,
    }
}
