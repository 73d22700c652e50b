namespace VELTELIX.WebBrowser
{
    /// <summary>
    /// How a WebView is shown.
    /// </summary>
    public enum WebViewMode
    {
        /// <summary>A view in a window.</summary>
        Normal = 0,
        /// <summary>A view without a window (HtmlToPdf's views).</summary>
        Headless = 1
    }

    /// <summary>
    /// Flags a WebView is created with.
    /// </summary>
    [System.Flags]
    public enum WebViewFlags
    {
        None = 0,
        /// <summary>A view hosted by a designer (no context menu, no new windows).</summary>
        DesignTime = 1
    }

    /// <summary>
    /// Keys of shortcuts.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        F5 = 0x74
    }

    /// <summary>
    /// A keyboard shortcut of a WebView that raises the Command event with its command ID.
    /// </summary>
    public class Shortcut
    {
        private int commandId;
        private KeyCode keyCode;
        private bool shiftDown;
        private bool ctrlDown;
        private bool altDown;

        public Shortcut( int commandId, KeyCode keyCode ) : this( commandId, keyCode, false, false, false ) { }

        public Shortcut( int commandId, KeyCode keyCode, bool ctrlDown, bool altDown, bool shiftDown )
        {
            this.commandId = commandId;
            this.keyCode = keyCode;
            this.ctrlDown = ctrlDown;
            this.altDown = altDown;
            this.shiftDown = shiftDown;
        }

        public int CommandId { get { return commandId; } }

        public KeyCode KeyCode { get { return keyCode; } }

        public bool ShiftDown { get { return shiftDown; } }

        public bool CtrlDown { get { return ctrlDown; } }

        public bool AltDown { get { return altDown; } }
    }

    /// <summary>
    /// Produces a task when the view's thread runs it (WebView.RunTask).
    /// </summary>
    internal delegate T TaskProducer<T>();
}
