/*
 * Collects inline styles and named CSS rule bodies into one generated style block, giving each
 * distinct inline style one class name. GetClassName and AddClassName append to two lists (names
 * and contents) that share indexes, and ApplyInlineStyle uses GetClassName to extend an element's
 * class list. BuildStyleSheet walks those lists to produce the block and a rule array, caches
 * both, and fills the sorted rule texts that IsEmpty and HasSameContent read.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using VELTELIX.Web;

namespace App.Internal {
    // A simple class used to collect multiple CSS rules into one style block
    internal class CssStyleRegistry {
        private string prefix;
        private bool isInImages;
        /// <summary>
        /// Maps an InlineStyle to its index in classNames, so a style seen again reuses its class
        /// name.
        /// </summary>
        private Hashtable styleIndexes = new Hashtable();
        private StringCollection classNames = new StringCollection();
        /// <summary>
        /// Holds, at each index of classNames, either the InlineStyle or the raw rule body string
        /// for that class.
        /// </summary>
        private ArrayList classContents = new ArrayList();
        private ArrayList ruleTexts = new ArrayList();
        private string cachedCss;
        private string[] cachedRules;

        public CssStyleRegistry(string cssClassPrefix, bool isInImages) {
            this.prefix = cssClassPrefix;
            this.isInImages = isInImages;
        }

        public CssStyleRegistry(string cssClassPrefix)
            : this(cssClassPrefix, false) {
        }

        public CssStyleRegistry()
            : this(string.Empty) {
        }

        // Add an inline style into account
        public string GetClassName(InlineStyle value) {
            object obj = styleIndexes[value];
            if (obj != null)
                return classNames[(int)obj];

            // Determine class name
            string name = (this.isInImages ? "" : "eo_css_");
            // Numbering counts every entry, including AddClassName ones; with prefix "m" and two
            // existing entries the name is "eo_css_m3", or "m3" when isInImages is set.
            name = name + this.prefix + (classNames.Count + 1);

            // Remember it
            styleIndexes[value] = classNames.Add(name);
            classContents.Add(value);
            return name;
        }

        // Add a CSS class into account
        public string AddClassName(string className, string cssClasses) {
            // Not entered into styleIndexes, so the same name can be added twice and GetClassName
            // never returns it.
            classNames.Add(className);
            classContents.Add(cssClasses);
            return className;
        }

        // Modify an element's CssClass to contain *both* original classes and runtime generated classes
        public bool ApplyInlineStyle(ElementStyle s) {
            bool hasGeneratedClass = false;
            string cssClass = s.CssClass;
            if (StringHelpers.IsNonEmpty(s.CssText)) {
                cssClass = StringHelpers.JoinWords(cssClass, this.GetClassName(s.InlineStyle));
                hasGeneratedClass = true;
            }
            ((ICaptionedItem)s).Caption = cssClass;
            return hasGeneratedClass;
        }

        public string BuildStyleSheet(out string[] add) {
            // Cached?
            if (this.cachedCss != null) {
                add = this.cachedRules;
                return this.cachedCss;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("\r\n<style type=\"text/css\">\r\n");
            ruleTexts.Clear();

            ArrayList result = new ArrayList();
            for (int i = 0; i < classNames.Count; i++) {
                object o = classContents[i];
                if (o is InlineStyle) {
                    InlineStyle style = (InlineStyle)o;
                    sb.Append(string.Format(".{0} {{", classNames[i]));
                    // Lets a subclass adjust the style before its text is read; the base hook does
                    // nothing.
                    this.OnRenderStyle(style);

                    string text = style.GetCssText();
                    // Only inline-style rules enter ruleTexts, so a registry holding only
                    // AddClassName entries reports IsEmpty after building.
                    this.ruleTexts.Add(text.ToLower());
                    sb.Append(text);

                    result.Add(string.Format(".{0}|{1}", classNames[i], text));
                } else if (o is string) {
                    sb.Append(string.Format(".{0} {{", classNames[i]));
                    sb.Append((string)o);
                    result.Add(string.Format(".{0}|{1}", classNames[i], (string)o));
                }
                sb.Append("}\r\n");
            }
            sb.Append("</style>\r\n");

            // Sorting makes HasSameContent independent of registration order.
            ruleTexts.Sort();
            this.cachedCss = sb.ToString();
            this.cachedRules = (string[])result.ToArray(typeof(string));
            add = this.cachedRules;

            VELTELIX.Web.Runtime.Trace("CSS:{0}", this.cachedCss);
            return cachedCss;
        }

        // True if CSS is empty
        public bool IsEmpty() {
            return this.ruleTexts.Count == 0;
        }

        public string Prefix {
            get {
                return this.prefix;
            }
        }

        // Compare CSS content
        public bool HasSameContent(CssStyleRegistry style) {
            if (style == null)
                return false;

            // Number of rules does not match?
            if (this.ruleTexts.Count != style.ruleTexts.Count)
                return false;

            for (int i = 0; i < this.ruleTexts.Count; i++) {
                // Texts are lowercased, so rules differing only in letter case compare equal.
                if ((string)this.ruleTexts[i] != (string)style.ruleTexts[i])
                    return false;
            }

            return true;
        }
        protected virtual void OnRenderStyle(InlineStyle style) {
        }
    }
}
