namespace Pdf.Internal
{
	public enum CursorShape
	{
		Default = 0,
		Arrow = 1,
		Hand = 2,
		IBeam = 3,
		Wait = 4,
		Busy = 4,
		Move = 5,
		Cross = 7
	}
}
