/*
 * Contract for running a PdfOperator; nothing is returned to the caller.
 */
namespace Pdf.Internal
{
	internal interface IActionRunner
	{
		void Run(PdfOperator op);
	}
}
