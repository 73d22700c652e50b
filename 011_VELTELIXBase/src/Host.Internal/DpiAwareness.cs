/*
 * Works out the process's DPI awareness once and caches it, and keeps the process trace log.
 * DiagnosticHelper.Log hands each message to a shared TraceLogger. The logger adds a timestamp and
 * PID, stores the line in a bounded in-memory buffer and forwards it to DiagnosticTools.AddLine.
 * It can also append the line to a per-process file through LogWriter. LogWriter's static
 * constructor registers a cleanup hook: Validate records the PID, opens the file and starts a pipe
 * handler that serves logs to other processes, and Run detaches and closes both. Exported logs are
 * encrypted before being returned or saved, and other logging processes are found by scanning
 * named pipes.
 */
using VELTELIX.Base;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Action = VELTELIX.Base.Action;

namespace Host.Internal
{
    /// <summary>
    /// Provides methods to work with dots per inch settings for the current process.
    /// </summary>
    internal class DpiAwareness
    {
        /// <summary>
        /// Null until Awareness is first read; after that it holds the queried value, because
        /// nothing shown resets it.
        /// </summary>
        private static Nullable<ProcessDpiAwareness> cachedAwareness;

        /// <summary>
        /// Gets the current DPI awareness setting.
        /// </summary>
        public static ProcessDpiAwareness Awareness
        {
            get
            {
                if (cachedAwareness.HasValue)
                {
                    return cachedAwareness.Value;
                }

                // The second check under the lock means that when several threads miss the cache
                // together, only the first one runs the native query.
                lock (typeof(DpiAwareness))
                {
                    if (cachedAwareness.HasValue)
                    {
                        return cachedAwareness.Value;
                    }

                    cachedAwareness = QueryAwareness();
                    return cachedAwareness.Value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the thread is high DPI aware.
        /// </summary>
        public static bool IsDpiAware => Awareness != ProcessDpiAwareness.ProcessDpiUnaware;

        /// <summary>
        /// Gets a value indicating whether the thread is per-monitor DPI aware.
        /// </summary>
        public static bool IsPerMonitorAware => Awareness == ProcessDpiAwareness.ProcessPerMonitorDpiAware;

        private static ProcessDpiAwareness QueryAwareness()
        {
            // This default is returned when neither native function can be loaded, or when
            // IsProcessDPIAware reports false.
            ProcessDpiAwareness value = ProcessDpiAwareness.ProcessDpiUnaware;
            // GetProcessDpiAwareness is tried first. The fallback, IsProcessDPIAware, only tells
            // aware from unaware, so it can give ProcessSystemDpiAware but never
            // ProcessPerMonitorDpiAware.
            NativeFunction<GetAwarenessDelegate> getAwareness = new NativeFunction<GetAwarenessDelegate>("shcore.dll", "GetProcessDpiAwareness");
            if (getAwareness.IsLoaded)
            {
                // IntPtr.Zero asks about the current process. The returned status is not checked,
                // so value keeps whatever the call leaves in it, starting from ProcessDpiUnaware.
                getAwareness.Get()(IntPtr.Zero, ref value);
            }
            else
            {
                NativeFunction<IsDpiAwareDelegate> isDpiAware = new NativeFunction<IsDpiAwareDelegate>("User32.dll", "IsProcessDPIAware");
                if (isDpiAware.IsLoaded && isDpiAware.Get()())
                {
                    value = ProcessDpiAwareness.ProcessSystemDpiAware;
                }
            }

            return value;
        }

        private delegate int GetAwarenessDelegate(IntPtr hProcess, ref ProcessDpiAwareness value);

        private delegate bool IsDpiAwareDelegate();
    }

    /// <summary>
    /// Holds one formatted line and the local time at which it was created; both are fixed after
    /// construction.
    /// </summary>
    internal class LogEntry
    {
        private DateTime timestamp;

        private string text;

        public LogEntry(string text)
        {
            timestamp = DateTime.Now;
            this.text = text;
        }

        public DateTime Timestamp => timestamp;

        public string Text => text;
    }

    internal class TraceLogger : LoggerBase
    {
        public TraceLogger(bool writeToFile = true, bool includeThreadId = false)
        {
            this.writeToFile = writeToFile;
            this.includeThreadId = includeThreadId;
        }

        /// <summary>
        /// When args is null or empty the format is returned unchanged, so Log("{x}") stays "{x}"
        /// and does not throw a FormatException from string.Format.
        /// </summary>
        public static string FormatMessage(string format, object[] args)
        {
            string result = format;
            if (args != null && args.Length != 0)
            {
                result = string.Format(format, args);
            }

            return result;
        }

        public void Write(string format, params object[] args)
        {
            string text;
            // Formatting, buffering and forwarding share one lock, so the buffer and the
            // diagnostic lines keep the same order; the file write happens after the lock is
            // released.
            lock (this)
            {
                text = FormatMessage(format, args);
                text = DiagnosticHelper.FormatTimestamped(text);
                if (includeThreadId)
                {
                    // The thread prefix goes in front of the timestamp, e.g. "TID: 5, <timestamp>:
                    // PID(1234), msg".
                    text = string.Format("TID: {0}, {1}", Thread.CurrentThread.ManagedThreadId, text);
                }

                entries.Add(new LogEntry(text));
                // Trimming happens in batches rather than per line. With the default limit of
                // 50000, the buffer grows to 75001 entries and then drops its oldest 25000,
                // leaving 50001.
                if (entries.Count > DiagnosticHelper.EntryLimit + DiagnosticHelper.EntryLimit / 2)
                {
                    entries.RemoveRange(0, DiagnosticHelper.EntryLimit / 2);
                }

                DiagnosticTools.AddLine(text);
                if (RuntimeSettings.RunAsCustomTest)
                {
                    Console.WriteLine(text);
                }
            }

            // File errors are swallowed here, so a failing log file never makes Write throw to the
            // caller.
            if (writeToFile)
            {
                try
                {
                    DiagnosticHelper.LogWriter.WriteLogLine(text);
                }
                catch
                {
                }
            }
        }

        public void FlushNative()
        {
            if (writeToFile)
            {
                try
                {
                    DiagnosticHelper.LogWriter.FlushLog();
                }
                catch
                {
                }
            }
        }

        public void ClearEntries()
        {
            lock (this)
            {
                entries.Clear();
            }
        }

        /// <summary>
        /// Copying under the lock gives the caller a snapshot that it can walk without holding the
        /// logger's lock.
        /// </summary>
        public void CopyEntriesTo(List<LogEntry> target)
        {
            lock (this)
            {
                target.AddRange(entries);
            }
        }

        public string GetEntriesContaining(string text)
        {
            StringBuilder stringBuilder = new StringBuilder();
            lock (this)
            {
                foreach (LogEntry item in entries)
                {
                    // Matching is a case-insensitive substring test, so an empty search text
                    // matches every entry.
                    if (item.Text.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        stringBuilder.AppendLine(item.Text);
                    }
                }
            }

            return stringBuilder.ToString();
        }

        private bool writeToFile;

        private bool includeThreadId;

        private List<LogEntry> entries = new List<LogEntry>();
    }

    internal partial class DiagnosticHelper
    {
        private const int DefaultEntryLimit = 50000;

        /// <summary>
        /// Write reads this on each call without a lock, so a new limit takes effect on the next
        /// trim check.
        /// </summary>
        internal static int EntryLimit = DefaultEntryLimit;

        /// <summary>
        /// Stays 0 until StartupHook.Validate sets it and goes back to 0 in Run, so lines logged
        /// outside that window show PID(0).
        /// </summary>
        private static int processId;

        /// <summary>
        /// The one logger behind every Log call; it writes to the file and adds no thread ids.
        /// </summary>
        private static TraceLogger logger = new TraceLogger();

        /// <summary>
        /// name selects the pipe. A Text request is sent to it, and the bytes of the reply are
        /// returned.
        /// </summary>
        internal static byte[] ReadDumpBytes(string name)
        {
            return LogWriter.CompressDump(name);
        }

        internal static void SetEntryLimit(int limit)
        {
            // Zero restores the default of 50000; any other value is stored as given.
            if (limit == 0)
            {
                limit = DefaultEntryLimit;
            }

            EntryLimit = limit;
        }

        internal static string GetLogBase64()
        {
            byte[] inArray = GetLogBytes();
            // InsertLineBreaks breaks the Base64 output every 76 characters.
            return Convert.ToBase64String(inArray, Base64FormattingOptions.InsertLineBreaks);
        }

        internal static void SaveLog(string fileName)
        {
            byte[] contents = GetLogBytes();
            System.IO.File.WriteAllBytes(fileName, contents);
        }

        private static byte[] GetLogBytes()
        {
            BaseLoader.Initialize();
            List<LogEntry> list = new List<LogEntry>();
            logger.CopyEntriesTo(list);
            StringBuilder stringBuilder = new StringBuilder();
            foreach (LogEntry item in list)
            {
                stringBuilder.AppendLine(item.Text);
            }

            // Both GetLogBase64 and SaveLog therefore produce ciphertext of the buffered lines,
            // not readable text.
            return RsaHybridCipher.DefaultKeys.Encrypt(stringBuilder.ToString());
        }

        internal static string FormatTimestamped(string message)
        {
            // The time uses dots between hours, minutes and seconds, followed by milliseconds.
            return string.Format("{0:yyyy-MM-dd HH.mm.ss.fff}: PID({1}), {2}", DateTime.Now, processId, message);
        }

        /// <summary>
        /// The exception's full ToString, stack included, is logged and not rethrown.
        /// </summary>
        internal static void SafeInvoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
        }

        internal static void FlushNativeLog()
        {
            logger.FlushNative();
        }

        internal static void Log(string message)
        {
            logger.Write(message);
        }

        internal static void Log(string format, params object[] args)
        {
            logger.Write(format, args);
        }

        internal static void LogStackTrace(string prefix = null)
        {
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
            string text = stackTrace.ToString();
            if (prefix != null)
            {
                // The prefix is joined to the trace with no separator.
                text = prefix + text;
            }

            Log(text);
        }

        /// <summary>
        /// Lists the named pipes and keeps each one whose name contains the log pipe name followed
        /// by one separator and "&lt;pid&gt;.&lt;instance&gt;". For example, a suffix of "1234.abc"
        /// gives PID 1234 and name "abc"; the current process is left out.
        /// </summary>
        internal static ProcessInfo[] GetPipeProcesses()
        {
            int id = System.Diagnostics.Process.GetCurrentProcess().Id;
            List<ProcessInfo> list = new List<ProcessInfo>();
            string text = IpcNaming.LogPipeName();
            string[] array = null;
            try
            {
                array = System.IO.Directory.GetFiles("\\\\.\\pipe\\");
                foreach (string text2 in array)
                {
                    int num = text2.IndexOf(text);
                    if (num > 0)
                    {
                        string text3 = text2.Substring(num + text.Length + 1);
                        string[] array3 = text3.Split('.');
                        // The suffix must split into exactly two parts, so an instance name that
                        // contains a dot is skipped.
                        if (array3.Length == 2 && int.TryParse(array3[0], out var result) && result != id)
                        {
                            list.Add(new ProcessInfo(result, array3[1]));
                        }
                    }
                }
            }
            catch
            {
                // If enumeration throws, entries found before the failure stay in the list, and
                // the current process is added only while the debug monitor is enabled.
                if (DebugMonitorLauncher.Enabled)
                {
                    list.Add(new ProcessInfo(id, IpcNaming.InstanceId));
                }
            }

            return list.ToArray();
        }

        internal class LogWriter
        {
            private enum DumpKind
            {
                Text
            }

            private class DumpRequestHandler : ObjectCache<DumpKind>
            {
                public DumpRequestHandler()
                    : base(IpcNaming.GetLogName())
                {
                }

                protected override void OnEntryUpdated(object entryObject, object requestObject)
                {
                    LoadableCache<DumpKind, object>.CacheEntry entry = (LoadableCache<DumpKind, object>.CacheEntry)entryObject;
                    ConvertibleBase<DumpKind>.ConvertibleDefault request = (ConvertibleBase<DumpKind>.ConvertibleDefault)requestObject;
                    // Only requests whose value is 0, which is DumpKind.Text, get a reply: the
                    // UTF-8 bytes of Runtime.GetLogs.
                    if (request.Record.TypedValue != 0)
                    {
                        return;
                    }

                    string logs = VELTELIX.Base.Runtime.GetLogs();
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(logs);
                    ConvertibleBase<DumpKind>.ConvertibleInstance response = new ConvertibleBase<DumpKind>.ConvertibleInstance(DumpKind.Text);
                    response.WriteBytes(bytes);
                    entry.Send(response);
                }
            }

            private class DumpFileSource : PipeCall<DumpKind>
            {
                public DumpFileSource(string name)
                    : base(name, DumpKind.Text)
                {
                }
            }

            private class StartupHook : CleanupRegistry.ICleanupAction
            {
                public CleanupRegistry.CleanupStage Stage => CleanupRegistry.CleanupStage.Late;

                public void Validate()
                {
                    // Each step is wrapped on its own, so a failure in one (for example an
                    // unwritable log path) does not stop the others.
                    SafeInvoker.InvokeSafely(() => processId = System.Diagnostics.Process.GetCurrentProcess().Id);
                    SafeInvoker.InvokeSafely(() =>
                    {
                        string path = AppSetting.Get(ConfigKey.LogFilePath);
                        if (path != null)
                        {
                            string directory = System.IO.Path.GetDirectoryName(path);
                            System.IO.Directory.CreateDirectory(directory);
                            string extension = System.IO.Path.GetExtension(path);
                            // This gives each process its own file: with PID 1234, "app.log"
                            // becomes "app.1234.log", and a path with no extension gets ".1234".
                            // The PID comes from the step above and is 0 if that step failed.
                            extension = string.Format(".{0}{1}", processId, extension);
                            path = System.IO.Path.ChangeExtension(path, extension);
                            // Appends to an existing file, and other processes may read it while
                            // it is open.
                            System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                            logWriter = new System.IO.StreamWriter(stream, System.Text.Encoding.UTF8);
                        }
                    });
                    SafeInvoker.InvokeSafely(() => dumpHandler = new DumpRequestHandler());
                }

                public void Run()
                {
                    DumpRequestHandler handler = null;
                    System.IO.StreamWriter streamWriter = null;
                    // The fields are cleared under the same lock WriteLogLine uses, so no write
                    // reaches the writer once it has been detached. Closing happens outside the
                    // lock.
                    lock (typeof(LogWriter))
                    {
                        handler = dumpHandler;
                        streamWriter = logWriter;
                        dumpHandler = null;
                        logWriter = null;
                        processId = 0;
                    }

                    handler?.Close();
                    streamWriter?.Close();
                }
            }

            private static DumpRequestHandler dumpHandler;

            private static System.IO.StreamWriter logWriter;

            /// <summary>
            /// Runs on first use of LogWriter, which is when the hook gets registered.
            /// </summary>
            static LogWriter()
            {
                CleanupRegistry.Register(new StartupHook());
            }

            internal static void WriteLogLine(string line)
            {
                // The unlocked check cheaply skips work when no file is open. It is repeated under
                // the lock because Run may clear the writer in between.
                if (logWriter != null)
                {
                    lock (typeof(LogWriter))
                    {
                        if (logWriter != null)
                        {
                            logWriter.WriteLine(line);
                            // Flushing after every line keeps the file current even if the process
                            // ends suddenly.
                            logWriter.Flush();
                        }
                    }
                }
            }

            internal static void FlushLog()
            {
                logWriter?.Flush();
            }

            internal static byte[] CompressDump(string name)
            {
                DumpFileSource source = new DumpFileSource(name);
                return BinaryDataReader.ReadRemaining(source.Execute());
            }
        }

        internal class ProcessInfo
        {
            private int processId;

            private string processName;

            private string displayText;

            /// <summary>
            /// The title stays "???" if loading it fails, and the display text, e.g. "Title (PID:
            /// 1234 - abc)", is built once here.
            /// </summary>
            public ProcessInfo(int id, string name)
            {
                ProcessDetails details = new ProcessDetails();
                details.Id = id;
                processId = details.Id;
                processName = name;
                details.Title = "???";
                SafeInvoker.InvokeSafely(details.LoadTitle);
                displayText = string.Format("{0} (PID: {1} - {2})", details.Title, details.Id, name);
            }

            public int ProcessId => processId;

            public string ProcessName => processName;

            public override string ToString()
            {
                return displayText;
            }

            private sealed class ProcessDetails
            {
                public int Id;

                public string Title;

                internal void LoadTitle()
                {
                    // GetProcessById throws if no process has that id, which leaves the default
                    // title in place.
                    System.Diagnostics.Process processById = System.Diagnostics.Process.GetProcessById(Id);
                    Title = processById.MainWindowTitle;
                    // A process without a main window has an empty title, so its process name is
                    // used instead.
                    if (string.IsNullOrEmpty(Title))
                    {
                        Title = processById.ProcessName;
                    }
                }
            }
        }
    }
}
