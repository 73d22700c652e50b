using System;
using System.Text;

namespace Host.Internal
{
    /// <summary>
    /// Json 编解码工具类。
    /// </summary>
    internal class JsonString
    {
        /// <summary>
        /// 对字符串进行JSON编码。
        /// </summary>
        public static string Escape(string text, EscapeMode escape = EscapeMode.None)
        {
            StringBuilder builder = new StringBuilder(text.Length * 2);

            int startIndex = 0, offset;

            char escapeChar;
            // Text with nothing to backslash-escape takes this shortcut, though EncodeString can
            // still expand its non-ASCII characters.
            offset = IndexOfEscapeChar(text, startIndex, escape, out escapeChar);
            if (offset < 0)
            {
                EncodeString(text, builder);
                return builder.ToString();
            }

            // Example with EscapeMode.None on a"b: offset is 1 with escapeChar ", so a is encoded,
            // then a backslash and the quote are appended. startIndex becomes 2, the next search
            // returns -1, and the tail b is added below, giving a\"b.
            while (offset >= 0)
            {
                EncodeString(text.Substring(startIndex, offset - startIndex), builder);
                builder.Append("\\");
                builder.Append(escapeChar);

                startIndex = offset + 1;
                offset = IndexOfEscapeChar(text, startIndex, escape, out escapeChar);
            }
            int len = text.Length;
            if (startIndex < len)
                EncodeString(text.Substring(startIndex, len - startIndex), builder);

            return builder.ToString();
        }

        /// <summary>
        /// 指定哪些引号不转义。
        /// </summary>
        internal enum EscapeMode
        {
            /// <summary>
            /// 转义所有引号。
            /// </summary>
            None,
            /// <summary>
            /// 不转义单引号。
            /// </summary>
            Single,
            /// <summary>
            /// 不转义双引号。
            /// </summary>
            Double,
            /// <summary>
            /// 不转义任何引号。
            /// </summary>
            Both,
        }

        /// <summary>
        /// Characters that may need a backslash are both quotes, backslash, CR and LF; tab and
        /// other control characters are not in the set and pass through as they are.
        /// </summary>
        static char[] chars = new char[] { '\"', '\'', '\\', '\r', '\n' };

        /// <summary>
        /// Returns the index of the next character to escape at or after startIndex, or -1. Quotes
        /// that the mode exempts are stepped over and the search resumes after them, while
        /// backslash, CR and LF always stop it.
        /// </summary>
        private static int IndexOfEscapeChar(string text, int startIndex, EscapeMode escape, out char escapeChar)
        {
            escapeChar = ' ';

            int matchIndex = startIndex;
            while (true)
            {
                matchIndex = text.IndexOfAny(chars, matchIndex);
                if (matchIndex < 0)
                    break;

                escapeChar = text[matchIndex];
                if (escapeChar == '"')
                {
                    if (escape == EscapeMode.Both || escape == EscapeMode.Double)
                        matchIndex++;
                    else
                        break;
                }
                else if (escapeChar == '\'')
                {
                    if (escape == EscapeMode.Both || escape == EscapeMode.Single)
                        matchIndex++;
                    else
                        break;
                }
                else
                    break;
            }

            // CR and LF become the letters r and n, so the caller, which writes a backslash and
            // then escapeChar, emits \r and \n. When the result is -1, escapeChar may still hold a
            // skipped quote, and the caller ignores it then.
            if (escapeChar == '\r')
                escapeChar = 'r';
            else if (escapeChar == '\n')
                escapeChar = 'n';
            return matchIndex;
        }

        private static void EncodeString(string s, StringBuilder builder)
        {
            char[] chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                int c = chars[i];
                if (c >= 128)
                {
                    byte c1 = (byte)((c & 0xff00) >> 8);
                    byte c2 = (byte)(c & 0x00ff);
                    builder.Append("\\u");
                    builder.Append((char)(JsonString.ToHexDigit((c1 >> 4) & 0x0f)));
                    builder.Append((char)(JsonString.ToHexDigit((c1 >> 0) & 0x0f)));
                    builder.Append((char)(JsonString.ToHexDigit((c2 >> 4) & 0x0f)));
                    builder.Append((char)(JsonString.ToHexDigit((c2 >> 0) & 0x0f)));
                }
                else
                {
                    builder.Append(chars[i]);
                }
            }
        }

        /// <summary>
        /// 由于</script>会被一些浏览器认为是html标记，导致js代码被截断
        /// 这个函数会用</\x73cript>来替换</script>
        /// </summary>
        public static string EscapeScriptEnd(string str)
        {
            int length = str.Length;
            StringBuilder builder = null;
            int prevIndex = 0;
            int index = 0;
            while (true)
            {
                // A match needs nine characters from startIndex, two for "</" and seven for
                // "script>"; a shorter tail ends the scan.
                int startIndex = str.IndexOf("</", index);
                if (startIndex < 0 || startIndex + 9 > length)
                    break;

                // ToLower makes the match case-insensitive. For a</SCRIPT>b the match is at 1, so
                // a</ is copied, then the replacement text, and prevIndex jumps to 10, leaving b
                // for the final append.
                if (str.Substring(startIndex + 2, 7).ToLower() == "script>")
                {
                    if (builder == null)
                        builder = new StringBuilder();

                    builder.Append(str.Substring(prevIndex, startIndex - prevIndex + 2));
                    builder.Append(@"\x73cript>");
                    prevIndex = index = startIndex + 9;
                }
                else
                    index = startIndex + 2;
            }

            // When nothing matched, the builder was never allocated and the same string instance
            // is returned.
            if (builder == null)
                return str;

            builder.Append(str.Substring(prevIndex));
            return builder.ToString();
        }

        /// <summary>
        /// 解码字符串。
        /// </summary>
        public static string Unescape(string text)
        {
            if (text == null)
                return null;

            char[] chars = text.ToCharArray();
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                if (c != '\\')
                    builder.Append(c);
                else
                {
                    // The character after a backslash picks the decoding; one not listed below,
                    // such as a slash, is kept without its backslash.
                    i++;
                    c = chars[i];
                    if (c == '"')
                        builder.Append('"');
                    else if (c == '\'')
                        builder.Append('\'');
                    else if (c == '\\')
                        builder.Append('\\');
                    else if (c == 'r')
                        builder.Append('\r');
                    else if (c == 'n')
                        builder.Append('\n');
                    else if (c == 'u')
                    {
                        char c1 = chars[i + 1];
                        char c2 = chars[i + 2];
                        char c3 = chars[i + 3];
                        char c4 = chars[i + 4];

                        byte b1 = JsonString.FromHexDigit((byte)c1);
                        byte b2 = JsonString.FromHexDigit((byte)c2);
                        byte b3 = JsonString.FromHexDigit((byte)c3);
                        byte b4 = JsonString.FromHexDigit((byte)c4);

                        int code = (b1 << 12) + (b2 << 8) + (b3 << 4) + (b4);
                        c = (char)code;
                        builder.Append(c);

                        i += 4;
                    }
                    else if (c == 't')
                        builder.Append('\t');
                    else if (c == 'x')
                    {
                        byte h1 = JsonString.FromHexDigit((byte)chars[i + 1]);
                        byte h2 = JsonString.FromHexDigit((byte)chars[i + 2]);
                        builder.Append((char)((h1 << 4) + h2));

                        i += 2;
                    }
                    else
                        builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// 对字符串进行编码，并用双引号包裹起来。
        /// </summary>
        public static string Quote(string text)
        {
            return Quote(text, true);
        }

        /// <summary>
        /// 对字符串进行编码。
        /// </summary>
        /// <param name="wrapWithQuote">为真表示用双引号包裹起来。为假则不包裹。</param>
        public static string Quote(string text, bool wrapWithQuote)
        {
            // A null text becomes the JSON literal null when wrapped and stays null otherwise.
            if (text == null)
                return wrapWithQuote ? "null" : null;

            string str = text;
            // Inside double quotes a single quote needs no escape, so wrapping uses
            // EscapeMode.Single and it's comes out as "it's"; unwrapped output escapes both kinds
            // of quote.
            str = JsonString.Escape(str, wrapWithQuote ? EscapeMode.Single : EscapeMode.None);
            str = JsonString.EscapeScriptEnd(str);

            return wrapWithQuote ? (string.Format("\"{0}\"", str)) : str;
        }

        /// <summary>
        /// Maps 0 to 15 onto the ASCII codes of 0-9 and uppercase A-F, so 11 gives 'B'.
        /// </summary>
        public static byte ToHexDigit(int v)
        {
            if (v > 9)
                return (byte)((ushort)'A' + (v - 10));
            return (byte)((ushort)'0' + v);
        }

        public static byte FromHexDigit(byte c)
        {
            // Accepts both letter cases, so 'c' and 'C' both give 12; any other character goes
            // through the decimal digit formula.
            if (c >= 'A' && c <= 'F')
                return (byte)(c - 'A' + 10);
            else if (c >= 'a' && c <= 'f')
                return (byte)(c - 'a' + 10);
            else
                return (byte)(c - '0');
        }
    }
}
