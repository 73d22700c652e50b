using Host.Internal;

namespace Pdf.Internal
{
    /// <summary>
    /// Commands the HTML to PDF renderer takes (sent with WebView.SendRendererCommand). The native engine's numbers are not
    /// in the source; they take this range of ObjectKind.
    /// </summary>
    internal enum RendererCommand
    {
        Convert = 4001,
        ConvertIntegrated = 4002,
        EatMemory = 4003
    }

    /// <summary>
    /// A renderer command being written.
    /// </summary>
    internal class CommandRequest : TypedRecordHandle
    {
        public CommandRequest(RendererCommand command) : base((ObjectKind)(int)command)
        {
        }
    }

    /// <summary>
    /// The renderer's answer to a command: its first value is the error code (0 = done).
    /// </summary>
    internal class CommandResponse
    {
        private readonly RecordEnvelope message;

        private CommandResponse(RecordEnvelope message)
        {
            this.message = message;
        }

        public static implicit operator CommandResponse(RecordEnvelope message)
        {
            return message == null ? null : new CommandResponse(message);
        }

        public int ReadInt()
        {
            return message.ReadInt();
        }
    }
}
