// Part of the stand-in for the native Chromium engine of VELTELIX.WebEngine (see StandInEngine.cs).
namespace StandIn
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Text.RegularExpressions;
    using HtmlAgilityPack;

    /// <summary>
    /// A loaded page: its URL, title and text blocks, laid out plainly with a fixed font metric
    /// (a character is half the font size wide, a line 1.25 times its height).
    /// </summary>
    internal class Page
    {
        private static readonly HashSet<string> BlockTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "ul", "ol", "tr", "table", "section", "article",
            "header", "footer", "nav", "aside", "main", "pre", "blockquote", "form", "hr", "dl", "dt", "dd",
            "address", "figure", "figcaption", "fieldset", "legend", "caption", "body", "html", "center"
        };

        private static readonly HashSet<string> HiddenTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "head", "script", "style", "title", "noscript", "template", "meta", "link"
        };

        private const int BodyMargin = 8;

        public readonly string Url;
        public readonly string Title;
        public readonly string Html;
        public readonly int HttpStatusCode;
        /// <summary>
        /// The top margin of the first printed page (points) that an @page :first rule of an added style sheet sets.
        /// </summary>
        public float FirstPageMarginTop;
        public readonly List<Block> Blocks = new List<Block>();
        private readonly HtmlDocument document;

        internal class Block
        {
            public string Tag;
            public string Text;
            public float FontSize;
            public bool Bold;
            public string Id;
            public bool PageBreakAfter;
            public RectangleF Box;
            public List<string> Lines;
            public List<float> LineTops;
        }

        public Page(string url, string html, int httpStatusCode)
        {
            Url = url;
            Html = html ?? string.Empty;
            HttpStatusCode = httpStatusCode;
            document = new HtmlDocument();
            document.LoadHtml(Html);
            HtmlNode titleNode = document.DocumentNode.SelectSingleNode("//title");
            Title = titleNode == null ? string.Empty : Collapse(HtmlEntity.DeEntitize(titleNode.InnerText)).Trim();
            StringBuilder text = new StringBuilder();
            string tag = "p";
            HtmlNode owner = null;
            Collect(document.DocumentNode, text, ref tag, ref owner);
            Flush(text, tag, owner);
        }

        /// <summary>
        /// A page of plain text (text/plain responses): one block per line.
        /// </summary>
        public static Page FromText(string url, string text, int httpStatusCode)
        {
            StringBuilder html = new StringBuilder("<html><body>");
            foreach (string line in text.Replace("\r", "").Split('\n'))
                html.Append("<div>").Append(HtmlDocument.HtmlEncode(line)).Append("</div>");
            return new Page(url, html.Append("</body></html>").ToString(), httpStatusCode);
        }

        private void Collect(HtmlNode node, StringBuilder text, ref string tag, ref HtmlNode owner)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    text.Append(HtmlEntity.DeEntitize(((HtmlTextNode)child).Text));
                    continue;
                }
                if (child.NodeType != HtmlNodeType.Element || HiddenTags.Contains(child.Name)) continue;
                if (IsHidden(child)) continue;
                if (child.Name == "br")
                {
                    Flush(text, tag, owner);
                    continue;
                }
                if (!BlockTags.Contains(child.Name))
                {
                    if (child.Name == "td" || child.Name == "th") text.Append(' ');
                    if (owner == null && !string.IsNullOrEmpty(child.Id)) owner = child;
                    Collect(child, text, ref tag, ref owner);
                    continue;
                }
                Flush(text, tag, owner);
                string inner = child.Name;
                HtmlNode innerOwner = child;
                int first = Blocks.Count;
                Collect(child, text, ref inner, ref innerOwner);
                Flush(text, inner, innerOwner);
                // A block's page break comes after its last line, whichever element inside it holds that line.
                if (Blocks.Count > first && BreaksAfter(child)) Blocks[Blocks.Count - 1].PageBreakAfter = true;
                tag = node.Name;
                owner = null;
            }
        }

        private static bool IsHidden(HtmlNode element)
        {
            string style = element.GetAttributeValue("style", string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            // a VELTELIX.Web dialog written hidden with its initial state Visible: its client script (Dialog.js) shows it at load
            return (style.Contains("display:none") && element.GetAttributeValue("data-eo-dialog", null) != "1") || element.Attributes.Contains("hidden");
        }

        private static bool BreaksAfter(HtmlNode element)
        {
            string style = element.GetAttributeValue("style", string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            return style.Contains("page-break-after:always") || style.Contains("break-after:page");
        }

        private void Flush(StringBuilder text, string tag, HtmlNode owner)
        {
            string s = Collapse(text.ToString()).Trim();
            text.Length = 0;
            if (s.Length == 0) return;
            Block block = new Block();
            if (owner != null) block.Id = string.IsNullOrEmpty(owner.Id) ? null : owner.Id;
            block.Tag = tag.ToLowerInvariant();
            block.Text = s;
            block.FontSize = FontSizeOf(block.Tag);
            block.Bold = block.Tag.Length == 2 && block.Tag[0] == 'h' && char.IsDigit(block.Tag[1]);
            Blocks.Add(block);
        }

        private static float FontSizeOf(string tag)
        {
            switch (tag)
            {
                case "h1": return 32;
                case "h2": return 24;
                case "h3": return 19;
                default: return 16;
            }
        }

        private static string Collapse(string s)
        {
            return Regex.Replace(s, @"\s+", " ");
        }

        /// <summary>
        /// The page's text, a line per block.
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Block b in Blocks)
                {
                    if (sb.Length > 0) sb.Append('\n');
                    sb.Append(b.Text);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Wraps text into lines of at most the given number of characters, breaking at spaces.
        /// </summary>
        public static List<string> Wrap(string text, int maxChars)
        {
            List<string> lines = new List<string>();
            if (maxChars < 1) maxChars = 1;
            StringBuilder line = new StringBuilder();
            foreach (string word in text.Split(' '))
            {
                string w = word;
                while (w.Length > maxChars)
                {
                    if (line.Length > 0) { lines.Add(line.ToString()); line.Length = 0; }
                    lines.Add(w.Substring(0, maxChars));
                    w = w.Substring(maxChars);
                }
                if (line.Length > 0 && line.Length + 1 + w.Length > maxChars) { lines.Add(line.ToString()); line.Length = 0; }
                if (line.Length > 0) line.Append(' ');
                line.Append(w);
            }
            if (line.Length > 0) lines.Add(line.ToString());
            return lines;
        }

        /// <summary>
        /// The size of the laid-out content in a viewport of the given width (CSS pixels).
        /// </summary>
        public Size GetContentSize(int viewportWidth)
        {
            int width = Math.Max(viewportWidth, 1);
            float bottom = Layout(width);
            return new Size(width, Blocks.Count == 0 ? 0 : (int)Math.Ceiling(bottom) + BodyMargin);
        }

        /// <summary>
        /// Lays the blocks out in a viewport of the given width: sets each block's box and its lines' tops
        /// (CSS pixels) and returns the bottom of the last block.
        /// </summary>
        public float Layout(int viewportWidth)
        {
            float y = BodyMargin;
            float width = Math.Max(viewportWidth - 2 * BodyMargin, 1);
            foreach (Block b in Blocks)
            {
                float lineHeight = b.FontSize * 1.25f;
                b.Lines = Wrap(b.Text, (int)(width / (b.FontSize / 2)));
                b.LineTops = new List<float>();
                foreach (string line in b.Lines)
                {
                    b.LineTops.Add(y);
                    y += lineHeight;
                }
                b.Box = new RectangleF(BodyMargin, b.LineTops[0], width, b.Lines.Count * lineHeight);
                y += b.FontSize / 2;
            }
            return y;
        }

        /// <summary>
        /// Draws the text as Layout lays it out in a view of the given width (CSS pixels = device pixels): black,
        /// a sans-serif font of about each block's size, bold for headings.
        /// </summary>
        public void Draw(Graphics g, int viewportWidth)
        {
            float y = BodyMargin;
            float width = Math.Max(viewportWidth - 2 * BodyMargin, 1);
            foreach (Block b in Blocks)
            {
                // Sans-serif glyphs run a little wider than the layout's half-size character: a tenth smaller fits.
                using (Font font = new Font(FontFamily.GenericSansSerif, b.FontSize * 0.9f, b.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel))
                {
                    foreach (string line in Wrap(b.Text, (int)(width / (b.FontSize / 2))))
                    {
                        g.DrawString(line, font, Brushes.Black, BodyMargin, y);
                        y += b.FontSize * 1.25f;
                    }
                }
                y += b.FontSize / 2;
            }
        }

        private static readonly Regex AddedStyleSheet = new Regex(@"createElement\('style'\)[\s\S]*window\.atob\('([A-Za-z0-9+/=]*)'\)");
        private static readonly Regex FirstPageMargin = new Regex(@"@page\s*:first\s*\{[^}]*margin-top\s*:\s*([\d.]+)\s*(in|cm|mm|pt|px)", RegexOptions.IgnoreCase);

        /// <summary>
        /// A style sheet the page is given (VELTELIX.Pdf's PdfRenderer adds the user's style sheet and the start
        /// position of a continued conversion this way): only its @page :first top margin counts here.
        /// </summary>
        private void AddStyleSheet(string css)
        {
            Match m = FirstPageMargin.Match(css);
            if (!m.Success) return;
            float value = float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            switch (m.Groups[2].Value.ToLowerInvariant())
            {
                case "in": FirstPageMarginTop = value * 72; break;
                case "cm": FirstPageMarginTop = value * 72 / 2.54f; break;
                case "mm": FirstPageMarginTop = value * 72 / 25.4f; break;
                case "px": FirstPageMarginTop = value * 0.75f; break;
                default: FirstPageMarginTop = value; break;
            }
        }

        private static readonly Regex CallArguments = new Regex(@"null|""(?:[^""\\]|\\.)*""|'(?:[^'\\]|\\.)*'|-?\d+");

        /// <summary>
        /// The answer of VELTELIX.Pdf's form script (PdfRenderer.CollectFormData), computed from the page's first
        /// form as the script does for its inputs: [action URL, method, names, values] of text, email, hidden,
        /// password, checked checkboxes and radios, the submit button named (or any), an image button's x/y
        /// (the script's textarea and select values are not emulated).
        /// </summary>
        private object[] CollectFormData(string script)
        {
            int call = script.LastIndexOf("})(");
            MatchCollection args = CallArguments.Matches(script.Substring(call + 3));
            string buttonName = args.Count > 1 ? Unquote(args[1].Value) : null;
            string x = args.Count > 2 && args[2].Value != "null" ? args[2].Value : null;
            string y = args.Count > 3 && args[3].Value != "null" ? args[3].Value : null;
            List<object> names = new List<object>(), values = new List<object>();
            string action = null, method = null;
            HtmlNode form = document.DocumentNode.SelectSingleNode("//form");
            if (form != null)
            {
                string target = form.GetAttributeValue("action", string.Empty);
                Uri baseUri, resolved;
                action = Uri.TryCreate(Url, UriKind.Absolute, out baseUri) && Uri.TryCreate(baseUri, HtmlEntity.DeEntitize(target), out resolved) ? resolved.AbsoluteUri : Url;
                method = form.GetAttributeValue("method", "get").ToLowerInvariant();
                foreach (HtmlNode input in form.Descendants("input"))
                {
                    string type = input.GetAttributeValue("type", "text").ToLowerInvariant();
                    string name = input.GetAttributeValue("name", string.Empty);
                    string value = HtmlEntity.DeEntitize(input.GetAttributeValue("value", string.Empty));
                    bool isChecked = input.Attributes.Contains("checked");
                    if (type == "text" || type == "email" || type == "hidden" || type == "password" || ((type == "checkbox" || type == "radio") && isChecked))
                    {
                        names.Add(name); values.Add(value);
                    }
                    else if ((type == "submit" || type == "image") && (buttonName == null || name == buttonName))
                    {
                        if (type == "submit" || name.Length > 0) { names.Add(name); values.Add(value); }
                        if (type == "image" && x != null) { names.Add(name.Length > 0 ? name + ".x" : "x"); values.Add(x); }
                        if (type == "image" && y != null) { names.Add(name.Length > 0 ? name + ".y" : "y"); values.Add(y); }
                    }
                }
            }
            return new object[] { action, method, names.ToArray(), values.ToArray() };
        }

        private static string Unquote(string literal)
        {
            if (literal == "null" || literal.Length < 2) return null;
            return Regex.Unescape(literal.Substring(1, literal.Length - 2));
        }

        private static readonly Regex ElementById = new Regex(
            @"^document\.getElementById\(\s*['""]([^'""]+)['""]\s*\)\.(innerText|textContent|innerHTML|outerHTML|value|id|tagName)$");

        /// <summary>
        /// The value of a script the stand-in can compute from the page (a property of the document, location,
        /// window or an element found by ID); found is false for any other script, which it can not run.
        /// </summary>
        public object Evaluate(string script, Size viewport, out bool found)
        {
            found = true;
            string s = (script ?? string.Empty).Trim().TrimEnd(';').Trim();
            if (s.StartsWith("return ")) s = s.Substring(7).Trim();
            switch (s)
            {
                case "document.title": return Title;
                case "document.URL":
                case "document.location.href":
                case "location.href":
                case "window.location.href": return Url;
                case "document.readyState": return "complete";
                case "document.body.innerText":
                case "document.body.textContent":
                case "document.documentElement.innerText": return Text;
                case "document.documentElement.outerHTML": return document.DocumentNode.OuterHtml;
                case "document.body.innerHTML":
                    {
                        HtmlNode body = document.DocumentNode.SelectSingleNode("//body");
                        return body == null ? string.Empty : body.InnerHtml;
                    }
                case "document.body.scrollHeight":
                case "document.documentElement.scrollHeight": return (double)GetContentSize(viewport.Width).Height;
                case "document.body.scrollWidth":
                case "document.documentElement.scrollWidth": return (double)GetContentSize(viewport.Width).Width;
                case "window.innerWidth": return (double)viewport.Width;
                case "window.innerHeight": return (double)viewport.Height;
            }
            if (s.Contains("var collectFormData = function(doc)")) return CollectFormData(s);
            Match style = AddedStyleSheet.Match(s);
            if (style.Success)
            {
                AddStyleSheet(Encoding.UTF8.GetString(Convert.FromBase64String(style.Groups[1].Value)));
                return null;
            }
            Match m = ElementById.Match(s);
            if (m.Success)
            {
                HtmlNode e = document.GetElementbyId(m.Groups[1].Value);
                if (e == null) return null;
                switch (m.Groups[2].Value)
                {
                    case "innerHTML": return e.InnerHtml;
                    case "outerHTML": return e.OuterHtml;
                    case "value": return e.GetAttributeValue("value", string.Empty);
                    case "id": return e.Id;
                    case "tagName": return e.Name.ToUpperInvariant();
                    default: return Collapse(HtmlEntity.DeEntitize(e.InnerText)).Trim();
                }
            }
            found = false;
            return null;
        }
    }
}
