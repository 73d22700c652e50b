using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Pdf.Internal
{
    // A CMap: code space ranges and character code -> Unicode mappings (bfchar / bfrange), read from
    // and written to the CMap program of a font's ToUnicode stream. As an IServiceProvider it hands
    // out the licence key given to the library (see PdfContentContainer.CheckLicense): none is given.
    internal class FontTableBuilder : IServiceProvider
    {
        // The licence key string ("key1|key2"); no key is given here.
        private static string licenseKey = string.Empty;

        private List<KeyValuePair<int, int>> codeSpace = new List<KeyValuePair<int, int>>(); // (byte count, max code)
        private SortedDictionary<int, string> mappings = new SortedDictionary<int, string>();
        private int codeLength = 2;

        public FontTableBuilder(byte[] data)
        {
            if (data != null && data.Length > 0) this.Parse(Encoding.GetEncoding(1252).GetString(data));
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            return licenseKey;
        }

        private static int ParseHex(string token, out int length)
        {
            token = token.Trim('<', '>');
            length = Math.Max(1, token.Length / 2);
            return token.Length == 0 ? 0 : int.Parse(token, NumberStyles.HexNumber);
        }

        private static string HexToText(string token)
        {
            token = token.Trim('<', '>');
            StringBuilder text = new StringBuilder();
            for (int i = 0; i + 4 <= token.Length; i += 4)
                text.Append((char)int.Parse(token.Substring(i, 4), NumberStyles.HexNumber));
            return text.ToString();
        }

        private void Parse(string program)
        {
            List<string> tokens = new List<string>();
            int pos = 0;
            while (pos < program.Length)
            {
                char c = program[pos];
                if (char.IsWhiteSpace(c)) { pos++; continue; }
                int start = pos;
                if (c == '<')
                {
                    int end = program.IndexOf('>', pos);
                    if (end < 0) break;
                    pos = end + 1;
                }
                else if (c == '[' || c == ']') pos++;
                else
                {
                    while (pos < program.Length && !char.IsWhiteSpace(program[pos]) && program[pos] != '<' && program[pos] != '[' && program[pos] != ']') pos++;
                }
                tokens.Add(program.Substring(start, pos - start));
            }
            for (int i = 0; i < tokens.Count; i++)
            {
                int length;
                switch (tokens[i])
                {
                    case "begincodespacerange":
                        for (i++; i + 1 < tokens.Count && tokens[i] != "endcodespacerange"; i += 2)
                        {
                            int high = ParseHex(tokens[i + 1], out length);
                            this.codeSpace.Add(new KeyValuePair<int, int>(length, high));
                            this.codeLength = length;
                        }
                        break;
                    case "beginbfchar":
                        for (i++; i + 1 < tokens.Count && tokens[i] != "endbfchar"; i += 2)
                        {
                            int code = ParseHex(tokens[i], out length);
                            this.codeLength = length;
                            this.mappings[code] = HexToText(tokens[i + 1]);
                        }
                        break;
                    case "beginbfrange":
                        for (i++; i + 2 < tokens.Count && tokens[i] != "endbfrange"; i += 3)
                        {
                            int low = ParseHex(tokens[i], out length);
                            int high = ParseHex(tokens[i + 1], out length);
                            this.codeLength = length;
                            if (tokens[i + 2] == "[")
                            {
                                int j = i + 3;
                                for (int code = low; j < tokens.Count && tokens[j] != "]"; code++, j++)
                                    this.mappings[code] = HexToText(tokens[j]);
                                i = j - 2;
                            }
                            else
                            {
                                string text = HexToText(tokens[i + 2]);
                                for (int code = low; code <= high && code - low < 65536; code++)
                                {
                                    char last = (char)(text[text.Length - 1] + (code - low));
                                    this.mappings[code] = text.Substring(0, text.Length - 1) + last;
                                }
                            }
                        }
                        break;
                }
            }
        }

        // As a code space map: reads the next character code of the string at ofs into output.
        // As a Unicode map: maps the code in input (length outputLength) to UTF-16BE bytes in output.
        public bool Map(byte[] input, ref int ofs, byte[] output, ref int outputLength)
        {
            if (this.codeSpace.Count > 0 && this.mappings.Count == 0)
            {
                if (ofs >= input.Length) return false;
                int code = 0;
                for (int n = 1; n <= 4 && ofs + n <= input.Length; n++)
                {
                    code = (code << 8) | input[ofs + n - 1];
                    foreach (KeyValuePair<int, int> range in this.codeSpace)
                    {
                        if (range.Key == n && code <= range.Value)
                        {
                            Array.Copy(input, ofs, output, 0, n);
                            outputLength = n;
                            ofs += n;
                            return true;
                        }
                    }
                }
                output[0] = input[ofs++];
                outputLength = 1;
                return true;
            }
            int length = outputLength > 0 ? outputLength : this.codeLength;
            int value = 0;
            for (int n = 0; n < length && ofs + n < input.Length; n++) value = (value << 8) | input[ofs + n];
            ofs += length;
            string text;
            if (!this.mappings.TryGetValue(value, out text) || text.Length == 0)
            {
                outputLength = 0;
                return false;
            }
            byte[] bytes = Encoding.BigEndianUnicode.GetBytes(text.Length > 2 ? text.Substring(0, 2) : text);
            Array.Copy(bytes, output, Math.Min(bytes.Length, output.Length));
            outputLength = Math.Min(bytes.Length, output.Length);
            return true;
        }

        // Adds the mappings of other that merged does not have yet.
        public static void Merge(FontTableBuilder merged, FontTableBuilder other)
        {
            foreach (KeyValuePair<int, string> mapping in other.mappings)
            {
                string existing;
                if (merged.mappings.TryGetValue(mapping.Key, out existing) && existing != mapping.Value)
                    throw new Exception("The ToUnicode maps conflict.");
                merged.mappings[mapping.Key] = mapping.Value;
            }
        }

        // Writes the CMap program.
        public byte[] ToCMap()
        {
            Dictionary<int, string> map = new Dictionary<int, string>(this.mappings);
            return Write(map);
        }

        // Writes the ToUnicode CMap program of a font whose two-byte codes (glyph ids) map to the given characters.
        public static byte[] ToCMap(Dictionary<int, int> charMap)
        {
            Dictionary<int, string> map = new Dictionary<int, string>();
            foreach (KeyValuePair<int, int> entry in charMap) map[entry.Key] = char.ConvertFromUtf32(entry.Value);
            return Write(map);
        }

        private static byte[] Write(Dictionary<int, string> map)
        {
            StringBuilder text = new StringBuilder();
            text.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
            text.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
            text.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
            text.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
            List<int> codes = new List<int>(map.Keys);
            codes.Sort();
            for (int start = 0; start < codes.Count; start += 100)
            {
                int count = Math.Min(100, codes.Count - start);
                text.AppendFormat("{0} beginbfchar\n", count);
                for (int i = start; i < start + count; i++)
                {
                    text.AppendFormat("<{0:X4}> <", codes[i]);
                    foreach (char c in map[codes[i]]) text.AppendFormat("{0:X4}", (int)c);
                    text.Append(">\n");
                }
                text.Append("endbfchar\n");
            }
            text.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");
            return Encoding.ASCII.GetBytes(text.ToString());
        }
    }
}
