/*
 * Ordered positions Start, Middle and End, numbered 0 to 2.
 */
namespace Pdf.Internal
{
	internal enum FrameKind
	{
		Start = 0,
		Middle = 1,
		End = 2
	}
}
