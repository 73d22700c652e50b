/*
 * P/Invoke declarations for comctl32 image-list dragging and common-control initialization, plus
 * one helper that sends a custom item message to a window. The drag functions follow the Win32
 * image-list order: BeginDrag, then DragEnter, DragMove and DragShowNolock while dragging, then
 * DragLeave and EndDrag. SendItemCommand fills a sequential structure and passes it by reference
 * through SendMessage.
 */
using System;
using System.Runtime.InteropServices;

namespace Borders.Internal
{
	/// <summary>
	/// Native declarations for common controls and image list dragging.
	/// </summary>
	internal sealed class NativeMethods
	{

		/// <summary>
		/// Sequential layout with CharSet.Auto means the field order and types must match the
		/// native structure the receiving window reads. Text is marshalled as a pointer to a
		/// platform-default string.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		private struct ItemInfo
		{
			public uint Size;
			public uint Mask;
			public int Handle;
			public int Index;
			public byte FirstByte;
			public byte SecondByte;
			public short Level;
			public UIntPtr Param;
			[MarshalAs(UnmanagedType.LPTStr)] 
			public string Text;
			public int Extra;
		}

		//
		// winuser.h stuff
		//
		const int WM_USER    = 0x400;
		/// <summary>
		/// Both message ids are offsets from WM_USER, so only a window that defines these custom
		/// messages will respond to them.
		/// </summary>
		const int MSG_GET_ITEM = (WM_USER + 65);
		const int MSG_SET_ITEM = (WM_USER + 66);
		const int MASK_FLAG_1   = 0x1;
		const int MASK_FLAG_2   = 0x2;
		const int MASK_FLAG_4   = 0x4;
		const int MASK_FLAG_8   = 0x8;
		const int MASK_FLAG_16  = 0x10;
		const int MASK_FLAG_32  = 0x20;
		const int MASK_LEVEL    = 0x40;
		const uint MASK_EXTENDED = 0x80000000;

		// API //

		[DllImport("User32", SetLastError=true)]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref ItemInfo item);

		[DllImport("comctl32.dll")] 
		public static extern bool InitCommonControls(); 

		[DllImport("comctl32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
		public static extern bool ImageList_BeginDrag(IntPtr hImageList, int iTrack, int dxHotspot, int dyHotspot); 

		[DllImport("comctl32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
		public static extern bool ImageList_DragMove(int x, int y);

		[DllImport("comctl32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
		public static extern void ImageList_EndDrag(); 

		[DllImport("comctl32.dll",CharSet=CharSet.Auto)] 
		public static extern bool ImageList_DragEnter(IntPtr hWndLock, int x, int y); 

		[DllImport("comctl32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
		public static extern bool ImageList_DragLeave(IntPtr hWndLock); 

		[DllImport("comctl32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool ImageList_DragShowNolock(bool fShow);

		/// <summary>
		/// Sets Mask to MASK_EXTENDED | MASK_LEVEL (0x80000040) and sends MSG_SET_ITEM with index
		/// as wParam. The return value of SendMessage is not read.
		/// </summary>
		public static void SendItemCommand(IntPtr handle, int index, int level)
		{
			ItemInfo item = new ItemInfo();
			item.Mask = MASK_EXTENDED | (uint)MASK_LEVEL;
			// The cast to short wraps levels outside -32768..32767; for example, 40000 becomes
			// -25536.
			item.Level = (short)level;
			// Size comes from the marshalled layout, not the managed one, so it matches what the
			// native side reads.
			item.Size = (uint)Marshal.SizeOf(item);

			SendMessage(handle,
				MSG_SET_ITEM, index, ref item);
		}
    }
}
