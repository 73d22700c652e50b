using System.Reflection;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// A delegate to handle the item-close event.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">TabItemCloseEventArgs.</param>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public delegate void TabItemCloseEventHandler(object sender,TabItemCloseEventArgs e);
}
