using System.Windows;
using System.Reflection;

namespace LorlaNor {
    /// <summary>
    /// A delegate to handle the item-drop event.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">ItemDropEventArgs.</param>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public delegate void ItemDropEventHandler(object sender,ItemDropEventArgs e);
}
