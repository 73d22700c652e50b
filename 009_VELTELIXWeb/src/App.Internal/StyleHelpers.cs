/*
 * Static helpers for style output. They classify CSS HTML as a link or a style block, emit it to
 * the page through one of three paths, merge two ElementStyles, and map ScrollBars values to
 * overflow declarations.
 */
using System;
using System.Web;
using System.Web.UI;
using VELTELIX.Web;
using System.Web.UI.WebControls;

namespace App.Internal {
    // Helper functions
    internal class StyleHelpers {
        // True if the input string looks like a CSS <LINK>
        internal static bool IsLinkElement(string s) {
            // Leading whitespace is ignored and the tag name is matched without regard to case.
            s = s.Trim();
            return s.ToLower().StartsWith("<link");
        }

        private static string ExtractStyleContent(string cssHtml) {
            if (IsLinkElement(cssHtml)) return cssHtml;

            // Returns the text between the first '>' and the next '<'. For example,
            // "<style>a{}</style>" gives "a{}". With no '>', the input comes back unchanged, and
            // with no later '<' the text runs to the end.
            int contentStart = cssHtml.IndexOf(">");
            if (contentStart < 0)
                return cssHtml;
            contentStart++;

            int contentEnd = cssHtml.IndexOf("<", contentStart);
            if (contentEnd < 0)
                contentEnd = cssHtml.Length;

            return cssHtml.Substring(contentStart, contentEnd - contentStart);
        }

        // Emit the specified CSS HTML (either <style> or <link>) to the current client.
        public static void RegisterStyleBlock(Page page, string cssId, string cssHtml, bool isAjaxCallback, HtmlTextWriter writer) {
            string includeScript = string.Empty;
            if (isAjaxCallback) {
                // On an AJAX callback the HTML goes into a hidden div, and a script stores the
                // encoded HTML in window[cssId + "_js"]. Both are registered as one script block
                // under cssId.
                includeScript = string.Format("{0}window[\"{1}\"]={2};{3}",
                            "\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\n",
                            cssId + "_js",
                            ObjectScripter.EncodeString(cssHtml),
                            "\r\n//]]>\r\n</script>");

                string html = string.Format("<div style=\"display:none\" id=\"{0}\">{1}</div>{2}", cssId, cssHtml, includeScript);
                ClientScripts.RegisterScriptBlock(page, cssId, html);
                return;
            }

            string cssContent = ExtractStyleContent(cssHtml);
            if (writer == null) {
                // With no writer, only the stripped content is registered in the head. If that
                // registration fails, the stripped content is passed to the init script
                // registration instead.
                if (!HeadControl.RegisterStyle(page, cssId, cssContent)) {
                    ClientScripts.AddInitScript(cssId, cssContent);
                    return;
                }
            } else {
                // With a writer, the full HTML, tags included, is written in place.
                writer.Write(cssHtml);
            }
        }

        public static ElementStyle MergeElementStyles(ElementStyle source, ElementStyle target) {
            // An empty side returns the other ElementStyle instance itself, not a copy.
            if (source == null || source.IsEmpty)
                return target;
            if (target == null || target.IsEmpty)
                return source;

            ElementStyle style = new ElementStyle();
            style.CssClass = StringHelpers.JoinWords(source.CssClass, target.CssClass);
            // The class lists are joined, and the inline styles are combined with InlineStyle's +
            // operator and stored back as text.
            style.CssText = (source.InlineStyle + target.InlineStyle).ToString();
            return style;
        }

        // Convert ScrollBars enum to CSS
        public static string GetOverflowCss(VELTELIX.Web.ScrollBars scrollbars, bool px) {
            // The px branch and the plain branch give different declarations for the same value;
            // for example, Vertical gives "overflow-y:hidden;" in the px branch and
            // "overflow-y:scroll;" in the plain branch.
            if (px) {
                switch (scrollbars) {
                    case VELTELIX.Web.ScrollBars.Auto:
                        return "overflow-x:auto;overflow-y:hidden;";
                    case VELTELIX.Web.ScrollBars.Horizontal:
                        return "overflow-x:scroll;overflow-y:hidden;";
                    case VELTELIX.Web.ScrollBars.Vertical:
                        return "overflow-y:hidden;";
                    case VELTELIX.Web.ScrollBars.Both:
                        return "overflow-x:scroll;overflow-y:hidden";
                }
            } else {
                switch (scrollbars) {
                    case VELTELIX.Web.ScrollBars.Auto:
                        return "overflow:auto;";
                    case VELTELIX.Web.ScrollBars.Horizontal:
                        return "overflow-x:scroll;";
                    case VELTELIX.Web.ScrollBars.Vertical:
                        return "overflow-y:scroll;";
                    case VELTELIX.Web.ScrollBars.Both:
                        return "overflow:scroll";
                }
            }
            // Any value not matched above, in either branch, gives an empty string.
            return string.Empty;
        }
    }
}
