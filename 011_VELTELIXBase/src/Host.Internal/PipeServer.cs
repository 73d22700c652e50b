using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using Action = VELTELIX.Base.Action;

namespace Host.Internal
{
    internal class PipeServer
    {
        [DllImport("kernel32.dll", EntryPoint = "CreateNamedPipeW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, ref SecurityDescriptor.SecurityAttributes securityAttributes);

        [DllImport("kernel32.dll", EntryPoint = "ConnectNamedPipe", SetLastError = true)]
        private static extern int ConnectNamedPipe(SafeFileHandle namedPipe, IntPtr overlapped);

        [DllImport("Advapi32.dll", EntryPoint = "ImpersonateSelf", SetLastError = true)]
        private static extern bool ImpersonateSelf(int impersonationLevel);

        [DllImport("Advapi32.dll", EntryPoint = "RevertToSelf", SetLastError = true)]
        private static extern void RevertToSelf();

        public void Start()
        {
            this.listenerThread = new Thread(ThreadWrapper.Wrap("Service Pipe Listener", new ThreadStart(this.Listen)).Invoke);
            this.listenerThread.Start();
        }

        private void Listen()
        {
            SuppressionScope.Enter();
            SecurityDescriptor.SecurityAttributes attributes = default(SecurityDescriptor.SecurityAttributes);
            SecurityDescriptor.InitializeAttributes(ref attributes);
            attributes.InheritHandle = true;
            while (!this.stopping)
            {
                this.pipeHandle = PipeServer.CreateNamedPipe(this.pipeName, PipeServer.PipeAccessDuplex, 0U, 255U, 4096U, 4096U, 0U, ref attributes);
                if (this.pipeHandle.IsInvalid)
                {
                    this.ReportError("Failed to create named pipe.");
                    break;
                }
                int num = PipeServer.ConnectNamedPipe(this.pipeHandle, IntPtr.Zero);
                if (this.stopping || num == 0)
                {
                    break;
                }
                Thread thread = new Thread(ThreadWrapper.Wrap("Service Pipe Server", new ParameterizedThreadStart(this.ServeClient)));
                thread.IsBackground = true;
                thread.Start(this.pipeHandle);
            }
        }

        public void Stop()
        {
            this.stopping = true;
            PipeClient2 client = new PipeClient2(this.pipeName);
            client.Connect();
            client.Disconnect();
        }

        private void ServeClient(object state)
        {
            SafeFileHandle safeFileHandle = (SafeFileHandle)state;
            try
            {
                FileStream fileStream = new FileStream(safeFileHandle, FileAccess.ReadWrite, PipeServer.BufferSize, false);
                using (fileStream)
                {
                    PipeServer.PipeHandler handler = new PipeServer.PipeHandler(this.OnStreamConnected);
                    IAsyncResult asyncResult = handler.BeginInvoke(fileStream, null, null);
                    asyncResult.AsyncWaitHandle.WaitOne(this.timeout, true);
                }
            }
            finally
            {
                try
                {
                    if (!safeFileHandle.IsClosed)
                    {
                        safeFileHandle.Close();
                    }
                }
                catch
                {
                }
            }
        }

        private void ReportError(string message)
        {
            this.OnError(message + " error code:" + Marshal.GetLastWin32Error().ToString());
        }

        protected virtual void OnError(string message)
        {
        }

        protected virtual void OnStreamConnected(FileStream stream)
        {
        }

        public PipeServer(string pipeName, int timeout)
        {
            this.pipeName = pipeName;
            this.timeout = timeout;
        }

        private const uint PipeAccessDuplex = 3U;

        private const uint FileFlagOverlapped = 1073741824U;

        private const int BufferSize = 4096;

        private string pipeName;

        private Thread listenerThread;

        private int timeout;

        private bool stopping;

        private SafeFileHandle pipeHandle;

        private delegate void PipeHandler(FileStream stream);
    }

    internal class PipeClient2
    {
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        public bool Connect()
        {
            lock (this)
            {
                for (int i = 0; i < 20; i++)
                {
                    if (!NativeMethods.WaitForNamedPipe(this.pipeName, 500))
                    {
                        DiagnosticHelper.cihe("PipeClient.Connect WaitForNamedPipe failed. pipeName = {0}, error code = {1}", new object[]
                        {
                            this.pipeName,
                            Marshal.GetLastWin32Error()
                        });
                        return false;
                    }
                    this.pipeHandle = PipeClient2.CreateFile(this.pipeName, PipeClient2.GenericRead | PipeClient2.GenericWrite, 0U, IntPtr.Zero, PipeClient2.OpenExisting, 0U, IntPtr.Zero);
                    if (!this.pipeHandle.IsInvalid)
                    {
                        this.stream = new FileStream(this.pipeHandle, FileAccess.ReadWrite, PipeClient2.BufferSize, false);
                        return true;
                    }
                    int lastWin32Error = Marshal.GetLastWin32Error();
                    if (lastWin32Error == NativeMethods2.ErrorPipeBusy)
                    {
                        RandomDelay.RandomSleep(1000);
                    }
                }
            }
            return false;
        }

        public FileStream Stream
        {
            get
            {
                return this.stream;
            }
        }

        public void Disconnect()
        {
            lock (this)
            {
                if (this.stream != null)
                {
                    this.stream.Close();
                    this.stream = null;
                }
                if (this.pipeHandle != null)
                {
                    this.pipeHandle.Close();
                    this.pipeHandle = null;
                }
            }
        }

        public PipeClient2(string pipeName)
        {
            this.pipeName = pipeName;
        }

        private const uint GenericRead = 2147483648U;

        private const uint GenericWrite = 1073741824U;

        private const uint OpenExisting = 3U;

        private const int BufferSize = 4096;

        private string pipeName;

        private SafeFileHandle pipeHandle;

        private FileStream stream;
    }

    internal class WaitRegistry
    {
        private static bool Fire(int id)
        {
            WaitRegistry.RegistrationEntry entry = null;
            lock (typeof(WaitRegistry))
            {
                if (!WaitRegistry.entries.TryGetValue(id, out entry))
                {
                    return false;
                }
            }
            if (entry.Callback != null)
            {
                entry.Callback();
            }
            return entry.Recurring;
        }

        public static int Register(int interval, Action callback, bool recurring = false)
        {
            int num = Interlocked.Increment(ref WaitRegistry.lastId);
            WaitRegistry.RegistrationEntry entry = new WaitRegistry.RegistrationEntry();
            entry.Id = num;
            entry.Callback = callback;
            entry.Recurring = recurring;
            if (WaitRegistry.watcher == null || WaitRegistry.watcher.IsDisposed)
            {
                WaitRegistry.watcher = new WaitRegistry.WaitWatcher();
            }
            WaitRegistry.watcher.Queue(num, interval, entry);
            lock (typeof(WaitRegistry))
            {
                WaitRegistry.entries[num] = entry;
            }
            return num;
        }

        public static int Register(int interval, EventHandler handler, bool recurring = false)
        {
            WaitRegistry.EventHandlerAdapter adapter = new WaitRegistry.EventHandlerAdapter();
            adapter.Handler = handler;
            return WaitRegistry.Register(interval, new Action(adapter.Raise), recurring);
        }

        public static void Unregister(int id)
        {
            lock (typeof(WaitRegistry))
            {
                WaitRegistry.entries.Remove(id);
            }
        }

        public WaitRegistry()
        {
        }

        [ThreadStatic]
        private static WaitRegistry.WaitWatcher watcher;

        private static int lastId;

        private static Dictionary<int, WaitRegistry.RegistrationEntry> entries = new Dictionary<int, WaitRegistry.RegistrationEntry>();

        private class RegistrationEntry
        {
            public RegistrationEntry()
            {
            }

            public int Id;

            public Action Callback;

            public bool Recurring;
        }

        private class WaitWatcher : IDisposable
        {
            public WaitWatcher()
            {
                this.window = new DrawingHelper(new WindowProcDelegate(this.WndProc));
                CleanupRegistry.CleanupActions.Register(this, CleanupRegistry.CleanupStage.Initial);
                IntPtr intPtr = NativeMethods.CurrentThreadId();
                this.handle = NativeMethods.OpenThreadWaitHandle(intPtr);
                HandleDispatcher.Register(this.handle, new Action(this.OnHandleReleased));
            }

            public void Queue(int id, int interval, WaitRegistry.RegistrationEntry entry)
            {
                this.lastTimerId++;
                this.timerIds[this.lastTimerId] = id;
                NativeMethods.SetTimer(this.window.Handle, new IntPtr(this.lastTimerId), (uint)interval, IntPtr.Zero);
            }

            private IntPtr WndProc(DrawingHelper sender, IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                if (message == 275)
                {
                    if (this.inCallback)
                    {
                        return IntPtr.Zero;
                    }
                    this.inCallback = true;
                    try
                    {
                        this.inCallback = true;
                        this.OnTimer(wParam.ToInt32());
                    }
                    finally
                    {
                        this.inCallback = false;
                    }
                }
                return IntPtr.Zero;
            }

            private void OnTimer(int timerId)
            {
                int key;
                if (this.timerIds.TryGetValue(timerId, out key))
                {
                    if (!WaitRegistry.Fire(key))
                    {
                        this.timerIds.Remove(timerId);
                        NativeMethods.KillTimer(this.window.Handle, new IntPtr(timerId));
                    }
                }
            }

            public bool IsDisposed
            {
                get
                {
                    bool result;
                    lock (this)
                    {
                        result = (this.window == null);
                    }
                    return result;
                }
            }

            void IDisposable.Dispose()
            {
                IntPtr intPtr = IntPtr.Zero;
                DrawingHelper ptr = null;
                lock (this)
                {
                    if (this.handle == IntPtr.Zero)
                    {
                        return;
                    }
                    ptr = this.window;
                    intPtr = this.handle;
                    this.handle = IntPtr.Zero;
                    this.window = null;
                }
                if (intPtr != IntPtr.Zero)
                {
                    HandleDispatcher.Unregister(intPtr);
                    NativeMethods.CloseThreadWaitHandle(intPtr);
                }
                if (ptr != null)
                {
                    ptr.Dispose();
                }
            }

            private void OnHandleReleased()
            {
                ((IDisposable)this).Dispose();
            }

            private DrawingHelper window;

            private int lastTimerId;

            private bool inCallback;

            private IntPtr handle;

            private Dictionary<int, int> timerIds = new Dictionary<int, int>();
        }

        private sealed class EventHandlerAdapter
        {
            public EventHandlerAdapter()
            {
            }

            internal void Raise()
            {
                this.Handler(null, EventArgs.Empty);
            }

            public EventHandler Handler;
        }
    }

    internal class ProjectPathResolver
    {
        public string PhysicalPath
        {
            get
            {
                this.EnsureLoaded();
                return this.physicalPath;
            }
        }

        public string SolutionPath
        {
            get
            {
                this.EnsureLoaded();
                return this.solutionPath;
            }
        }

        public void EnsureLoaded()
        {
            try
            {
                this.Load();
            }
            catch
            {
            }
        }

        private void Load()
        {
            bool flag = this.physicalPath != null || this.site == null;
            if (!flag)
            {
                try
                {
                    IDesignerHost designerHost = (IDesignerHost)this.site.GetService(typeof(IDesignerHost));
                    if (designerHost != null)
                    {
                        Type type = ReflectionHelper.FindType("System.Web.UI.Design.IWebApplication");
                        Type type2 = ReflectionHelper.FindType("System.Web.UI.Design.IProjectItem");
                        object service = designerHost.GetService(type);
                        if (service != null)
                        {
                            object value = type.InvokeMember("RootProjectItem", BindingFlags.GetProperty, null, service, null);
                            if (value != null)
                            {
                                this.physicalPath = (type2.InvokeMember("PhysicalPath", BindingFlags.GetProperty, null, value, null) as string);
                            }
                        }
                    }
                    Type type3 = ReflectionHelper.FindType("EnvDTE.DTE");
                    if (type3 != null)
                    {
                        object service2 = this.site.GetService(type3);
                        object value2 = ReflectionHelper.GetPropertyValue(service2, "Solution");
                        this.solutionPath = (ReflectionHelper.GetPropertyValue(value2, "FullName") as string);
                    }
                }
                catch
                {
                }
            }
        }

        public void Reset()
        {
            this.physicalPath = null;
            this.solutionPath = null;
        }

        public ProjectPathResolver(ISite site)
        {
            this.site = site;
        }

        private ISite site;

        private string physicalPath;

        private string solutionPath;
    }

    internal class NativeMethods2
    {
        static NativeMethods2()
        {
            if (IntPtr.Size == 4)
            {
                NativeMethods2.invalidHandle = new IntPtr(-1);
                return;
            }
            NativeMethods2.invalidHandle = new IntPtr(-1L);
        }

        public NativeMethods2()
        {
        }

        public static IntPtr InvalidHandle
        {
            get
            {
                return NativeMethods2.invalidHandle;
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "CreateIoCompletionPort", SetLastError = true)]
        public static extern IntPtr CreateIoCompletionPort(IntPtr hFile, IntPtr hExistingCompletionPort, IntPtr uCompletionKey, uint uNumberOfConcurrentThreads);

        [DllImport("kernel32.dll", EntryPoint = "GetQueuedCompletionStatus", SetLastError = true)]
        public static extern bool GetQueuedCompletionStatus(IntPtr ExistingCompletionPort, out int lpNumberOfBytesTransferred, out IntPtr lpCompletionKey, out IntPtr lpOverlapped, int dwMilliseconds);

        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateFileW(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        public static extern bool WriteFile(IntPtr hFile, IntPtr lpBuffer, int nNumberOfBytesToWrite, IntPtr lpNumberOfBytesWritten, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", EntryPoint = "PostQueuedCompletionStatus", SetLastError = true)]
        public static extern bool PostQueuedCompletionStatus(IntPtr ExistingCompletionPort, int dwNumberOfBytesTransferred, IntPtr lpCompletionKey, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", EntryPoint = "CreateNamedPipe", SetLastError = true)]
        public static extern IntPtr CreateNamedPipe(string lpName, int dwOpenMode, int dwPipeMode, int nMaxInstances, uint nOutBufferSize, uint nInBufferSize, uint nDefaultTimeOut, ref SecurityDescriptor.SecurityAttributes lpSecurityAttributes);

        [DllImport("kernel32.dll", EntryPoint = "ConnectNamedPipe", SetLastError = true)]
        public static extern bool ConnectNamedPipe(IntPtr hNamedPipe, IntPtr lpOverlapped);

        private static IntPtr invalidHandle;

        public const int InvalidHandleMarker = -1;

        public const int ErrorBrokenPipe = 109;

        public const int ErrorInvalidHandle = 6;

        public const uint GenericRead = 2147483648U;

        public const uint GenericWrite = 1073741824U;

        public const uint OpenExisting = 3U;

        public const int Synchronize = 1048576;

        public const int DeleteAccess = 65536;

        public const int FileFlagOverlapped = 1073741824;

        public const int ErrorPipeBusy = 231;

        public const int OpenExistingDisposition = 3;

        public const int FileFlagFirstPipeInstance = 524288;

        public const int NoFlags = 0;

        public const int NoOptions = 0;

        public const int PipeUnlimitedInstances = 255;

        public const int ErrorPipeConnected = 535;
    }

    internal class ThreadFlags
    {
        public static void SetFlag()
        {
            ThreadFlags.Current.flagSet = true;
        }

        public static bool IsFlagSet
        {
            get
            {
                return ThreadFlags.Current.flagSet;
            }
        }

        private static ThreadFlags Current
        {
            get
            {
                if (ThreadFlags.current == null)
                {
                    ThreadFlags.current = new ThreadFlags();
                }
                return ThreadFlags.current;
            }
        }

        [ThreadStatic]
        private static ThreadFlags current;

        private bool flagSet;
    }

    internal class ChannelBase
    {
        public int ChannelId
        {
            get
            {
                return this.channelInfo.GetId();
            }
        }

        public bool IsConnected
        {
            get
            {
                return this.connected;
            }
        }

        public string ChannelIdText
        {
            get
            {
                return string.Format("Channel_ID = {0}", this.ChannelId);
            }
        }

        protected InstanceCounter channelInfo = new InstanceCounter();

        protected bool connected;
    }

    internal class PipeOptions
    {
        public PipeOptions(bool enabled = true, int timeout = 60000, int maxRetries = 60, int retryInterval = 2000, int pollInterval = 1000)
        {
            this.Enabled = enabled;
            this.Timeout = timeout;
            this.MaxRetries = maxRetries;
            this.RetryInterval = retryInterval;
            this.PollInterval = pollInterval;
        }

        public bool Enabled;

        public int Timeout;

        public int MaxRetries;

        public int RetryInterval;

        public int PollInterval;
    }
}
