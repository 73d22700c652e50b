using System;

namespace VELTELIX.Base.UI
{
    /// <exclude/>
    public class MouseEventArgs : EventArgs
    {
        public MouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta)
        {
            Button = button;
            Clicks = clicks;
            X = x;
            Y = y;
            Delta = delta;
        }

        public MouseButtons Button { get; private set; }

        public int Clicks { get; private set; }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Delta { get; private set; }
    }

    /// <exclude/>
    public class WndMsgEventArgs : EventArgs
    {
        public WndMsgEventArgs(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam)
        {
            HWnd = hWnd;
            Message = message;
            WParam = wParam;
            LParam = lParam;
        }

        public IntPtr HWnd { get; private set; }

        public int Message { get; private set; }

        public IntPtr WParam { get; private set; }

        public IntPtr LParam { get; private set; }
    }
}
