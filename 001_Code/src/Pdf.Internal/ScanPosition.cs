/*
 * An integer offset paired with a Done flag, both public fields.
 */
namespace Pdf.Internal
{
	internal struct ScanPosition
	{
		public int Offset;
		public bool Done;
	}
}
