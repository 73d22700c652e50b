/*
 * Holds one crash record and moves it between three forms: a database row, a process-info message
 * from a crashed process, and a versioned binary package. Built from a message, it parses process,
 * exception and thread details. Collect then builds the attach-process and thread messages,
 * optionally writes them into the package and encrypts it, signals the event named in the message,
 * and may post a text report over HTTP on a background thread. A static auto-reset event works as
 * a single slot: WaitForSlot takes it, and Collect or the background submitter releases it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Threading;
using VELTELIX.Base;

namespace Host.Internal
{
    internal class CrashReport
    {
        /// <summary>
        /// Written first in every package. The byte-array constructor rejects higher versions, and
        /// ReadProcessInfo rejects versions below 4.
        /// </summary>
        const int FormatVersion = 5;
        public int CrashId;
        public DateTime CrashTime;
        public string FromIp;
        public string ProductVersion;
        public string SourceId;
        public IntPtr EventHandle;
        public ThreadRecord[] Threads;
        public StackRecord ExceptionStack;
        public ProcessKind ProcessType;

        public int ProcessId;
        public bool Is64Bit;
        public string ErrorMessage;
        public uint ExceptionCode;
        public Int64 ExceptionAddress;
        public Int64 ExceptionBpOrSp;
        public uint ExceptionThreadId;
        public byte[] MsgAttachProcess;
        public byte[] MsgThreads;
        public List<ThreadRecord> ThreadCollection = new List<ThreadRecord>();
        public System.Guid Guid;

        private MemoryStream packageStream;
        private BinaryWriter packageWriter;
        private  byte[] compressedPackage;
        /// <summary>
        /// Starts signalled, so the first WaitForSlot passes immediately.
        /// </summary>
        private static AutoResetEvent slotEvent = new AutoResetEvent(true);

        /// <summary>
        /// Loads a stored report from a data row. NULL columns become empty strings or default
        /// values, and the two message columns are stored as base64 text.
        /// </summary>
        public CrashReport(IDataReader reader)
        {
            this.CrashId = (int)Get<int>(reader, "crash_id");
            this.CrashTime = (DateTime)Get<DateTime>(reader, "crash_time");
            this.ErrorMessage = (string)Get<string>(reader, "error_message");
            this.ProductVersion = (string)Get<string>(reader, "product_version");
            this.SourceId = (string)Get<string>(reader, "source_id");
            this.FromIp = (string)Get<string>(reader, "from_ip");
            this.ProcessType = (ProcessKind)(int)Get<int>(reader, "process_type");
            // The column holds a signed int, and the cast keeps its bits, so a stored -1 becomes
            // 4294967295.
            this.ExceptionCode = (uint)(int)Get<int>(reader, "exception_code");
            this.ExceptionAddress = (long)Get<long>(reader, "exception_address");
            this.ExceptionBpOrSp = (long)Get<long>(reader, "exception_bp_or_sp");
            this.ExceptionThreadId = (uint)(int)Get<int>(reader, "exception_thread_id");
            this.MsgAttachProcess = Convert.FromBase64String((string)(string)Get<string>(reader, "msg_attach_process"));
            this.MsgThreads = Convert.FromBase64String((string)(string)Get<string>(reader, "msg_get_threads"));
            this.Is64Bit = (bool)Get<bool>(reader, "is_64_bit");
        }

        /// <summary>
        /// The final cast is an unbox, which needs the column's exact type, so a long column read
        /// with T as int throws InvalidCastException.
        /// </summary>
        private static T Get<T>(IDataReader reader, string columnName)
        {
            object tmp = reader[columnName];
            if (tmp == DBNull.Value)
            {
                if (typeof(T) == typeof(string))
                {
                    tmp = string.Empty;
                    return (T)tmp;
                }
                return default(T);
            }
            return (T)tmp;
        }

        /// <summary>
        /// When forCrashBin is set, the package begins with the version, then the byte count and
        /// the raw process-info bytes. Collect later appends the rest, and those bytes are taken
        /// before the reader parses them.
        /// </summary>
        public CrashReport(CrashInfoSource serverInfoA, bool forCrashBin)
        {
            if (forCrashBin)
            {
                packageStream = new MemoryStream();
                packageWriter = new BinaryWriter(packageStream);
                packageWriter.Write(FormatVersion);
                byte[] serverInfoBA;
                serverInfoBA = serverInfoA.ReadRemainingBytes();
                packageWriter.Write(serverInfoBA.Length);
                packageWriter.Write(serverInfoBA);
            }

            ReadProcessInfo(serverInfoA.GetReader(), FormatVersion);
        }

        /// <summary>
        /// Reads the layout that Collect writes: version, then length-prefixed process info,
        /// attach-process message and thread message, then a product version string when the
        /// version is above 2.
        /// </summary>
        public CrashReport(byte[] packageA)
        {
            MemoryStream ms = new MemoryStream(packageA);
            BinaryReader reader = new BinaryReader(ms);
            int version = reader.ReadInt32();
            if (version > FormatVersion)
            {
                throw new Exception("Invalid version");
            }
            int processInfoMsgSize = reader.ReadInt32();
            packageA = reader.ReadBytes(processInfoMsgSize);
            BinaryDataReader processInfoMsgB = new BinaryDataReader(packageA);
            ReadProcessInfo(processInfoMsgB, version);
            processInfoMsgSize = reader.ReadInt32();
            MsgAttachProcess = reader.ReadBytes(processInfoMsgSize);

            processInfoMsgSize = reader.ReadInt32();
            MsgThreads = reader.ReadBytes(processInfoMsgSize);

            if (version > 2)
            {
                ProductVersion = reader.ReadString();
            }
        }

        /// <summary>
        /// The read order here must match the sender's write order exactly. The exception block is
        /// present only when its flag is true, and the stack only from version 5 onward.
        /// </summary>
        private void ReadProcessInfo(BinaryDataReader inMsg, int version)
        {
            if (version < 4)
            {
                throw new NotSupportedException();
            }

            ErrorMessage = inMsg.ReadPackedString();
            string exeLocation = inMsg.ReadPackedString();
            // The second packed string is used as the name of an existing event to open. Collect
            // sets and closes that event.
            EventHandle = NativeMethods.OpenEvent(0x100002u, false, exeLocation);
            ProcessType = (ProcessKind)inMsg.ReadInt();
            Is64Bit = inMsg.ReadBool();
            ProcessId = inMsg.ReadInt();
            ExceptionThreadId = (uint)inMsg.ReadInt();
            if (inMsg.ReadBool())
            {
                ExceptionBpOrSp = inMsg.ReadLong();
                ExceptionCode = (uint)inMsg.ReadInt();
                ExceptionAddress = inMsg.ReadLong();


                if (version >= 5)
                {
                    ModuleCatalog loader = new ModuleCatalog(Is64Bit);
                    int stackSize = inMsg.ReadInt();
                    byte[] stackData = inMsg.ReadBytes(stackSize);
                    ExceptionStack = StackRecord.Parse(loader, stackData);
                }
            }

            List<ThreadRecord> threads = new List<ThreadRecord>();
            // The thread list ends with a false flag, and each true flag is followed by one thread
            // record.
            while (inMsg.ReadBool())
            {
                ThreadRecord info = new ThreadRecord(inMsg);
                threads.Add(info);
            }
            Threads = threads.ToArray();
        }

        /// <summary>
        /// Returns false only when no thread message can be built. The event is set and closed on
        /// every path, and the slot is released here unless a background submission was started,
        /// which releases it itself.
        /// </summary>
        public bool Collect()
        {
            bool sendCrashInfoLater = true;

            if (Runtime.EnableCrashReport || packageWriter != null)
            {
                CrashDataBuilder builder = new CrashDataBuilder();
                byte[] stackData = builder.BuildAttachProcessMessage(ProcessId, Is64Bit, Threads).Serialize();
                MsgAttachProcess = stackData;
                ConnectionServer<ReportKey, ClientSession>.OutboundMessage threadsMessage = builder.BuildThreadsMessage((int)ExceptionThreadId, ExceptionStack);
                if (threadsMessage == null)
                {
                    NativeMethods.SetEvent(EventHandle);
                    NativeMethods.CloseHandle(EventHandle);
                    ReleaseSlot();
                    return false;
                }

                MsgThreads = threadsMessage.Serialize();
                if (packageWriter != null)
                {
                    packageWriter.Write(MsgAttachProcess.Length);
                    packageWriter.Write(MsgAttachProcess);
                    packageWriter.Write(MsgThreads.Length);
                    packageWriter.Write(MsgThreads);
                    string appVer = IpcNaming.GetVersionTag(false);
                    packageWriter.Write(appVer);
                    packageWriter.Flush();
                    // The result is encrypted, not compressed. CompressedPayload holds an Int32 -1
                    // followed by the encrypted package.
                    byte[] compressed = packageStream.ToArray();
                    compressed = RsaHybridCipher.DefaultKeys.Encrypt(compressed);
                    MemoryStream compressedMs = new MemoryStream();
                    BinaryWriter binaryWriter = new BinaryWriter(compressedMs);
                    binaryWriter.Write(-1);
                    binaryWriter.Write(compressed);
                    binaryWriter.Flush();
                    compressedPackage = compressedMs.ToArray();
                }

                // A new Guid is created for each collection and appears in both the log line and
                // the report, so the two can be matched.
                Guid = System.Guid.NewGuid();
                DiagnosticHelper.Log(string.Format("Crash data collected: {0:D}", Guid));

                if (Runtime.EnableCrashReport)
                {
                    Thread t = new Thread(new ParameterizedThreadStart(SubmitInBackground));
                    t.Start();
                    sendCrashInfoLater = false;
                }
            }

            NativeMethods.SetEvent(EventHandle);
            NativeMethods.CloseHandle(EventHandle);

            if (sendCrashInfoLater)
            {
                ReleaseSlot();
            }
            return true;
        }

        public byte[] CompressedPayload
        {
            get
            {
                return compressedPackage;
            }
        }

        /// <summary>
        /// The slot is released whether the submission succeeds or throws, so a failed post never
        /// blocks later WaitForSlot callers.
        /// </summary>
        void SubmitInBackground(object state)
        {
            try
            {
                Submit();
            }
            catch (Exception ex)
            {
                DiagnosticHelper.Log("Failed to send crash info. Exception:" + ex.ToString());
            }

            ReleaseSlot();
        }

        /// <summary>
        /// Produces an object literal with unquoted keys and single-quoted values, not strict JSON.
        /// The source id comes from Runtime.ApplicationID, then the main module file name, then the
        /// app domain name. Numbers are lower-case hex, so an ExceptionCode of 255 is written as
        /// 'ff'.
        /// </summary>
        string BuildReport()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("{");

            string sid = Runtime.ApplicationID;
            if (string.IsNullOrEmpty(sid))
            {
                try
                {
                    sid = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                    sid = Path.GetFileName(sid);
                }
                catch
                {
                }

                if (string.IsNullOrEmpty(sid))
                {
                    sid = AppDomain.CurrentDomain.FriendlyName;
                }
            }


            builder.AppendFormat("ProductVersion:{0},\n", JsonString.Quote(IpcNaming.GetVersionTag(false)));
            builder.AppendFormat("SourceId:{0},\n", JsonString.Quote(sid));
            builder.AppendFormat("ErrorMessage:{0},\n", JsonString.Quote(ErrorMessage));
            builder.AppendFormat("ProcessType:'{0:x}',\n", ProcessType);
            builder.AppendFormat("Is64Bit:'{0}',\n", this.Is64Bit ? "1" : "0");
            builder.AppendFormat("ExceptionCode:'{0:x}',\n", ExceptionCode);
            builder.AppendFormat("ExceptionAddress:'{0:x}',\n", ExceptionAddress);
            builder.AppendFormat("ExceptionBPOrSP:'{0:x}',\n", ExceptionBpOrSp);
            builder.AppendFormat("ExceptionThreadId:'{0:x}',\n", ExceptionThreadId);
            builder.AppendFormat("MsgAttachProcess:{0},\n", Encode(MsgAttachProcess));
            builder.AppendFormat("MsgThreads:{0},\n", Encode(MsgThreads));
            builder.AppendFormat("Guid:'{0:D}'\r\n", Guid);

            builder.AppendLine("}");
            return builder.ToString();
        }

        void Submit()
        {
            string crashReportResult;
            // A returned id of 0 counts as failure, and the service's result text is logged.
            int reportID = HttpPoster.Post("http://crash-reports.example/Crash/Report", BuildReport(), out crashReportResult);
            if (reportID == 0)
            {
                DiagnosticHelper.Log(string.Format("Failed to submit crash report for process {0}, result={1}", ProcessId, crashReportResult));
                return;
            }

            DiagnosticHelper.Log("Crash info submitted. Crash id = " + reportID.ToString());
        }

        static internal string Encode(string data)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
            return Encode(bytes);
        }

        /// <summary>
        /// Null input gives null. Otherwise the bytes are encrypted, base64-encoded and quoted for
        /// the report.
        /// </summary>
        static internal string Encode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            data = RsaHybridCipher.DefaultKeys.Encrypt(data);
            string str = Convert.ToBase64String(data);
            return JsonString.Quote(str);
        }

        public void LogReport()
        {
            DiagnosticHelper.Log(BuildReport());
        }

        /// <summary>
        /// Blocks until the previous report releases the slot. The auto-reset event lets exactly
        /// one waiter through per ReleaseSlot.
        /// </summary>
        public static void WaitForSlot()
        {
            slotEvent.WaitOne();
        }

        public static void ReleaseSlot()
        {
            slotEvent.Set();
        }
    }
}
