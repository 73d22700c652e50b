/*
 * Starts a child process with its main thread suspended, with its stdin tied to one named pipe and
 * its stdout and stderr sharing another, and collects what the child writes. Start builds the
 * pipes through PipeMonitor and calls CreateProcess, using a handle list that limits what the
 * child inherits when the system allows one. Resume lets the main thread run, first for the loader
 * only and then fully, and the full resume registers the stdout read end with one I/O completion
 * port shared by all instances. A single background thread drains that port, issues overlapped
 * reads and hands each chunk to the owning ChildProcess, which appends it as UTF-8 text when
 * capturing. Callers go Start, then Resume, then Dispose; RunAndCapture runs that whole sequence
 * and returns the text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using VELTELIX.Base;
using Host.Internal;



namespace Host.Internal
{
    /// <summary>
    /// Each instance owns one PipeMonitor for one child; state changes and appends to output lock
    /// on the instance itself.
    /// </summary>
    internal class ChildProcess : IDisposable
    {
        /// <summary>
        /// With captureOutput false, output stays null and every received chunk and error message
        /// is discarded.
        /// </summary>
        public ChildProcess(bool captureOutput)
        {
            if (captureOutput) this.output = new System.Text.StringBuilder();
        }

        /// <summary>
        /// Runs only the unmanaged half of cleanup: pipe handles are closed, but the monitor is not
        /// unregistered and its event is not set.
        /// </summary>
        ~ChildProcess()
        {
            this.ReleaseResources(false);
        }

        /// <summary>
        /// The two overloads differ only in whether the plain or the extended startup structure is
        /// passed; the extended one goes with ExtendedStartupInfoPresent in the creation flags.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateProcessW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcess(string applicationName, string commandLine, nint processAttributes, nint threadAttributes, bool inheritHandles, uint creationFlags, nint environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation);

        [DllImport("kernel32.dll", EntryPoint = "CreateProcessW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcess(string applicationName, string commandLine, nint processAttributes, nint threadAttributes, bool inheritHandles, uint creationFlags, nint environment, string currentDirectory, ref StartupInfoEx startupInfo, out ProcessInformation processInformation);

        /// <summary>
        /// The pipes are created first because their child-side handles go into the startup
        /// structure; the new process's handles and id land in pipeMonitor.processInfo, which
        /// ProcessId and Resume read.
        /// </summary>
        public void Start(string fileName, string arguments, string workingDirectory)
        {
            this.pipeMonitor = new PipeMonitor(this);
            bool flag = false;
            // Diagnostic path: launches fileName four ways in turn, each without arguments and not
            // suspended, and logs each result; only the last CreateProcess result decides the
            // success handling below.
            if (TestCase.IsCurrent(TestCaseId.ChildProcessCreation))
            {
                Process process = Process.Start(fileName);
                process.WaitForExit();
                DiagnosticHelper.Log("1. Process exit code = {0}", process.ExitCode);
                ProcessStartInfo startInfo_ = new ProcessStartInfo(fileName);
                startInfo_.UseShellExecute = false;
                process = Process.Start(startInfo_);
                process.WaitForExit();
                DiagnosticHelper.Log("2. Process exit code = {0}", process.ExitCode);

                StartupInfoEx startupInfo_ = new StartupInfoEx();
                flag = CreateProcess(fileName, null, IntPtr.Zero, IntPtr.Zero, true, 0, IntPtr.Zero, workingDirectory, ref startupInfo_, out this.pipeMonitor.processInfo);
                if (flag)
                {
                    DiagnosticHelper.Log("3. Succeeded.");
                }
                else
                {
                    DiagnosticHelper.Log("3. Failed. Error code: {0}, workingDir = {1}", Marshal.GetLastWin32Error(), workingDirectory);
                }

                startupInfo_ = new StartupInfoEx();
                flag = CreateProcess(null, fileName, IntPtr.Zero, IntPtr.Zero, true, 0, IntPtr.Zero, workingDirectory, ref startupInfo_, out this.pipeMonitor.processInfo);
                if (flag)
                {
                    DiagnosticHelper.Log("4. Succeeded.");
                }
                else
                {
                    DiagnosticHelper.Log("4. Failed. Error code: {0}, workingDir = {1}", Marshal.GetLastWin32Error(), workingDirectory);
                }
            }
            else
            {
                // The main thread starts suspended so Resume decides when the child runs; no
                // console window is created.
                const uint creationFlags_ = CreateSuspended | CreateNoWindow | CreateUnicodeEnvironment; // CREATE_SUSPENDED|CREATE_NO_WINDOW|CREATE_UNICODE_ENVIRONMENT
                // The list names only the child-side stdin, stdout and stderr ends, so with
                // inheritHandles true the child inherits these three and no other inheritable
                // handle of this process.
                ThreadAttributeList attributeList_ = new ThreadAttributeList(new nint[] { this.pipeMonitor.startupInfo.StdInput, this.pipeMonitor.startupInfo.StdOutput, this.pipeMonitor.startupInfo.StdError });
                try
                {
                    // The command line begins with the quoted program path: fileName C:\a b\x.exe
                    // and arguments -v give "C:\a b\x.exe" -v. The rewritten value is also what
                    // the error and log messages show.
                    arguments = string.Format("\"{0}\" {1}", fileName, arguments);
                    if (attributeList_.IsUpdated)
                    {
                        StartupInfoEx startupInfo_ = new StartupInfoEx();
                        startupInfo_.StartupInfo = this.pipeMonitor.startupInfo;
                        startupInfo_.AttributeList = attributeList_.AttributeList;
                        // Size must cover the whole extended structure, which tells CreateProcess
                        // that the attribute list field is present.
                        startupInfo_.StartupInfo.Size = Marshal.SizeOf(startupInfo_);
                        flag = CreateProcess(fileName, arguments, IntPtr.Zero, IntPtr.Zero, true, creationFlags_ | ExtendedStartupInfoPresent, IntPtr.Zero, workingDirectory, ref startupInfo_, out this.pipeMonitor.processInfo);
                    }
                    else
                    {
                        // Without a handle list the pipes are torn down and nothing is inherited;
                        // Dispose also clears StartfUseStdHandles, so the child runs without
                        // redirected streams, and StartMonitoring later finds no read handle and
                        // does nothing.
                        this.pipeMonitor.Dispose();
                        flag = CreateProcess(fileName, arguments, IntPtr.Zero, IntPtr.Zero, false, creationFlags_, IntPtr.Zero, workingDirectory, ref this.pipeMonitor.startupInfo, out this.pipeMonitor.processInfo);
                    }
                }
                finally
                {
                    if (attributeList_ != null)
                    {
                        attributeList_.Dispose();
                    }
                }
            }
            if (flag)
            {
                // In strict mode an ExitLoggingProcess runs on a thread-pool thread to log the
                // child's exit code.
                if (RuntimeSettings.StrictMode)
                {
                    ProcessMonitor monitor_ = new ProcessMonitor();
                    monitor_.process = new ExitLoggingProcess(this.pipeMonitor.processInfo.ProcessIdValue);
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(monitor_.MonitorProcess));
                }
            }
            else
            {
                // OnError puts the formatted error into the captured output, so a capturing caller
                // receives it as text.
                string text_ = BaseLoader.FormatError("Failed to create child process, cmdLineArgs = " + arguments, -1);
                this.OnError(text_);
            }
            DiagnosticHelper.Log("Child process {0} created, cmdLine = {1}, cmdLineArgs = {2}, workingDir = {3}",
                this.pipeMonitor.processInfo.ProcessIdValue, fileName, arguments, workingDirectory);
            this.state = ChildState.Created;
        }

        [DllImport("kernel32.dll", EntryPoint = "ResumeThread")]
        private static extern uint ResumeThread(nint threadHandle);

        /// <summary>
        /// Only a child still in Created is killed, with exit code 0; once any Resume step has run,
        /// this does nothing. The state changes under the lock and the kill happens outside it, so
        /// a concurrent Resume sees Terminated and does not resume the thread.
        /// </summary>
        public void Terminate()
        {
            nint processHandle_ = IntPtr.Zero;
            lock (this)
            {
                if (this.state == ChildState.Created)
                {
                    this.state = ChildState.Terminated;
                    processHandle_ = this.pipeMonitor.processInfo.ProcessHandle;
                }
            }
            if (processHandle_ != IntPtr.Zero)
            {
                NativeMethods.TerminateProcess(processHandle_, 0);
            }
        }

        /// <summary>
        /// A thread created suspended has suspend count 1, and each ResumeThread lowers it by one.
        /// With loaderOnly true the thread is resumed once, only from Created. With false it is
        /// resumed from Created or LoaderResumed, then both handles are closed and zeroed, so
        /// MainThreadHandle returns zero afterwards. A process id of 0 makes the call do nothing.
        /// </summary>
        public void Resume(bool loaderOnly)
        {
            if (this.pipeMonitor.processInfo.ProcessIdValue != 0)
            {
                bool flag = false;
                lock (this)
                {
                    if (loaderOnly)
                    {
                        if (this.state == ChildState.Created)
                        {
                            DiagnosticHelper.Log("Child process {0} loader resumed", this.pipeMonitor.processInfo.ProcessIdValue);
                            ResumeThread(this.pipeMonitor.processInfo.ThreadHandle);
                            this.state = ChildState.LoaderResumed;
                            flag = true;
                        }
                    }
                    else
                    {
                        bool flag2 = this.state == ChildState.Created || this.state == ChildState.LoaderResumed;
                        if (flag2)
                        {
                            ResumeThread(this.pipeMonitor.processInfo.ThreadHandle);
                            DiagnosticHelper.Log("Child process {0} fully resumed", this.pipeMonitor.processInfo.ProcessIdValue);
                        }
                        // A terminated child only has its handles closed; it is never resumed or
                        // monitored.
                        if (flag2 || this.state == ChildState.Terminated)
                        {
                            NativeMethods.CloseHandle(this.pipeMonitor.processInfo.ThreadHandle);
                            NativeMethods.CloseHandle(this.pipeMonitor.processInfo.ProcessHandle);
                            this.pipeMonitor.processInfo.ThreadHandle = IntPtr.Zero;
                            this.pipeMonitor.processInfo.ProcessHandle = IntPtr.Zero;
                        }
                        if (flag2)
                        {
                            this.state = ChildState.Resumed;
                            flag = true;
                        }
                    }
                }
                // Pipe reading starts only once the child runs, outside the instance lock;
                // StartMonitoring ignores a repeated call.
                if (flag)
                {
                    this.pipeMonitor.StartMonitoring();
                }
            }
        }

        public void Dispose()
        {
            this.ReleaseResources(true);
        }

        private void ReleaseResources(bool disposing)
        {
            // pipeMonitor is null only before Start, when there is nothing to release.
            if (this.pipeMonitor != null)
            {
                this.pipeMonitor.ReleaseResources(disposing);
            }
        }

        public nint MainThreadHandle
        {
            // Zero once Resume(false) has closed the handle.
            get => this.pipeMonitor.processInfo.ThreadHandle;
        }

        public int ProcessId
        {
            get => this.pipeMonitor.processInfo.ProcessIdValue;
        }

        /// <summary>
        /// Called on the completion thread with length bytes at buffer; each chunk is decoded as
        /// UTF-8 on its own, so a character whose bytes span two reads is not joined back together.
        /// </summary>
        protected virtual void OnOutputReceived(nint buffer, int length)
        {
            if (this.output != null)
            {
                byte[] array_ = new byte[length];
                Marshal.Copy(buffer, array_, 0, length);
                string s_ = System.Text.Encoding.UTF8.GetString(array_);
                this.AppendOutput(s_);
            }
        }

        private void AppendOutput(string text)
        {
            // The completion thread and the thread running Start can both append, so both go
            // through this lock.
            lock (this)
            {
                this.output.Append(text);
            }
        }

        protected virtual void OnError(string message)
        {
            if (this.output != null) AppendOutput(message);
        }

        /// <summary>
        /// The Process object is fetched while the child is still suspended, so the child cannot
        /// have exited before the lookup; GetProcessById throws for an id with no running process.
        /// Resume(false) starts the child and the pipe reads, WaitForExit blocks until it ends, and
        /// WaitForOutput blocks until reading stops, so all text is in output before Dispose.
        /// </summary>
        public static string RunAndCapture(string fileName, string arguments, string workingDirectory)
        {
            ChildProcess child = new ChildProcess(true);
            child.Start(fileName, arguments, workingDirectory);
            if (child.ProcessId > 0)
            {
                Process process = Process.GetProcessById(child.ProcessId);
                child.Resume(false);
                process.WaitForExit();
                child.pipeMonitor.WaitForOutput();
            }
            child.Dispose();
            return child.output.ToString();
        }

        /// <summary>
        /// STARTF_USESTDHANDLES: CreateProcess takes the three std handles from the startup
        /// structure.
        /// </summary>
        private const int StartfUseStdHandles = 0x0100;

        /// <summary>
        /// STARTF_FORCEOFFFEEDBACK: the busy cursor is not shown while the child starts.
        /// </summary>
        private const int StartfForceOffFeedback = 0x0080;

        internal const UInt32 CreateSuspended = 0x00000004;

        private const int CreateNoWindow = 0x08000000;

        private const int CreateUnicodeEnvironment = 0x00000400;

        // Requires Win Vista.
        private const int ExtendedStartupInfoPresent = 0x00080000;

        /// <summary>
        /// Pipe ends are opened for overlapped I/O so they can be read through the completion port.
        /// </summary>
        private const uint FileFlagOverlapped = 0x40000000;

        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;

        private const uint OpenExisting = 3;
        private const uint FileAttributeNormal = 128;

        private const int InvalidHandleValue = (-1);
        /// <summary>
        /// ERROR_BROKEN_PIPE, reported once every write end of the stdout pipe is closed.
        /// </summary>
        private const int ErrorBrokenPipe = 109;
        private const int ErrorInvalidHandle = 6;
        /// <summary>
        /// ERROR_IO_PENDING: an overlapped read was queued and will complete through the port.
        /// </summary>
        private const int ErrorIoPending = 997;

        /// <summary>
        /// Guarded by lock(this); ChildState lists the allowed transitions.
        /// </summary>
        private ChildState state;

        /// <summary>
        /// Created by Start; owns the pipes and holds processInfo.
        /// </summary>
        private PipeMonitor pipeMonitor;

        /// <summary>
        /// Null unless capture was requested; guarded by lock(this).
        /// </summary>
        private System.Text.StringBuilder output;

        [DllImport("kernel32.dll", EntryPoint = "CreateNamedPipeW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern nint CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, ref SecurityDescriptor.SecurityAttributes securityAttributes);

        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern nint CreateFile(string fileName, uint desiredAccess, uint shareMode, nint securityAttributes, uint creationDisposition, uint flagsAndAttributes, nint templateFile);

        [DllImport("kernel32.dll", EntryPoint = "CreateIoCompletionPort", SetLastError = true)]
        private static extern nint CreateIoCompletionPort(nint fileHandle, nint existingCompletionPort, nint completionKey, uint numberOfConcurrentThreads);

        [DllImport("kernel32.dll", EntryPoint = "PostQueuedCompletionStatus", SetLastError = true)]
        private static extern bool PostQueuedCompletionStatus(nint completionPort, int numberOfBytesTransferred, nint completionKey, nint overlapped);

        /// <summary>
        /// A timeout of -1 waits without limit; the completion thread blocks here between packets.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetQueuedCompletionStatus", SetLastError = true)]
        private static extern bool GetQueuedCompletionStatus(nint completionPort, out int numberOfBytes, out nint completionKey, out nint overlapped, int milliseconds);

        /// <summary>
        /// Used to mark each server end inheritable.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetHandleInformation", SetLastError = true)]
        private static extern bool SetHandleInformation(nint handle, HandleFlags mask, HandleFlags flags);

        [StructLayout(LayoutKind.Sequential)]
        private class SecurityAttributes
        {
            public int Length = 0;

            public nint SecurityDescriptor;

            public bool InheritHandle;
        }

        /// <summary>
        /// Represent a child.
        /// </summary>
        private class PipeMonitor : IDisposable
        {
            /// <summary>
            /// The manager that creates this record.
            /// </summary>
            ChildProcess owner;

            /// <summary>
            /// Startup-info that passed to CreateProcess for process creation.
            /// </summary>
            public StartupInfo startupInfo;

            /// <summary>
            /// Process information about the newly created process.
            /// </summary>
            public ProcessInformation processInfo;

            /// <summary>
            /// Current process handle.
            /// </summary>
            nint currentProcess;

            /// <summary>
            /// stdin pipe, write end
            /// </summary>
            nint stdInputWriteHandle;

            /// <summary>
            /// stdout pipe, read end
            /// </summary>
            nint stdOutputReadHandle;

            /// <summary>
            /// Invalid handle value.
            /// </summary>
            static nint invalidHandle;

            /// <summary>
            /// I/O completion port.
            /// </summary>
            static nint completionPort;

            /// <summary>
            /// The background thread.
            /// </summary>
            static WorkerThread backgroundThread;

            /// <summary>
            /// The objects being monitored.
            /// </summary>
            private static Dictionary<nint, PipeMonitor> monitors;

            /// <summary>
            /// the pid->object
            /// </summary>
            private static Dictionary<int, PipeMonitor> monitorsByPid;

            /// <summary>
            /// Native read buffer plus the OVERLAPPED area used by each ReadFile; swapped to null
            /// on release so the completion thread stops reading.
            /// </summary>
            private ChunkBuffer2 buffer;

            /// <summary>
            /// Set once StartMonitoring registers the handle; guarded by the type-wide lock.
            /// </summary>
            private bool monitoring;

            /// <summary>
            /// Set when the stdout pipe has been read to its end, or the monitor is released.
            /// </summary>
            private ManualResetEvent outputClosed = new ManualResetEvent(false);

            /// <summary>
            /// invalidHandle is -1 at either pointer size, the value CreateFile returns on failure
            /// and the handle value that asks CreateIoCompletionPort for a new port.
            /// </summary>
            static PipeMonitor()
            {
                if (IntPtr.Size == 4)
                {
                    invalidHandle = new IntPtr(-1);
                    return;
                }
                invalidHandle = new IntPtr(-1);
            }

            /// <summary>
            /// Create a new record id.
            /// </summary>
            public PipeMonitor(ChildProcess owner)
            {
                this.owner = owner;
                this.buffer = new ChunkBuffer2(false);

                this.currentProcess = NativeMethods.GetCurrentProcess();
                this.startupInfo = new StartupInfo();
                this.processInfo = new ProcessInformation();
                this.startupInfo.Size = Marshal.SizeOf(this.startupInfo);

                // Each pipe yields a server end for the child, stored straight into the startup
                // structure, and a client end kept here: stdin's server end reads while this
                // process writes, stdout's server end writes while this process reads.
                bool flag1 = this.CreatePipe(out this.startupInfo.StdInput, out this.stdInputWriteHandle, true);
                bool flag2 = this.CreatePipe(out this.startupInfo.StdOutput, out this.stdOutputReadHandle, false);
                // & does not short-circuit, so both pipes are always attempted. stderr is a
                // duplicate of the child's stdout end, inheritable and with the same access
                // (option 2 is DUPLICATE_SAME_ACCESS), so both streams arrive on one pipe.
                if (flag1 & flag2)
                {
                    if (NativeMethods.DuplicateHandle(this.currentProcess, startupInfo.StdOutput, this.currentProcess, out this.startupInfo.StdError, 0, true, 2))
                    {
                        // Redirection is requested only when all three handles exist; otherwise
                        // the child's std handle fields are ignored.
                        this.startupInfo.Flags = ChildProcess.StartfUseStdHandles;
                    }
                }
                // Applied in every case, after the plain assignment above, so it is never
                // overwritten.
                this.startupInfo.Flags |= ChildProcess.StartfForceOffFeedback;
            }

            ~PipeMonitor()
            {
                this.ReleaseResources(false);
            }

            public void Dispose()
            {
                this.ReleaseResources(true);
            }

            /// <summary>
            /// Repeated calls release nothing twice: each handle is zeroed as it is closed and the
            /// buffer is taken with an exchange. Unregistering and waking WaitForOutput happen only
            /// when disposing, not from the finalizer.
            /// </summary>
            public void ReleaseResources(bool disposing)
            {
                if (disposing)
                {
                    this.Unregister();
                    this.outputClosed.Set();
                }
                CloseHandleSafe(ref this.stdOutputReadHandle);
                CloseHandleSafe(ref this.stdInputWriteHandle);
                CloseHandleSafe(ref this.startupInfo.StdInput);
                CloseHandleSafe(ref this.startupInfo.StdOutput);
                CloseHandleSafe(ref this.startupInfo.StdError);
                // Clears the redirection flag so the startup structure, now holding zero handles,
                // no longer asks for std handles; Start relies on this after disposing the
                // monitor.
                this.startupInfo.Flags &= ~ChildProcess.StartfUseStdHandles;
                // The null left behind makes OnReadCompleted stop issuing reads.
                ChunkBuffer2 buffer = System.Threading.Interlocked.Exchange(ref this.buffer, null);
                if (buffer != null)
                {
                    buffer.Release();
                }
            }

            /// <summary>
            /// Does nothing without a stdout read handle or when already monitoring. The first call
            /// creates the shared port and its worker thread, but only if the shutdown hook
            /// registers. The read handle serves as both dictionary key and completion key, and the
            /// zero-byte packet posted last makes the worker thread call OnReadCompleted, which
            /// issues the first read there.
            /// </summary>
            public void StartMonitoring()
            {
                if (this.stdOutputReadHandle != IntPtr.Zero)
                {
                    // All mutable static fields are protected by this.
                    lock (typeof(PipeMonitor))
                    {
                        if (this.monitoring)
                        {
                            return;
                        }
                        this.monitoring = true;
                        if (completionPort == IntPtr.Zero)
                        {
                            if (CleanupRegistry.CleanupActions.Register(OnShutdown, CleanupRegistry.CleanupStage.Normal))
                            {
                                // A new port with no file attached; concurrency 1 matches the
                                // single worker thread.
                                completionPort = ChildProcess.CreateIoCompletionPort(invalidHandle, IntPtr.Zero, IntPtr.Zero, 1);
                                backgroundThread = new WorkerThread(ProcessCompletions, true);
                            }
                        }
                        if (monitors == null)
                        {
                            monitors = new Dictionary<nint, PipeMonitor>();
                            monitorsByPid = new Dictionary<int, PipeMonitor>();
                        }
                        monitors[this.stdOutputReadHandle] = this;
                        monitorsByPid[this.processInfo.ProcessIdValue] = this;
                        ChildProcess.CreateIoCompletionPort(stdOutputReadHandle, completionPort, stdOutputReadHandle, 1);
                        ChildProcess.PostQueuedCompletionStatus(completionPort, 0, stdOutputReadHandle, IntPtr.Zero);
                    }
                }
            }

            /// <summary>
            /// Closes this process's copies of the child's stdout ends, then waits until the child's output is read to its end.
            /// </summary>
            public void WaitForOutput()
            {
                // While this process holds a write end the stdout pipe never breaks and the read
                // never ends; after these closes only the child's inherited copies remain.
                CloseHandleSafe(ref this.startupInfo.StdOutput);
                CloseHandleSafe(ref this.startupInfo.StdError);
                // Without monitoring nothing would set the event except a release, so the wait is
                // skipped.
                if (this.monitoring && completionPort != IntPtr.Zero)
                {
                    this.outputClosed.WaitOne();
                }
            }

            /// <summary>
            /// Values are copied first because Dispose calls Unregister, which removes from the
            /// same dictionary; the lock is re-entrant on this thread. The key-zero packet then
            /// tells the worker to exit, and the port is closed only after the thread has finished.
            /// </summary>
            private static void OnShutdown()
            {
                lock (typeof(PipeMonitor))
                {
                    if (monitors != null)
                    {
                        var list_ = new PipeMonitor[monitors.Count];
                        monitors.Values.CopyTo(list_, 0);
                        foreach (PipeMonitor monitor_ in list_)
                        {
                            monitor_.Dispose();
                        }
                    }
                }
                if (completionPort != IntPtr.Zero)
                {
                    ChildProcess.PostQueuedCompletionStatus(completionPort, 0, IntPtr.Zero, IntPtr.Zero);
                    backgroundThread.WaitForExit();

                    NativeMethods.CloseHandle(completionPort);
                    completionPort = IntPtr.Zero;
                }
            }

            /// <summary>
            /// Background thread.
            /// </summary>
            private static void ProcessCompletions()
            {
                while (true)
                {
                    int bytes_ = 0;
                    nint key_ = IntPtr.Zero;
                    nint overlapped_ = IntPtr.Zero;
                    PipeMonitor monitor_ = null;
                    // Blocks without a timeout; a key of zero, which no registered handle has, is
                    // the stop signal from OnShutdown.
                    bool success_ = ChildProcess.GetQueuedCompletionStatus(PipeMonitor.completionPort, out bytes_, out key_, out overlapped_, -1);
                    if (key_ == IntPtr.Zero)
                    {
                        break;
                    }
                    lock (typeof(PipeMonitor))
                    {
                        // Looked up under the type lock because other threads add and remove
                        // monitors; a handle already unregistered yields null and its packet is
                        // dropped.
                        PipeMonitor.monitors.TryGetValue(key_, out monitor_);
                    }
                    if (!success_)
                    {
                        int error_ = Marshal.GetLastWin32Error();
                        // Either the child process has exited, or the write
                        // end of the stdout pipe has been closed.
                        if (error_ == ErrorBrokenPipe)
                        {
                            DiagnosticHelper.Log("Pipe disconnected. Handle = {0}", key_);
                            if (monitor_ != null)
                            {
                                monitor_.outputClosed.Set();
                            }
                            continue;
                        }
                        if (error_ == ErrorInvalidHandle)
                        {
                            DiagnosticHelper.Log("Invalid pipe handle: handle = {0}", key_);
                            // Leaving the loop ends reading for every monitor that shares the
                            // port.
                            break;
                        }
                        // Unknown error, ignore it.
                        continue;
                    }
                    if (monitor_ != null)
                    {
                        monitor_.OnReadCompleted(key_, bytes_);
                    }
                }
            }

            /// <summary>
            /// Called from background thread to process incoming read.
            /// </summary>
            private void OnReadCompleted(nint handle, int bytesRead)
            {
                // The field is read once so a concurrent release that nulls it cannot switch
                // buffers partway through.
                ChunkBuffer2 buffer = this.buffer;
                if (buffer == null) return;

                // A read that returned data clears IsOpen so the next read is issued below; a
                // zero-byte packet starts a read only if IsOpen is already false.
                if (bytesRead > 0)
                {
                    buffer.IsOpen = false;
                    this.owner.OnOutputReceived(this.buffer.NativeBuffer, bytesRead);
                }
                if (!buffer.IsOpen)
                {
                    // The OVERLAPPED block at PinnedAddress must stay in place until its packet
                    // arrives; a read that finishes at once still posts a packet, so both outcomes
                    // continue through ProcessCompletions.
                    if (!NativeMethods.ReadFile(handle, buffer.NativeBuffer,
                        ChunkBuffer2.BufferSize, IntPtr.Zero, buffer.PinnedAddress) && Marshal.GetLastWin32Error() != ErrorIoPending)
                    {
                        // A read that fails at once queues no completion: nothing more is read.
                        this.outputClosed.Set();
                    }
                    buffer.IsOpen = true;
                }
            }

            /// <summary>
            /// Removes the monitor from both maps; if its handle is no longer in monitors, the pid
            /// map is left as is.
            /// </summary>
            private void Unregister()
            {
                lock (typeof(PipeMonitor))
                {
                    if (monitors != null)
                    {
                        if (!monitors.ContainsKey(this.stdOutputReadHandle)) return;
                        monitors.Remove(this.stdOutputReadHandle);
                        monitorsByPid.Remove(this.processInfo.ProcessIdValue);
                    }
                }
            }

            /// <summary>
            /// The exchange zeroes the field before closing, so each handle is closed at most once
            /// even when two threads release together.
            /// </summary>
            private static void CloseHandleSafe(ref nint handle)
            {
                nint target_ = System.Threading.Interlocked.Exchange(ref handle, IntPtr.Zero);
                // close handle if it is not default of -1.
                if (target_ != IntPtr.Zero)
                {
                    if (target_ != invalidHandle)
                    {
                        NativeMethods.CloseHandle(target_);
                    }
                }
            }

            /// <summary>
            /// Makes a one-instance named pipe under a fresh temporary name and connects to it at
            /// once. isInput true gives a server end that reads and a client end that writes; false
            /// gives the reverse. The server end is inheritable; the client end, opened without
            /// security attributes, is not. A failed client open leaves clientHandle at -1, which
            /// CloseHandleSafe skips.
            /// </summary>
            private bool CreatePipe(out nint serverHandle, out nint clientHandle, bool isInput)
            {
                serverHandle = IntPtr.Zero;
                clientHandle = IntPtr.Zero;
                string pipeName_ = IpcNaming.PipePath(IpcNaming.GetTempName(true));
                uint dwOpenMode_ = 0;
                if (isInput)
                {
                    dwOpenMode_ = (uint)PipeAccess.Read | FileFlagOverlapped;
                }
                else
                {
                    dwOpenMode_ = (uint)PipeAccess.Write | FileFlagOverlapped;
                }
                SecurityDescriptor.SecurityAttributes securityAttributes_ = new SecurityDescriptor.SecurityAttributes();
                SecurityDescriptor.InitializeAttributes(ref securityAttributes_);
                securityAttributes_.InheritHandle = true;

                // Byte mode, blocking, one instance, 4096-byte buffers each way, default timeout
                // 120 * 1000 = 120000 ms.
                serverHandle = ChildProcess.CreateNamedPipe(pipeName_, dwOpenMode_, (uint)(PipeMode.ByteType | PipeMode.ByteReadMode | PipeMode.Wait), 1, 4096, 4096, 120 * 1000, ref securityAttributes_);
                if (serverHandle == IntPtr.Zero)
                {
                    return false;
                }

                if (!SetHandleInformation(serverHandle, HandleFlags.Inherit, HandleFlags.Inherit))
                {
                    CloseHandleSafe(ref serverHandle);
                    return false;
                }

                // Share mode 0 and OPEN_EXISTING connect to the single instance just created.
                clientHandle = ChildProcess.CreateFile(pipeName_, (isInput ? GenericWrite : GenericRead), 0, IntPtr.Zero, OpenExisting, FileFlagOverlapped, IntPtr.Zero);
                if (PipeMonitor.invalidHandle == clientHandle)
                {
                    CloseHandleSafe(ref serverHandle);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Builds a PROC_THREAD_ATTRIBUTE_HANDLE_LIST so CreateProcess hands the child only the
        /// listed handles. The constructor returns early with IsUpdated false on a major version
        /// below 6, when any of the three functions is not loaded, or when a step fails; Start then
        /// falls back to no inheritance.
        /// </summary>
        private class ThreadAttributeList : IDisposable
        {
            /// <summary>
            /// ERROR_INSUFFICIENT_BUFFER.
            /// </summary>
            private const int ErrorInsufficientBuffer = 0x7A;

            private const int ProcThreadAttributeHandleList = 0x00020002;

            private nint attributeList;

            private System.Runtime.InteropServices.GCHandle pinnedHandles;

            private bool updated;

            private int lastError;

            private delegate bool InitializeAttributeListDelegate(nint lpAttributeList, int dwAttributeCount, int dwFlags, ref nint lpSize);

            private delegate void DeleteAttributeListDelegate(nint lpAttributeList);

            private delegate bool UpdateAttributeDelegate(nint lpAttributeList, int dwFlags, nint Attribute, nint lpValue, nint cbSize, nint lpPreviousValue, nint lpReturnSize);

            /// <summary>
            /// Resolved by name; IsLoaded is checked for all three before any is called.
            /// </summary>
            private NativeFunction<InitializeAttributeListDelegate> initializeList = new NativeFunction<InitializeAttributeListDelegate>("Kernel32.dll", "InitializeProcThreadAttributeList");

            private NativeFunction<DeleteAttributeListDelegate> deleteList = new NativeFunction<DeleteAttributeListDelegate>("Kernel32.dll", "DeleteProcThreadAttributeList");

            private NativeFunction<UpdateAttributeDelegate> updateAttribute = new NativeFunction<UpdateAttributeDelegate>("Kernel32.dll", "UpdateProcThreadAttribute");

            public ThreadAttributeList(nint[] handles)
            {
                if (System.Environment.OSVersion.Version.Major < 6)
                {
                    return;
                }

                if (!this.initializeList.IsLoaded || !this.deleteList.IsLoaded || !this.updateAttribute.IsLoaded)
                {
                    return;
                }

                nint size_ = System.IntPtr.Zero;
                // With no buffer this call only reports the size; it must fail with
                // ERROR_INSUFFICIENT_BUFFER and a nonzero size_ to continue.
                if (!this.initializeList.Get()(IntPtr.Zero, 1, 0, ref size_))
                {
                    this.lastError = Win32Error.ReadLastError();
                    if (this.lastError != ErrorInsufficientBuffer || (IntPtr.Zero == size_))
                    {
                        return;
                    }
                }

                this.attributeList = Marshal.AllocHGlobal((int)size_);
                // Count 1: the list holds just the handle-list attribute.
                if (!this.initializeList.Get()(attributeList, 1, 0, ref size_))
                {
                    return;
                }

                // Pinned because the list stores the array's address, which must stay valid until
                // CreateProcess runs. The size is pointer size times count: three handles in a
                // 64-bit process give 8 * 3 = 24 bytes.
                this.pinnedHandles = GCHandle.Alloc(handles, GCHandleType.Pinned);
                this.updated = this.updateAttribute.Get()(attributeList, 0, new IntPtr(ProcThreadAttributeHandleList), pinnedHandles.AddrOfPinnedObject(), new IntPtr(IntPtr.Size * handles.Length), IntPtr.Zero, IntPtr.Zero);
            }

            public bool IsUpdated
            {
                get
                {
                    return updated;
                }
            }

            public nint AttributeList
            {
                get
                {
                    return attributeList;
                }
            }

            /// <summary>
            /// Either part may be missing when the constructor returned early, so each is checked.
            /// </summary>
            public void Dispose()
            {
                if (attributeList != IntPtr.Zero)
                {
                    this.deleteList.Get()(attributeList);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(attributeList);
                }
                if (pinnedHandles.IsAllocated)
                {
                    pinnedHandles.Free();
                }
            }
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/ms682499(VS.85).aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct StartupInfo
        {
            /// <summary>
            /// Field order and types mirror STARTUPINFOW; Size must hold the marshaled size before
            /// CreateProcess reads it.
            /// </summary>
            public int Size;
            public string Reserved;
            public string Desktop;
            public string Title;
            public int X;
            public int Y;
            public int XSize;
            public int YSize;
            public int XCountChars;
            public int YCountChars;
            public int FillAttribute;
            public int Flags;
            public short ShowWindow;
            public short Reserved2Length;
            public nint Reserved2;
            public nint StdInput;
            public nint StdOutput;
            public nint StdError;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/ms682512(VS.85).aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct StartupInfoEx
        {
            /// <summary>
            /// The basic structure comes first, as in STARTUPINFOEXW, so the extended form can be
            /// read as the basic one.
            /// </summary>
            public StartupInfo StartupInfo;
            public nint AttributeList;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/ms684873(VS.85).aspx
        /// </summary>
        private struct ProcessInformation
        {
            /// <summary>
            /// Filled by CreateProcess; Resume(false) closes and zeroes both handles.
            /// </summary>
            public nint ProcessHandle;
            public nint ThreadHandle;
            public int ProcessIdValue;
            public int ThreadId;
        }

        [Flags]
        private enum HandleFlags : int
        {
            Inherit = 1,           // HANDLE_FLAG_INHERIT
            ProtectFromClose = 2   // HANDLE_FLAG_PROTECT_FROM_CLOSE
        }

        [Flags]
        private enum PipeAccess : uint
        {
            ReadWrite = 3u,
            /// <summary>
            /// Read is PIPE_ACCESS_INBOUND and Write PIPE_ACCESS_OUTBOUND, seen from the server
            /// end.
            /// </summary>
            Read = 1u,
            Write = 2u,
            WriteDac = 0x00080000,
            WriteThrough = 0x80000000
        }

        [Flags]
        private enum PipeMode : uint
        {
            /// <summary>
            /// Several members are 0, so byte type, byte read mode and wait mode combine to 0.
            /// </summary>
            ByteType = 0,
            MessageType = 4,
            ByteReadMode = 0,
            MessageReadMode = 2,
            Wait = 0,
            NoWait = 1,
            AcceptRemoteClients = 0,
            RejectRemoteClients = 8
        }

        /// <summary>
        /// Catches every exception from the watcher so none escapes a thread-pool work item, where
        /// an unhandled one would end the process.
        /// </summary>
        private sealed class ProcessMonitor
        {
            public ExitLoggingProcess process;

            internal void MonitorProcess(object state)
            {
                try
                {
                    this.process.Run();
                }
                catch (Exception ex)
                {
                    DiagnosticHelper.Log($"ProcessMonitor exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Monitors any created process, and write child process's exit code to
        /// our log.
        /// </summary>
        private class ExitLoggingProcess : ProcessExitWatcher
        {
            public ExitLoggingProcess(int processId) : base(processId)
            {
            }

            protected override void OnExit(uint exitCode)
            {
                // Logs first, then hands on to the base handler.
                DiagnosticHelper.Log(string.Format("Process {0} exited with code {1}", this.ProcessId, exitCode));
                base.OnExit(exitCode);
            }
        }

        /// <summary>
        /// Start sets Created; Resume(true) moves Created to LoaderResumed; Resume(false) moves
        /// Created or LoaderResumed to Resumed; Terminate moves only Created to Terminated.
        /// </summary>
        private enum ChildState : int
        {
            None = 0,
            Created = 1,
            LoaderResumed = 2,
            Terminated = 3,
            Resumed = 4
        }
    }

}
