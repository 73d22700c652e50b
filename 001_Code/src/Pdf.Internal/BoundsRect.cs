/*
 * Integer rectangle given by its four edges, plus an integer Flags field.
 */
namespace Pdf.Internal
{
	internal struct BoundsRect
	{
		internal int Left;
		internal int Top;
		internal int Right;
		internal int Bottom;
		internal int Flags;
	}
}
