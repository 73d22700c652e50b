/*
 * Combinable flags; the bit values jump from Rounded (64) to Gradient (65536).
 */
using System;

namespace Pdf.Internal
{
	[Flags]
	internal enum RenderFlags
	{
		Antialias = 1,
		Clip = 2,
		Transparent = 4,
		Shadow = 8,
		Outline = 32,
		Rounded = 64,
		Gradient = 65536,
		Dither = 131072,
		Sharpen = 262144
	}
}
