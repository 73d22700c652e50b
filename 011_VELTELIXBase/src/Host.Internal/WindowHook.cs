using System;
using nint = System.IntPtr;
using int16 = System.Int16;

namespace Host.Internal {
	internal class WindowHook : NativeWindow {
		private PopupMenu menu;
		private nint userData;
		public static void AddStaticControl(DialogBase dialog, int id, int x, int y, int width, int height, string text, DialogBase.CreateOptions options) {
			uint sStaticStyle = 0x0001000Cu;
			dialog.laim(DialogBase.ControlClass.bnte, id, sStaticStyle, x, y, width, height, text, options);
		}
		public WindowHook(nint hCtrl) : base(hCtrl) {
		}
		public void Attach(PopupMenu menu, nint user /*as IntPtr*/) {
			this.menu = menu;
			userData = user;
		}
		protected override bool HandleMessage(int code) {
			if (code == -1248) {
				NativeMethods.NativeRect b;
				NativeMethods.GetWindowRect(Handle, out b);
				menu.ShowAt(b, b.Left, b.Bottom, userData);
				return true;
			}
			return false;
		}
	}
}
