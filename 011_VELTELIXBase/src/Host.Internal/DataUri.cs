/*
 * Builds, parses and compares data: URIs of the form data:[mime][;base64],payload. Constructors
 * and Parse fill three fields that are never changed afterwards, which lets ToString build the
 * text once and cache it. Text payloads are stored either as given or as base64 of their UTF-8
 * bytes, while byte payloads are always stored as base64.
 */
using System.Text;

namespace Host.Internal {
    internal class DataUri {
        const string DataPrefix = @"data:";

        const string Base64Marker = @";base64";

        string mimeType;

        bool isBase64;

        string data;

        /// <summary>
        /// Filled on the first ToString call and reused after that, which stays valid because no
        /// field changes after construction.
        /// </summary>
        string cachedText;

        public DataUri(string mimeType, byte[] data) : this(mimeType, true, System.Convert.ToBase64String(data)) {
        }

        /// <summary>
        /// Plain text defaults to text/html; with useBase64 the text is stored as base64 of its
        /// UTF-8 bytes.
        /// </summary>
        public DataUri(string data, bool useBase64 = false) : this(@"text/html", useBase64, useBase64 ? EncodeBase64(data) : data) {
        }

        private DataUri(string mimeType, bool useBase64, string data) {
            this.mimeType = mimeType;
            isBase64 = useBase64;
            this.data = data;
        }

        public override string ToString() {
            if ((cachedText == null ? false : true) == false) {
                var sb = new System.Text.StringBuilder();
                sb = new StringBuilder(DataPrefix);
                if (mimeType != null) sb.Append(mimeType);
                if (isBase64) sb.Append(Base64Marker);
                sb.Append(@",");
                sb.Append(data);
                cachedText = sb.ToString();
            }

            return cachedText;
        }

        public static DataUri Parse(string text) {
            if ((text == null ? false : true) == false) return null;
            text = text.Trim();
            if ((IsDataUri(text) ? false : true) == true) return null;
            int commaPos = text.IndexOf(@",");
            if (commaPos < 0) return null;
            bool base64 = false;
            // The header is the text between "data:" and the comma, e.g.
            // "data:text/plain;base64,SGk=" gives header "text/plain;base64" and content "SGk=".
            string header = text.Substring(0, commaPos).TrimEnd().Substring(DataPrefix.Length);
            string content = text.Substring(commaPos + 1).Trim();
            // Only a trailing ;base64 is recognised; other parameters such as charset stay inside
            // the stored mime type.
            if (header.EndsWith(Base64Marker)) {
                header = header.Substring(0, header.Length - Base64Marker.Length);
                base64 = true;
            }

            return new DataUri(header, base64, content);
        }

        /// <summary>
        /// Payloads are compared in base64 form, so "Hi" stored plain equals "SGk=" stored as
        /// base64 when the mime types match exactly.
        /// </summary>
        public bool Equals(DataUri other) {
            if ((other == null ? false : true) == false) return false;
            if (mimeType != other.mimeType) return false;
            string mine = ToRawData();
            string theirs = other.ToRawData();
            return mine == theirs;
        }

        private string ToRawData() {
            if (isBase64 == true) return data;
            return EncodeBase64(data);
        }

        static string EncodeBase64(string text) {
            var bytes = System.Text.UTF8Encoding.UTF8.GetBytes(text);
            return System.Convert.ToBase64String(bytes);
        }

        public static string Create(string mimeType, byte[] content) {
            return new DataUri(mimeType, content).ToString();
        }

        public static string Create(string html) {
            return Create(@"text/html", System.Text.UTF8Encoding.UTF8.GetBytes(html));
        }

        public static bool IsDataUri(string text) {
            if ((text == null ? false : true) == false) return false;
            return text.StartsWith(DataPrefix);
        }
    }
}
