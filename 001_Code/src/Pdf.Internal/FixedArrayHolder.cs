/*
 * Values marshals as an inline array of exactly six ints.
 */
using System.Runtime.InteropServices;

namespace Pdf.Internal
{
	public struct FixedArrayHolder
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public int[] Values;
	}
}
