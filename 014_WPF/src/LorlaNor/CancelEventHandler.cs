/*
 * An event handler delegate taking a sender and CancelEventArgs.
 */
namespace LorlaNor {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=true)]
    public delegate void CancelEventHandler(object sender, CancelEventArgs e);
}
