using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Host.Internal;

namespace Pdf.Internal
{
    /// <summary>
    /// Messages of a renderer channel. On the pipe a message is: int32 byte count of the rest, int32 type,
    /// int32 id, payload. A reply carries the id of the message it answers.
    /// </summary>
    internal static class RendererMessages<T> where T : struct
    {
        internal class Header
        {
            public T Type;
        }

        /// <summary>
        /// A message received from the renderer.
        /// </summary>
        internal class IncomingMessage
        {
            private readonly BinaryReader reader;

            public IncomingMessage(int type, int id, byte[] payload)
            {
                Header = new Header();
                Header.Type = (T)Enum.ToObject(typeof(T), type);
                Id = id;
                reader = new BinaryReader(new MemoryStream(payload, false));
            }

            public Header Header { get; private set; }

            public int Id { get; private set; }

            public int ReadInt()
            {
                return reader.ReadInt32();
            }
        }

        /// <summary>
        /// A message (or reply) sent to the renderer.
        /// </summary>
        internal class OutgoingMessage
        {
            private readonly MemoryStream payload = new MemoryStream();
            private readonly BinaryWriter writer;

            public OutgoingMessage(T type)
            {
                Type = type;
                writer = new BinaryWriter(payload);
            }

            public T Type { get; private set; }

            public int Id { get; set; }

            public void WriteBool(bool value) { writer.Write(value); }

            public void WriteInt(int value) { writer.Write(value); }

            public void WriteFloat(float value) { writer.Write(value); }

            public void WriteString(string value, bool terminated = false)
            {
                StringCodec.WriteString(new BinaryWriterAdapter(writer), value, terminated);
            }

            internal byte[] ToFrame()
            {
                writer.Flush();
                byte[] body = payload.ToArray();
                MemoryStream frame = new MemoryStream();
                BinaryWriter w = new BinaryWriter(frame);
                w.Write(body.Length + 8);
                w.Write(Convert.ToInt32(Type));
                w.Write(Id);
                w.Write(body);
                w.Flush();
                return frame.ToArray();
            }
        }
    }

    /// <summary>
    /// A channel end that takes messages of type T from renderers; Connection is one connection.
    /// </summary>
    internal abstract class RendererChannel<T, TState> where T : struct
    {
        private readonly List<Connection> connections = new List<Connection>();
        private volatile bool closed;

        protected bool IsClosed { get { return closed; } }

        /// <summary>
        /// Handles a message; replies go through channel (an Connection), at once or later from any thread.
        /// </summary>
        protected abstract void OnMessage(object channel, object message);

        protected void Accept(Stream stream)
        {
            Connection connection = new Connection(this, stream);
            lock (connections) connections.Add(connection);
            Thread thread = new Thread(connection.Run);
            thread.IsBackground = true;
            thread.Name = "Renderer channel";
            thread.Start();
        }

        /// <summary>
        /// Closes the channel and its connections.
        /// </summary>
        public virtual void Close()
        {
            closed = true;
            Connection[] open;
            lock (connections) open = connections.ToArray();
            foreach (Connection c in open) c.Close();
        }

        internal class Connection
        {
            private readonly RendererChannel<T, TState> owner;
            private readonly Stream stream;
            private readonly object writeLock = new object();
            private bool closed;

            public Connection(RendererChannel<T, TState> owner, Stream stream)
            {
                this.owner = owner;
                this.stream = stream;
            }

            public TState State { get; set; }

            /// <summary>
            /// Sends a message or reply.
            /// </summary>
            public void Send(RendererMessages<T>.OutgoingMessage message)
            {
                byte[] frame = message.ToFrame();
                lock (writeLock)
                {
                    if (closed) return;
                    try
                    {
                        stream.Write(frame, 0, frame.Length);
                        stream.Flush();
                    }
                    catch (IOException ex)
                    {
                        // The renderer went away: there is no one to answer.
                        Logger.Log("Renderer channel: reply not delivered: " + ex.Message);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }

            internal void Run()
            {
                try
                {
                    BinaryReader reader = new BinaryReader(stream);
                    while (!owner.closed)
                    {
                        int count = reader.ReadInt32();
                        if (count < 8) break;
                        int type = reader.ReadInt32();
                        int id = reader.ReadInt32();
                        byte[] payload = reader.ReadBytes(count - 8);
                        if (payload.Length != count - 8) break;
                        owner.OnMessage(this, new RendererMessages<T>.IncomingMessage(type, id, payload));
                    }
                }
                catch (EndOfStreamException)
                {
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                finally
                {
                    Close();
                }
            }

            internal void Close()
            {
                lock (owner.connections) owner.connections.Remove(this);
                lock (writeLock)
                {
                    closed = true;
                    try { stream.Dispose(); } catch (IOException) { }
                }
            }
        }
    }

    /// <summary>
    /// The host end of a renderer channel: a named pipe server that takes any number of connections.
    /// </summary>
    internal abstract class NamedPipeChannel<T> : RendererChannel<T, object> where T : struct
    {
        private readonly string name;
        private readonly Thread listener;

        protected NamedPipeChannel(string name)
        {
            this.name = name;
            listener = new Thread(Listen);
            listener.IsBackground = true;
            listener.Name = "Renderer channel " + name;
            listener.Start();
        }

        public string Name { get { return name; } }

        private void Listen()
        {
            while (!IsClosed)
            {
                NamedPipeServerStream pipe = null;
                try
                {
                    pipe = new NamedPipeServerStream(name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, System.IO.Pipes.PipeOptions.Asynchronous);
                    pipe.WaitForConnection();
                }
                catch (Exception ex)
                {
                    if (pipe != null) pipe.Dispose();
                    if (IsClosed) return;
                    Logger.Log("Renderer channel " + name + ": " + ex.Message);
                    Thread.Sleep(100);
                    continue;
                }
                if (IsClosed)
                {
                    pipe.Dispose();
                    return;
                }
                Accept(pipe);
            }
        }

        public override void Close()
        {
            base.Close();
            // Wake the listener that waits for a connection.
            try
            {
                using (NamedPipeClientStream wake = new NamedPipeClientStream(".", name, PipeDirection.InOut))
                    wake.Connect(500);
            }
            catch (Exception)
            {
            }
        }
    }
}
