/*
 * Splits a query string into trimmed name/value pairs and keeps them in a case-sensitive
 * dictionary. Only the text after the first '?' is read, or the whole string when there is none.
 * The indexer returns null for an unknown name, and values are not URL-decoded.
 */
namespace App.Internal {
    using System.Collections.Generic;

    /// <summary>
    ///   Parses the name/value pairs of a query string.
    /// </summary>
    internal class QueryStringParser {
        public QueryStringParser(string _cmd) {
            int _pos = _cmd.IndexOf('?');
            if (_pos >= 0) {
                _cmd = _cmd.Substring(_pos + 1);
            }
            string[] _arPairs = _cmd.Split('&');

            foreach (string s in _arPairs) {
                _cmd = s.Trim();

                // Splitting on every '=' keeps only the first value part, so "a=b=c" stores "b"
                // for a. A pair with no '=' or an empty name is dropped, and a repeated name keeps
                // its last value.
                string[] _arPair = _cmd.Split('=');
                if (_arPair.Length > 1) {
                    string _key = _arPair[0].Trim();
                    if (_key != string.Empty) {
                        _values[_key] = _arPair[1].Trim();
                    }
                }
            }
        }

        private Dictionary<string, string> _values = new Dictionary<string, string>();

        public string this[string key] {
            get {
                string _s = null;
                _values.TryGetValue(key, out _s);
                return _s;
            }
        }
    }
}
