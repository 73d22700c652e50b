using System;

namespace App.Internal
{
    /// <summary>Engine services of the Captcha, the client scripts and the spell checker.</summary>
    internal partial class DesignerServices
    {
        private static CaptchaService captchaImages;

        /// <summary>The Captcha image handler ("captcha" virtual URL): creates challenges and serves their images.</summary>
        public static CaptchaService CaptchaImages
        {
            get
            {
                lock (typeof(CaptchaService))
                {
                    if (captchaImages == null)
                        captchaImages = new CaptchaService(null);
                    return captchaImages;
                }
            }
        }

        private static readonly SpellingCache spellingCache = new SpellingCache();

        /// <summary>The client script emitter of the current page (function names of the client modules).</summary>
        public static ClientScripts.ScriptEmitter Scripts
        {
            get { return ClientScripts.Emitter; }
        }

        /// <summary>Serializes values as client script (callback data of ListBox and the other controls).</summary>
        public static ClientScripts.ScriptEmitter JavaScriptSerializer
        {
            get { return ClientScripts.Emitter; }
        }

        /// <summary>The spelling engine behind CacheLookup (RewriteRule.cs).</summary>
        public static SpellingCache Spelling
        {
            get { return spellingCache; }
        }

        /// <summary>Where captcha images are served from.</summary>
        public static CaptchaUrls UrlProvider
        {
            get { return CaptchaUrls.Instance; }
        }
    }

    /// <summary>The handler URL of the captcha images.</summary>
    internal class CaptchaUrls
    {
        internal static readonly CaptchaUrls Instance = new CaptchaUrls();

        /// <summary>The configured handler URL (web.config eo handler path), or null for the default virtual URL.</summary>
        public string GetHandlerUrl()
        {
            return DesignerServices.RuntimeConfig.GetConfiguredHandlerUrl();
        }

        /// <summary>Makes sure the handler that serves a rendered captcha image URL is registered.</summary>
        public void RegisterUrl(string imageUrl)
        {
            object handler = DesignerServices.CaptchaImages;
        }
    }

    /// <summary>
    /// The spelling engine of CacheLookup: a language's word list opened by its key (loaded before by the
    /// SpellChecker, or through LoadDictionary), the misspelt words of a text and the suggestions for a word.
    /// </summary>
    internal class SpellingCache
    {
        private SpellDictionary current;

        /// <summary>Opens the word list of a language loaded before; it serves the lookups that follow.</summary>
        public object OpenDictionary(string key)
        {
            current = SpellDictionary.Find(key);
            return current;
        }

        /// <summary>Loads the word files of a directory as the word list of a language and opens it.</summary>
        public void LoadDictionary(string key, string path)
        {
            current = SpellDictionary.Load(key, path);
        }

        /// <summary>The misspelt words of a text (character index, word number, word, suggestions).</summary>
        public ProviderEntry[] FindMisspelledWords(string input)
        {
            if (current == null)
                return new ProviderEntry[0];
            return new SuggestionSearch(current, input, null, false, false, false, false).GetResults();
        }

        /// <summary>At most <paramref name="count"/> suggestions for a word (none when the word is known).</summary>
        public string[] GetSuggestions(string word, int count)
        {
            ProviderEntry[] found = FindMisspelledWords(word);
            if (found.Length == 0)
                return new string[0];
            string[] tags = found[0].Tags;
            if (tags.Length > count)
                Array.Resize(ref tags, count);
            return tags;
        }
    }
}
