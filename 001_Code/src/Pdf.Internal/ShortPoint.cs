/*
 * Point with 16-bit signed X and Y, half the size of IntPoint.
 */
namespace Pdf.Internal
{
	internal struct ShortPoint
	{
		public short X;
		public short Y;
	}
}
