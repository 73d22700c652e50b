/*
 * Style property identifiers numbered without gaps from FontName at 0 to Display at 19, covering
 * font, box, position, colour, spacing and alignment.
 */
namespace Pdf.Internal
{
	internal enum StyleProperty
	{
		FontName = 0,
		FontSize = 1,
		FontStyle = 2,
		LineHeight = 3,
		Margin = 4,
		Padding = 5,
		Border = 6,
		Top = 7,
		Left = 8,
		Width = 9,
		Height = 10,
		BackgroundColor = 11,
		ForegroundColor = 12,
		WordSpacing = 13,
		OffsetX = 14,
		OffsetY = 15,
		ParagraphSpacing = 16,
		HorizontalAlign = 17,
		VerticalAlign = 18,
		Display = 19
	}
}
