/*
 * Mixes a level in the low bits with fields under ContentMask (Extended, SpaceFlag) and KindMask
 * (KindLow, KindHigh).
 */
namespace Pdf.Internal
{
	internal enum ParseFlags
	{
		None = 0,
		Normal = 0,
		Strict = 1,
		Lenient = 2,
		Tolerant = 3,
		Warn = 4,
		Info = 5,
		Debug = 6,
		Verbose = 7,
		ContentMask = 3840,
		SpaceFlag = 512,
		Plain = 0,
		Extended = 256,
		KindMask = 61440,
		KindLow = 4096,
		KindHigh = 8192,
		Unset = 0,
		Extra = 65536
	}
}
