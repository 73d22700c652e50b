/*
 * Wraps a native popup menu handle. CreateMenu makes an empty menu, AddMenuItem appends text items
 * with ids, SetItemEnabled enables or disables them, ShowAt displays the menu, and Destroy frees
 * the handle. Items are added before ShowAt, and Destroy comes last, since every method works on
 * the same handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Host.Internal
{
    internal class PopupMenu
    {
        [DllImport("user32.dll", EntryPoint = "AppendMenu", CharSet = CharSet.Unicode)]
        private static extern bool AppendMenu(IntPtr hMenu, int uFlags, int idNewItem, string lpNewItem);
        [DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
        private static extern bool EnableMenuItem(IntPtr hMenu, int uIDEnableItem, int uEnable);
        [DllImport("user32.dll", EntryPoint = "CreatePopupMenu")]
        private static extern IntPtr CreatePopupMenu();
        [DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx", SetLastError = true)]
        private static extern uint TrackPopupMenuEx(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, ref TrackMenuParams lptpm);
        [DllImport("user32.dll", EntryPoint = "DestroyMenu")]
        private static extern bool DestroyMenu(IntPtr hMenu);
        private IntPtr menuHandle;

        /// <summary>
        /// Layout passed to TrackPopupMenuEx: the struct size in bytes, then a screen rectangle the
        /// menu is placed so as not to cover.
        /// </summary>
        private struct TrackMenuParams
        {
            public int Size;

            public NativeMethods.NativeRect ExcludeRect;
        }

        /// <summary>
        /// The constructor is private, so CreateMenu is the only way to get an instance.
        /// </summary>
        private PopupMenu(IntPtr menu)
        {
            this.menuHandle = menu;
        }

        public static PopupMenu CreateMenu()
        {
            IntPtr menu = CreatePopupMenu();
            return new PopupMenu(menu);
        }

        /// <summary>
        /// id identifies the item, and SetItemEnabled later uses the same value.
        /// </summary>
        public void AddMenuItem(int id, string title)
        {
            AppendMenu(this.menuHandle, 0, id, title);
        }

        /// <summary>
        /// Size is filled in before the call, as the API requires. No flags are passed, so the
        /// chosen item is delivered to hWnd rather than returned, and the return value is ignored.
        /// </summary>
        public void ShowAt(NativeMethods.NativeRect excludeRect, int X, int Y, IntPtr hWnd)
        {
            TrackMenuParams trackParams = default(TrackMenuParams);
            trackParams.Size = Marshal.SizeOf<TrackMenuParams>(trackParams);
            trackParams.ExcludeRect = excludeRect;
            TrackPopupMenuEx(this.menuHandle, 0u, X, Y, hWnd, ref trackParams);
        }

        /// <summary>
        /// No by-position flag is passed, so itemIndex is matched against the ids given to
        /// AddMenuItem, not against item positions. 0 enables the item and 2 is passed otherwise.
        /// </summary>
        public void SetItemEnabled(int itemIndex, bool enabled)
        {
            EnableMenuItem(this.menuHandle, itemIndex, (enabled ? 0 : 2));
        }

        /// <summary>
        /// A zero handle is skipped, but menuHandle is not cleared afterwards.
        /// </summary>
        public void Destroy()
        {
            if (this.menuHandle != IntPtr.Zero)
            {
                DestroyMenu(this.menuHandle);
            }
        }
    }
}
