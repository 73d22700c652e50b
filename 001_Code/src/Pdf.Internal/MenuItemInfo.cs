/*
 * Menu item for interop: Text marshals as a wide-string pointer, ItemFlags and Level as unsigned
 * 32-bit.
 */
using System.Runtime.InteropServices;

namespace Pdf.Internal
{
	internal struct MenuItemInfo
	{
		public int Id;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Text;
		[MarshalAs(UnmanagedType.U4)]
		public int ItemFlags;
		[MarshalAs(UnmanagedType.U4)]
		public int Level;
	}
}
