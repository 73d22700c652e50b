using System.Collections;

namespace App.Internal
{
    internal partial class CssStyle
    {
        private partial class BackgroundPositionProperty
        {
            /// <summary>
            /// Applies one token of a "background-position" value: "left"/"right" set x, "top"/"bottom" set y,
            /// "center" and lengths set x when first, else y.
            /// </summary>
            public void Apply(Hashtable outdict, string token, bool first)
            {
                string lower = token.ToLowerInvariant();
                int side = (lower == "left" || lower == "right") ? 0 : (lower == "top" || lower == "bottom") ? 1 : (first ? 0 : 1);
                subProperties[side].Apply(outdict, token);
            }
        }
    }
}
