namespace Pdf.Internal
{
	public enum CursorShape
	{
		Default = 0,
		// Text rendering mode 0 (fill glyphs): PdfOperator.RenderModeOperator's default.
		Fill = 0,
		Arrow = 1,
		Hand = 2,
		IBeam = 3,
		Wait = 4,
		Busy = 4,
		Move = 5,
		Cross = 7
	}
}
