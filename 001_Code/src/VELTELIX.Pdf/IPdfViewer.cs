/*
 * Printable viewer; loading by URL or bytes and clearing each return a WaitableTask.
 */
using VELTELIX.Base;
using VELTELIX.WebBrowser;

namespace VELTELIX.Pdf
{
	public interface IPdfViewer : IPrintable
	{
		WaitableTask Load(string url);

		WaitableTask Load(byte[] pdfData, string fileName = null);

		WaitableTask Clear();
	}
}
