/*
 * Runs a TCP server that accepts clients on pool threads and gives each connection a new session
 * object. It also defines the framing and queueing that both server sessions and client
 * connections use. A frame is a 4-byte length that counts itself, followed by a body that starts
 * with a typed message header. StreamConnection reads bytes asynchronously and rebuilds frames
 * with two FrameBuffers. It pushes each finished frame into the QueuedChannel queue, where Dequeue
 * returns it, returns null after shutdown, or returns a timeout packet. HandleClient calls Attach,
 * then Initialize, then Detach, so a session must do all its work inside OnInitialize while the
 * socket is still open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace Host.Internal
{
    /// <summary>
    /// TSession needs a parameterless constructor because HandleClient builds each session with
    /// new(). ServerSession itself only has a timeout constructor, so a concrete session type must
    /// supply its own parameterless one.
    /// </summary>
    internal class ConnectionServer<TMessageType, TSession> : MessageBase
        where TMessageType : struct, IConvertible
        where TSession : ConnectionServer<TMessageType, TSession>.ServerSession, new()
    {
        TcpListener listener;

        public ConnectionServer(int port)
        {
            // Listening starts inside the constructor, so connections are accepted as soon as the
            // object exists.
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            // The accept loop runs on a pool thread so the constructor can return at once.
            ThreadPool.QueueUserWorkItem(AcceptLoop, null);
        }
        public void Stop()
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends AcceptLoop
            // through its catch.
            listener.Stop();
        }

        private void AcceptLoop(object state)
        {
            try
            {
                // An exception is the only way out of this loop, whether from Stop or from a
                // socket failure, and it is logged.
                while (true)
                {
                    TcpClient connection = listener.AcceptTcpClient();
                    // Each client gets its own work item, so a long-running session never holds up
                    // the next accept.
                    ThreadPool.QueueUserWorkItem(HandleClient, connection);
                }
            }
            catch (Exception e)
            {
                DiagnosticHelper.Log(e.ToString());
            }
        }

        private void HandleClient(object state)
        {
            DiagnosticHelper.SafeInvoke(delegate
            {
                TSession session = new TSession();
                TcpClient connection = (TcpClient)state;
                // Attach opens the stream and starts receiving before Initialize runs, so incoming
                // frames may already be queued when OnInitialize starts.
                session.Attach(connection);
                session.Initialize(this, connection);
                // The socket is closed as soon as Initialize returns.
                session.Detach();
            });
        }

        public class Message2 : Host.Internal.EnumRecord<TMessageType>
        {
            public Message2(TMessageType value)
                : base(value)
            {
            }

            public Message2()
                : base()
            {
            }

            //
            // Summary:
            //     Returns a representation of this object
            public override string ToString()
            {
                // Prints the wrapped enum value rather than the record layout.
                return TypedValue.ToString();
            }
        }

        public class FramedPacket : PayloadReader<ConnectionServer<TMessageType, TSession>.Message2>
        {
            public FramedPacket()
            {
            }

            public FramedPacket(byte[] msg, bool duplicate = true)
                : base(msg, duplicate)
            {
            }

            /// <summary>
            /// When the packet is not packed, the length written counts the four prefix bytes too;
            /// a 10-byte Data is written as 14 followed by the 10 bytes. A packed packet is written
            /// without a prefix.
            /// </summary>
            public void WriteTo(PayloadWriter b)
            {
                if (!IsPacked)
                {
                    b.WriteInt(Data.Length + 4);
                }

                b.WriteBytes(Data);
            }

            public static FramedPacket ReadFrom(BinaryDataReader b)
            {
                // The length read includes its own four bytes, so a prefix of 14 reads a 10-byte
                // body.
                int length = b.ReadInt();
                byte[] msg = b.ReadBytes(length - 4);
                return new FramedPacket(msg, false);
            }
        }

        public class OutboundMessage : Host.Internal.RecordSerializer<ConnectionServer<TMessageType, TSession>.Message2>
        {
            public OutboundMessage(TMessageType value)
                : base(new ConnectionServer<TMessageType, TSession>.Message2(value))
            {
            }

            public OutboundMessage()
                : this(default(TMessageType))
            {
            }

            /// <summary>
            /// Serialize output starts with the 4-byte length, and this copy drops it so the packet
            /// holds only what follows. For example, 30 serialized bytes give a 26-byte packet, and
            /// WriteTo can add the prefix back.
            /// </summary>
            public ConnectionServer<TMessageType, TSession>.FramedPacket ToPacket()
            {
                byte[] preparedData = Serialize();
                int length = preparedData.Length - 4;
                byte[] result = new byte[length];
                Array.Copy(preparedData, 4, result, 0, length);
                return new ConnectionServer<TMessageType, TSession>.FramedPacket(result, false);
            }

        }

        // Base class for work queue.
        // This base class supports a simple asynchronous queue.
        public abstract class QueuedChannel
        {
            /// <summary>
            /// Dequeue returns this packet when no data or stop signal arrives within the timeout,
            /// so consumers see idle periods instead of blocking forever.
            /// </summary>
            protected abstract FramedPacket CreateTimeoutPacket();

            /// <summary>
            /// Timeout in milliseconds, passed directly to WaitHandle.WaitAny.
            /// </summary>
            private int timeout;
            /// <summary>
            /// Guarded by lock(this). dataEvent is set whenever this queue is non-empty and reset
            /// when it drains, both under the same lock.
            /// </summary>
            private Queue<FramedPacket> queue = new Queue<FramedPacket>();
            private bool stopped;
            /// <summary>
            /// Once set by Shutdown this event is never reset, so every later Dequeue or TryConnect
            /// sees the stop.
            /// </summary>
            private ManualResetEvent stopEvent = new ManualResetEvent(false);
            private ManualResetEvent dataEvent = new ManualResetEvent(false);

            public ManualResetEvent Stopped
            {
                get
                {
                    return stopEvent;
                }
            }

            public QueuedChannel(int timeout)
            {
                this.timeout = timeout;
            }

            /// <summary>
            /// Only the caller that flips stopped from false to true runs OnShutdown. Concurrent or
            /// repeated calls therefore trigger it once, and it runs after the lock is released.
            /// </summary>
            public void Shutdown()
            {
                bool flag1 = false;
                lock (this)
                {
                    if (!stopped)
                    {
                        flag1 = true;
                        stopped = true;
                        stopEvent.Set();
                    }
                }

                if (flag1)
                {
                    OnShutdown();
                }
            }

            protected virtual void OnShutdown()
            {
            }

            /// <summary>
            /// Setting dataEvent inside the lock keeps it consistent with Dequeue's reset when the
            /// queue drains.
            /// </summary>
            public void Enqueue(FramedPacket packet)
            {
                lock (this)
                {
                    queue.Enqueue(packet);
                    dataEvent.Set();
                }
            }

            public void Enqueue(OutboundMessage message)
            {
                Enqueue(message.ToPacket());
            }

            /// <summary>
            /// WaitAny reports the lowest signalled index, so queued packets are still handed out
            /// after Shutdown until the queue is empty. Only then is null returned.
            /// </summary>
            public FramedPacket Dequeue()
            {
                WaitHandle[] array = new WaitHandle[]
                {
                    dataEvent,
                    stopEvent
                };

                int num = WaitHandle.WaitAny(array, timeout);
                if (num == 0)
                {
                    FramedPacket packet = null;
                    lock (this)
                    {
                        packet = queue.Dequeue();
                        if (queue.Count == 0)
                        {
                            // The event is reset only when the last packet is taken, so later
                            // callers do not block while items remain.
                            dataEvent.Reset();
                        }
                    }
                    return packet;
                }
                if (num == 1)
                {
                    return null;
                }
                // 258 is WaitHandle.WaitTimeout, returned when neither handle was signalled within
                // timeout.
                if (num == 258)
                {
                    return CreateTimeoutPacket();
                }
                return null;
            }
        }

        // Base class for networking, socket based task queue.
        // This base class supports two way communication by providing a recv queue and
        // a send queues.
        public abstract class StreamConnection : QueuedChannel
        {
            /// <summary>
            /// One 10 KB buffer is reused for every read. A frame may be split across several reads
            /// or several frames may arrive in one, and the FrameBuffers below handle both cases.
            /// </summary>
            private byte[] readBuffer = new byte[1024 * 10];
            private TcpClient client;
            private Stream stream;
            private ConnectionState state;
            /// <summary>
            /// A true sending flag means one BeginWrite is in flight; messages sent meanwhile wait
            /// here in FIFO order.
            /// </summary>
            private Queue<OutboundMessage> sendQueue = new Queue<OutboundMessage>();
            private bool sending;
            /// <summary>
            /// headerBuffer collects the 4 length bytes. bodyBuffer is null while the header is
            /// being read and holds the body once the length is known.
            /// </summary>
            private StreamConnection.FrameBuffer headerBuffer = new StreamConnection.FrameBuffer(4);
            private StreamConnection.FrameBuffer bodyBuffer;
            private EventHandler stateChanged;

            /// <summary>
            /// The accessors update the delegate with a compare-exchange loop, so subscriptions
            /// from several threads are not lost without taking a lock. The loop retries if another
            /// thread changed the field between the read and the exchange.
            /// </summary>
            public event EventHandler StateChanged
            {
                add
                {
                    EventHandler eventHandler3;
                    EventHandler eventHandler = this.stateChanged;
                    do
                    {
                        eventHandler3 = eventHandler;
                        EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler3, value);
                        eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.stateChanged, value2, eventHandler3);
                    }
                    while (eventHandler != eventHandler3);
                }
                remove
                {
                    EventHandler eventHandler3;
                    EventHandler eventHandler = this.stateChanged;
                    do
                    {
                        eventHandler3 = eventHandler;
                        EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler3, value);
                        eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.stateChanged, value2, eventHandler3);
                    }
                    while (eventHandler != eventHandler3);
                }
            }

            protected StreamConnection(int timeout)
                : base(timeout)
            {
            }

            /// <summary>
            /// This must run before Send or BeginReceive, since both use stream. Setting Connected
            /// may raise StateChanged before the first read is started.
            /// </summary>
            public void Attach(TcpClient client)
            {
                this.client = client;
                this.stream = client.GetStream();
                this.State = ConnectionState.Connected;
                this.BeginReceive();
            }

            public void Detach()
            {
                // Exchange ensures only the first caller gets the client to close; later calls
                // find null and do nothing.
                TcpClient tcpClient = Interlocked.Exchange<TcpClient>(ref this.client, null);
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }

            public ConnectionState State
            {
                get
                {
                    lock (this)
                    {
                        return this.state;
                    }
                }
                // StateChanged fires only on a real change and outside the lock, so handlers may
                // read State without deadlocking.
                set
                {
                    bool flag = false;
                    lock (this)
                    {
                        if (this.state != value)
                        {
                            this.state = value;
                            flag = true;
                        }
                    }

                    if (flag)
                    {
                        OnStateChanged();
                    }
                }
            }

            /// <summary>
            /// Stopped is index 0, so if shutdown is signalled before or together with connection
            /// completion, the method returns false without calling EndConnect. On a connect error
            /// it reports through OnError and moves to Disconnected.
            /// </summary>
            protected bool TryConnect(System.Net.Sockets.TcpClient client, string host, int port)
            {
                IAsyncResult asyncResult = client.BeginConnect(host, port, null, null);
                WaitHandle[] array = new WaitHandle[]
                {
                    this.Stopped,
                    asyncResult.AsyncWaitHandle
                };

                if (WaitHandle.WaitAny(array) == 0)
                {
                    return false;
                }
                try
                {
                    client.EndConnect(asyncResult);
                    this.Attach(client);
                }
                catch (Exception ex)
                {
                    this.OnError("Failed to connect:" + ex.Message);
                    this.State = ConnectionState.Disconnected;
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Always returns true. If no write is active the message is written at once; otherwise
            /// it is queued, and OnSendComplete sends queued messages in order.
            /// </summary>
            public bool Send(OutboundMessage m)
            {
                lock (this)
                {
                    if (!this.sending)
                    {
                        this.sending = true;
                        this.BeginSend(m);
                    }
                    else
                    {
                        this.sendQueue.Enqueue(m);
                    }
                }

                return true;
            }

            private void BeginSend(OutboundMessage message)
            {
                // The full serialized form, including its 4-byte length, goes on the wire, which
                // is what OnReceiveComplete parses on the other end.
                byte[] array = message.Serialize();
                this.stream.BeginWrite(array, 0, array.Length, new AsyncCallback(this.OnSendComplete), message);
            }

            /// <summary>
            /// The sending flag is cleared and the next write is chosen under the lock, so Send
            /// cannot start a second concurrent write. On a write failure the channel shuts down
            /// and any queued messages stay unsent.
            /// </summary>
            private void OnSendComplete(IAsyncResult result)
            {
                bool flag5 = true;
                try
                {
                    this.stream.EndWrite(result);
                }
                catch
                {
                    flag5 = false;
                }
                lock (this)
                {
                    this.sending = false;
                    OutboundMessage message = (OutboundMessage)result.AsyncState;
                    if (!flag5)
                    {
                        this.Shutdown();
                        return;
                    }
                    if (this.sendQueue.Count > 0)
                    {
                        this.sending = true;
                        message = this.sendQueue.Dequeue();
                        this.BeginSend(message);
                    }
                }
            }
            
            public void BeginReceive()
            {
                // Each completed read starts the next from OnReceiveComplete, so only one read is
                // outstanding at a time.
                this.stream.BeginRead(this.readBuffer, 0, this.readBuffer.Length, new AsyncCallback(this.OnReceiveComplete), null);
            }

            private void OnReceiveComplete(IAsyncResult result)
            {
                int num = 0;
                try
                {
                    num = this.stream.EndRead(result);
                }
                catch
                {
                    num = 0;
                }
                // A zero count means end of stream or a failed read. The parse loop is then
                // skipped and no new read is started.
                if (num == 0)
                {
                    this.Shutdown();
                }
                int offset = 0;
                // One read can finish several frames, because the loop keeps going while
                // unconsumed bytes remain and Fill advances offset.
                while (offset < num)
                {
                    if (this.bodyBuffer == null)
                    {
                        if (this.headerBuffer.Fill(this.readBuffer, ref offset, num))
                        {
                            // BitConverter uses the machine byte order. Because the length
                            // includes its own four bytes, a header of 14 means a 10-byte body.
                            int length = BitConverter.ToInt32(this.headerBuffer.Payload, 0);
                            // A length of 4 or less leaves no body, so the connection is shut down
                            // instead of allocating a zero or negative buffer.
                            if (length <= 4)
                            {
                                this.Shutdown();
                                return;
                            }
                            try
                            {
                                // A very large declared length can fail to allocate, and that also
                                // closes the connection.
                                this.bodyBuffer = new StreamConnection.FrameBuffer(length - 4);
                            }
                            catch (OutOfMemoryException)
                            {
                                this.Shutdown();
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (this.bodyBuffer.Fill(this.readBuffer, ref offset, num))
                        {
                            // The body starts with a Message2 header, which is parsed first so the
                            // packet can be initialized with it.
                            MemoryCursor cursor = new MemoryCursor(this.bodyBuffer.Payload);
                            Message2 header = new Message2();
                            header.Read(cursor);
                            FramedPacket packet = new FramedPacket();
                            packet.Initialize(header, this.bodyBuffer.Payload, false, header.GetSize() - 4);
                            this.Enqueue(packet);
                            // A fresh header buffer is needed because FrameBuffer has no way to
                            // reset its position.
                            this.headerBuffer = new StreamConnection.FrameBuffer(4);
                            this.bodyBuffer = null;
                        }
                    }
                }

                if (num > 0)
                {
                    this.BeginReceive();
                }
            }

            protected virtual void OnStateChanged()
            {
                if (this.stateChanged != null)
                {
                    this.stateChanged(this, EventArgs.Empty);
                }
            }

            protected virtual void OnError(string message)
            {
            }

            /// <summary>
            /// Fixed-size accumulator whose position persists between Fill calls, so one buffer can
            /// be completed across several reads.
            /// </summary>
            private class FrameBuffer
            {
                private byte[] data;
                private int position;

                public FrameBuffer(int size)
                {
                    this.data = new byte[size];
                }

                public byte[] Payload
                {
                    get
                    {
                        return this.data;
                    }
                }

                /// <summary>
                /// count is an end index into source, not a length. The method returns true the
                /// moment the buffer is full, leaving offset at the first unused byte for the next
                /// buffer. It returns false if source runs out first.
                /// </summary>
                public bool Fill(byte[] source, ref int offset, int count)
                {
                    while (offset < count)
                    {
                        this.data[this.position++] = source[offset++];
                        if (this.position == this.data.Length)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
        }

        public abstract class ServerSession : StreamConnection
        {
            /// <summary>
            /// Both fields are set by Initialize, which HandleClient calls after Attach.
            /// </summary>
            private MessageBase owner;
            private TcpClient client;

            public MessageBase Owner
            {
                get
                {
                    return this.owner;
                }
            }

            public TcpClient Client
            {
                get
                {
                    return this.client;
                }
            }

            public ServerSession(int timeout)
                : base(timeout)
            {
            }

            /// <summary>
            /// OnInitialize is where a session does its work. When it returns, HandleClient
            /// detaches and closes the connection.
            /// </summary>
            public void Initialize(MessageBase owner, TcpClient client)
            {
                this.owner = owner;
                this.client = client;
                this.OnInitialize();
            }

            protected virtual void OnInitialize()
            {
            }
        }

        public abstract class ClientConnection : StreamConnection
        {
            private string host;
            private int port;
            private TcpClient tcpClient;

            public ClientConnection(int timeout)
                : base(timeout)
            {
            }

            /// <summary>
            /// State becomes Connecting before the attempt. TryConnect then moves it to Connected
            /// through Attach, or to Disconnected on failure.
            /// </summary>
            public bool Connect(string host, int port)
            {
                this.host = host;
                this.port = port;
                this.State = ConnectionState.Connecting;
                this.tcpClient = new TcpClient();
                return this.TryConnect(this.tcpClient, host, port);
            }

            /// <summary>
            /// When Disconnect starts the shutdown, OnShutdown re-enters Disconnect. The inner call
            /// finds stopped already set, closes the socket and sets Disconnected, and the outer
            /// call then finds tcpClient null. A shutdown from a failed read or write reaches this
            /// cleanup through OnShutdown as well.
            /// </summary>
            public void Disconnect()
            {
                if (this.State != ConnectionState.Disconnected)
                {
                    this.Shutdown();
                    if (this.tcpClient != null)
                    {
                        this.tcpClient.Close();
                        this.tcpClient = null;
                    }
                    this.State = ConnectionState.Disconnected;
                }
            }

            protected override void OnShutdown()
            {
                this.Disconnect();
            }
        }
    }
}
