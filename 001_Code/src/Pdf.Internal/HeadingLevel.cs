/*
 * Heading levels 1 to 5, each named value equal to its number.
 */
namespace Pdf.Internal
{
	internal enum HeadingLevel
	{
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
		Level4 = 4,
		Level5 = 5
	}
}
