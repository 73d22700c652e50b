/*
 * Mutable integer point with X and Y fields, internal to the assembly.
 */
namespace Pdf.Internal
{
	internal struct IntPoint
	{
		internal int X;
		internal int Y;
	}
}
