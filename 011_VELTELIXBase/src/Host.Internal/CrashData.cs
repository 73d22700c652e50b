using System;

namespace Host.Internal
{
    /// <summary>The kind of a process that reports a crash (sent as a number).</summary>
    internal enum ProcessKind
    {
    }

    /// <summary>The messages of a crash report: the crashed process with its modules, and its threads.</summary>
    internal enum ReportKey
    {
        AttachProcess,
        Threads,
    }

    /// <summary>The state of a <see cref="ConnectionServer{TMessageType, TSession}.StreamConnection"/>.</summary>
    internal enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
    }

    /// <summary>A client connected to a crash-report <see cref="ConnectionServer{TMessageType, TSession}"/>.</summary>
    internal class ClientSession : ConnectionServer<ReportKey, ClientSession>.ServerSession
    {
        public ClientSession()
            : base(60 * 1000)
        {
        }

        /// <summary>No packet: a session that waits too long ends as a stopped one does.</summary>
        protected override ConnectionServer<ReportKey, ClientSession>.FramedPacket CreateTimeoutPacket()
        {
            return null;
        }
    }

    /// <summary>Writes the stack of a thread as the names of its frames.</summary>
    internal class StackFrameNames
    {
        public static void Write(ConnectionServer<ReportKey, ClientSession>.OutboundMessage message, int threadId, string[] frames)
        {
            message.WriteInt(threadId);
            message.WriteInt(frames == null ? 0 : frames.Length);
            foreach (string frame in frames ?? new string[0])
            {
                message.WriteString(frame, true);
            }
        }
    }

    /// <summary>Builds the messages of a crash report (<see cref="CrashReport.Collect"/>).</summary>
    internal class CrashDataBuilder
    {
        private int processId;
        private bool is64Bit;

        /// <summary>The crashed process and its modules (read back by <see cref="ThreadRecord(BinaryDataReader)"/>).</summary>
        public ConnectionServer<ReportKey, ClientSession>.OutboundMessage BuildAttachProcessMessage(int processId, bool is64Bit, ThreadRecord[] modules)
        {
            this.processId = processId;
            this.is64Bit = is64Bit;
            ConnectionServer<ReportKey, ClientSession>.OutboundMessage message = new ConnectionServer<ReportKey, ClientSession>.OutboundMessage(ReportKey.AttachProcess);
            message.WriteInt(processId);
            message.WriteBool(is64Bit);
            message.WriteInt(modules.Length);
            foreach (ThreadRecord module in modules)
            {
                message.WriteString(module.Name, true);
                message.WriteLong(module.BaseAddress);
                message.WriteInt(module.Size);
            }
            return message;
        }

        /// <summary>
        /// The thread that crashed with the frames of its stack, then the stacks of all threads of the process
        /// (<see cref="DebugMonitorLauncher.RunHelper"/>); null when they can not be had.
        /// </summary>
        public ConnectionServer<ReportKey, ClientSession>.OutboundMessage BuildThreadsMessage(int threadId, StackRecord stack)
        {
            ConnectionServer<ReportKey, ClientSession>.OutboundMessage message = new ConnectionServer<ReportKey, ClientSession>.OutboundMessage(ReportKey.Threads);
            ulong[] frames = stack == null ? new ulong[0] : stack.Frames;
            message.WriteInt(threadId);
            message.WriteInt(frames.Length);
            foreach (ulong frame in frames)
            {
                message.WriteLong((long)frame);
            }
            try
            {
                DebugMonitorLauncher.RunHelper(processId, is64Bit, message);
            }
            catch (Exception error)
            {
                DiagnosticHelper.Log("Can not read the threads of process {0}: {1}", processId, error);
                return null;
            }
            return message;
        }
    }
}
