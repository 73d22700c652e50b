/*
 * Compression setting: None, Optimal or Smallest, numbered 0 to 2.
 */
namespace Pdf.Internal
{
	internal enum CompressionLevel
	{
		None = 0,
		Optimal = 1,
		Smallest = 2
	}
}
