using System.Windows;
using System.Reflection;

namespace LorlaNor {
    /// <summary>
    /// A delegate to handle the item drag-over event.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">ItemDragOverEventArgs.</param>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public delegate void ItemDragOverEventHandler(object sender,ItemDragOverEventArgs e);
}
