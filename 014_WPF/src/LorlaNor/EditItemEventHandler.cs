/*
 * An event handler delegate taking a sender and EditItemEventArgs.
 */
namespace LorlaNor {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=true)]
    public delegate void EditItemEventHandler(object sender, EditItemEventArgs e);
}
