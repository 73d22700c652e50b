/*
 * Loads a helper assembly from the first resource of a given assembly and calls its public static
 * GetThreads method by reflection, writing the thread stack dumps of a process into an outgoing
 * message.
 */
using System.Reflection;

namespace Host.Internal
{
    class ThreadInfoProvider
    {
        private Assembly helperAssembly;
        private MethodInfo getThreadsMethod;

        public ThreadInfoProvider(Assembly source)
        {
            ResourceBundle resources = new ResourceBundle(source, "DebugMonitorHelper.Loading.gif");
            byte[] data = resources[0];
            helperAssembly = Assembly.Load(data);

            var typeAPI = helperAssembly.GetType("VELTELIX.API");
            getThreadsMethod = typeAPI.GetMethod("GetThreads", BindingFlags.Static | BindingFlags.Public);
        }
        /// <summary>
        /// GetThreads fills the second and third argument slots with thread ids and per-thread
        /// frame names. A failed call or null ids writes a count of 0; otherwise the count is
        /// followed by one entry per thread.
        /// </summary>
        public void WriteThreads(int processId, ConnectionServer<ReportKey, ClientSession>.OutboundMessage message)
        {
            object[] paras = new object[] { processId , null, null};
            try
            {
                getThreadsMethod.Invoke(null, paras);
            }
            catch
            {
                message.WriteInt(0);
                return;
            }

            int[] tids = (int[])paras[1];
            string[][] tdumps = (string[][])paras[2];
            if (tids == null)
            {
                message.WriteInt(0);
                return;
            }
            message.WriteInt(tids.Length);
            for (int i = 0; i < tids.Length; i++)
            {
                StackFrameNames.Write(message, tids[i], tdumps[i]);
            }
        }

    }
}
