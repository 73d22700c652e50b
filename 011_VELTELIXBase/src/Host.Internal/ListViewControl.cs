/*
 * Wraps a native list view. CreateListView has the owner dialog build a "SysListView32" window,
 * and the instance methods send messages to its handle. Messages that need column or item data get
 * a sequential struct passed by reference. AddColumn places each new column at the index held in
 * columnCount and advances it. DeleteAllItems does not reset that counter. HandleMessage raises
 * ItemChanged for codes -101 and -115.
 */
using System;
using System.Runtime.InteropServices;

namespace Host.Internal
{
	internal class ListViewControl : NativeWindow
	{
        /// <summary>
        /// Native code reads this struct by position, so field order and sizes must not change. The
        /// private fields are never assigned and stay zero from default().
        /// </summary>
        private struct ListViewColumn
        {
            public uint Mask;

            private int format;

            public int Width;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Text;

            private int textMax;

            private int subItem;

            private int image;

            private int order;

            private int minWidth;

            private int defaultWidth;

            private int idealWidth;
        }

        /// <summary>
        /// The same positional layout rule applies here. Fields the callers do not set keep their
        /// zero values from default().
        /// </summary>
        private struct ListViewItem
        {
            public uint Mask;

            public int Item;

            public int SubItem;

            private uint state;

            private uint stateMask;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Text;

            private int textMax;

            private int image;

            private IntPtr param;

            private int indent;

            private int groupId;

            private uint columnCount;

            private IntPtr columns;

            private IntPtr columnFormats;

            private int group;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref ListViewControl.ListViewColumn column);
        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref ListViewControl.ListViewItem item);
        public static void CreateListView(DialogBase owner, int id, int x, int y, int width, int height, DialogBase.CreateOptions options)
        {
            uint style = 8456193u;
            owner.CreateControl("SysListView32", id, style, x, y, width, height, null, options);
        }

        public ListViewControl(IntPtr hWnd)
            : base(hWnd)
        {
        }

        public void ApplyExtendedStyles()
        {
            NativeWindow.SendMessageW(Handle, 4150, 0, 32);
        }

        public void AddColumn(string text, int width)
        {
            ListViewControl.ListViewColumn column = default(ListViewControl.ListViewColumn);
            column.Mask = 7u;
            column.Text = text;
            column.Width = width;
            // The index sent is columnCount, so successive calls land at 0, 1, 2 and so on. The
            // counter grows even if the call fails, because the return value is ignored.
            SendMessage(Handle, 4193, columnCount, ref column);
            columnCount++;
        }

        public void SetItemText(int index, string text)
        {
            ListViewControl.ListViewItem item = default(ListViewControl.ListViewItem);
            item.Mask = 1u;
            item.Item = index;
            item.Text = text;
            SendMessage(Handle, 4173, 0, ref item);
        }

        public void SetSubItemText(int index, int subItem, string text)
        {
            ListViewControl.ListViewItem item = default(ListViewControl.ListViewItem);
            // No mask is set here, and the row index goes in wParam rather than in the struct's
            // Item field, unlike SetItemText.
            item.SubItem = subItem;
            item.Text = text;
            SendMessage(Handle, 4212, index, ref item);
        }

        public int GetItemCount()
        {
            return NativeWindow.SendMessageW(Handle, 4100, 0, 0);
        }

        public void DeleteAllItems()
        {
            NativeWindow.SendMessageW(Handle, 4105, 0, 0);
        }

        protected override bool HandleMessage(int code)
        {
            if (code == -101 || code == -115)
            {
                this.ItemChanged?.Invoke(this, EventArgs.Empty);
            }
            // Returns false even after raising ItemChanged.
            return false;
        }

        /// <summary>
        /// Starts at zero for each instance and is never decreased.
        /// </summary>
        private int columnCount;

        public event EventHandler ItemChanged;
    }
}
