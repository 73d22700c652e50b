/*
 * Which sides to trim; Both is 3, the bitwise union of Left and Right.
 */
namespace Pdf.Internal
{
	internal enum TrimMode
	{
		None = 0,
		Left = 1,
		Right = 2,
		Both = 3
	}
}
