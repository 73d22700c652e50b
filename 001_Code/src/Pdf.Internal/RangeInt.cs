/*
 * Start and end integers, each marshalled as an unsigned 32-bit value.
 */
using System.Runtime.InteropServices;

namespace Pdf.Internal
{
	public struct RangeInt
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Start;
		[MarshalAs(UnmanagedType.U4)]
		public int End;
	}
}
