/*
 * Contract for dispatching one PdfObject2 item at a time, with no result.
 */
namespace Pdf.Internal
{
	internal interface IDispatcher
	{
		void Dispatch(PdfObject2 item);
	}
}
