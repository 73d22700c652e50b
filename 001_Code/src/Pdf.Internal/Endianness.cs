namespace Pdf.Internal
{
	internal enum Endianness
	{
		Little = 0,
		Big = 1,
		// Font merging on PdfDocumentCore.Prune: Whole merges duplicate Type0 fonts, KeepFonts leaves them.
		MergeFonts = 0,
		KeepFonts = 1
	}
}
