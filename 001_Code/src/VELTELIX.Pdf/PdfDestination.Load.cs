using Pdf.Internal;

namespace VELTELIX.Pdf
{
    public partial class PdfDestination
    {
        // Reads an explicit destination ([page /XYZ left top zoom], /Fit ...) or a named one (looked up in
        // the catalog's /Dests); null if it names no page of the document.
        internal static PdfDestination Load(FormDocument ctx, PdfObject2 d)
        {
            if (ctx == null || d == null) return null;
            d = d.Resolved;
            if (d is PdfDictionary) d = ((PdfDictionary)d)["D"].Resolved;
            if (d is PdfName || d is PdfString)
            {
                PdfDictionary dests = ctx.Core.Catalog.GetDictionary<PdfDictionary>("Dests", false);
                d = dests == null ? null : dests[d.ToString()].Resolved;
                if (d is PdfDictionary) d = ((PdfDictionary)d)["D"].Resolved;
            }
            PdfArray array = d as PdfArray;
            if (array == null || array.Count < 1) return null;
            PdfDictionary pageDict = array[0].Resolved as PdfDictionary;
            foreach (PdfPage page in ctx.Pages)
            {
                if (page.GetDictionary() != pageDict) continue;
                float top = float.NaN;
                if (array.Count >= 4 && array[1].ToString() == "XYZ" && array[3].Resolved is PdfNumber)
                    top = ((PdfNumber)array[3].Resolved).FloatValue;
                return new PdfDestination(page, top);
            }
            return null;
        }
    }
}
