/*
 * Collects three independent groups of helpers. EnumRegistry merges the member names of several
 * enum types into one name-to-value table and finds which type a value belongs to from per-type
 * upper bounds. StringHelpers joins, normalises, range-checks and hex-formats strings.
 * HelpLauncher calls shell32 and hhctrl.ocx through P/Invoke to open paths and show a compiled
 * help topic, and it compares dotted version strings. The classes share no state, and
 * EnumRegistry's tables are filled once in its constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.Security.Cryptography;
using System.Web.SessionState;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace App.Internal
{
    /// <summary>
    /// TypeForValue scans the types in constructor order and stops at the first bound that is large
    /// enough. Pass the types so that their value ranges ascend, or a later type's values will be
    /// attributed to an earlier one.
    /// </summary>
    class EnumRegistry
    {
        /// <summary>
        /// Parallel to maxValues: enumTypes[i] is the type whose bound is maxValues[i].
        /// </summary>
        private Type[] enumTypes;

        /// <summary>
        /// Each bound is the type's largest value minus one. An enum whose values run 0 to 5 gets a
        /// bound of 4. A type with no values keeps the default of 0.
        /// </summary>
        private int[] maxValues;

        /// <summary>
        /// All types share one case-sensitive table, so a name that appears in a later type
        /// overwrites the entry from an earlier type.
        /// </summary>
        private System.Collections.Hashtable valuesByName = new System.Collections.Hashtable();

        public EnumRegistry(params Type[] types)
        {
            this.enumTypes = types;
            this.maxValues = new int[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                // Enum.GetValues returns the values sorted by magnitude, so index 0 holds the
                // smallest value and the last index holds the largest.
                Array values = System.Enum.GetValues(types[i]);
                if (values.Length > 0)
                {
                    // The casts to int require an int-based enum; any other underlying type throws
                    // InvalidCastException here.
                    int firstValue = (int)values.GetValue(0);
                    int lastValue = (int)values.GetValue(values.Length - 1);
                    this.maxValues[i] = lastValue - 1;
                }
                String[] names = Enum.GetNames(types[i]);
                // The loop stops one short of the end, so the last (largest-valued) name of each
                // type is never registered. Enum.GetNames uses the same order as GetValues, so
                // names[j] pairs with values[j].
                for (int j = 0; j < names.Length - 1; j++)
                {
                    this.valuesByName[names[j]] = values.GetValue(j);
                }
            }
        }

        /// <summary>
        /// Hyphens become underscores before the lookup, so "Text-Html" is looked up as
        /// "Text_Html". If that name is missing, the value of "Text" is used instead. A null or
        /// unknown name returns -1, and the match is case-sensitive.
        /// </summary>
        public int FindValue(String name)
        {
            if (name == null)
            {
                return -1;
            }
            name = name.Replace('-', '_');
            Object i = valuesByName[name];
            if (i != null)
            {
                return (int)i;
            }
            if (name == "Text_Html")
            {
                i = valuesByName["Text"];
                if (i != null)
                {
                    return (int)i;
                }
            }
            return -1;
        }

        /// <summary>
        /// With bounds {4, 9}, a value of 3 returns the first type, 7 returns the second, and 12 or
        /// any negative value returns null.
        /// </summary>
        public Type TypeForValue(int value)
        {
            if (value < 0)
            {
                return null;
            }
            for (int j = 0; j < this.maxValues.Length; j++)
            {
                if (value <= this.maxValues[j])
                {
                    return this.enumTypes[j];
                }
            }
            return null;
        }

        /// <summary>
        /// Array.Sort uses the default culture-sensitive string comparer, so the order can differ
        /// from an ordinal sort.
        /// </summary>
        public String[] GetSortedNames()
        {
            String[] names = new String[this.valuesByName.Keys.Count];
            this.valuesByName.Keys.CopyTo(names, 0);
            Array.Sort<String>(names);
            return names;
        }
    }

    /// <summary>
    /// Miscellaneous utility functions.
    /// </summary>
    public class StringHelpers
    {
        /// <summary>The value when it is set, else the fallback (a skin's value fills the unset properties).</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string FillProp(string value, string fallback)
        {
            // Null and the empty string both count as unset; whitespace counts as a value.
            return IsNonEmpty(value) ? value : fallback;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsNonEmpty(string value)
        {
            return value != null && value != string.Empty;
        }

        /// <summary>
        /// Only the empty string is turned into null; whitespace and every other value pass through
        /// unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void NormalizeEmpty(out string result, string value)
        {
            result = value;
            if (result == string.Empty)
            {
                result = null;
            }
        }

        /// <summary>
        /// Null or blank input gives a null result. Otherwise the trimmed text is parsed with the
        /// invariant culture, so non-numeric text throws FormatException and out-of-int text throws
        /// OverflowException. The range is inclusive at both ends. The number is written back, so "
        /// 007 " becomes "7".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ParseRangedInt(out string result, string value, int min, int max)
        {
            if (value == null)
            {
                result = null;
            }
            else
            {
                value = value.Trim();
                if (value == string.Empty)
                {
                    result = null;
                }
                else
                {
                    int number = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    if (number < min || number > max)
                    {
                        throw new System.ArgumentOutOfRangeException(string.Format("The value must be between {0} and {1}.", min, max));
                    }
                    result = number.ToString();
                }
            }
        }

        /// <summary>
        /// Traced cases: (null, "b") gives "b", ("a", "a") gives "a", ("a", "") gives "a", and
        /// ("a", "b") gives "a b". The equality check keeps a repeated word from being doubled.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string JoinWords(string first, string second)
        {
            if (first == null)
            {
                first = string.Empty;
            }
            if (second == null)
            {
                second = string.Empty;
            }
            if (first == string.Empty)
            {
                return second;
            }
            if (first == second)
            {
                return first;
            }
            if (second == string.Empty)
            {
                return first;
            }
            return first + " " + second;
        }

        /// <summary>
        /// Joins all strings into a single string using the separator.
        /// For example, if parts is {"a", "b", "c"} and separator is ",", 
        /// this method will return "a,b,c".
        /// Trailing null or empty entries are dropped, so if parts is {"a", null, null}
        /// and separator is ",", the method will return "a".
        /// </summary>
        /// <param name="parts">the array of string to join.</param>
        /// <param name="separator">the seperator.</param>
        /// <returns>the joined string.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string JoinWithSeparator(string[] parts, string separator)
        {
            // This records the builder length just after the last non-empty part, so everything
            // appended after it can be cut off.
            int keepLength = 0;
            StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append(separator);
                }
                builder.Append(parts[i]);
                if (IsNonEmpty(parts[i]))
                {
                    keepLength = builder.Length;
                }
            }
            // With {"a", null, null} and ",", the builder holds "a,," and keepLength is 1, giving
            // "a". Inner empty parts are kept, so {"a", null, "c"} gives "a,,c". If every part is
            // empty, the result is "".
            if(builder.Length != keepLength)
            {
                builder.Length = keepLength;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Maps 0–15 to lowercase hex digits, so 12 becomes 'c'. Values outside that range produce
        /// non-hex characters.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        static char ToHexDigit(int digit)
        {
            if (digit > 9)
            {
                return (char)((int)'a' + digit - 10);
            }
            else
            {
                return (char)((int)'0' + digit);
            }
        }

        /// <summary>
        /// The high nibble is written first and a leading zero is kept, so 0xAF becomes "af" and 10
        /// becomes "0a".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void AppendHexByte(StringBuilder builder, byte value)
        {
            builder.Append(ToHexDigit(value >> 4));
            builder.Append(ToHexDigit(value & 15));
        }
    }

    /// <summary>
    /// Utility functions for invoking help document directory.
    /// </summary>
    public class HelpLauncher
    {
        /// <summary>
        /// The strings are marshalled as ANSI, so characters outside the system code page are not
        /// passed through intact.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        static extern IntPtr ShellExecute(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStr)]String lpOperation, [MarshalAs(UnmanagedType.LPStr)]String lpFile, [MarshalAs(UnmanagedType.LPStr)]String lpParameters, [MarshalAs(UnmanagedType.LPStr)]String lpDirectory, int nShowCmd);

        [System.Runtime.InteropServices.DllImport("hhctrl.ocx", CharSet=CharSet.Auto)]
        static extern int HtmlHelp(IntPtr hwndCaller, [MarshalAs(UnmanagedType.LPTStr)]String pszFile, int uCommand, string pszData);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OpenPath(string path)
        {
            // Uses the "open" verb with nShowCmd 1 (SW_SHOWNORMAL). The returned handle is not
            // checked, so failures go unreported.
            IntPtr result = ShellExecute(IntPtr.Zero, "open", path, string.Empty, string.Empty, 1);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        static int[] ParseVersion(string version)
        {
            // "1.2.10" becomes {1, 2, 10}. Any part that is not a number throws FormatException.
            string[] parts = version.Split(new char[] { '.' });
            int[] numbers = new int[parts.Length];
            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i] = int.Parse(parts[i], System.Globalization.CultureInfo.InvariantCulture);
            }
            return numbers;
        }

        /// <summary>
        /// Compares components left to right, and the first component that differs decides. "1.2"
        /// against "1.3" returns true. "1.2" against "1.2.1" returns false, because the loop ends
        /// after the two equal components. A parse error, or an otherVersion with fewer components
        /// than currentVersion, throws inside the try and yields false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        static public bool IsNewerVersion(string currentVersion, string otherVersion)
        {
            try
            {
                int[] temp1 = ParseVersion(currentVersion);
                int[] temp2 = ParseVersion(otherVersion);
                for (int i = 0; i < temp1.Length; i++)
                {
                    if (temp2[i] > temp1[i])
                    {
                        return true;
                    }
                    if (temp2[i] < temp1[i])
                    {
                        return false;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        static public string GetHelpDirectory()
        {
            // A non-empty value from the designer service takes priority; otherwise the assembly's
            // directory is used.
            string a = DesignerServices.PropertyFilterHost.GetNamingContainerId();
            if (!string.IsNullOrEmpty(a))
            {
                return a;
            }
            return HelpDefaults.GetAssemblyDirectory();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        static public void ShowHelpTopic(Control owner, string topic, string caption)
        {
            try
            {
                string s = GetHelpDirectory();
                // Command 0 is HH_DISPLAY_TOPIC, and the topic is addressed inside the .chm in the
                // help directory. A zero return from HtmlHelp is ignored, so only thrown
                // exceptions, such as a missing hhctrl.ocx, reach the message box below.
                HtmlHelp(IntPtr.Zero, System.IO.Path.Combine(s, "VELTELIX.Web Help.chm"), 0, string.Format("VELTELIX.Web Help.chm::/{0}", topic));
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(owner, "An error occured while searching the help topic.", caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
