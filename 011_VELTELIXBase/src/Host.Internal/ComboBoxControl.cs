/*
 * Wraps a native combo box window. The static helper has the owner dialog create the control with
 * a fixed style, and the instance methods send window messages to the handle held by the base
 * class. A notification code of 1 passed to HandleMessage raises SelectionChanged; any other code
 * returns false.
 */
using System;
using System.Runtime.InteropServices;

namespace Host.Internal
{
    internal class ComboBoxControl : NativeWindow
    {
        public static void CreateComboBox(DialogBase owner, int id, int x, int y, int width, int height, DialogBase.CreateOptions options)
        {
            uint style = 8454145u;
            owner.CreateControl(DialogBase.ControlClass.ComboBox, id, style, x, y, width, height, null, options);
        }

        public ComboBoxControl(IntPtr hWnd)
            : base(hWnd)
        {
        }

        public void AddItem(string text)
        {
            // The local overload marshals the string as a UTF-16 pointer in lParam, and the
            // message's return value is dropped.
            SendMessage(Handle, 384, 0, text);
        }

        public int GetItemCount()
        {
            return NativeWindow.SendMessageW(Handle, 395, 0, 0);
        }

        public void ResetDropDown()
        {
            NativeWindow.SendMessageW(Handle, 388, 0, 0);
        }

        protected override bool HandleMessage(int n)
        {
            if (n == 1)
            {
                this.SelectionChanged?.Invoke(this, EventArgs.Empty);
                // Returns true only for code 1, and only after subscribers have run.
                return true;
            }
            return false;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, string lParam);

        public event EventHandler SelectionChanged;
    }
}
