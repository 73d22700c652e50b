using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Internal
{
    /// <summary>
    /// Finds the misspelt words of a text and their suggestions: a word is misspelt when the dictionary lacks it;
    /// suggestions are the dictionary's words at the smallest edit distance (at most 2), best first.
    /// Each result is a ProviderEntry (character index, word number, word, suggestions).
    /// </summary>
    internal class SuggestionSearch
    {
        private readonly SpellDictionary dictionary;
        private readonly string text;
        private readonly int[] ignoreWords;
        private readonly bool checkDoubledWords;
        private readonly bool showCapitalizationErrors;
        private readonly bool showMultipleWords;

        public SuggestionSearch(SpellDictionary dictionary, string text, int[] ignoreWords, bool checkDoubledWords,
            bool showAlreadyCorrected, bool showCapitalizationErrors, bool showMultipleWords)
        {
            this.dictionary = dictionary;
            this.text = text;
            this.ignoreWords = ignoreWords;
            this.checkDoubledWords = checkDoubledWords;
            this.showCapitalizationErrors = showCapitalizationErrors;
            this.showMultipleWords = showMultipleWords;
        }

        public ProviderEntry[] GetResults()
        {
            List<ProviderEntry> results = new List<ProviderEntry>();
            string previous = null;
            int number = 0;
            int i = 0;
            while (i < text.Length)
            {
                if (!char.IsLetter(text[i]))
                {
                    if (text[i] != '\'' && text[i] != '-' && !char.IsWhiteSpace(text[i]))
                        previous = null;
                    i++;
                    continue;
                }
                int start = i;
                while (i < text.Length && (char.IsLetter(text[i]) || (text[i] == '\'' && i + 1 < text.Length && char.IsLetter(text[i + 1]))))
                    i++;
                string word = text.Substring(start, i - start);
                if (!IsIgnored(number))
                {
                    if (checkDoubledWords && previous != null && string.Equals(previous, word, StringComparison.OrdinalIgnoreCase))
                        results.Add(new ProviderEntry(start, number, word, new string[0]));
                    else if (!IsKnown(word))
                        results.Add(new ProviderEntry(start, number, word, Suggest(word)));
                }
                previous = word;
                number++;
            }
            return results.ToArray();
        }

        private bool IsIgnored(int number)
        {
            return ignoreWords != null && Array.IndexOf(ignoreWords, number) >= 0;
        }

        private bool IsKnown(string word)
        {
            if (dictionary.Contains(word))
                return true;
            if (!showCapitalizationErrors && dictionary.Contains(word.ToLowerInvariant()))
                return true;
            if (!showMultipleWords && word.IndexOf('\'') > 0)
                return dictionary.Contains(word.Substring(0, word.IndexOf('\'')));
            return false;
        }

        private string[] Suggest(string word)
        {
            string lower = word.ToLowerInvariant();
            List<KeyValuePair<int, string>> found = new List<KeyValuePair<int, string>>();
            foreach (string candidate in dictionary.Words)
            {
                if (Math.Abs(candidate.Length - lower.Length) > 2)
                    continue;
                int distance = Distance(lower, candidate.ToLowerInvariant());
                if (distance <= 2)
                    found.Add(new KeyValuePair<int, string>(distance, candidate));
            }
            found.Sort(delegate(KeyValuePair<int, string> a, KeyValuePair<int, string> b)
            {
                int c = a.Key.CompareTo(b.Key);
                return c != 0 ? c : string.CompareOrdinal(a.Value, b.Value);
            });
            string[] result = new string[found.Count];
            for (int k = 0; k < result.Length; k++)
                result[k] = char.IsUpper(word[0]) ? char.ToUpperInvariant(found[k].Value[0]) + found[k].Value.Substring(1) : found[k].Value;
            return result;
        }

        /// <summary>Edit distance (insert, delete, replace, swap of neighbours).</summary>
        private static int Distance(string a, string b)
        {
            int[,] d = new int[a.Length + 1, b.Length + 1];
            for (int x = 0; x <= a.Length; x++) d[x, 0] = x;
            for (int y = 0; y <= b.Length; y++) d[0, y] = y;
            for (int x = 1; x <= a.Length; x++)
            {
                for (int y = 1; y <= b.Length; y++)
                {
                    int cost = a[x - 1] == b[y - 1] ? 0 : 1;
                    int v = Math.Min(Math.Min(d[x - 1, y] + 1, d[x, y - 1] + 1), d[x - 1, y - 1] + cost);
                    if (x > 1 && y > 1 && a[x - 1] == b[y - 2] && a[x - 2] == b[y - 1])
                        v = Math.Min(v, d[x - 2, y - 2] + 1);
                    d[x, y] = v;
                }
            }
            return d[a.Length, b.Length];
        }
    }
}
