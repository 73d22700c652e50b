/*
 * Image size names; Small and Medium share 1, so they compare equal.
 */
namespace Pdf.Internal
{
	internal enum ImageSize
	{
		Default = 0,
		Small = 1,
		Medium = 1,
		Large = 2,
		XLarge = 3,
		Wide = 5,
		Panorama = 8,
		Square = 6,
		Thumbnail = 9,
		Portrait = 7
	}
}
