using System.Reflection;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// A delegate to handle the item events.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">TabItemEventArgs.</param>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public delegate void TabItemEventHandler(object sender,TabItemEventArgs e);
}
