/*
 * Declares the public enums and two interfaces that the web view API shares, covering file dialog
 * modes, navigation results, printing, JavaScript dialogs and invocation results, keyboard and
 * mouse event kinds, media state flags and post data item kinds.
 */
using System;
using System.Drawing.Printing;
using VELTELIX.Base;

namespace VELTELIX.WebBrowser
{
    public enum FileDialogMode
    {
        Open = 0,
        OpenMultiple = 1,
        /// <summary>
        /// Save is 3, so the value 2 has no name here.
        /// </summary>
        Save = 3,
    }

    public interface INavigationResult
    {
        ErrorCode ErrorCode { get; }

        int HttpStatusCode { get; }
    }

    public interface IPrintable
    {
        WaitableTask Print(PrinterSettings printerSettings = null, PageSettings pageSettings = null);
    }

    public enum JSDialogType
    {
        Alert = 0,
        Confirm = 1,
        Prompt = 2,
        BeforeUnload = 3,
    }

    public enum JSInvokeResult
    {
        OK = 0,
        InvalidContext = 1,
        InvalidObject = 2,
        InvalidChannel = 3,
        InvalidFunction = 4,
        JSException = 5,
        WebViewDestroyed = 6,
        /// <summary>
        /// UnsafeContext jumps to 10, leaving 7 to 9 without names.
        /// </summary>
        UnsafeContext = 10,
    }

    /// <summary>
    /// Members start at 1, so default(KeyboardEventType), which is 0, matches no named member.
    /// </summary>
    public enum KeyboardEventType
    {
        KeyDown = 1,
        KeyUp = 2,
        Char = 3,
    }

    /// <summary>
    /// Each member is a distinct bit and they combine by OR; for example, Paused | Muted is 2 | 4 =
    /// 6.
    /// </summary>
    [Flags]
    public enum MediaState
    {
        None = 0,
        Error = 1 << 0,
        Paused = 1 << 1,
        Muted = 1 << 2,
        Loop = 1 << 3,
        CanSave = 1 << 4,
        HasAudio = 1 << 5,
        HasVideo = 1 << 6,
        MediaControl = 1 << 7,
        CanPrint = 1 << 8,
        CanRotate = 1 << 9,
    }

    public enum MouseEventType
    {
        Click = 0,
        Move = 1,
        Wheel = 2,
        Down = 3,
        Up = 4,
    }

    public enum PostDataItemType
    {
        /// <summary>Data held by the engine (its kind not known to the client).</summary>
        Unknown = -1,
        /// <summary>
        /// Unknown is -1, so default(PostDataItemType) is Empty rather than Unknown.
        /// </summary>
        Empty = 0,
        Byte = 1,
        File = 2,
        Other = 3,
    }
}
