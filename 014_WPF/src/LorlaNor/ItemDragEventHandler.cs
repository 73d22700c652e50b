using System.Windows;
using System.Reflection;

namespace LorlaNor {
    /// <summary>
    /// A delegate that indicate a user wants to drag an item.
    /// </summary>
    /// <param name="sender">The tree view or list view that raised the event.</param>
    /// <param name="e">An object that includes event data.</param>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public delegate void ItemDragEventHandler(object sender,ItemDragEventArgs e);
}
