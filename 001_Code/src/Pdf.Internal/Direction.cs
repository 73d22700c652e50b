/*
 * Axis choice numbered from 1: Horizontal or Vertical; 0 has no name.
 */
namespace Pdf.Internal
{
	internal enum Direction
	{
		Horizontal = 1,
		Vertical = 2
	}
}
