using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// Specifies the merged or split view of the split view control.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum SplitViewChildView
    {
        /// <summary>
        /// The merged view. Since this is zero, it is also the default view.
        /// </summary>
        None,

        /// <summary>
        /// The first child view.
        /// </summary>
        View1,

        /// <summary>
        /// The second child view.
        /// </summary>
        View2,

    }
}
