/*
 * Shows a bitmap in its own native window with scroll bars. The constructor creates the window
 * through DrawingHelper with WindowProc as its message callback and gives it an image icon.
 * CenterAndShow then positions and shows the window. WindowProc paints the visible part of the
 * bitmap at the current scroll positions and recomputes scroll ranges from each new client size.
 * It also moves the positions on scroll messages and disposes the icon when the window closes. The
 * scroll bars themselves hold the scroll state, and the paint branch reads it back.
 */
using System.Runtime.InteropServices;
using System.Drawing;
using System;
using VELTELIX.Base;

namespace Host.Internal
{
	internal class ImageViewer
	{
        /// <summary>
        /// image is kept only when it is a Bitmap. The window must exist before SetWindowIcon,
        /// because the icon is sent to its handle.
        /// </summary>
        public ImageViewer(IntPtr hWnd, string title, Image image)
        {
            this.ownerHandle = hWnd;
            this.bitmap = (image as Bitmap);
            this.viewerWindow = new DrawingHelper(0x2000000u, 0xcf0000u, title, new WindowProcDelegate(this.WindowProc));
            this.viewerWindow.Create();
            this.icon = new IconResource("UI.Icons.Image.ico", null);
            this.icon.SetWindowIcon(this.viewerWindow.Handle, true);
        }

        /// <summary>
        /// Every branch returns IntPtr.Zero. handled is set only in the paint branch.
        /// </summary>
        private IntPtr WindowProc(DrawingHelper sender, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 15)
            {
                NativeMethods.PaintStruct paint;
                // A scroll position is the bitmap pixel shown at the client's top or left edge.
                // Clamping to the bitmap size keeps width and height at zero or more. For example,
                // a bitmap 1200 wide with scrollX 400 copies 800 columns starting at x 400.
                int scrollX = NativeMethods.GetScrollPos(hWnd, NativeMethods.ScrollBarType.Horizontal);
                int scrollY = NativeMethods.GetScrollPos(hWnd, NativeMethods.ScrollBarType.Vertical);
                if (scrollX > this.bitmap.Width)
                {
                    scrollX = this.bitmap.Width;
                }
                if (scrollY > this.bitmap.Height)
                {
                    scrollY = this.bitmap.Height;
                }
                int width = this.bitmap.Width - scrollX;
                int height = this.bitmap.Height - scrollY;
                // A new GDI bitmap is made on every paint and deleted at the end of this branch.
                IntPtr hbitmap = this.bitmap.GetHbitmap();
                IntPtr hdc = NativeMethods.BeginPaint(hWnd, out paint);
                NativeMethods.NativeRect clientRect;
                NativeMethods.GetClientRect(hWnd, out clientRect);
                // The whole client area is filled with a stock brush first, so the area past the
                // bitmap's right or bottom edge is cleared.
                IntPtr brush = NativeMethods.GetStockObject(0);
                NativeMethods.FillRect(hdc, ref clientRect, brush);
                IntPtr memDC = NativeMethods.CreateCompatibleDC(hdc);
                // The old object is selected back before DeleteDC so the memory DC no longer holds
                // hbitmap. Only after that is hbitmap deleted.
                IntPtr oldObject = NativeMethods.SelectObject(memDC, hbitmap);
                NativeMethods.BitBlt(hdc, 0, 0, width, height, memDC, scrollX, scrollY, 13369376);
                NativeMethods.SelectObject(memDC, oldObject);
                NativeMethods.DeleteDC(memDC);
                NativeMethods.EndPaint(hWnd, ref paint);
                NativeMethods.DeleteObject(hbitmap);
                handled = true;
            }
            else if (msg == 5)
            {
                // The new client width is in the low word of lParam and the height is in the high
                // word.
                int size = lParam.ToInt32();
                int clientWidth = NativeMethods.LoWord(size);
                int clientHeight = NativeMethods.HiWord(size);
                // A bitmap wider than the client area needs a horizontal bar, which uses up
                // height, and the height test then uses that reduced value. For example, with an
                // 800x600 client and a 900x590 bitmap, the height drops to 600 minus the bar
                // height. If the bar is over 10 pixels, that falls below 590, so a vertical bar
                // appears and the width shrinks too.
                if (clientWidth < this.bitmap.Width)
                {
                    clientHeight -= NativeMethods.GetSystemMetrics(NativeMethods.SystemMetric.CyHScroll);
                }
                if (clientHeight < this.bitmap.Height)
                {
                    clientWidth -= NativeMethods.GetSystemMetrics(NativeMethods.SystemMetric.CxVScroll);
                }
                this.viewWidth = clientWidth;
                this.viewHeight = clientHeight;
                NativeMethods.ScrollInfo scrollInfo = default;
                scrollInfo.Size = Marshal.SizeOf(typeof(NativeMethods.ScrollInfo));
                scrollInfo.Mask = NativeMethods.ScrollInfoMask.Range | NativeMethods.ScrollInfoMask.Page | NativeMethods.ScrollInfoMask.Position;
                // The range is 0 to the bitmap size and the page is the visible size, so the
                // position can travel over Max minus Page pixels. A bar is hidden only when the
                // client is strictly larger than the bitmap; equal sizes still show it.
                if (clientWidth > this.bitmap.Width)
                {
                    NativeMethods.ShowScrollBar(hWnd, NativeMethods.ScrollBarType.Horizontal, false);
                }
                else
                {
                    NativeMethods.ShowScrollBar(hWnd, NativeMethods.ScrollBarType.Horizontal, true);
                    scrollInfo.Max = this.bitmap.Width;
                    scrollInfo.Page = clientWidth;
                    NativeMethods.SetScrollInfo(hWnd, NativeMethods.ScrollBarType.Horizontal, ref scrollInfo, true);
                }
                if (clientHeight > this.bitmap.Height)
                {
                    NativeMethods.ShowScrollBar(hWnd, NativeMethods.ScrollBarType.Vertical, false);
                }
                else
                {
                    NativeMethods.ShowScrollBar(hWnd, NativeMethods.ScrollBarType.Vertical, true);
                    scrollInfo.Max = this.bitmap.Height;
                    scrollInfo.Page = clientHeight;
                    NativeMethods.SetScrollInfo(hWnd, NativeMethods.ScrollBarType.Vertical, ref scrollInfo, true);
                }
            }
            else if (msg == 276 || msg == 277)
            {
                // 276 is handled with the horizontal bar and 277 with the vertical one. The
                // current range, page and position are read first because the step is applied to
                // them.
                NativeMethods.ScrollBarType scrollBar = ((msg == 276) ? NativeMethods.ScrollBarType.Horizontal : NativeMethods.ScrollBarType.Vertical);
                NativeMethods.ScrollInfo scrollInfo = default;
                scrollInfo.Size = Marshal.SizeOf(typeof(NativeMethods.ScrollInfo));
                scrollInfo.Mask = NativeMethods.ScrollInfoMask.Range | NativeMethods.ScrollInfoMask.Page | NativeMethods.ScrollInfoMask.Position;
                NativeMethods.GetScrollInfo(hWnd, scrollBar, ref scrollInfo);
                int command = wParam.ToInt32();
                // The low word of wParam picks the step: ten units back, ten forward, one page
                // back, one page forward, or the thumb position taken from the high word. Any
                // other value keeps the position.
                switch ((NativeMethods.ScrollBarType)NativeMethods.LoWord(command))
                {
                    case NativeMethods.ScrollBarType.Horizontal:
                        scrollInfo.Position -= 10;
                        break;
                    case NativeMethods.ScrollBarType.Vertical:
                        scrollInfo.Position += 10;
                        break;
                    case NativeMethods.ScrollBarType.PageUp:
                        scrollInfo.Position -= scrollInfo.Page;
                        break;
                    case NativeMethods.ScrollBarType.PageDown:
                        scrollInfo.Position += scrollInfo.Page;
                        break;
                    case NativeMethods.ScrollBarType.ThumbPosition:
                    case NativeMethods.ScrollBarType.ThumbTrack:
                        scrollInfo.Position = NativeMethods.HiWord(command);
                        break;
                }
                // Clamps the position to 0..Max-Page. For example, with Max 1200 and Page 780, any
                // position above 420 becomes 420.
                if (scrollInfo.Position < 0)
                {
                    scrollInfo.Position = 0;
                }
                if (scrollInfo.Position > scrollInfo.Max - scrollInfo.Page)
                {
                    scrollInfo.Position = scrollInfo.Max - scrollInfo.Page;
                }
                NativeMethods.SetScrollInfo(hWnd, scrollBar, ref scrollInfo, true);
                // Invalidating without erasing makes the paint branch redraw from the new scroll
                // position.
                DrawingHelper.InvalidateRect(hWnd, IntPtr.Zero, false);
            }
            else if (msg == 2)
            {
                // Releases the icon handles when this branch runs, since the window no longer
                // needs them.
                this.icon.Dispose();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Centers the fixed 800x600 window using the width and height of the work area reported
        /// for the owner window. For example, a 1920x1040 area gives x 560 and y 220. MoveWindow
        /// runs before Show, so the window first appears at that place.
        /// </summary>
        public void CenterAndShow()
        {
            NativeWindow window = new NativeWindow(this.ownerHandle);
            NativeMethods.NativeRect workArea = window.GetWorkArea();
            int x = (workArea.GetWidth() - WindowWidth) / 2;
            int y = (workArea.GetHeight() - WindowHeight) / 2;
            DrawingHelper.MoveWindow(this.viewerWindow.Handle, x, y, WindowWidth, WindowHeight, false);
            this.viewerWindow.Show(DrawingHelper.ShowMode.Normal);
        }

        private IntPtr ownerHandle;

        private DrawingHelper viewerWindow;

        private Bitmap bitmap;

        private int viewWidth;

        private int viewHeight;

        private IconResource icon;

        private const int WindowWidth = 800;

        private const int WindowHeight = 600;
    }
}
