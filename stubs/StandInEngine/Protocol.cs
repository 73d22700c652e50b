// Part of the stand-in for the native Chromium engine of VELTELIX.WebEngine (see StandInEngine.cs).
namespace StandIn
{
    using Host.Internal;

    /// <summary>
    /// Turns the WebView's requests into readable messages and builds the answers.
    /// </summary>
    internal static class Protocol
    {
        internal static RecordEnvelope ToEnvelope(TypedRecordHandle message)
        {
            return FromBytes(message.Serialize());
        }

        /// <summary>
        /// Reads a serialized message: length, record (id, kind), payload.
        /// </summary>
        internal static RecordEnvelope FromBytes(byte[] bytes)
        {
            TypedRecord record = new TypedRecord();
            MemoryCursor cursor = new MemoryCursor(bytes);
            cursor.Skip(4);
            record.Read(cursor);
            RecordEnvelope envelope = new RecordEnvelope();
            envelope.Initialize(record, bytes, true, record.GetSize());
            return envelope;
        }

        internal static RecordEnvelope Answer(ObjectKind kind, bool ok)
        {
            TypedRecordHandle answer = new TypedRecordHandle(kind);
            answer.WriteBool(ok);
            return ToEnvelope(answer);
        }

        /// <summary>
        /// Reads a RequestKey (thread ID, context ID) as one number.
        /// </summary>
        internal static long ReadKey(RecordEnvelope message)
        {
            long thread = message.ReadInt();
            return (thread << 32) + message.ReadInt();
        }

        internal static void WriteKey(TypedRecordHandle message, long key)
        {
            message.WriteInt((int)(key >> 32));
            message.WriteInt((int)(key & 0xffffffff));
        }
    }
}
