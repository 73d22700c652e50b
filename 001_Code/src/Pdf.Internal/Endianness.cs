namespace Pdf.Internal
{
	internal enum Endianness
	{
		Little = 0,
		Big = 1,
		// Font merging on PdfDocumentCore.Prune: royd merges duplicate Type0 fonts, roye leaves them.
		royd = 0,
		roye = 1
	}
}
