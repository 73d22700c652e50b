/*
 * Major and minor marshalled as unsigned 16-bit; DefaultVersion is the constant 768.
 */
using System.Runtime.InteropServices;

namespace Pdf.Internal
{
	internal struct VersionInfo
	{
		public const int DefaultVersion = 768;
		[MarshalAs(UnmanagedType.U2)]
		public short Major;
		[MarshalAs(UnmanagedType.U2)]
		public short Minor;
	}
}
