/*
 * Ways to format a day name; Full is zero, so it is the default value.
 */
namespace LorlaNor {
    using System.Reflection;

    [Obfuscation(ApplyToMembers=false, Feature="rename", Exclude=true)]
    public enum DayNameFormat {
        Full,
        Short,
        FirstLetter,
        FirstTwoLetters,
        Shortest
    }
}
