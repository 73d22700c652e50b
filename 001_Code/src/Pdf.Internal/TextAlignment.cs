namespace Pdf.Internal
{
	internal enum TextAlignment
	{
		Left = 0,
		Right = 1,
		Center = 2,
		Justify = 3,
		// The sides of an ACM border, by index into AcmBorder's sides (left, top, right, bottom);
		// the right side is Center.
		Top = 1,
		Bottom = 3
	}
}
