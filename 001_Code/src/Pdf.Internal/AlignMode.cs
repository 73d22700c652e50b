/*
 * Alignment along an axis: at the start, centred, or at the end.
 */
namespace Pdf.Internal
{
	internal enum AlignMode
	{
		Start = 0,
		Center = 1,
		End = 2
	}
}
