/*
 * Outcome codes: OK is 0, and 1 to 7 name specific failures.
 */
namespace VELTELIX.Pdf
{
	public enum HtmlToPdfErrorCode
	{
		OK = 0,
		GenericError = 1,
		LoadFailed = 2,
		HttpError = 3,
		EngineBusy = 4,
		WebViewFailed = 5,
		Timeout = 6,
		InvalidDocument = 7
	}
}
