using System.Reflection;

namespace LorlaNor {
    /// <summary>
    /// A delegate to handle the new item requested event.
    /// </summary>
    /// <param name="sender">The combo box that raised the event.</param>
    /// <param name="e">NewItemRequestedEventArgs.</param>
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public delegate void NewItemRequestedEventHandler(object sender,NewItemRequestedEventArgs e);
}
