/*
 * Failures are negative codes from -1 to -8; None is 0.
 */
namespace Pdf.Internal
{
	internal enum ErrorKind
	{
		Cancelled = -1,
		Aborted = -2,
		Timeout = -3,
		Denied = -4,
		NotFound = -5,
		InUse = -6,
		Corrupt = -7,
		Unsupported = -8,
		None = 0
	}
}
