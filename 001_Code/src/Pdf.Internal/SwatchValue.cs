/*
 * Named uint constants; every one but Swatch16 fits in the low 24 bits, while Swatch16 sets only
 * bit 30.
 */
namespace Pdf.Internal
{
	internal enum SwatchValue : uint
	{
		Swatch1 = 13369376u,
		Swatch2 = 15597702u,
		Swatch3 = 8913094u,
		Swatch4 = 6684742u,
		Swatch5 = 4457256u,
		Swatch6 = 3342344u,
		Swatch7 = 1114278u,
		Swatch8 = 12583114u,
		Swatch9 = 12255782u,
		Swatch10 = 15728673u,
		Swatch11 = 16452105u,
		Swatch12 = 5898313u,
		Swatch13 = 5570569u,
		Swatch14 = 66u,
		Swatch15 = 16711778u,
		Swatch16 = 1073741824u
	}
}
