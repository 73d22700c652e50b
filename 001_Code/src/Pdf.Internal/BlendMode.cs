/*
 * Colour blend modes Normal, Multiply and Screen, numbered 0 to 2.
 */
namespace Pdf.Internal
{
	internal enum BlendMode
	{
		Normal = 0,
		Multiply = 1,
		Screen = 2
	}
}
