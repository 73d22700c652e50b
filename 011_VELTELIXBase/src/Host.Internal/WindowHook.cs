using System;
using nint = System.IntPtr;
using int16 = System.Int16;

namespace Host.Internal {
	internal class WindowHook : NativeWindow {
		private PopupMenu menu;
		private nint userData;
		public static void AddSplitButton(DialogBase dialog, int id, int x, int y, int width, int height, string text, DialogBase.CreateOptions options) {
			uint splitButtonStyle = 0x0001000Cu; // WS_TABSTOP | BS_SPLITBUTTON: its drop-down arrow (BCN_DROPDOWN) shows the menu
			dialog.laim(DialogBase.ControlClass.bnte, id, splitButtonStyle, x, y, width, height, text, options);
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
