namespace Pdf.Internal
{
	internal enum Magnification
	{
		Zoom50 = 0,
		Zoom75 = 1,
		Zoom100 = 2,
		Zoom150 = 3,
		Zoom200 = 4,
		Zoom400 = 5
	}
}
