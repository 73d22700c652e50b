using System.Collections.Generic;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    /// <summary>
    /// The PDF link of an A element of a converted page: a Link annotation over each visible part of the
    /// element, going to the element an internal anchor names (a destination) or to its URL (a URI action).
    /// </summary>
    internal class HtmlLink
    {
        private readonly HtmlElement element;
        private readonly PdfPageRectangle[] rects;

        public HtmlLink(HtmlElement element, PdfPageRectangle[] rects)
        {
            this.element = element;
            this.rects = rects ?? new PdfPageRectangle[0];
        }

        /// <summary>
        /// Adds the annotations to the pages. A link with neither target nor URL adds nothing.
        /// </summary>
        public void _Render(bool repeated, StructTreeRebuilder.StructContentMap cache)
        {
            Render(cache);
        }

        public void Render(StructTreeRebuilder.StructContentMap cache)
        {
            HtmlBox box = element.Box;
            PdfPageLocation target = null;
            if (box.AnchorBox != null)
            {
                HtmlElement anchor = element.Document.FindElement(box.AnchorBox);
                if (anchor != null && anchor.Location != null && anchor.Location.Page != null) target = anchor.Location;
            }
            string uri = target == null ? box.ResolvedLink : null;
            if (target == null && string.IsNullOrEmpty(uri)) return;
            foreach (PdfPageRectangle rect in rects)
            {
                PdfPage page = rect.Page;
                if (page == null || rect.Rectangle.Width <= 0 || rect.Rectangle.Height <= 0) continue;
                PdfDictionary annot = PdfDictionary.Create("Annot", "Link");
                annot["Rect"] = rect.ToPdfRectangle().ToPdfArray();
                annot["Border"] = new PdfArray(new float[] { 0, 0, 0 });
                if (target != null && target.Page != null)
                {
                    annot["Dest"] = target.CreateDestination().ToPdfObject();
                }
                else
                {
                    PdfDictionary action = new PdfDictionary();
                    action["S"] = new PdfName("URI");
                    action["URI"] = new PdfString(uri);
                    annot["A"] = action;
                }
                page.Document.GetCore().AddObject(annot);
                PdfArray annots = page.GetDictionary().GetDictionary<PdfArray>("Annots", false);
                if (annots == null)
                {
                    annots = new PdfArray();
                    page.GetDictionary()["Annots"] = annots;
                }
                annots.Add(annot);
            }
        }
    }
}
