using System;
using System.Collections.Generic;
using Host.Internal;

namespace VELTELIX.Base
{
    /// <summary>
    /// Process-wide state of the runtime shared by the products: platform, shutdown state, error and log access.
    /// </summary>
    public static class Runtime
    {
        /// <exclude/>
        internal delegate void DumpCallback(IndentedWriter writer);

        private static List<DumpCallback> dumpCallbacks = new List<DumpCallback>();

        private static string nativeModule;

        /// <summary>Gets whether the process runs as a 64 bit process.</summary>
        public static bool IsX64
        {
            get
            {
                return IntPtr.Size == 8;
            }
        }

        /// <summary>Gets or sets whether crash reports are sent (to the server of the setting VendorServer).</summary>
        internal static bool EnableCrashReport { get; set; }

        /// <summary>Gets or sets the name crash reports and custom tests give for the application; null: its program file.</summary>
        internal static string ApplicationID { get; set; }

        /// <summary>Writes the worker process program to the given file: that program is not in the source.</summary>
        internal static void InitWorkerProcessExecutable(string fileName)
        {
            throw new NotSupportedException("The worker process program is not part of this build: " + fileName);
        }

        /// <summary>Gets whether the runtime has been shut down (the application domain is unloading).</summary>
        public static bool HasShutdown { get; internal set; }

        /// <summary>Reports an error: it is written to the log.</summary>
        /// <param name="source">The object the error occurred on, or null.</param>
        /// <param name="error">The error.</param>
        /// <param name="background">True when the error occurred on a background thread (nobody can catch it).</param>
        internal static void HandleError(object source, Exception error, bool background)
        {
            DiagnosticHelper.Log("{0} error{1}: {2}", background ? "Background" : "Runtime", source != null ? " in " + source.GetType().FullName : string.Empty, error);
        }

        /// <summary>Registers a callback that writes a part of the runtime state into a diagnostic dump.</summary>
        internal static void AddDumpCallback(DumpCallback callback)
        {
            lock (dumpCallbacks)
            {
                dumpCallbacks.Add(callback);
            }
        }

        /// <summary>The log lines collected in this process.</summary>
        internal static string GetLogs()
        {
            return DiagnosticHelper.GetLogText();
        }

        /// <summary>Records the native module of a product ("m" + file name): its manifest (resource 101) is activated around native UI calls.</summary>
        internal static void SetNativeModule(string moduleName, bool x64)
        {
            DiagnosticHelper.Log("Native module {0} ({1})", moduleName, x64 ? "x64" : "x86");
            nativeModule = moduleName;
        }

        /// <summary>The module whose manifest <see cref="ActivationContext"/> activates, or null.</summary>
        internal static string GetManifestModuleName()
        {
            if (string.IsNullOrEmpty(nativeModule))
            {
                return null;
            }
            return "m" + nativeModule;
        }
    }
}
