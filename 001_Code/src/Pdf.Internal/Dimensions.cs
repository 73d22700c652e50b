/*
 * Public width and height pair, both stored as plain integers.
 */
namespace Pdf.Internal
{
	public struct Dimensions
	{
		public int Width;
		public int Height;
	}
}
