namespace Pdf.Internal
{
	internal enum BreakKind
	{
		None = 0,
		Page = 1,
		Column = 2,
		Line = 3,
		Always = 4,
		// How a box is split over pages or columns (ACM borders): Whole (not split), Top (the first
		// part, open at the bottom), Bottom (the last part, open at the top); Always is a middle part.
		Whole = 5,
		Top = 6,
		Bottom = 7
	}
}
