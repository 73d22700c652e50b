using System.Reflection;

namespace LorlaNor
{
    /// <summary>
    /// Specifies the role of a menu item.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public enum MenuItemRole
    {
        /// <summary>
        /// A top-level item.
        /// </summary>
        TopLevelItem,

        /// <summary>
        /// A top-level header.
        /// </summary>
        TopLevelHeader,

        /// <summary>
        /// A submenu item.
        /// </summary>
        SubmenuItem,

        /// <summary>
        /// A submenu header.
        /// </summary>
        SubmenuHeader,

        /// <summary>
        /// A separator.
        /// </summary>
        Separator,
    }
}
