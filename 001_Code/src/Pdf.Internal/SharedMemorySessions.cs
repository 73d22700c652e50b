using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace Pdf.Internal
{
    /// <summary>
    /// Conversion sessions: a named block of shared memory per renderer conversation. The host writes a
    /// request (int32 length + bytes) at offset 0; the renderer writes its answer (int32 length + bytes) at
    /// ReplyOffset. The renderer finds a session by its name (or asks the host for it by id).
    /// </summary>
    internal static class SharedMemorySessions
    {
        internal const int ReplyOffset = 1 << 20;
        internal const int Capacity = 64 << 20;

        private static readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
        private static int lastId;

        /// <summary>
        /// Opens a new session.
        /// </summary>
        public static Session Open()
        {
            int id = Interlocked.Increment(ref lastId);
            Session session = new Session(id, ChannelNames.CreateUniqueName(false) + "_s" + id.ToString());
            lock (sessions) sessions[id] = session;
            return session;
        }

        /// <summary>
        /// Finds an open session by id; null when there is none.
        /// </summary>
        public static Session Find(int id)
        {
            Session session;
            lock (sessions) sessions.TryGetValue(id, out session);
            return session;
        }

        internal class Session : IDisposable
        {
            private MemoryMappedFile memory;
            private DateTime lastUsed;

            internal Session(int id, string name)
            {
                Id = id;
                Name = name;
                memory = MemoryMappedFile.CreateNew(name, Capacity);
                Touch();
            }

            /// <summary>
            /// The session id.
            /// </summary>
            public int Id { get; private set; }

            /// <summary>
            /// The name of the shared memory.
            /// </summary>
            public string Name { get; private set; }

            public DateTime LastUsed { get { return lastUsed; } }

            /// <summary>
            /// Marks the session as in use (the host before a command, the renderer when it opens it).
            /// </summary>
            public void Touch()
            {
                lastUsed = DateTime.Now;
            }

            /// <summary>
            /// Starts a request: the returned stream is copied into the shared memory when it is closed.
            /// The previous answer is cleared.
            /// </summary>
            public Stream BeginRequest()
            {
                WriteBlock(ReplyOffset, new byte[0]);
                return new RequestStream(this);
            }

            /// <summary>
            /// Reads the renderer's answer.
            /// </summary>
            public Stream ReadReply()
            {
                return new MemoryStream(ReadBlock(ReplyOffset), false);
            }

            /// <summary>
            /// What the renderer may ask about the session by id.
            /// </summary>
            public SessionInfo GetInfo()
            {
                SessionInfo info = new SessionInfo();
                info.MemoryName = Name;
                return info;
            }

            private void WriteBlock(long offset, byte[] data)
            {
                long room = offset == 0 ? ReplyOffset - 4 : Capacity - ReplyOffset - 4;
                if (data.Length > room) throw new InvalidOperationException("Session data too large.");
                using (MemoryMappedViewStream view = GetMemory().CreateViewStream(offset, data.Length + 4))
                {
                    BinaryWriter writer = new BinaryWriter(view);
                    writer.Write(data.Length);
                    writer.Write(data);
                    writer.Flush();
                }
            }

            private byte[] ReadBlock(long offset)
            {
                using (MemoryMappedViewStream view = GetMemory().CreateViewStream(offset, 0))
                {
                    BinaryReader reader = new BinaryReader(view);
                    int length = reader.ReadInt32();
                    if (length < 0 || length > Capacity - offset - 4) throw new InvalidDataException("Bad session data.");
                    return reader.ReadBytes(length);
                }
            }

            private MemoryMappedFile GetMemory()
            {
                MemoryMappedFile m = memory;
                if (m == null) throw new ObjectDisposedException(Name);
                return m;
            }

            public void Dispose()
            {
                lock (sessions) sessions.Remove(Id);
                MemoryMappedFile m = Interlocked.Exchange(ref memory, null);
                if (m != null) m.Dispose();
            }

            private class RequestStream : MemoryStream
            {
                private Session owner;

                public RequestStream(Session owner)
                {
                    this.owner = owner;
                }

                protected override void Dispose(bool disposing)
                {
                    Session o = Interlocked.Exchange(ref owner, null);
                    if (o != null) o.WriteBlock(0, ToArray());
                    base.Dispose(disposing);
                }
            }
        }

        internal class SessionInfo
        {
            /// <summary>
            /// The name of the session's shared memory.
            /// </summary>
            public string MemoryName;
        }
    }

    /// <summary>
    /// Names of the channels between this process and its renderers.
    /// </summary>
    internal static class ChannelNames
    {
        /// <summary>
        /// A name no other process uses: this process's id and a random part (global: usable across sessions
        /// of the machine).
        /// </summary>
        public static string CreateUniqueName(bool global)
        {
            return string.Format("{0}eopdf_{1}_{2}", global ? "Global_" : string.Empty,
                System.Diagnostics.Process.GetCurrentProcess().Id, Guid.NewGuid().ToString("N"));
        }
    }
}
