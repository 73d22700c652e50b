/*
 * Stroke styles for lines: Solid, Dashed, Dotted or Double, numbered 0 to 3.
 */
namespace Pdf.Internal
{
	public enum LineStyle
	{
		Solid = 0,
		Dashed = 1,
		Dotted = 2,
		Double = 3
	}
}
