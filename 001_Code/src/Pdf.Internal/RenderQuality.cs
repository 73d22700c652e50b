/*
 * Quality levels rising from Low at 1 up to Best at 4.
 */
namespace Pdf.Internal
{
	internal enum RenderQuality
	{
		Low = 1,
		Medium = 2,
		High = 3,
		Best = 4
	}
}
