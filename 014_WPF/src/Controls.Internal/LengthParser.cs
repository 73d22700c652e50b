/*
 * Converts a trimmed, lower-cased length string into a number and a UnitType. A "px" or "%" suffix
 * sets the unit type from the suffix's index. An "in", "cm" or "pt" suffix instead scales the
 * number into pixels at 96 per inch and leaves the type Fixed.
 */
using System;
using System.Globalization;
using System.Windows;

using LorlaNor;
using System.Reflection;

namespace Controls.Internal
{
    /// <summary>
    /// Parses a length value with an optional unit suffix.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = false,ApplyToMembers=true)]
    internal class LengthParser
    {
        /// <summary>
        /// The index of the matched suffix is cast straight to UnitType, so "px" becomes
        /// (UnitType)0 and "%" becomes (UnitType)1, and the order here must follow that enum.
        /// </summary>
        static readonly string[] s_symbolArray = new string[]
        {
            "px",
            "%"
        };

        static readonly string[] s_symbolArray2 = new string[]
        {
            "in",
            "cm",
            "pt"
        };

        /// <summary>
        /// Scale factors that line up by index with s_symbolArray2, giving 96 pixels per inch, per
        /// 2.54 cm and per 72 points.
        /// </summary>
        static readonly double[] s_l2ps = new double[]
        {
            96.0,
            96.0 / 2.54,
            96.0 / 72.0
        };
        internal static void ParseLength(string s, CultureInfo culture, out double value, out UnitType type)
        {
            string text = s.Trim().ToLower();
            value = 0.0;
            type = UnitType.Fixed;
            int length = text.Length;
            int index = 0;
            int suffixLength = 0;
            double scale = 1.0;
            for (; index < LengthParser.s_symbolArray.Length; index++)
            {
                if (text.EndsWith(LengthParser.s_symbolArray[index], StringComparison.Ordinal))
                {
                    suffixLength = LengthParser.s_symbolArray[index].Length;
                    type = (UnitType)index;
                    break;
                }
            }
            // Absolute units are checked only when no "px" or "%" suffix matched. Type stays
            // Fixed, and only the scale changes.
            if (index >= LengthParser.s_symbolArray.Length)
            {
                for (int k = 0; k < LengthParser.s_symbolArray2.Length; k++)
                {
                    if (text.EndsWith(LengthParser.s_symbolArray2[k], StringComparison.Ordinal))
                    {
                        suffixLength = LengthParser.s_symbolArray2[k].Length;
                        scale = LengthParser.s_l2ps[k];
                        break;
                    }
                }
            }
            //This part is the string->double
            if (length == suffixLength)
            {
                // An empty string, or one that is only a suffix such as "px", returns 0 without
                // parsing.
                return;
            }
            string numberText = text.Substring(0, length - suffixLength);
            value = Convert.ToDouble(numberText, culture) * scale;
        }
    }
}
