/*
 * Constructs a CID font from a PDF dictionary or with no argument.
 */
namespace Pdf.Internal
{
	internal class DefaultTextStyle : CidFontBase
	{
		public DefaultTextStyle(PdfDictionary value) : base(value)
		{
		}

		protected DefaultTextStyle()
		{
		}
	}
}
