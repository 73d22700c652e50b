using System;
using System.Collections;
using System.IO;

namespace App.Internal
{
    /// <summary>
    /// The word list of one language for the SpellChecker: every file of the language's directory
    /// (appSetting eo_DictLocation, default ~/eo_dict/&lt;lang&gt;) holds words, one a line; words users add go
    /// to the shared list (all users) or, written by the client, to the user's session list.
    /// </summary>
    internal class SpellDictionary
    {
        private static readonly Hashtable loaded = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private static readonly UserDictionary shared = new UserDictionary();

        private readonly string lang;
        private readonly Hashtable words = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private readonly ArrayList wordList = new ArrayList();
        private readonly UserDictionary added = new UserDictionary();

        private SpellDictionary(string lang)
        {
            this.lang = lang;
        }

        /// <summary>The dictionary of a language loaded before, or null.</summary>
        public static SpellDictionary Find(string lang)
        {
            return (SpellDictionary)loaded[lang];
        }

        /// <summary>Loads the word files of a directory as the dictionary of a language.</summary>
        public static SpellDictionary Load(string lang, string directory)
        {
            SpellDictionary dictionary = new SpellDictionary(lang);
            foreach (string file in Directory.GetFiles(directory))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string word = line.Trim();
                    if (word.Length > 0 && !word.StartsWith("#") && !dictionary.words.Contains(word))
                    {
                        dictionary.words[word] = word;
                        dictionary.wordList.Add(word);
                    }
                }
            }
            loaded[lang] = dictionary;
            return dictionary;
        }

        /// <summary>Adds words (separated by commas or white space) for every language.</summary>
        public static void AddSharedWords(string text, bool isClientWrite)
        {
            foreach (string word in Split(text))
                shared.Register(word, !isClientWrite);
        }

        /// <summary>Adds words (separated by commas or white space) to this language.</summary>
        public void AddWords(string text, bool isClientWrite)
        {
            foreach (string word in Split(text))
                added.Register(word, !isClientWrite);
        }

        public bool Contains(string word)
        {
            if (words.Contains(word))
                return true;
            return added.IsRegistered(word) || shared.IsRegistered(word);
        }

        /// <summary>All words of the list (for suggestions).</summary>
        public ICollection Words
        {
            get { return wordList; }
        }

        private static string[] Split(string text)
        {
            return text.Split(new char[] { ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
