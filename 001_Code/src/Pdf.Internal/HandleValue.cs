/*
 * Wraps a single 32-bit unsigned value in its own struct type.
 */
namespace Pdf.Internal
{
	internal struct HandleValue
	{
		public uint Value;
	}
}
