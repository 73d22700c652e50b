/*
 * Delegate that takes a PdfObject2 and returns a bool answer.
 */
namespace Pdf.Internal
{
	internal delegate bool FilterPredicate(PdfObject2 obj);
}
