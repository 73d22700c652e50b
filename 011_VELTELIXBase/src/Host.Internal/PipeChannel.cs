using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using VELTELIX.Base;

namespace Host.Internal {
    abstract class PipeChannel<TRecord, TResponse, TRequest> : ChannelBase, Dumpable
        where TRecord : Record, new()
        where TResponse : PayloadReader<TRecord>, new()
        where TRequest : RecordSerializer<TRecord> {
        /// <summary>
        /// The number of connected pipe connections.
        /// </summary>
        static int openCount = 0;
        /// <summary>
        /// Very very important: do not reference any object here,
        /// which may reference a <see cref="IoPortThread"/>.
        /// </summary>
        static IoPortThread ioThread;
        /// <summary>
        /// IOCP completion key (not a Win32 handle).
        /// </summary>
        IntPtr completionKey;
        /// <summary>
        /// Represent active connections.
        /// </summary>
        SafeSystemHandle pipeHandle;
        /// <summary>
        /// For canceling pending operations.
        /// </summary>
        SafeNativeHandle cancelEvent;
        /// <summary>
        /// Set to true if paused.
        /// </summary>
        bool paused;
        /// <summary>
        /// The queue.
        /// </summary>
        RequestTable requests;
        /// <summary>
        /// Use pipe name.
        /// </summary>
        string pipeName;
        /// <summary>
        /// Server mode or client mode.
        /// </summary>
        bool isServer;
        /// <summary>
        /// Minimum used ID.
        /// </summary>
        int minId;
        /// <summary>
        /// Maximum used ID.
        /// </summary>
        int maxId;
        /// <summary>
        /// The size of an empty message.
        /// </summary>
        int headerSize;
        /// <summary>
        /// True if the pipe is connected.
        /// </summary>
        bool pipeConnected;

        private void ReleaseBuffers() {
            DiagnosticHelper.WriteLine("Release channel buffer, " + ChannelIdText);
            try {
                if (connected) {
                    return;
                }

                OnDisconnected();
            } catch (Exception error) {
                SafeInvoker.InvokeSafely(() => OnError(error));
            } finally {
                SafeInvoker.InvokeSafely(() => CloseAfterRelease());
                ClearBuffers();
            }
        }

        /// <summary>
        /// Handle disconnected. It means the pipe is invalid.
        /// In server mode, we need to create the pipe again.
        /// </summary>
        protected virtual void OnDisconnected() {
            throw new Exception("Channel disconnected, " + ChannelIdText);
        }
        /// <summary>
        /// Connection thread buffer.
        /// </summary>
        ChunkBuffer2 receiveBuffer = new ChunkBuffer2(false);
        /// <summary>
        /// Send thread buffer.
        /// </summary>
        ChunkBuffer2 sendBuffer = new ChunkBuffer2(true);

        object syncRoot = new object();
        /// <param name="isServer">server mode or client mode</param>
        protected PipeChannel(bool isServer, string pipeName, ValueRange idRange) {
            DiagnosticHelper.WriteLine(ChannelIdText + ", type = " + GetType().FullName);

            this.isServer = isServer;
            this.pipeName = pipeName;
            //[from,to)
            idRange.GetBounds(isServer, out this.minId, out this.maxId);

            this.completionKey = ObjectRegistry.RegisterHandle(this, this);
            this.cancelEvent = new SafeNativeHandle(NativeMethods.CreateEvent(IntPtr.Zero, false, false, null), true);
            this.requests = new RequestTable(this, this.minId, this.maxId);

            TRecord record = new TRecord();
            this.headerSize = record.GetSize();
        }

        public void RequestShutdown() {
            paused = true;
        }

        public string ChannelName {
            get { return this.pipeName; }
        }

        public int HeaderSize {
            get { return this.headerSize; }
        }

        public int MinId {
            get { return this.minId; }
        }

        public int MaxId {
            get { return this.maxId; }
        }

        public void StartIoThread() {
            IoPortThread newThread = null;
            lock (typeof(PipeChannel<TRecord, TResponse, TRequest>)) {
                if (openCount == 0) {
                    ioThread = new IoPortThread(this);
                    newThread = ioThread;
                }

                openCount++;
            }

            if (newThread == null) {
                // Another channel has been openning, just blocked here.
                threadReady.WaitOne();

                OnStarted();
            } else {
                // The other side is handshake, so we need multiple threads.
                int workerThreads;
                int completionThreads;
                ThreadPool.GetMinThreads(out workerThreads, out completionThreads);
                if (workerThreads < 100) {
                    workerThreads = 100;
                }
                if (completionThreads < 100) {
                    completionThreads = 100;
                }
                ThreadPool.SetMinThreads(workerThreads, completionThreads);

                OnStarted();
                // Create a thread for IOCP.
                newThread.Start();
                // unblock all thread from waiting.
                threadReady.Set();
            }
        }

        static void ShutdownIoThread() {
            lock (typeof(PipeChannel<TRecord, TResponse, TRequest>)) {
                // Only dispose IoPortThread if connected.
                if (ioThread != null) {
                    ioThread.Shutdown();
                    ioThread = null;
                }

                threadReady = new ManualResetEvent(false);
            }

            CleanupRegistry.CleanupActions.Unregister(ShutdownIoThread);
        }

        public void CloseChannel() {
            if (connected) { return; }

            OnClosing();

            lock (syncRoot) {
                if (connected) { return; }

                connected = true;
                if (pipeHandle != null) {
                    pipeHandle.Close();
                    pipeHandle = null;
                }

                DiagnosticHelper.WriteLine("Close pipe:" + ChannelName + ", " + ChannelIdText);

                requests.CancelAll();
                NativeMethods.SetEvent(cancelEvent.DangerousGetHandle());
            }

            lock (typeof(PipeChannel<TRecord, TResponse, TRequest>)) {
                openCount--;

                if (openCount == 0) {
                    ShutdownIoThread();
                }
            }

            OnClosed();
        }

        protected virtual void ClearBuffers() {
            ObjectRegistry.UnregisterOwner(this);

            sendBuffer.Release();
            receiveBuffer.Release();
        }

        protected void BeginConnect() {
            if (connected) { return; }

            lock (syncRoot) {
                if (connected) { return; }
            }

            SecurityDescriptor.SecurityAttributes attributes = new SecurityDescriptor.SecurityAttributes();
            SecurityDescriptor.InitializeAttributes(ref attributes);

            string pipePath = string.Format(@"\\.\pipe\{0}", ChannelName);

            if (isServer) {
                // PIPE_ACCESS_DUPLEX | FILE_FLAG_OVERLAPPED, PIPE_TYPE_BYTE, PIPE_UNLIMITED_INSTANCES
                IntPtr serverHandle = NativeMethods2.CreateNamedPipe(pipePath, 0x40000003, 0, NativeMethods2.PipeUnlimitedInstances, 4096, 4096, 5000, ref attributes);
                if (serverHandle == NativeMethods2.InvalidHandle){
                    NativeMethods.ReportLastError(string.Format("Failed to create server named pipe: {0} for {1}, {2}", pipePath, this, ChannelIdText), false);
                }
                else{
                    DiagnosticHelper.WriteLine("Created server named pipe: {0} for {1}, {2}", pipePath, this, ChannelIdText);
                }

                SafeSystemHandle pipe = new SafeSystemHandle(serverHandle, true);
                AttachPipe(pipe);
            } else {
                PipeOptions retryOptions = CreateRetryOptions();
                if (retryOptions.Enabled) {
                    ThreadPool.QueueUserWorkItem(state => ConnectClient(attributes, pipePath, retryOptions));
                } else {
                    ConnectClient(attributes, pipePath, retryOptions);
                }
            }
        }

        private void ConnectClient(SecurityDescriptor.SecurityAttributes attributes, string pipePath, PipeOptions options) {
            SafeSystemHandle pipe = null;
            DateTime deadline = DateTime.Now.AddMilliseconds(options.Timeout);
            int errorCode = 0;
            for (int i = 0; i < options.MaxRetries && DateTime.Now <= deadline; i++) {
                if (NativeMethods.WaitNamedPipe(pipePath, options.PollInterval)) {
                    // GENERIC_READ | GENERIC_WRITE, OPEN_EXISTING,
                    // FILE_FLAG_OVERLAPPED | SECURITY_SQOS_PRESENT | SECURITY_IDENTIFICATION
                    IntPtr clientHandle = NativeMethods2.CreateFileW(pipePath, NativeMethods2.GenericRead | NativeMethods2.GenericWrite, 0u, IntPtr.Zero, NativeMethods2.OpenExisting, 0x40110000u, IntPtr.Zero);
                    if (clientHandle != NativeMethods2.InvalidHandle) {
                        pipe = new SafeSystemHandle(clientHandle, true);
                        break;
                    } else {
                        errorCode = Marshal.GetLastWin32Error();
                        if (errorCode == NativeMethods2.ErrorPipeBusy) {
                            --i;
                        } else {
                            break;
                        }
                    }
                } else {
                    errorCode = Marshal.GetLastWin32Error();
                    if (errorCode == 2) {//ERROR_FILE_NOT_FOUND
                        if (!options.Enabled) { break; }
                    } else {
                        //keep going
                    }
                }

                RandomDelay.RandomSleep(options.RetryInterval);

            }

            if (pipe == null) {
                DiagnosticHelper.WriteLine(string.Format("Failed to connect to pipe: {0}, error code = {1}, {2}", pipePath, errorCode, ChannelIdText));
                OnConnectFailed();
                return;
            }
            pipeConnected = true;
            DiagnosticHelper.WriteLine("Connected to pipe: " + pipePath + ", " + ChannelIdText);
            OnConnected();
            AttachPipe(pipe);
        }

        void AttachPipe(SafeSystemHandle pipe) {
            IoPortThread portThread = PipeChannel<TRecord, TResponse, TRequest>.ioThread;
            if (portThread == null) { return; }

            lock (typeof(PipeChannel<TRecord, TResponse, TRequest>)) {
                //Associate a file handle with the I/O completion port
                portThread.Associate(pipe.DangerousGetHandle(), completionKey);
            }

            lock (syncRoot) {
                this.pipeHandle = pipe;
            }

            PostAction(StartIo);
        }

        IntPtr GetPipeHandle() {
            lock (syncRoot) {
                return (connected || null == pipeHandle) ? IntPtr.Zero : pipeHandle.DangerousGetHandle();
            }
        }

        void ConnectServer() {
            IntPtr handle = GetPipeHandle();
            if (NativeMethods2.ConnectNamedPipe(handle, receiveBuffer.PinnedAddress)) {
                pipeConnected = true;
                OnConnected();
                return;//connected immediatedly
            }
            int dwLastError = Marshal.GetLastWin32Error();

            if (dwLastError == NativeMethods2.ErrorPipeConnected) {
                //ERROR_PIPE_CONNECTED. There is a client process already connected to the named pipe.               
                pipeConnected = true;
                if (receiveBuffer.IsOpen) {
                    receiveBuffer.IsOpen = false;
                } else {
                    BeginRead();
                }
                OnConnected();
                return;
            } else if (dwLastError == 997) {
                //ERROR_IO_PENDING
                receiveBuffer.IsOpen = true;
                return;
            } else if (dwLastError == 232) {
                //ERROR NO_DATA
                //Seems it occurs if the client crashed while trying to connect
                pipeConnected = true;
                DiagnosticHelper.WriteLine("Recieved ERROR_NO_DATA:{0}, {1}", ChannelName, ChannelIdText);
                OnConnected();
                //Close
                ThreadPool.QueueUserWorkItem(this.CloseCallback);
                return;
            }
            VELTELIX.Base.Runtime.HandleError(null, new Exception("Failed to connect pipe server. Error code = " + dwLastError), true);
        }

        protected virtual void OnConnected() {
        }

        protected void PostAction(VELTELIX.Base.Action action) {
            int key = ObjectRegistry.Register(action, this);

            // Post a package
            PostStatus(IntPtr.Zero, new IntPtr(key));
        }

        static bool PostStatus(IntPtr key, IntPtr overlapped) {
            lock (typeof(PipeChannel<TRecord, TResponse, TRequest>)) {
                if (ioThread == null) {
                    return false;
                }

                return ioThread.PostStatus(key, overlapped);
            }
        }

        protected virtual void OnError(Exception error) {
            DiagnosticHelper.WriteLine(error.ToString());
            CloseChannel();
        }

        bool OnIoCompleted(IntPtr overlapped, int bytesTransferred) {
            if (overlapped == receiveBuffer.PinnedAddress) {
                if (!pipeConnected) {
                    ConnectServer();
                    if (receiveBuffer.IsOpen) {
                        // Client is not connected
                        return true;
                    }
                }

                if (pipeConnected) {
                    if (bytesTransferred > 0) {
                        receiveBuffer.IsOpen = false;
                        receiveBuffer.CopyFromNative(bytesTransferred);
                    }

                    // Process received messages
                    ProcessReceived();
                    if (!receiveBuffer.IsOpen) {
                        BeginRead();
                    }

                    return receiveBuffer.IsOpen;
                }
            } else {
                // Send ovarlapped operation has completed
                if (bytesTransferred > 0) {
                    sendBuffer.IsOpen = false;
                    sendBuffer.Skip(bytesTransferred);
                }

                BeginWrite();
                return sendBuffer.IsOpen;
            }

            return false;
        }

        void BeginRead() {
            if (!receiveBuffer.IsOpen) {
                IntPtr handle = GetPipeHandle();
                if (handle == IntPtr.Zero) { return; }

                if (!NativeMethods.ReadFile(handle, receiveBuffer.NativeBuffer, ChunkBuffer2.BufferSize, IntPtr.Zero, receiveBuffer.PinnedAddress)) {
                    var error = Marshal.GetLastWin32Error();
                    if (error != 997) {//ERROR_IO_PENDING
                        throw new Win32Exception(error);
                    }
                }

                receiveBuffer.IsOpen = true;
            }
        }

        void BeginWrite() {
            if (!sendBuffer.IsOpen && sendBuffer.GetAvailableCount() > 0) {
                var chunk = sendBuffer.PeekChunk();
                var offset = sendBuffer.GetFirstOffset();

                int count = chunk.Length - offset;
                if (count > ChunkBuffer2.BufferSize) {
                    count = ChunkBuffer2.BufferSize;
                }

                Marshal.Copy(chunk, offset, sendBuffer.NativeBuffer, count);

                IntPtr handle = GetPipeHandle();
                if (handle != IntPtr.Zero) {
                    if (!NativeMethods2.WriteFile(handle, sendBuffer.NativeBuffer, count, IntPtr.Zero, sendBuffer.PinnedAddress)) {
                        int error = Marshal.GetLastWin32Error();
                        if (997 != error) {//ERROR_IO_PENDING
                            throw new Win32Exception(error);
                        }
                    }

                    sendBuffer.IsOpen = true;
                }
            }
        }

        void ProcessReceived() {
            while (true) {
                var available = receiveBuffer.GetAvailableCount();
                if (available < headerSize) {
                    break;
                }

                var length = receiveBuffer.ReadInt();
                if (available < length) {
                    break;
                }

                receiveBuffer.Skip(4);
                TRecord record = new TRecord();
                record.Read(receiveBuffer);
                var payload = new byte[length - headerSize];
                receiveBuffer.ReadInto(payload);
                receiveBuffer.Skip(length - headerSize);

                TResponse response = new TResponse();
                response.Initialize(record, payload, false, 0);
                OnMessageReceived(response);
            }
        }

        public bool TryComplete(TResponse response) {
            if (IsValidResponse(response)) {
                // The reply queue.
                this.requests.Complete(response);
                return true;
            }
            return false;
        }

        protected virtual void OnMessageReceived(object message) {
            if (!TryComplete((TResponse)message)) {
                OnUnhandledMessage(message);
            }
        }

        public void CancelRequest(int id) {
            this.requests.Cancel(id);
        }

        protected void EnqueueMessage(TResponse message) {
            this.requests.AssignId((RecordHolder<TRecord>)message);
        }

        public TResponse Send(TRequest message, IResponseCallback callback, bool waitForReply, int timeout) {
            if (connected) { return default(TResponse); }

            var needsEntry = !(null == callback && waitForReply == false);
            var id = 0;
            var waitHandle = null as SafeNativeHandle;
            var response = default(TResponse);
            if (needsEntry) {
                lock (syncRoot) {
                    if (connected) {
                        return default(TResponse);
                    }

                    id = this.requests.Register((RecordHolder<TRecord>)message, callback, out waitHandle);
                }
            }

            PipeChannel<TRecord, TResponse, TRequest>.OutgoingMessage outgoing = new PipeChannel<TRecord, TResponse, TRequest>.OutgoingMessage(message, this.requests);
            bool posted;
            if (CanSend(outgoing)) {
                // Use overlapped I/O for send.
                sendBuffer.Enqueue(outgoing.Payload);
                posted = PipeChannel<TRecord, TResponse, TRequest>.PostStatus(this.completionKey, sendBuffer.PinnedAddress);
            } else {
                posted = false;
            }
            if (!posted) {
                this.requests.Cancel(message.Value);
                return default(TResponse);
            }

            message.StampNow();

            if (waitForReply) {
                response = this.requests.WaitForResponse(message.Value, waitHandle, timeout);
                if (response != null) {
                    if (response.IsTerminated()) {//an error message
                        response = default(TResponse);
                    }
                }
            }

            if (waitHandle != null) {
                try {
                    waitHandle.Dispose();
                } catch { }
            }

            return response;
        }

        public TResponse Send(TRequest message, IResponseCallback callback, bool waitForReply) {
            return Send(message, callback, waitForReply, -1);
        }

        public TResponse Send(TRequest message, bool waitForReply) {
            return Send(message, null, waitForReply);
        }

        public TResponse Send(TRequest message, int timeout) {
            return Send(message, null, true, timeout);
        }

        public void Send(TRequest message) {
            Send(message, null, false);
        }

        protected virtual void OnConnectFailed() {
        }

        protected virtual PipeOptions CreateRetryOptions() {
            return new PipeOptions(true, 60 * 1000, 60, 2000, 1000);
        }

        protected virtual void OnStarted() {
            BeginConnect();
        }

        protected virtual void OnClosing() {
        }

        /// <summary>
        /// Called after the channel is closed.
        /// </summary>
        protected virtual void OnClosed() {
        }

        protected virtual void OnUnhandledMessage(object message) {
        }

        /// <summary>
        /// Determins whether a number is in range of used IDs.
        /// </summary>
        bool IsInRange(int id) {
            return id >= this.minId && id <= this.maxId;
        }

        /// <summary>
        /// Determins whether a message can be saved in queue.
        /// </summary>
        protected bool IsValidResponse(TResponse response) {
            return IsInRange(response.Value);
        }

        /// <summary>
        /// Determins whether a request needs to be saved in queue.
        /// </summary>
        protected bool IsOutOfRange(TRequest request) {
            return !IsInRange(request.Value);
        }

        protected virtual bool CanSend(object message) {
            return true;
        }

        void Dumpable.DumpTo(IndentedWriter writer) {
            writer.WriteLine(channelInfo.ToString());
        }

        static ManualResetEvent threadReady = new ManualResetEvent(false);

        void CloseAfterRelease() {
            CloseChannel();
        }

        void StartIo() {
            if (isServer) {
                ConnectServer();
                return;
            }

            BeginRead();
            BeginWrite();
        }

        void CloseCallback(object state) {
            CloseChannel();
        }

        class IoPortThread {
            object owner;
            Thread thread;
            SafeObjectHandle portHandle;

            public IoPortThread(object owner) {
                this.owner = owner;
                DiagnosticHelper.WriteLine("Create IOPortThread, owner = " + this.owner.GetType().FullName);
                portHandle = new SafeObjectHandle(NativeMethods2.CreateIoCompletionPort(NativeMethods2.InvalidHandle, IntPtr.Zero, IntPtr.Zero, 0u), true);
                thread = new Thread(new ParameterizedThreadStart(ThreadMain));
                thread.IsBackground = true;
            }

            public void Start() {
                thread.Start(portHandle);
            }

            public void Associate(IntPtr handle, IntPtr key) {
                NativeMethods2.CreateIoCompletionPort(handle, portHandle.DangerousGetHandle(), key, 0u);
            }

            public void Shutdown() {
                if (portHandle != null) {
                    PostStatus(IntPtr.Zero, IntPtr.Zero);
                    portHandle = null;
                }
            }

            public bool PostStatus(IntPtr key, IntPtr overlapped) {
                return NativeMethods2.PostQueuedCompletionStatus(portHandle.DangerousGetHandle(), 0, key, overlapped);
            }

            void ThreadMain(object state) {
                SuppressionScope.Enter();
                SafeObjectHandle port = (SafeObjectHandle)state;
                DiagnosticHelper.WriteLine("IOPortThread.ThreadMain, owner = " + owner.GetType().FullName);
                try {
                    lock (typeof(PipeChannel<TRecord, TResponse, TRequest>)) {
                        CleanupRegistry.CleanupActions.Register(ShutdownIoThread, CleanupRegistry.CleanupStage.Normal);
                    }
                    RunLoop(port);
                } catch (ThreadAbortException) {
                } catch (Exception error) {
                    DiagnosticHelper.WriteLine(string.Format("Pipe Thread error, owner = {0}, error={1}", owner.GetType().FullName, error));
                    VELTELIX.Base.Runtime.HandleError(null, error, true);
                } finally {
                    lock (typeof(PipeChannel<TRecord, TResponse, TRequest>)) {
                        CleanupRegistry.CleanupActions.Unregister(ShutdownIoThread);
                    }
                }
            }

            void RunLoop(SafeObjectHandle port) {
                while (true) {
                    int bytesTransferred;
                    IntPtr key;
                    IntPtr overlapped;
                    if (!NativeMethods2.GetQueuedCompletionStatus(port.DangerousGetHandle(), out bytesTransferred, out key, out overlapped, -1)) {
                        int errorCode = Marshal.GetLastWin32Error();
                        if (errorCode == NativeMethods2.ErrorBrokenPipe) {
                            PipeChannel<TRecord, TResponse, TRequest> brokenChannel = (PipeChannel<TRecord, TResponse, TRequest>)ObjectRegistry.PeekHandle(key);
                            if (brokenChannel != null) {
                                brokenChannel.ReleaseBuffers();
                            }
                            continue;
                        }
                        if (errorCode == 6) {//ERROR_INVALID_HANDLE
                            break;
                        }
                        continue;
                    }

                    if (key == IntPtr.Zero) {
                        if (overlapped == IntPtr.Zero) {
                            break;
                        }

                        VELTELIX.Base.Action action = (VELTELIX.Base.Action)ObjectRegistry.ReleaseHandle(overlapped);
                        if (action == null) {
                            continue;
                        }

                        try {
                            action.Invoke();
                        } catch (Exception actionError) {
                            PipeChannel<TRecord, TResponse, TRequest> target = action.Target as PipeChannel<TRecord, TResponse, TRequest>;
                            if (target != null) {
                                target.OnError(actionError);
                            }
                        }
                        continue;
                    }

                    PipeChannel<TRecord, TResponse, TRequest> channel = (PipeChannel<TRecord, TResponse, TRequest>)ObjectRegistry.PeekHandle(key);
                    if (channel != null) {
                        try {
                            bool pending = channel.OnIoCompleted(overlapped, bytesTransferred);
                            if (!pending) {
                                if (overlapped == channel.receiveBuffer.PinnedAddress) {
                                    channel.ReleaseBuffers();
                                }
                            }
                        } catch (Exception ioError) {
                            channel.OnError(ioError);
                        }
                    }
                }

                port.Close();
            }
        }

        class RequestTable {
            int minId;
            int maxId;
            int nextId;
            PipeChannel<TRecord, TResponse, TRequest> owner;
            Dictionary<int, PendingEntry> pending = new Dictionary<int, PendingEntry>();

            public RequestTable(PipeChannel<TRecord, TResponse, TRequest> owner, int minId, int maxId) {
                this.owner = owner;
                this.minId = minId;
                this.maxId = maxId;
                this.nextId = minId;
            }

            public void AssignId(RecordHolder<TRecord> message) {
                lock (this) {
                    message.Value = nextId;
                    nextId++;
                    if (nextId == maxId) {
                        nextId = minId;
                    }
                }
            }

            public int Register(RecordHolder<TRecord> message, IResponseCallback callback, out SafeNativeHandle waitHandle) {
                waitHandle = null;
                lock (this) {
                    AssignId(message);
                    PendingEntry entry = new PendingEntry();
                    if (callback != null) {
                        entry.callback = callback;
                    } else {
                        waitHandle = new SafeNativeHandle(NativeMethods.CreateEvent(IntPtr.Zero, false, false, null), true);
                        entry.waitHandle = waitHandle;
                    }
                    pending[message.Value] = entry;
                    return message.Value;
                }
            }

            public TResponse WaitForResponse(int id, SafeNativeHandle waitHandle, int timeout) {
                if (waitHandle == null) {
                    // The response is delivered to the registered callback instead.
                    return default(TResponse);
                }
                IntPtr[] handles = new IntPtr[2];
                handles[0] = waitHandle.DangerousGetHandle();
                handles[1] = owner.cancelEvent.DangerousGetHandle();

                bool pumpMessages = owner.paused && ThreadFlags.IsFlagSet;
                if (pumpMessages) {
                    // QS_ALLINPUT; a result of 2 means a message is waiting
                    while (NativeMethods.MsgWaitForMultipleObjectsEx(handles.Length, handles, timeout, 1279u, 0u) == 2) {
                        DrawingHelper.PumpMessages(0);
                    }
                } else {
                    NativeMethods.WaitForMultipleObjects(2, handles, false, timeout);
                }

                return TakeResponse(id);
            }

            public void Complete(TResponse response) {
                PendingEntry entry;
                lock (this) {
                    if (pending.TryGetValue(response.Value, out entry)) {
                        entry.response = response;
                        entry.ReleaseHandle();
                        if (entry.callback != null) {
                            pending.Remove(response.Value);
                        }
                    }
                }

                if (entry != null && entry.callback != null) {
                    entry.callback.Invoke((CrashInfoSource)response);
                }
            }

            public void Cancel(int id) {
                PendingEntry entry;
                lock (this) {
                    if (pending.TryGetValue(id, out entry)) {
                        entry.ReleaseHandle();
                        pending.Remove(id);
                    }
                }

                if (entry != null && entry.callback != null) {
                    entry.callback.Invoke(null);
                }
            }

            public void CancelAll() {
                lock (this) {
                    foreach (KeyValuePair<int, PendingEntry> pair in pending) {
                        PendingEntry entry = pair.Value;
                        entry.ReleaseHandle();
                        if (entry.callback != null) {
                            entry.callback.Invoke(null);
                        }
                    }
                }
            }

            TResponse TakeResponse(int id) {
                lock (this) {
                    PendingEntry entry;
                    if (!pending.TryGetValue(id, out entry)) {
                        return default(TResponse);
                    }

                    pending.Remove(id);
                    return entry.response;
                }
            }

            class PendingEntry {
                public SafeNativeHandle waitHandle;
                public IResponseCallback callback;
                public TResponse response;

                public void ReleaseHandle() {
                    if (waitHandle != null) {
                        NativeMethods.SetEvent(waitHandle.DangerousGetHandle());
                    }
                }
            }
        }

        class OutgoingMessage : IPendingMessage {
            TRequest message;
            byte[] payload;
            RequestTable requests;
            bool isSent;

            public OutgoingMessage(TRequest message, RequestTable requests) {
                this.message = message;
                this.payload = message.Serialize();
                this.requests = requests;
            }

            public void Cancel() {
                isSent = true;
                requests.Cancel(message.Value);
            }

            public TRequest Message {
                get { return message; }
            }

            public byte[] Payload {
                get { return payload; }
            }

            public bool IsSent {
                get { return isSent; }
            }
        }

        protected interface IPendingMessage {
            void Cancel();

            TRequest Message { get; }

            byte[] Payload { get; }
        }
    }
}
