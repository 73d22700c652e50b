using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Host.Internal
{
    /// <summary>A control of a <see cref="DialogBase"/>.</summary>
    public class DialogItem
    {
        /// <summary>The control class (None for a control given by class name).</summary>
        public DialogBase.ControlClass qsrb;

        /// <summary>The control id.</summary>
        public int mqnr;

        internal string className;

        internal uint style;

        internal int x;

        internal int y;

        internal int width;

        internal int height;

        internal string text;

        internal DialogBase.CreateOptions options;
    }

    /// <summary>
    /// A modal Win32 dialog built in memory (DLGTEMPLATE) from the controls added to it and shown with
    /// DialogBoxIndirectParam. Positions and sizes are pixels at 96 DPI, scaled with <see cref="lail"/>.
    /// </summary>
    public abstract class DialogBase
    {
        /// <summary>Options of a control.</summary>
        public enum CreateOptions
        {
            /// <summary>The control is created visible.</summary>
            tjlr = 0,
        }

        /// <summary>Predefined control classes (their atoms).</summary>
        public enum ControlClass
        {
            None = 0,
            bnte = 0x80,
            Static = 0x82,
            ComboBox = 0x85,
        }

        private delegate IntPtr DialogProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "DialogBoxIndirectParamW", SetLastError = true)]
        private static extern IntPtr DialogBoxIndirectParam(IntPtr instance, IntPtr template, IntPtr owner, DialogProc dialogProc, IntPtr initParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool EndDialog(IntPtr hwnd, IntPtr result);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr GetDlgItem(IntPtr hwnd, int id);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        [DllImport("user32.dll")]
        private static extern bool AdjustWindowRectEx(ref NativeMethods.NativeRect rect, uint style, bool menu, uint exStyle);

        [DllImport("user32.dll", EntryPoint = "SetWindowTextW", CharSet = CharSet.Unicode)]
        private static extern bool SetWindowText(IntPtr hwnd, string text);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string moduleName);

        private const int WM_INITDIALOG = 0x0110;
        private const int WM_COMMAND = 0x0111;
        private const int WM_CLOSE = 0x0010;
        private const uint WS_CHILD = 0x40000000;
        private const uint WS_VISIBLE = 0x10000000;
        private const uint WS_TABSTOP = 0x00010000;
        private const uint WS_POPUP = 0x80000000;
        private const uint WS_CAPTION = 0x00C00000;
        private const uint WS_SYSMENU = 0x00080000;
        private const uint WS_THICKFRAME = 0x00040000;
        private const uint DS_MODALFRAME = 0x80;
        private const uint DS_SETFONT = 0x40;
        private const uint BS_DEFPUSHBUTTON = 0x1;

        private static int dpi;

        private int width;

        private int height;

        private string title;

        private uint style;

        private List<DialogItem> items = new List<DialogItem>();

        private IntPtr hwnd;

        private DialogProc dialogProc;

        protected DialogBase(int width, int height, string title, bool sizable, uint style)
        {
            this.width = width;
            this.height = height;
            this.title = title ?? string.Empty;
            this.style = WS_POPUP | WS_CAPTION | WS_SYSMENU | DS_MODALFRAME | DS_SETFONT | style;
            if (sizable)
            {
                this.style |= WS_THICKFRAME;
            }
        }

        /// <summary>Scales a length given at 96 DPI to the screen's DPI.</summary>
        public static int lail(int value)
        {
            if (dpi == 0)
            {
                IntPtr hdc = GetDC(IntPtr.Zero);
                dpi = GetDeviceCaps(hdc, 90 /*LOGPIXELSY*/);
                ReleaseDC(IntPtr.Zero, hdc);
                if (dpi <= 0)
                {
                    dpi = 96;
                }
            }
            return value * dpi / 96;
        }

        /// <summary>Adds a static text control.</summary>
        protected void lain(int id, int x, int y, int width, int height, string text, CreateOptions options)
        {
            laim(ControlClass.Static, id, 0 /*SS_LEFT*/, x, y, width, height, text, options);
        }

        /// <summary>Adds a push button; the default button is pressed by Enter.</summary>
        protected void laio(int id, int x, int y, int width, int height, string text, bool isDefault, bool tabStop, CreateOptions options)
        {
            uint buttonStyle = isDefault ? BS_DEFPUSHBUTTON : 0u;
            if (tabStop)
            {
                buttonStyle |= WS_TABSTOP;
            }
            laim(ControlClass.bnte, id, buttonStyle, x, y, width, height, text, options);
        }

        /// <summary>Adds a control of a predefined class.</summary>
        public void laim(ControlClass controlClass, int id, uint style, int x, int y, int width, int height, string text, CreateOptions options)
        {
            AddItem(controlClass, null, id, style, x, y, width, height, text, options);
        }

        /// <summary>Adds a control of a predefined class.</summary>
        public void CreateControl(ControlClass controlClass, int id, uint style, int x, int y, int width, int height, string text, CreateOptions options)
        {
            AddItem(controlClass, null, id, style, x, y, width, height, text, options);
        }

        /// <summary>Adds a control of a registered window class.</summary>
        public void CreateControl(string className, int id, uint style, int x, int y, int width, int height, string text, CreateOptions options)
        {
            AddItem(ControlClass.None, className, id, style, x, y, width, height, text, options);
        }

        private void AddItem(ControlClass controlClass, string className, int id, uint style, int x, int y, int width, int height, string text, CreateOptions options)
        {
            DialogItem item = new DialogItem();
            item.qsrb = controlClass;
            item.className = className;
            item.mqnr = id;
            item.style = style;
            item.x = x;
            item.y = y;
            item.width = width;
            item.height = height;
            item.text = text;
            item.options = options;
            items.Add(item);
        }

        /// <summary>The number of controls.</summary>
        protected int lait()
        {
            return items.Count;
        }

        /// <summary>The control at the index.</summary>
        protected DialogItem laiu(int index)
        {
            return items[index];
        }

        /// <summary>The window of the control with the id (valid while the dialog is shown).</summary>
        protected IntPtr laiw(int id)
        {
            return GetDlgItem(hwnd, id);
        }

        /// <summary>Shows the dialog modally; returns the id of the button that closed it.</summary>
        public int lajb(IntPtr owner)
        {
            byte[] template = BuildTemplate();
            IntPtr buffer = Marshal.AllocHGlobal(template.Length);
            try
            {
                Marshal.Copy(template, 0, buffer, template.Length);
                dialogProc = OnDialogMessage;
                IntPtr result = DialogBoxIndirectParam(GetModuleHandle(null), buffer, owner, dialogProc, IntPtr.Zero);
                if (result == new IntPtr(-1))
                {
                    NativeMethods.ReportLastError("DialogBoxIndirectParam failed.");
                }
                return result.ToInt32();
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                hwnd = IntPtr.Zero;
            }
        }

        /// <summary>Gives the dialog size (client area, pixels) for the screen's work area; controls may be moved here.</summary>
        protected virtual void CalculateSize(IntPtr hwnd, int clientWidth, int clientHeight, ref int dlgWidth, ref int dlgHeight)
        {
        }

        /// <summary>Called when the dialog has been laid out, before it shows.</summary>
        protected virtual void OnShown()
        {
        }

        private IntPtr OnDialogMessage(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam)
        {
            switch (message)
            {
                case WM_INITDIALOG:
                    this.hwnd = hwnd;
                    Layout(hwnd);
                    OnShown();
                    return new IntPtr(1);
                case WM_COMMAND:
                    int code = (int)((wParam.ToInt64() >> 16) & 0xFFFF);
                    int id = (int)(wParam.ToInt64() & 0xFFFF);
                    if (code == 0 /*BN_CLICKED*/ && IsButton(id))
                    {
                        EndDialog(hwnd, new IntPtr(id));
                        return new IntPtr(1);
                    }
                    if (id == 2 /*IDCANCEL*/)
                    {
                        EndDialog(hwnd, new IntPtr(id));
                        return new IntPtr(1);
                    }
                    break;
                case WM_CLOSE:
                    EndDialog(hwnd, new IntPtr(2));
                    return new IntPtr(1);
            }
            return IntPtr.Zero;
        }

        private bool IsButton(int id)
        {
            foreach (DialogItem item in items)
            {
                if (item.mqnr == id && item.qsrb == ControlClass.bnte)
                {
                    return true;
                }
            }
            return false;
        }

        private void Layout(IntPtr hwnd)
        {
            SetWindowText(hwnd, title);
            foreach (DialogItem item in items)
            {
                DrawingHelper.SetWindowBounds(GetDlgItem(hwnd, item.mqnr), item.x, item.y, item.width, item.height, false);
            }
            int screenWidth = GetSystemMetrics(0 /*SM_CXSCREEN*/);
            int screenHeight = GetSystemMetrics(1 /*SM_CYSCREEN*/);
            int dlgWidth = width;
            int dlgHeight = height;
            CalculateSize(hwnd, screenWidth, screenHeight, ref dlgWidth, ref dlgHeight);
            NativeMethods.NativeRect rect = new NativeMethods.NativeRect();
            rect.Right = dlgWidth;
            rect.Bottom = dlgHeight;
            AdjustWindowRectEx(ref rect, style, false, 0);
            int windowWidth = rect.GetWidth();
            int windowHeight = rect.GetHeight();
            DrawingHelper.SetWindowBounds(hwnd, (screenWidth - windowWidth) / 2, (screenHeight - windowHeight) / 2, windowWidth, windowHeight, true);
        }

        private byte[] BuildTemplate()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(style);
            writer.Write(0u);
            writer.Write((ushort)items.Count);
            writer.Write((short)0);
            writer.Write((short)0);
            writer.Write((short)width);
            writer.Write((short)height);
            writer.Write((ushort)0); // no menu
            writer.Write((ushort)0); // default class
            WriteString(writer, title);
            writer.Write((ushort)8);
            WriteString(writer, "MS Shell Dlg");
            foreach (DialogItem item in items)
            {
                while (stream.Length % 4 != 0)
                {
                    writer.Write((byte)0);
                }
                writer.Write(WS_CHILD | WS_VISIBLE | item.style);
                writer.Write(0u);
                writer.Write((short)item.x);
                writer.Write((short)item.y);
                writer.Write((short)item.width);
                writer.Write((short)item.height);
                writer.Write((ushort)item.mqnr);
                if (item.className != null)
                {
                    WriteString(writer, item.className);
                }
                else
                {
                    writer.Write((ushort)0xFFFF);
                    writer.Write((ushort)item.qsrb);
                }
                WriteString(writer, item.text ?? string.Empty);
                writer.Write((ushort)0); // no creation data
            }
            writer.Flush();
            return stream.ToArray();
        }

        private static void WriteString(BinaryWriter writer, string text)
        {
            writer.Write(Encoding.Unicode.GetBytes(text));
            writer.Write((ushort)0);
        }
    }
}
