/*
 * A callback taking a sender and VisualChildrenChangedEventArgs.
 */
namespace Controls.Internal {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=false)]
    internal delegate void ItemStateCallback(object sender, VisualChildrenChangedEventArgs e);
}
