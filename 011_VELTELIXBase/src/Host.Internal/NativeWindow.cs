using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using nint = System.IntPtr;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;
using int64 = System.Int64;
using uint8 = System.Byte;
using uint16 = System.UInt16;
using uint32 = System.UInt32;
using uint64 = System.UInt64;
using nuint = System.UIntPtr;
using bool8 = System.SByte;

namespace Host.Internal {
	/// <summary>
	/// Wraps the handle of a native window or dialog.
	/// </summary>
	internal class NativeWindow {
		#region
		private const uint32 MONITOR_DEFAULTTONEAREST = 2;
		private const int CF_UNICODETEXT = 13;
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern int SendMessageW(nint hWnd, int msg, int wParam, int lParam);
		[DllImport("user32.dll")]
		private static extern nint MonitorFromWindow(nint hwnd/*HWND*/, uint32 flags/*DWORD*/);
		[DllImport("user32.dll", EntryPoint = "GetMonitorInfoW", CharSet = CharSet.Unicode)]
		private static extern bool GetMonitorInfo(System.Runtime.InteropServices.HandleRef hwMonitor, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] MonitorInfo /*MONITORINFO*/ monitorInfo);
		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool OpenClipboard(nint hwndNewOwner);
		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool CloseClipboard();
		[DllImport("user32.dll", SetLastError = true)]
		private static extern int /*nint HANDLE*/ SetClipboardData(int uFormat, nint hMem);
		#endregion
		private nint handle;//handle of window or dialog
		public NativeWindow(nint dialogOrWindowHandle) {
			handle = dialogOrWindowHandle;
		}
		public nint Handle {
			get {
				return handle;
			}
		}
		public NativeMethods.NativeRect GetWorkArea() {
			nint h = MonitorFromWindow(handle, MONITOR_DEFAULTTONEAREST);
			MonitorInfo mi = new MonitorInfo();
			GetMonitorInfo(new HandleRef(null, h), mi);
			return mi.WorkArea;
		}
		public NativeMethods.NativePoint2 GetClientOffset() {
			NativeMethods.NativePoint2 result;
			result = new NativeMethods.NativePoint2();
			//
			NativeMethods.NativeRect rcMonitor;
			NativeMethods.GetWindowRect(handle, out rcMonitor);
			NativeMethods.NativeRect rcDialog;
			NativeMethods.GetClientRect(handle, out rcDialog);
			result.X = rcMonitor.GetWidth() - rcDialog.GetWidth();
			result.Y = rcMonitor.GetHeight() - rcDialog.GetHeight();
			return result;
		}
		public void SetClipboardText(string s) {
			OpenClipboard(handle);
			nint hClip = Marshal.StringToHGlobalUni(s);
			SetClipboardData(CF_UNICODETEXT, hClip);
			CloseClipboard();
		}
		public bool TryHandle(System.IntPtr dialogOrWindowHandle, int code) {
			return handle == dialogOrWindowHandle && HandleMessage(code);
		}
		protected virtual bool HandleMessage(int code) {
			return false;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
		private class MonitorInfo /*MONITORINFO*/{
			public int32 Size;
			public NativeMethods.NativeRect Monitor;
			public NativeMethods.NativeRect WorkArea;
			public int32 Flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public char[] Device/*szDevice*/;
			//
			public MonitorInfo() {
				Size = Marshal.SizeOf(typeof(MonitorInfo));
				Monitor = new NativeMethods.NativeRect();
				WorkArea = new NativeMethods.NativeRect();
				Device = new char[32];
			}
		}
	}
}
