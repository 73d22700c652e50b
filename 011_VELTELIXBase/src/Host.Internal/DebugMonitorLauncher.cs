/*
 * Starts a monitor session and gathers thread data for a target process into an outbound message.
 * Initialize requires runtime version 4 or later, finds the helper executable and its config file
 * in the base directory, and loads that assembly for reflection only to build a
 * ThreadInfoProvider. RunHelper chooses between that provider and running the helper executable,
 * based on the current process's bitness and the easy flag; the helper returns its result through
 * a shared memory section. Initialize, which Start calls, must run before RunHelper because it
 * sets the static helper path and provider.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using VELTELIX.Base;

namespace Host.Internal
{
    internal class DebugMonitorLauncher
    {
        static string helperPath;
        static ThreadInfoProvider threadInfoProvider;
        static BufferRegistry.SharedSection sharedSection;
        static bool enabled;

        public static bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        /// <summary>
        /// In a 32-bit process, easy writes a single 0 and the non-easy path uses the provider. In
        /// a 64-bit process it is the other way around: easy uses the provider and non-easy runs
        /// the helper executable.
        /// </summary>
        internal static void RunHelper(int pid, bool easy, ConnectionServer<ReportKey, ClientSession>.OutboundMessage message)
        {
            if (IntPtr.Size == 4)
            {
                // Our current process is 32bit
                if (!easy)
                {
                    threadInfoProvider.WriteThreads(pid, message);
                }
                else
                {
                    message.WriteInt(0);
                }
            }
            else
            {
                // Our current process is 64bit
                if (easy)
                {
                    threadInfoProvider.WriteThreads(pid, message);
                }
                else
                {
                    // The 10 MB section is created on first use and reused for later calls.
                    sharedSection = sharedSection ?? new BufferRegistry.SharedSection(1024 * 1024 * 10, false);

                    // The helper gets the section name and the target pid as its two arguments.
                    string args = string.Format("{0} {1}", sharedSection.Name, pid);
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.FileName = helperPath;
                    startInfo.Arguments = args;
                    startInfo.CreateNoWindow = false;
                    startInfo.UseShellExecute = false;
                    startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(helperPath);
                    System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo);
                    // Waits up to 10 minutes (600000 ms). On timeout the helper is killed and a 0
                    // is written in place of thread data.
                    if (!proc.WaitForExit(10 * 60 * 1000))
                    {
                        proc.Kill();
                        message.WriteInt(0);
                        return;
                    }

                    // The first Int32 of the section is the total length. The copy takes len bytes
                    // from the start, then skips as many leading bytes as the message record
                    // already holds; with len 100 and a record size of 12, 88 bytes are appended.
                    int len = Marshal.ReadInt32(sharedSection.DataPointer);
                    byte[] data = new byte[len];
                    Marshal.Copy(sharedSection.DataPointer, data, 0, len);
                    int offset = message.Record.GetSize();
                    message.WriteBytes(data, offset, len - offset);
                }
            }
        }

        /// <summary>
        /// Fails early with an exception if the runtime is too old or the helper files are missing.
        /// When the current module has the monitor's own name, a hint about its config file is
        /// added.
        /// </summary>
        public static void Initialize()
        {
            if (Environment.Version.Major < 4)
            {
                string message = "This feature can only run on .NET 4.0 and higher.";
                System.Diagnostics.Process currentProc = System.Diagnostics.Process.GetCurrentProcess();
                string moduleName = System.IO.Path.GetFileName(currentProc.MainModule.FileName);
                if (string.Compare(moduleName, "DebugMonitor.exe", true) == 0)
                {
                    message += "Please check if DebugMonitor.exe.config file is missing.";
                }

                throw new Exception(message);
            }

            string directoryName = AppDomain.CurrentDomain.BaseDirectory;
            helperPath = System.IO.Path.Combine(directoryName, "DebugMonitorHelper.exe");
            if (!System.IO.File.Exists(helperPath) ||
                !System.IO.File.Exists(helperPath + ".config"))
            {
                throw new Exception("Can not find DebugMonitorHelper.exe or DebugMonitorHelper.exe.config.");
            }

            // A reflection-only load lets the assembly be inspected but not run in this process.
            Assembly helperAssembly = System.Reflection.Assembly.ReflectionOnlyLoadFrom(helperPath);
            threadInfoProvider = new ThreadInfoProvider(helperAssembly);

            return;
        }
        public static void Start(bool enabled, string parentPipeName, string appVer)
        {
            // A 32-bit process is rejected when Runtime.IsX64 reports true.
            if (IntPtr.Size == 4)
            {
                if (Runtime.IsX64)
                {
                    throw new NotSupportedException("This method must run in 64 bit mode.");
                }
            }

            DebugMonitorLauncher.enabled = enabled;
            DebugMonitorLauncher.Initialize();

            MonitorSession session = new MonitorSession(parentPipeName, appVer);
            session.Run();
        }

        class MonitorSession : MonitorBase, IDisposable
        {
            string appVersion;

            /// <summary>
            /// The version comes from the argument, then from the target app (exceptions ignored),
            /// then from IpcNaming. Registering for early cleanup makes Shutdown run at process
            /// cleanup, and Shutdown removes that registration.
            /// </summary>
            public MonitorSession(string pipeName, string appVer)
                : base(pipeName)
            {
                if (string.IsNullOrEmpty(appVer))
                {
                    try
                    {
                        appVer = MonitorBase.GetTargetAppVersion();
                    }
                    catch
                    {
                    }
                }
                if (string.IsNullOrEmpty(appVer))
                {
                    appVer = IpcNaming.GetVersionString();
                }

                this.appVersion = appVer;
                CleanupRegistry.CleanupActions.Register(this, CleanupRegistry.CleanupStage.Early);
            }

            public void Dispose()
            {
                Shutdown();
            }

            public override void Shutdown()
            {
                base.Shutdown();
                CleanupRegistry.CleanupActions.Unregister(this);
            }

            /// <summary>
            /// The resolved version string is used as the storage path whenever it is not null.
            /// </summary>
            protected override string GetStoragePath()
            {
                if (this.appVersion != null)
                {
                    return this.appVersion;
                }
                return base.GetStoragePath();
            }

            /// <summary>
            /// Prints the current state; SafeInvoker wraps the console write.
            /// </summary>
            public override void RunLoop()
            {
                SafeInvoker.InvokeSafely(delegate()
                {
                    Console.WriteLine("State:" + this.CurrentState.ToString());
                });
            }

            public override void LogMessage(string message)
            {
                SafeInvoker.InvokeSafely(delegate()
                {
                    Console.WriteLine(message);
                });
            }
        }
    }
}
