/*
 * Adapts CSS handling to a state-serializer and design-time editor interface, passing the state
 * calls straight to CssStyle. SetDefault creates the CssStyleRegistry that SetStyle and GetDefault
 * share, so it has to run first. SetStyle moves an element's inline CSS into a generated class,
 * and GetDefault builds the sheet for every class gathered, optionally merged with another CSS
 * fragment through ScopedStyleRewriter. The remaining methods turn backslashes in style names into
 * slashes, write collected link and style entries, and pull the address out of a url(...) value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal {
    internal class StyleRenderer : IStateSerializer {
        /// <summary>
        /// Created by SetDefault with isInImages set, so generated names have no eo_css_ part; null
        /// until then.
        /// </summary>
        private CssStyleRegistry InlineCssAccumulator;

        public void SaveState(Hashtable result, string bindingValue) {
            CssStyle.ParseDeclarations(result, bindingValue);
        }

        public void SaveStateValue(Hashtable result, string bindingValue, string bindingPath) {
            CssStyle.ApplyDeclaration(result, bindingValue, bindingPath);
        }

        public void MergeState(Hashtable result, Hashtable fields, Hashtable datafields) {
            CssStyle.MergeTables(result, fields, datafields);
        }

        public string LoadString(Hashtable clientProperties, string id) {
            return CssStyle.GetValue(clientProperties, id);
        }

        public string DiffState(Hashtable fields, Hashtable clientProperties) {
            return CssStyle.Compact(fields, clientProperties);
        }

        public string SerializeState(Hashtable clientProperties) {
            return CssStyle.Serialize(clientProperties);
        }

        public int CountEntries(Hashtable clientProperties) {
            return CssStyle.ComputeChecksum(clientProperties);
        }

        public bool StatesEqual(Hashtable clientProperties, Hashtable requestStateHash) {
            return CssStyle.ContentsEqual(clientProperties, requestStateHash);
        }

        // UITypeEditor related stuffs

        public UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            // When StyleEditorBridge reports build-style support, its modal editor is used;
            // otherwise StyleBuilderEditor decides the edit style and does the editing.
            if (StyleEditorBridge.HasBuildStyle)
                return UITypeEditorEditStyle.Modal;
            return StyleBuilderEditor.GetEditStyle(context);
        }

        public object EditValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value) {
            if (StyleEditorBridge.HasBuildStyle)
                return StyleEditorBridge.EditStyleValue(ctx, provider, value);

            return StyleBuilderEditor.EditValue(ctx, value);
        }

        // CSS helper class
        public void SetDefault(string cssClassPrefix) {
            InlineCssAccumulator = new CssStyleRegistry(cssClassPrefix, true);
        }

        public string GetDefault(string web2ForVbCs3) {
            string[] _;
            // The rule array output is not needed here.
            string css = InlineCssAccumulator.BuildStyleSheet(out _);
            if (StringHelpers.IsNonEmpty(web2ForVbCs3))
                css = new ScopedStyleRewriter(web2ForVbCs3, css).ToString();
            css = css.Trim();
            return css;
        }

        public void SetStyle(ElementStyle style) {
            // ApplyInlineStyle leaves the combined class list in Caption; copying it to CssClass
            // and clearing CssText makes the element use the generated class instead of inline
            // CSS.
            InlineCssAccumulator.ApplyInlineStyle(style);
            string cssClass = ((ICaptionedItem)style).Caption;
            style.CssClass = cssClass;
            style.CssText = null;
        }

        public string GetRenderedName(IStyledRenderer renderer, string url) {
            url = renderer.GetStyleName(url);
            // A null name from the renderer passes through as null.
            if (url == null)
                return null;

            char[] charArray = url.ToCharArray();
            for (int i = 0; i < charArray.Length; i++) {
                // Only a lone backslash turns into a forward slash; runs of two or more stay.
                // "img\a.png" becomes "img/a.png", while "img\\a.png" is unchanged.
                switch (charArray[i]) {
                    case '\\':
                        if (i > 0 && charArray[i - 1] == '\\')
                            continue;
                        if (i < charArray.Length - 1 && charArray[i + 1] == '\\')
                            continue;
                        charArray[i] = '/';
                        break;
                    default:
                        break;
                }
            }

            url = new string(charArray);
            return url;
        }

        public void RenderList(HtmlTextWriter writer, ArrayList alreadyIncluded) {
            // A null or empty list writes nothing.
            if (alreadyIncluded != null && alreadyIncluded.Count > 0) {
                ArrayList includes = null, styles = null;
                // Link elements are written first, one per line, and all other entries go into a
                // single style block after them; order inside each group is kept.
                foreach (string s in alreadyIncluded) {
                    if (StyleHelpers.IsLinkElement(s)) {
                        if (includes == null)
                            includes = new ArrayList();
                        includes.Add(s);
                    } else {
                        if (styles == null)
                            styles = new ArrayList();
                        styles.Add(s);
                    }
                }

                if (includes != null) {
                    foreach (string s in includes) {
                        writer.WriteLine(s);
                    }
                }

                if (styles != null) {
                    writer.Write("<style type=\"text/css\">");
                    foreach (string s in styles) {
                        writer.WriteLine(s);
                    }
                    writer.Write("</style>");
                }
            }
        }

        public string GetAlias(string backImage) {
            if (backImage == null)
                return null;

            backImage = backImage.Trim();
            if (backImage == string.Empty)
                return null;

            // The url( check ignores case and needs at least one character after the parenthesis.
            if (backImage.Length > 4 && string.Compare(backImage.Substring(0, 4), "url(", true) == 0) {
                int start = -1, end = -1;
                char c = backImage[4];
                // A quoted value ends at the matching quote, so url("a.png") gives a.png; an
                // unquoted one ends at the first ')', so url(a.png) gives a.png. A missing
                // terminator returns null.
                if (c == '"' || c == '\'') {
                    start = 5;
                    end = backImage.IndexOf(c, 5);
                    if (end < 0)
                        return null;
                } else {
                    start = 4;
                    end = backImage.IndexOf(')', 4);
                    if (end < 0)
                        return null;
                }

                backImage = backImage.Substring(start, end - start);
                // Entity references in the address are decoded, so &amp; becomes &.
                return HttpUtility.HtmlDecode(backImage);
            }
            return null;
        }

        // Helper class to join a CSS fragment with generated CSS, dropping the fragment's rules that the generated CSS redefines
        private class ScopedStyleRewriter {
            private string result;
            /// <summary>
            /// Selectors found in the generated CSS; the stored empty string only makes the
            /// Hashtable lookup return non-null.
            /// </summary>
            private Hashtable declaredSelectors = new Hashtable();
            private const string RemovedMarker = "$$TO_BE_REMOVED$$";

            public ScopedStyleRewriter(string web2Fragment, string eoCombined) {
                // Matches a dot, then the shortest text up to a brace block: group 1 is the
                // selector without its leading dot, group 2 the block. For ".a { color:red }"
                // group 1 is "a".
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\.([\s\S]+?)(\{[\s\S]+?\})");
                System.Text.RegularExpressions.MatchCollection mc = re.Matches(eoCombined);

                // Collect the selectors declared in the generated CSS
                foreach (System.Text.RegularExpressions.Match m in mc) {
                    string name = m.Groups[1].Value.Trim();
                    this.declaredSelectors[name] = string.Empty;
                }

                // Mark the fragment's rules whose selectors are already declared
                web2Fragment = re.Replace(web2Fragment, new System.Text.RegularExpressions.MatchEvaluator(this.ReplaceDeclared));

                // Remove the markers
                System.IO.StringReader sr = new System.IO.StringReader(web2Fragment);
                string line = null;
                web2Fragment = string.Empty;
                while ((line = sr.ReadLine()) != null) {
                    string trimLine = line.Trim();
                    // A line ending in the marker after trimming loses the marker and its line
                    // break, so a removed rule that filled its own line vanishes; other lines keep
                    // their text and get CRLF back.
                    if (trimLine.EndsWith(RemovedMarker))
                        line = trimLine.Substring(0, trimLine.Length - RemovedMarker.Length);
                    else
                        line += "\r\n";
                    web2Fragment += line;
                }
                web2Fragment = web2Fragment.Trim();

                // Concatenate the fragment and the generated CSS
                this.result = web2Fragment + eoCombined;
            }

            private string ReplaceDeclared(System.Text.RegularExpressions.Match m) {
                string name = m.Groups[1].Value.Trim();
                // A fragment rule whose selector the generated CSS also declares becomes the
                // marker; any other match is returned as is.
                if (this.declaredSelectors[name] != null)
                    return RemovedMarker;
                else
                    return m.Value;
            }
            public override string ToString() {
                return this.result;
            }
        }
    }
}
