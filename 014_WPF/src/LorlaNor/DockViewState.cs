/*
 * Where a dock view sits: docked, auto-hidden or floating; Docked is zero.
 */
namespace LorlaNor {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=true, Feature="rename", Exclude=true)]
    public enum DockViewState {
        Docked,
        AutoHide,
        Float
    }
}
