/*
 * Segment kinds carry explicit values 0 through 4, fixing each member's underlying integer.
 */
using System.Windows;
using System.Reflection;

namespace LorlaNor {
    [Obfuscation(Feature="rename",ApplyToMembers=true)]
    public enum MaskedEditSegmentType {
        Static = 0,
        Numeric = 1,
        Choice = 2,
        Mask = 3,
        Regex = 4
    }
}
