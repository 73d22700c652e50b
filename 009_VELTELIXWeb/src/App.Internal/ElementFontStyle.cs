using System;
using System.Web.UI.WebControls;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>The font settings of an <see cref="ElementStyle"/>, kept as CSS declarations of its inline style.</summary>
    internal class ElementFontStyle : IFontSettings
    {
        private readonly ElementStyle style;

        public ElementFontStyle(ElementStyle style)
        {
            this.style = style;
        }

        private string Get(string name)
        {
            return style.InlineStyle[name];
        }

        private void Set(string name, string value)
        {
            if (value == null)
                style.InlineStyle.Remove(name);
            else
                style.InlineStyle[name] = value;
            style.CssText = style.InlineStyle.ToString();
        }

        private bool HasDecoration(string value)
        {
            string decoration = Get("text-decoration");
            return decoration != null && decoration.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void SetDecoration(string value, bool on)
        {
            string decoration = (Get("text-decoration") ?? string.Empty).Replace("none", string.Empty);
            decoration = (" " + decoration + " ").Replace(" " + value + " ", " ").Trim();
            if (on)
                decoration = (decoration + " " + value).Trim();
            Set("text-decoration", decoration.Length == 0 ? null : decoration);
        }

        public bool IsBold
        {
            get { string w = Get("font-weight"); return w == "bold" || w == "bolder" || w == "700" || w == "800" || w == "900"; }
            set { Set("font-weight", value ? "bold" : null); }
        }

        public bool IsItalic
        {
            get { return Get("font-style") == "italic"; }
            set { Set("font-style", value ? "italic" : null); }
        }

        public string FontName
        {
            get { string[] names = FontNames; return names.Length > 0 ? names[0] : string.Empty; }
            set { FontNames = StringHelpers.IsNonEmpty(value) ? new string[] { value } : new string[0]; }
        }

        public string[] FontNames
        {
            get
            {
                string family = Get("font-family");
                if (!StringHelpers.IsNonEmpty(family))
                    return new string[0];
                string[] names = family.Split(',');
                for (int i = 0; i < names.Length; i++)
                    names[i] = names[i].Trim().Trim('\'', '"');
                return names;
            }
            set { Set("font-family", value == null || value.Length == 0 ? null : string.Join(",", value)); }
        }

        public bool IsUnderline
        {
            get { return HasDecoration("underline"); }
            set { SetDecoration("underline", value); }
        }

        public bool IsStrikeout
        {
            get { return HasDecoration("line-through"); }
            set { SetDecoration("line-through", value); }
        }

        public bool IsOverline
        {
            get { return HasDecoration("overline"); }
            set { SetDecoration("overline", value); }
        }

        public FontUnit FontSize
        {
            get { string size = Get("font-size"); return StringHelpers.IsNonEmpty(size) ? FontUnit.Parse(size, System.Globalization.CultureInfo.InvariantCulture) : FontUnit.Empty; }
            set { Set("font-size", value.IsEmpty ? null : value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        }
    }
}
