/*
 * A three-state check value; Unchecked is zero, so it is the default.
 */
namespace LorlaNor {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public enum CheckState {
        Unchecked,
        Checked,
        Indeterminate
    }
}
