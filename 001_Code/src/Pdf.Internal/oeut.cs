using Host.Internal;

namespace Pdf.Internal
{
    /// <summary>
    /// Commands the HTML to PDF renderer takes (sent with WebView.SendRendererCommand). The native engine's numbers are not
    /// in the source; they take this range of ObjectKind.
    /// </summary>
    internal enum oeur
    {
        cyoa = 4001,
        cyog = 4002,
        EatMemory = 4003
    }

    /// <summary>
    /// A renderer command being written.
    /// </summary>
    internal class oeut : TypedRecordHandle
    {
        public oeut(oeur command) : base((ObjectKind)(int)command)
        {
        }

        public void yvoi(int value)
        {
            WriteInt(value);
        }

        public void wvmd(string value, bool terminated)
        {
            WriteString(value, terminated);
        }
    }

    /// <summary>
    /// The renderer's answer to a command: its first value is the error code (0 = done).
    /// </summary>
    internal class oeuu
    {
        private readonly RecordEnvelope message;

        private oeuu(RecordEnvelope message)
        {
            this.message = message;
        }

        public static implicit operator oeuu(RecordEnvelope message)
        {
            return message == null ? null : new oeuu(message);
        }

        public int xqti()
        {
            return message.ReadInt();
        }
    }
}
