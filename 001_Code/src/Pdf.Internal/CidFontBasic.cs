/*
 * Concrete CID font built from a font dictionary, adding nothing to its base.
 */
using VELTELIX.Pdf.Drawing;
namespace Pdf.Internal
{
    internal class CidFontBasic : CidFontBase
    {
        public CidFontBasic(PdfDictionary fontDictionary) : base(fontDictionary)
        {
        }
    }
}
