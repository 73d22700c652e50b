/*
 * Outcome of a parse: Success, Partial, Invalid or Empty, numbered 0 to 3.
 */
namespace Pdf.Internal
{
	internal enum ParseResult
	{
		Success = 0,
		Partial = 1,
		Invalid = 2,
		Empty = 3
	}
}
