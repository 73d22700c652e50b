/*
 * Three drop-down menu modes; Always is zero, so it is the default value.
 */
namespace LorlaNor {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public enum DropDownMenuMode {
        Always,
        Auto,
        None
    }
}
