namespace Pdf.Internal
{
	internal enum BreakKind
	{
		None = 0,
		Page = 1,
		Column = 2,
		Line = 3,
		Always = 4
	}
}
