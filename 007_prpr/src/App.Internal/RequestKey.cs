/*
 * Holds the owner thread and context IDs of a browser-side object, reads and writes them in that
 * order, and offers equality plus a packed 64-bit form for table lookups.
 */
using VELTELIX.Base;
using System;

namespace App.Internal
{
    /// <summary>
    /// Used internally for communication with the browser process.
    /// </summary>
    internal class RequestKey
    {
        private int threadId;

        private int contextId;

        public RequestKey(Host.Internal.RecordEnvelope reader)
        {
            threadId = reader.ReadInt();    // Owner thread
            contextId = reader.ReadInt();    // Owner's context
        }

        public void WriteTo(Host.Internal.TypedRecordHandle writer)
        {
            writer.WriteInt(threadId);
            writer.WriteInt(contextId);
        }

        public static void WriteEmpty(Host.Internal.TypedRecordHandle writer)
        {
            writer.WriteInt(0);
            writer.WriteInt(0);
        }

        //create an 8 byte value. This immediately makes it a very unique number.
        public long ToLong()
        {
            // threadId fills the upper 32 bits: threadId 3 and contextId 5 give 12884901888 + 5 =
            // 12884901893.
            return ((long)threadId << 32) + contextId;
        }

        public static bool IsEmpty(RequestKey key)
        {
            if (key == null) return true;
            // A key counts as empty when either ID is zero, not only when both are.
            if (key.threadId == 0 || key.contextId == 0) return true;
            return false;
        }
        

        public bool IsSmall()
        {
            // True when threadId lies in 0..65535; 70000 sets bit 16, so it returns false.
            if ((threadId & 0xffff0000) == 0)
            {
                return true;
            }
            return false;
        }


        public override int GetHashCode()
        {
            return (threadId << 24) + contextId;
        }

        public override bool Equals(object obj)
        {
            var other = obj as RequestKey;
            if (other != null)
            {
                return threadId == other.threadId && contextId == other.contextId;
            }
            return base.Equals(obj);
        }

    }
}
