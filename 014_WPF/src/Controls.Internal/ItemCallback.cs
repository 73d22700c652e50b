/*
 * A callback taking a sender and TemplatePartsChangedEventArgs.
 */
namespace Controls.Internal {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=false)]
    internal delegate void ItemCallback(object sender, TemplatePartsChangedEventArgs e);
}
