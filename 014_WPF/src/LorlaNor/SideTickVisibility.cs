/*
 * Offers Both, Min and Max; Both is zero, hence the default value.
 */
using System.Windows;
using System.Reflection;

namespace LorlaNor {
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum SideTickVisibility {
        Both,
        Min,
        Max,
    }
}
