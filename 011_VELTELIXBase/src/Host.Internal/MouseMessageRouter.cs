/*
 * Turns raw window mouse messages into calls on a MouseEventSink: down, up, click, double-click,
 * move, enter and leave. Coordinates from child windows of the sink's host window are converted
 * into host client coordinates. Two fields carry state between messages. isMouseInside decides
 * when enter and leave fire, and pressedButton lets a release count as a click only after a press
 * of the same button. Each message enters through the public RouteMessage.
 */
using System;
using VELTELIX.Base;
using VELTELIX.Base.UI;

namespace Host.Internal
{
    internal class MouseMessageRouter
    {
        public MouseMessageRouter(MouseEventSink sink)
        {
            this.sink = sink;
        }

        public void RouteMessage(WndMsgEventArgs e)
        {
            // wParam and lParam are cut to 32 bits, since only their low words and high words are
            // read.
            RouteMessage(e.HWnd, e.Message, (int)e.WParam.ToInt64(), (int)e.LParam.ToInt64());
        }

        private void RouteMessage(IntPtr wnd, int Message, int wParam, int lParam)
        {
            int X = 0;
            int Y = 0;
            IntPtr hostHandle = IntPtr.Zero;
            // Messages 512 to 525 carry the cursor position in lParam relative to wnd. When wnd is
            // a child of the host, the point goes through screen coordinates into the host's
            // client coordinates. For example, a child placed at host offset (100,50) that reports
            // (10,10) yields (110,60).
            if (Message >= 512 && Message <= 525)
            {
                X = LowWord(lParam);
                Y = HighWord(lParam);
                hostHandle = sink.GetHandle();
                if (hostHandle != wnd && DrawingHelper.IsChild(hostHandle, wnd))
                {
                    NativeMethods.NativePoint PT = new NativeMethods.NativePoint(X, Y);
                    NativeMethods.ClientToScreen(wnd, ref PT);
                    NativeMethods.ScreenToClient(hostHandle, ref PT);
                    X = PT.X;
                    Y = PT.Y;
                }
            }
            switch (Message)
            {
                // Each message number maps to one button and action. For the extra-button cases,
                // the high word of wParam picks XButton1 when it is 1 and XButton2 otherwise.
                case 513:
                    HandleMouseDown(MouseButtons.Left, X, Y);
                    break;
                case 516:
                    HandleMouseDown(MouseButtons.Right, X, Y);
                    break;
                case 519:
                    HandleMouseDown(MouseButtons.Middle, X, Y);
                    break;
                case 523:
                    HandleMouseDown((HighWord(wParam) != 1) ? MouseButtons.XButton2 : MouseButtons.XButton1, X, Y);
                    break;
                case 515:
                    HandleDoubleClick(MouseButtons.Left, X, Y);
                    break;
                case 521:
                    HandleDoubleClick(MouseButtons.Middle, X, Y);
                    break;
                case 518:
                    HandleDoubleClick(MouseButtons.Right, X, Y);
                    break;
                case 525:
                    HandleDoubleClick((HighWord(wParam) != 1) ? MouseButtons.XButton2 : MouseButtons.XButton1, X, Y);
                    break;
                case 514:
                    HandleMouseUp(MouseButtons.Left, X, Y);
                    break;
                case 520:
                    HandleMouseUp(MouseButtons.Middle, X, Y);
                    break;
                case 517:
                    HandleMouseUp(MouseButtons.Right, X, Y);
                    break;
                case 524:
                    HandleMouseUp((HighWord(wParam) != 1) ? MouseButtons.XButton2 : MouseButtons.XButton1, X, Y);
                    break;
                // The first move after the cursor was last seen outside raises enter before the
                // move.
                case 512:
                    if (!isMouseInside)
                    {
                        isMouseInside = true;
                        HandleMouseEnter();
                    }
                    HandleMouseMove(X, Y);
                    break;
                // For these two messages, the cursor's screen position is tested against the
                // host's window rectangle, and leave fires once per exit. A press is forgotten
                // when the message comes from a window that is neither the host nor its child, so
                // a release there produces no click.
                case 675:
                case 522:
                    {
                        hostHandle = sink.GetHandle();
                        if (!IsCursorInside(hostHandle))
                        {
                            if (isMouseInside)
                            {
                                isMouseInside = false;
                                HandleMouseLeave();
                            }
                            if (wnd != hostHandle && !DrawingHelper.IsChild(hostHandle, wnd))
                            {
                                pressedButton = null;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns false when either call fails, so a failed lookup counts as outside and can raise
        /// leave.
        /// </summary>
        private bool IsCursorInside(IntPtr hWnd)
        {
            if (!NativeMethods.GetWindowRect(hWnd, out var lpRect))
            {
                return false;
            }
            if (!NativeMethods.GetCursorPos(out var lpPoint))
            {
                return false;
            }
            return lpRect.Contains(lpPoint);
        }

        /// <summary>
        /// Takes bits 16 to 31 without sign. For example, 0x00320014 gives 0x32, which is 50.
        /// </summary>
        private int HighWord(int cw)
        {
            return (cw >> 16) & 0xFFFF;
        }

        /// <summary>
        /// Takes bits 0 to 15. For example, 0x00320014 gives 0x14, which is 20.
        /// </summary>
        private int LowWord(int cw)
        {
            return cw & 0xFFFF;
        }

        /// <summary>
        /// Records the button so the matching release can raise a click. A later press of another
        /// button replaces it.
        /// </summary>
        private void HandleMouseDown(MouseButtons button, int X, int Y)
        {
            pressedButton = button;
            sink.OnMouseDown(new VELTELIX.Base.UI.MouseEventArgs(button, 1, X, Y, 0));
        }

        /// <summary>
        /// Click is raised before up, and only when this button was the last one pressed.
        /// pressedButton is cleared after every release, so pressing left, then right, then
        /// releasing both gives no click at all.
        /// </summary>
        private void HandleMouseUp(MouseButtons button, int X, int Y)
        {
            if (pressedButton.HasValue && pressedButton.Value == button)
            {
                sink.OnMouseClick(new VELTELIX.Base.UI.MouseEventArgs(button, 1, X, Y, 0));
            }
            sink.OnMouseUp(new VELTELIX.Base.UI.MouseEventArgs(button, 1, X, Y, 0));
            pressedButton = null;
        }

        /// <summary>
        /// Leaves pressedButton alone. The sequence down, up, double-click, up therefore yields one
        /// click, because the second up finds no recorded press.
        /// </summary>
        private void HandleDoubleClick(MouseButtons button, int X, int Y)
        {
            sink.OnMouseDoubleClick(new VELTELIX.Base.UI.MouseEventArgs(button, 1, X, Y, 0));
        }

        /// <summary>
        /// Moves always report no button, whatever is held.
        /// </summary>
        private void HandleMouseMove(int X, int Y)
        {
            sink.OnMouseMove(new VELTELIX.Base.UI.MouseEventArgs(MouseButtons.None, 1, X, Y, 0));
        }

        private void HandleMouseEnter()
        {
            sink.OnMouseEnter(EventArgs.Empty);
        }

        private void HandleMouseLeave()
        {
            sink.OnMouseLeave(EventArgs.Empty);
        }

        private bool isMouseInside;

        private MouseButtons? pressedButton = null;

        private MouseEventSink sink;
    }
}
