using System;
using System.Runtime.InteropServices;

namespace Host.Internal
{
    /// <summary>Handles a message sent to a <see cref="DrawingHelper"/> window; set handled to skip the default handling.</summary>
    internal delegate IntPtr WindowProcDelegate(DrawingHelper sender, IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled);

    /// <summary>
    /// A hidden message-only Win32 window whose messages go to a delegate (timers, posted messages),
    /// and window helpers.
    /// </summary>
    internal class DrawingHelper : IDisposable
    {
        private delegate IntPtr NativeWndProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WindowClass
        {
            public uint Style;
            public NativeWndProc WndProc;
            public int ClassExtra;
            public int WindowExtra;
            public IntPtr Instance;
            public IntPtr Icon;
            public IntPtr Cursor;
            public IntPtr Background;
            public string MenuName;
            public string ClassName;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Msg
        {
            public IntPtr Hwnd;
            public int Message;
            public IntPtr WParam;
            public IntPtr LParam;
            public uint Time;
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", EntryPoint = "RegisterClassW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClass(ref WindowClass windowClass);

        [DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyWindow(IntPtr hwnd);

        [DllImport("user32.dll", EntryPoint = "DefWindowProcW")]
        private static extern IntPtr DefWindowProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "PeekMessageW")]
        private static extern bool PeekMessage(out Msg msg, IntPtr hwnd, uint filterMin, uint filterMax, uint remove);

        [DllImport("user32.dll")]
        private static extern bool TranslateMessage(ref Msg msg);

        [DllImport("user32.dll", EntryPoint = "DispatchMessageW")]
        private static extern IntPtr DispatchMessage(ref Msg msg);

        [DllImport("user32.dll", EntryPoint = "MoveWindow", SetLastError = true)]
        private static extern bool MoveWindow(IntPtr hwnd, int x, int y, int width, int height, bool repaint);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string moduleName);

        private static readonly IntPtr MessageOnlyParent = new IntPtr(-3);

        private static NativeWndProc sharedWndProc = StaticWndProc;

        private static string className;

        private static System.Collections.Generic.Dictionary<IntPtr, DrawingHelper> windows = new System.Collections.Generic.Dictionary<IntPtr, DrawingHelper>();

        [ThreadStatic]
        private static DrawingHelper creating;

        private WindowProcDelegate windowProc;

        private IntPtr hwnd;

        public DrawingHelper(WindowProcDelegate windowProc)
        {
            this.windowProc = windowProc;
            lock (typeof(DrawingHelper))
            {
                if (className == null)
                {
                    WindowClass windowClass = new WindowClass();
                    windowClass.WndProc = sharedWndProc;
                    windowClass.Instance = GetModuleHandle(null);
                    windowClass.ClassName = "eo.base.window." + IpcNaming.InstanceId;
                    if (RegisterClass(ref windowClass) == 0)
                    {
                        NativeMethods.ReportLastError("RegisterClass failed.");
                    }
                    className = windowClass.ClassName;
                }
            }
            creating = this;
            try
            {
                hwnd = CreateWindowEx(0, className, string.Empty, 0, 0, 0, 0, 0, MessageOnlyParent, IntPtr.Zero, GetModuleHandle(null), IntPtr.Zero);
            }
            finally
            {
                creating = null;
            }
            if (hwnd == IntPtr.Zero)
            {
                NativeMethods.ReportLastError("CreateWindowEx failed.");
            }
        }

        /// <summary>Gets the window handle.</summary>
        public IntPtr Handle
        {
            get
            {
                return hwnd;
            }
        }

        public void Dispose()
        {
            IntPtr handle;
            lock (this)
            {
                handle = hwnd;
                hwnd = IntPtr.Zero;
            }
            if (handle != IntPtr.Zero)
            {
                DestroyWindow(handle);
                lock (windows)
                {
                    windows.Remove(handle);
                }
            }
        }

        /// <summary>Dispatches the messages waiting in the calling thread's queue (at most <paramref name="maxCount"/>, 0 for all).</summary>
        public static void PumpMessages(int maxCount)
        {
            Msg msg;
            int count = 0;
            while (PeekMessage(out msg, IntPtr.Zero, 0, 0, 1u))
            {
                TranslateMessage(ref msg);
                DispatchMessage(ref msg);
                count++;
                if (maxCount > 0 && count >= maxCount)
                {
                    break;
                }
            }
        }

        /// <summary>Moves and sizes a window (MoveWindow).</summary>
        public static bool SetWindowBounds(IntPtr hwnd, int x, int y, int width, int height, bool repaint)
        {
            return MoveWindow(hwnd, x, y, width, height, repaint);
        }

        private static IntPtr StaticWndProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam)
        {
            DrawingHelper window;
            lock (windows)
            {
                if (!windows.TryGetValue(hwnd, out window) && creating != null)
                {
                    window = creating;
                    windows[hwnd] = window;
                }
            }
            if (window != null && window.windowProc != null)
            {
                bool handled = false;
                IntPtr result = window.windowProc(window, hwnd, message, wParam, lParam, ref handled);
                if (handled)
                {
                    return result;
                }
            }
            return DefWindowProc(hwnd, message, wParam, lParam);
        }
    }
}
