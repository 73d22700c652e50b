/*
 * Models a laid-out HTML page as a tree of HtmlElement wrappers rooted at the body, with DOM-style
 * lookups by id, name, tag and class. The constructor that takes a PdfDocument lays the tree out
 * at once with a given PageLayouter. The dpi-only constructor leaves layout to RenderBody, which
 * builds a layouter from spans, and leaves the document to AttachDocument, which also supplies a
 * page index. Elements are registered per box so FindElement can map a layout box back to its
 * wrapper. Every lookup walks the tree through one recursive search.
 */
using System;
using System.Collections.Generic;
using Pdf.Internal;
using System.Text.RegularExpressions;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// Represents a HTML structure.
    /// </summary>
    public class HtmlDocument
    {
        /// <summary>
        /// Null after the dpi-only constructor until AttachDocument sets it.
        /// </summary>
        private PdfDocument document;
        private HtmlElement body;
        private double dpiX;
        private double dpiY;
        private string title;

        /// <summary>
        /// Box-to-element map filled by RegisterElement; AttachDocument walks it, so only
        /// registered elements receive the document.
        /// </summary>
        private Dictionary<HtmlBox, HtmlElement> elementsByBox = new Dictionary<HtmlBox, HtmlElement>();

        /// <summary>
        /// Builds the tree without a layout or a PdfDocument; RenderBody is what applies a layout
        /// to a tree built this way.
        /// </summary>
        internal HtmlDocument(double dpiX, double dpiY, HtmlBox rootBox)
        {
            this.dpiX = dpiX;
            this.dpiY = dpiY;
            this.body = new HtmlElement(this, null, rootBox);
        }

        internal void RenderBody(HtmlToPdfOptions options, SpanView[] spans, float scale, int offset)
        {
            List<PageSlice> slices = new List<PageSlice>();
            // Slices the spans into PageSlice entries, passing null and zero for the other
            // arguments; the layouter then starts at StartPosition times scale, e.g. 100 × 0.5 =
            // 50.
            SpanList.BuildPages(null, null, 0, spans, slices);
            int intMetric1, intMetric2;
            float floatMetric1, floatMetric2;
            options.GetPageMetrics(out intMetric1, out intMetric2, out floatMetric1, out floatMetric2);
            float startPosition = options.StartPosition * scale;
            PageLayouter layouter = new PageLayouter(slices.ToArray(), null, null, options.OutputArea.Location, 0, startPosition, intMetric1, intMetric2, floatMetric1, floatMetric2, scale);
            this.body.ApplyLayout(layouter, offset);
        }
        internal HtmlDocument(PdfDocument document, HtmlBox rootBox, string title, PageLayouter layouter, double dpiX, double dpiY)
        {
            this.dpiX = dpiX;
            this.dpiY = dpiY;
            this.document = document;
            this.body = new HtmlElement(this, null, rootBox);
            this.title = title;
            // All fields are assigned before ApplyLayout, so layout code that reads them sees the
            // final values.
            this.body.ApplyLayout(layouter, 0);
        }
        internal PdfDocument GetPdfDocument()
        {
            return this.document;
        }
        internal HtmlElement FindElement(HtmlBox box)
        {
            HtmlElement element = null;
            // An unregistered box yields null, since TryGetValue leaves the out value at its
            // default.
            this.elementsByBox.TryGetValue(box, out element);
            return element;
        }
        internal void RegisterElement(HtmlBox box, HtmlElement element)
        {
            this.elementsByBox[box] = element;
        }



        /// <summary>
        /// Selects which element property FindElements compares and whether case is ignored.
        /// </summary>
        enum SearchType : int
        {
            ById = 0,
            ByName,
            ByTagName,
            ByClassName
        }

        /// <summary>
        /// Pre-order depth-first search from element. With results null it stops at the first
        /// match, checking an element before its children, and returns it; otherwise it appends
        /// each match to results in document order and returns null.
        /// </summary>
        static HtmlElement FindElements(HtmlElement element, SearchType type, string text, Regex pattern, List<HtmlElement> results)
        {
            string value = null;
            bool ignoreCase = false;
            switch (type)
            {
                case SearchType.ById:
                    value = element.ID;
                    break;
                case SearchType.ByName:
                    value = element.Name;
                    break;
                case SearchType.ByTagName:
                    value = element.TagName;
                    ignoreCase = true;
                    break;
                case SearchType.ByClassName:
                    value = element.ClassName;
                    ignoreCase = true;
                    break;
            }
            bool matched = false;
            // An element with no value for the searched property never matches, but its children
            // are still searched.
            if (value != null)
            {
                if (text != null)
                {
                    // Text mode compares the whole value, except for class names, where any
                    // space-separated token may match: "btn  primary" splits into "btn", "",
                    // "primary", so "PRIMARY" matches.
                    if (type == SearchType.ByClassName)
                    {
                        string[] classNames = value.Split(' ');
                        for (int i = 0; i < classNames.Length; i++)
                        {
                            classNames[i] = classNames[i].Trim();
                            matched = string.Compare(classNames[i], text, ignoreCase) == 0;
                            if (matched)
                                break;
                        }
                    }
                    else
                        matched = string.Compare(value, text, ignoreCase) == 0;
                }
                else
                {
                    // Pattern mode needs the first regex match to span the whole value: "d.v"
                    // matches "div" but not "divx", where the match covers only 3 of 4 characters.
                    // For class names the pattern sees the whole attribute, not single tokens.
                    Match match = pattern.Match(value);
                    if (match != null && match.Success && match.Index == 0 && match.Length == value.Length)
                        matched = true;
                    else
                        matched = false;
                }
            }
            if (matched)
            {
                if (results == null) return element;
                results.Add(element);
            }
            foreach (HtmlElement child in element.ChildElements)
            {
                // In collecting mode the child call appends its own matches and returns null, so
                // each match is added once.
                HtmlElement found = FindElements(child, type, text, pattern, results);
                if (found != null)
                {
                    if (results == null) return found;
                    results.Add(found);
                }
            }
            return null;
        }


        /// <summary>
        /// Gets the title of the page.
        /// </summary>
        public string Title { get { return this.title; } }
        /// <summary>
        /// Gets the horizontal resolution of the document, expressed in dots per inch.
        /// </summary>
        public double DpiX { get { return this.dpiX; } }
        /// <summary>
        /// Gets the vertical resolution of the document, expressed in dots per inch.
        /// </summary>
        public double DpiY { get { return this.dpiY; } }
        /// <summary>
        /// Gets the root element of the document.
        /// </summary>
        public HtmlElement Body { get { return this.body; } }

        /// <summary>
        /// Find an element by its ID attribute.
        /// </summary>
        public HtmlElement GetElementById(string id)
        {
            // Single mode: the first element in pre-order whose ID equals id exactly,
            // case-sensitive, or null.
            return FindElements(this.body, SearchType.ById, id, null, null);
        }
        /// <summary>
        /// Find the elements with the value of the name attribute.
        /// </summary>
        public HtmlElement[] GetElementsByName(string name)
        {
            List<HtmlElement> results = new List<HtmlElement>();
            // Name comparison is case-sensitive; tag and class lookups ignore case.
            FindElements(this.body, SearchType.ByName, name, null, results);
            return results.ToArray();
        }
        /// <summary>
        /// Find the elements with the value of the name attribute pattern.
        /// </summary>
        public HtmlElement[] GetElementsByName(Regex namePattern)
        {
            List<HtmlElement> results = new List<HtmlElement>();
            FindElements(this.body, SearchType.ByName, null, namePattern, results);
            return results.ToArray();
        }
        /// <summary>
        /// Find the elements with the tag name.
        /// </summary>
        public HtmlElement[] GetElementsByTagName(string tagName)
        {
            List<HtmlElement> results = new List<HtmlElement>();
            FindElements(this.body, SearchType.ByTagName, tagName, null, results);
            return results.ToArray();
        }
        /// <summary>
        /// Find the elements with the tag name pattern.
        /// </summary>
        public HtmlElement[] GetElementsByTagName(Regex tagNamePattern)
        {
            List<HtmlElement> results = new List<HtmlElement>();
            FindElements(this.body, SearchType.ByTagName, null, tagNamePattern, results);
            return results.ToArray();
        }
        /// <summary>
        /// Find the elements with the value of the class attribute.
        /// </summary>
        public HtmlElement[] GetElementsByClassName(string className)
        {
            List<HtmlElement> results = new List<HtmlElement>();
            FindElements(this.body, SearchType.ByClassName, className, null, results);
            return results.ToArray();
        }
        /// <summary>
        /// Find the elements with the value of the class attribute pattern.
        /// </summary>
        public HtmlElement[] GetElementsByClassName(Regex classNamePattern)
        {
            List<HtmlElement> results = new List<HtmlElement>();
            FindElements(this.body, SearchType.ByClassName, null, classNamePattern, results);
            return results.ToArray();
        }




        internal void AttachDocument(PdfDocument document, int pageIndex)
        {
            this.document = document;

            // Passes the document and page index to each registered element.
            foreach (KeyValuePair<HtmlBox, HtmlElement> entry in this.elementsByBox)
            {
                entry.Value.AttachDocument(document, pageIndex);
            }
        }
    }
}
