/*
 * Parses a comma-separated list of day names into an observable collection of DayOfWeek values.
 * Parse gets trimmed lower-case tokens from DayTextSplitter, then uses a fresh DayNameMatcher per
 * token to find the enum name equal to it ignoring case.
 */
namespace LorlaNor
{
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [System.ComponentModel.TypeConverter(typeof(Controls.Internal.WeekDaysCollectionConverter))]
    public class WeekDaysCollection : System.Collections.ObjectModel.ObservableCollection<System.DayOfWeek>
    {
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static WeekDaysCollection Parse(string source)
        {
            // Only null or empty input throws; a whitespace-only string passes and yields an empty
            // collection, because its single empty token matches no day.
            if (string.IsNullOrEmpty(source))
            {
                throw new System.ArgumentException(string.Format("The 'source' string is EMPTY.", new object[0]));
            }

            WeekDaysCollection result   = new WeekDaysCollection();
            string[]           dayNames = System.Enum.GetNames(typeof(System.DayOfWeek));

            foreach (string current in DayTextSplitter.Tokenize(source))
            {
                DayNameMatcher matcher = new DayNameMatcher();
                matcher.TargetName = current;
                // Enum names stay distinct in lower case, so at most one matches; an unknown token
                // gives null and is skipped silently, while a repeated day is added again.
                string match = System.Linq.Enumerable.SingleOrDefault(dayNames, new System.Func<string, bool>(matcher.MatchesName));
                if (!string.IsNullOrEmpty(match))
                {
                    System.DayOfWeek day = (System.DayOfWeek)System.Enum.Parse(typeof(System.DayOfWeek), match);
                    result.Add(day);
                }
            }

            return result;
        }

        private static class DayTextSplitter
        {
            public static System.Collections.Generic.IEnumerable<string> Tokenize(string text)
            {
                System.Collections.Generic.List<string> result  = new System.Collections.Generic.List<string>();
                // For example " Monday, friday ,xyz" gives "monday", "friday" and "xyz", from
                // which Parse keeps Monday and Friday.
                string[]                                weekDay = text.Trim().Split(new char[] {','});
                for (int i = 0; i < weekDay.Length; i++)
                {
                    string part = weekDay[i];
                    result.Add(part.Trim().ToLower());
                }

                return result;
            }
        }

        private sealed class DayNameMatcher
        {
            public string TargetName;

            internal bool MatchesName(string name)
            {
                // TargetName is already lowered by Tokenize, so only the enum name needs lowering
                // here.
                return name.ToLower() == TargetName;
            }
        }
    }
}
