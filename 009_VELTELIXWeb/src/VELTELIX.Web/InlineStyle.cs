/*
 * Holds a set of CSS property/value pairs for an element and turns them into CSS text. The main
 * values live in propValues, which is filled by parsing CSS text or by Add, Remove and the
 * indexer. A second table, _NewPropValues, collects "important" additions made through
 * AddImportant and AddIfMissing. GetCssText combines the two tables through CssHelpers.DiffState.
 * All storage, parsing, merging and comparison goes through DesignerServices.CssHelpers. IsDirty
 * is set by OnChanged on each main-table change, but the important table does not set it. Equality
 * and hashing consider the main table only.
 */
namespace VELTELIX.Web
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Web;
    using App.Internal;

    public class InlineStyle : IValueConverter
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsDirty;
        /// <summary>
        /// Created lazily by the first important addition. It stays null until then, which
        /// HasImportant and AddIfMissing account for.
        /// </summary>
        private Hashtable _NewPropValues;
        private Hashtable propValues;

        internal InlineStyle()
        {
            this.propValues = new Hashtable();
        }

        /// <summary>
        /// Keeps the given table itself rather than a copy, so later changes through either
        /// reference affect both.
        /// </summary>
        internal InlineStyle(Hashtable ht)
        {
            this.propValues = ht;
        }

        internal InlineStyle(string cssText) : this()
        {
            ParseCssText(this, cssText);
            // Parsing goes through OnChanged and marks the style dirty. Clearing the flag
            // afterwards makes a freshly loaded style count as unchanged, whereas Parse leaves the
            // flag set.
            this.IsDirty = false;
        }

        public bool IsEmpty
        {
            get
            {
                // Checks only the main table, so a style holding only important values still
                // reports empty.
                return this.propValues.Count == 0;
            }
        }

        object IValueConverter.Convert(object value)
        {
            // A null value asks for the live internal table, for example to persist it. A
            // Hashtable is wrapped as a new style that shares it. Any other value gives null.
            if (value == null)
            {
                return this.propValues;
            }
            if (value is Hashtable)
            {
                return new InlineStyle((Hashtable) value);
            }
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddImportant(string cssText)
        {
            if (this._NewPropValues == null)
            {
                this._NewPropValues = new Hashtable();
            }
            // The CSS text is parsed into a temporary table first and then merged into the
            // important table.
            Hashtable ht = new Hashtable();
            DesignerServices.CssHelpers.SaveState(ht, cssText);
            DesignerServices.CssHelpers.MergeState(this._NewPropValues, ht, null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddImportant(string propName, string propValue)
        {
            if (this._NewPropValues == null)
            {
                this._NewPropValues = new Hashtable();
            }
            DesignerServices.CssHelpers.SaveStateValue(this._NewPropValues, propName, propValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddIfMissing(string name, string propValue)
        {
            // Uses the raw Hashtable indexer, which gives null for a missing key. A value is added
            // only when the name is absent from both tables, so existing values are never
            // overwritten.
            if (this.propValues[name] == null)
            {
                bool flag = false;
                if ((this._NewPropValues != null) && (this._NewPropValues[name] != null))
                {
                    flag = true;
                }
                if (!flag)
                {
                    this.AddImportant(name, propValue);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ApplyBackground(ElementStyle style, string posX, string posY, string repeat)
        {
            // Position and repeat hints apply only when a background image is already set. Each
            // non-null argument is then added through AddIfMissing, so values already present are
            // kept.
            if (style.InlineStyle["background-image"] != null)
            {
                if (posX != null)
                {
                    style.InlineStyle.AddIfMissing("background-position-x", posX);
                }
                if (posY != null)
                {
                    style.InlineStyle.AddIfMissing("background-position-y", posY);
                }
                if (repeat != null)
                {
                    style.InlineStyle.AddIfMissing("background-repeat", repeat);
                }
            }
        }

        internal void SetBackgroundImage(string url)
        {
            // The URL is HTML-encoded before wrapping. For example, "a&b.png" becomes
            // url('a&amp;b.png').
            this.AddImportant("background-image", string.Format("url('{0}')", HttpUtility.HtmlEncode(url)));
        }

        /// <summary>
        /// Marks any change as dirty. The name argument is unused here, but overrides receive it.
        /// </summary>
        protected virtual void OnChanged(string name)
        {
            this.IsDirty = true;
        }

        internal static InlineStyle Parse(string cssText)
        {
            InlineStyle style = new InlineStyle();
            ParseCssText(style, cssText);
            style.OnChanged(null);
            return style;
        }

        private static void ParseCssText(InlineStyle style, string cssText)
        {
            DesignerServices.CssHelpers.SaveState(style.propValues, cssText);
            style.OnChanged(null);
        }

        public void Add(string propName, string propValue)
        {
            // Unlike AddImportant, this writes the main table and raises OnChanged.
            DesignerServices.CssHelpers.SaveStateValue(this.propValues, propName, propValue);
            this.OnChanged(propName);
        }

        public void Remove(string propName)
        {
            this.propValues.Remove(propName);
            this.OnChanged(propName);
        }

        public string this[string propName]
        {
            get
            {
                return DesignerServices.CssHelpers.LoadString(this.propValues, propName);
            }
            set
            {
                this.Add(propName, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetCssText()
        {
            // Returns an empty string only when both the main table and the important table are
            // empty.
            if ((this.propValues.Count > 0) || this.HasImportant())
            {
                return DesignerServices.CssHelpers.DiffState(this.propValues, this._NewPropValues);
            }
            return string.Empty;
        }

        public override string ToString()
        {
            // Serializes only the main table, so important additions appear in GetCssText but not
            // here.
            return DesignerServices.CssHelpers.SerializeState(this.propValues);
        }

        public static InlineStyle operator +(InlineStyle style1, InlineStyle style2)
        {
            // The result is a new style built by merging both main tables. Neither operand is
            // modified, and important values are not carried over.
            InlineStyle style3 = new InlineStyle();
            DesignerServices.CssHelpers.MergeState(style1.propValues, style2.propValues, style3.propValues);
            return style3;
        }

        public static InlineStyle operator +(InlineStyle style1, string cssText)
        {
            // The CSS text is first parsed into a temporary style, then merged as with two styles.
            return (style1 + new InlineStyle(cssText));
        }

        public override bool Equals(object obj)
        {
            InlineStyle style = obj as InlineStyle;
            if (style == null)
            {
                return false;
            }
            // Delegates to the == operator, which compares main tables with StatesEqual.
            return (style == this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetHashCode()
        {
            return DesignerServices.CssHelpers.CountEntries(this.propValues);
        }

        public static bool operator ==(InlineStyle style1, InlineStyle style2)
        {
            // The casts to object force reference comparison and avoid calling this operator
            // recursively.
            if ((object) style1 == (object) style2)
            {
                return true;
            }
            if (((object) style1 == null) || ((object) style2 == null))
            {
                return false;
            }
            return DesignerServices.CssHelpers.StatesEqual(style1.propValues, style2.propValues);
        }

        public static bool operator !=(InlineStyle style1, InlineStyle style2)
        {
            return !(style1 == style2);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string ColorToString(Color color)
        {
            if (color == Color.Empty)
            {
                return null;
            }
            System.Web.UI.WebControls.WebColorConverter converter = new System.Web.UI.WebControls.WebColorConverter();
            // The converter's name is lowercased, and "lightgray" is rewritten as "LightGrey". For
            // example, Color.LightGray gives "LightGrey", while Color.Red gives "red".
            string str = (string) converter.ConvertTo(color, typeof(string));
            if (str != null)
            {
                str = str.ToLower().Replace("lightgray", "LightGrey");
            }
            return str;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Color ParseColor(string s)
        {
            if (s == null)
            {
                return Color.Empty;
            }
            // Mirrors ColorToString by rewriting "lightgrey" back to "LightGray" before
            // conversion, so the two round-trip that color.
            s = s.ToLower().Replace("lightgrey", "LightGray");
            System.Web.UI.WebControls.WebColorConverter converter = new System.Web.UI.WebControls.WebColorConverter();
            return (System.Drawing.Color) converter.ConvertFrom(s);
        }

        internal InlineStyle Clone()
        {
            InlineStyle style = new InlineStyle();
            if (this.propValues != null)
            {
                // Hashtable.Clone is shallow, which is enough for the string values stored here.
                // The clone is marked dirty.
                style.propValues = (Hashtable) this.propValues.Clone();
            }
            if (this._NewPropValues != null)
            {
                style._NewPropValues = (Hashtable) this._NewPropValues.Clone();
            }
            style.IsDirty = true;
            return style;
        }

        internal InlineStyle SelectProperties(string[] propNames)
        {
            Hashtable values = new Hashtable();
            // Names with no value are skipped, so the result holds only the requested properties
            // that exist. Important values are not copied into the new style.
            foreach (string str in propNames)
            {
                string str2 = DesignerServices.CssHelpers.LoadString(this.propValues, str);
                if (str2 != null)
                {
                    DesignerServices.CssHelpers.SaveStateValue(values, str, str2);
                }
            }
            return new InlineStyle(values);
        }

        internal bool HasImportant()
        {
            return ((this._NewPropValues != null) && (this._NewPropValues.Count > 0));
        }
    }
}
