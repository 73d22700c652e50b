/*
 * Builds the names of the pipes, events and file mappings used between processes, most of them
 * prefixed with "eo.ipc." by Qualify. The static constructor fixes a per-load instance id and the
 * Windows session id. Together with the assembly version, process id, bitness and the
 * private-server flag, these go into the names, so two processes agree on a name only when those
 * parts match. EnablePrivateServer changes only the names built after it runs, not ones already
 * handed out.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using VELTELIX.Base;

namespace Host.Internal
{
    internal class IpcNaming
    {
        private enum ObjectKind
        {
            Pipe,
            Event,
            FileMapping,
        }

        private static string instanceId;
        private static int tempCounter;
        /// <summary>
        /// sessionId stays 0 when ProcessIdToSessionId fails, and that 0 then appears in every
        /// version string.
        /// </summary>
        private static int sessionId;
        private static bool usePrivateServer;

        static IpcNaming()
        {
            instanceId = Guid.NewGuid().ToString("N");   // first: the trace below starts the log writer, whose pipe is named with it
            int session = 0;
            int processId = NativeMethods.GetCurrentProcessId();
            if (NativeMethods.ProcessIdToSessionId(processId, out session) == true)
            {
                DiagnosticHelper.Trace("nProcessIdToSessionId succeeded");
                sessionId = session;
            }
            else
            {
                DiagnosticHelper.Trace("ProcessIdToSessionId failed, pid = {0}, error = {1}", processId, Marshal.GetLastWin32Error());
            }
        }

        public static string InstanceId
        {
            get
            {
                return instanceId;
            }
        }

        private static string GetKindTag(ObjectKind kind)
        {
            switch (kind)
            {
                case ObjectKind.Pipe:
                    return "pipe";
                case ObjectKind.Event:
                    return "evt";
                case ObjectKind.FileMapping:
                    return "fm";
                default:
                    // Reachable only with a value outside the three enum members.
                    throw new Exception("Unknown object type");
            }
        }

        private static string Qualify(string name)
        {
            return string.Format("eo.ipc.{0}", name);
        }

        public static string GetVersionTag(bool withPrefix = true)
        {
            Version version = AssemblyInfo2.GetAssemblyVersion();
            // Rounds the revision up to an even number: 3 becomes 4, 4 stays 4, and an undefined
            // revision of -1 becomes 0.
            int revision = (version.Revision + 1) / 2 * 2;
            return string.Format
                (
                "{0}{1}.{2}.{3}.{4}",
                (withPrefix == true) ? "v" : string.Empty,
                version.Major,
                version.Minor,
                version.Build,
                revision
                );
        }

        public static void EnablePrivateServer()
        {
            DiagnosticHelper.Trace("UsePrivateServer");
            usePrivateServer = true;
        }

        public static string GetVersionString()
        {
            Version version = AssemblyInfo2.GetAssemblyVersion();
            int revision = (version.Revision + 1) / 2 * 2;
            string result = string.Format
                (
                "v{0}.{1}.{2}.{3}_{4}",
                version.Major,
                version.Minor,
                version.Build,
                revision,
                sessionId
                );
            result += (VELTELIX.Base.Runtime.IsX64) ? "_x64" : "_x86";
            if (usePrivateServer == true)
            {
                result = string.Format("{0}_{1}", result, NativeMethods.GetCurrentProcessId());
            }
            return result;
        }

        public static string ExtractVersion(string versionString)
        {
            versionString = versionString.Substring(1);
            int index = versionString.IndexOf("_");
            versionString = versionString.Substring(0, index);
            return versionString;
        }

        public static string PipePath(string pipeName)
        {
            return @"\\.\pipe\" + pipeName;
        }

        public static string ReadyEventName(int id)
        {
            return Qualify(string.Format("{0}.{1}.ready", GetKindTag(ObjectKind.Event), id));
        }

        public static string ImPipeName()
        {
            return Qualify(string.Format("im.{0}", GetKindTag(ObjectKind.Pipe)));
        }

        public static string GetImPipeName(string versionString = null)
        {
            if (versionString == null)
            {
                versionString = GetVersionString();
            }
            return string.Format("{0}.{1}", ImPipeName(), versionString);
        }

        public static string GetTempName(bool qualified = true)
        {
            // The counter, process id and instance id together keep each temp name distinct, and
            // the first call in a process uses counter 1. SharedSection takes these names for the
            // mappings it creates.
            int counter = Interlocked.Increment(ref tempCounter);
            string version = GetVersionTag(false);
            string name = string.Format
                (
                "temp.{0}.{1}.{2}.{3}",
                version,
                Process.GetCurrentProcess().Id,
                instanceId,
                counter
                );
            if (qualified == true)
            {
                name = Qualify(name);
            }
            return name;
        }

        public static string PdfName()
        {
            return Qualify(string.Format("pdf.{0}", GetVersionString()));
        }

        public static string LogPipeName()
        {
            return Qualify(string.Format("log.{0}", GetKindTag(ObjectKind.Pipe)));
        }

        /// <summary>
        /// Lets a caller form another process's log pipe name from that process's id and instance
        /// id.
        /// </summary>
        public static string BuildLogName(int processId, string id)
        {
            return string.Format("{0}.{1}.{2}", LogPipeName(), processId, id);
        }

        public static string GetLogName()
        {
            return BuildLogName(Process.GetCurrentProcess().Id, instanceId);
        }

        /// <summary>
        /// Yields eo.ipc.rdm.pipe.10.
        /// </summary>
        public static string DataChannelName()
        {
            return Qualify(string.Format("rdm.{0}.{1}", GetKindTag(ObjectKind.Pipe), 10));
        }
    }
}
