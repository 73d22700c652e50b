/*
 * Shows modal Win32 message boxes by calling the user32 MessageBox function directly. Three nested
 * classes each offer a chain of overloads that fill in missing arguments and pass them to one
 * method taking an IWin32Window. That method turns a null owner into a zero handle and passes a
 * fixed set of style flags. NativeMethods holds the flag and result constants and the imports.
 */
namespace Borders.Internal
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class MessageBoxes
    {
        internal class QuestionBox
        {
            public static DialogResult Ask(IWin32Window owner, string message, string caption)
            {
                // The flags are combined as Yes/No buttons (4), the question icon (0x20) and the
                // second button as default (0x100), giving 0x124. Pressing Enter therefore answers
                // No.
                uint num = NativeMethods.MessageBox((owner == null) ? IntPtr.Zero : owner.Handle, message, caption, NativeMethods.ButtonsYesNo | NativeMethods.IconQuestion | NativeMethods.DefaultButton2);
                // Only ResultYes maps to Yes. ResultNo, and a zero return when the call fails,
                // both fall through to No.
                if (num == NativeMethods.ResultYes)
                {
                    return DialogResult.Yes;
                }
                return DialogResult.No;
            }

            /// <summary>
            /// The owner must not be null, because its Text is read as the caption. The Control is
            /// then passed on as the IWin32Window owner.
            /// </summary>
            public static DialogResult Ask(Control owner, string message) => Ask(owner, message, owner.Text);
            public static DialogResult Ask(string message, string caption) => Ask(null, message, caption);
            public static DialogResult Ask(string message) => Ask(message, "Question");
        }

        internal class ErrorBox
        {
            public static void Show(IWin32Window owner, string message, string caption)
            {
                // The return value is discarded because the box has only an OK button. ButtonsOk
                // is 0, so only the icon bits are set.
                NativeMethods.MessageBox((owner == null) ? IntPtr.Zero : owner.Handle, message, caption, NativeMethods.IconError);
            }

            /// <summary>
            /// The owner must not be null here either, since its Text becomes the caption.
            /// </summary>
            public static void Show(Control owner, string message)
            {
                Show(owner, message, owner.Text);
            }

            public static void Show(string message, string caption)
            {
                Show(null, message, caption);
            }

            public static void Show(string message)
            {
                Show(message, "Error");
            }
        }

        internal class InformationBox
        {
            public static void Show(IWin32Window owner, string message, string caption)
            {
                NativeMethods.MessageBox((owner == null) ? IntPtr.Zero : owner.Handle, message, caption, NativeMethods.IconInformation);
            }

            public static void Show(Control owner, string message)
            {
                Show(owner, message, owner.Text);
            }

            public static void Show(string message, string caption)
            {
                Show(null, message, caption);
            }

            public static void Show(string message)
            {
                Show(message, string.Empty);
            }
        }

        /// <summary>
        /// The constants fall into separate bit ranges: buttons 0–5, icons 0x10–0x40 and default
        /// button 0–0x200. One value from each group can be OR'd into a single style argument. The
        /// Result constants are the values MessageBox returns.
        /// </summary>
        internal class NativeMethods
        {
            public const uint ButtonsOk = 0;
            public const uint ButtonsOkCancel = 1;
            public const uint ButtonsAbortRetryIgnore = 2;
            public const uint ButtonsYesNoCancel = 3;
            public const uint ButtonsYesNo = 4;
            public const uint ButtonsRetryCancel = 5;
            public const uint IconError = 0x10;
            public const uint IconQuestion = 0x20;
            public const uint IconWarning = 0x30;
            public const uint IconInformation = 0x40;
            public const uint DefaultButton1 = 0;
            public const uint DefaultButton2 = 0x100;
            public const uint DefaultButton3 = 0x200;
            public const uint ResultOk = 1;
            public const uint ResultCancel = 2;
            public const uint ResultAbort = 3;
            public const uint ResultRetry = 4;
            public const uint ResultIgnore = 5;
            public const uint ResultYes = 6;
            public const uint ResultNo = 7;

            [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
            public static extern IntPtr GetActiveWindow();

            /// <summary>
            /// Blocks the calling thread until the user closes the box, then returns one of the
            /// Result constants.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "MessageBox")]
            public static extern uint MessageBox(IntPtr owner, string text, string caption, uint type);
        }
    }
}
