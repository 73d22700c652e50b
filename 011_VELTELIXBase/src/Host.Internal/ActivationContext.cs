/*
 * Activates a Windows activation context for the lifetime of an instance. The constructor takes a
 * manifest module name from Runtime.GetManifestModuleName, creates and activates a context from
 * it, and keeps the returned cookie. Disposal deactivates with that cookie and clears it.
 * Exceptions in either step are swallowed, so a failed activation leaves the cookie zero and
 * disposal does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Host.Internal {
    internal class ActivationContext : IDisposable {
        private IntPtr cookie;

        /// <summary>
        /// Passed by reference to CreateActCtx, so the fields must keep this order and Size must
        /// hold the marshalled length before the call.
        /// </summary>
        struct ActivationContextData {
            public int Size;

            public uint Flags;

            public string Source;

            public ushort ProcessorArchitecture;

            public ushort LangId;

            public string AssemblyDirectory;

            public IntPtr ResourceName;

            public string ApplicationName;
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateActCtx(ref ActivationContextData actCtx);

        [DllImport("kernel32.dll")]
        private static extern bool ActivateActCtx(IntPtr actCtx, out IntPtr cookie);

        [DllImport("kernel32.dll")]
        private static extern bool DeactivateActCtx(int flags, IntPtr cookie);

        public ActivationContext() {
            Switch(true);
        }

        /// <summary>
        /// This is an explicit implementation, so callers reach it only through IDisposable, for
        /// example with a using block.
        /// </summary>
        void IDisposable.Dispose() {
            Switch(false);
        }

        private void Switch(bool activate) {
            try {
                if (activate == true) {
                    ActivationContextData actctx = new ActivationContextData();
                    actctx.Size = Marshal.SizeOf(typeof(ActivationContextData));
                    var name = VELTELIX.Base.Runtime.GetManifestModuleName();
                    if ((string.IsNullOrEmpty(name) ? false : true) == true) {
                        // The first character picks the resource id and the rest is the source
                        // path. For example, "mhost.dll" gives resource 101 and source "host.dll";
                        // any other first character gives resource 1.
                        var i = name[0] == 'm' ? 101 : 1;
                        actctx.Source = name.Substring(1);
                        actctx.ResourceName = (IntPtr)i;
                        actctx.Flags = 8u;
                        var actHandle = ActivationContext.CreateActCtx(ref actctx);
                        // cookie is written only when CreateActCtx returns a non-zero handle, so
                        // it stays zero on failure.
                        if (actHandle != IntPtr.Zero) ActivationContext.ActivateActCtx(actHandle, out cookie);
                    }
                } else {
                    if (cookie != System.IntPtr.Zero) {
                        ActivationContext.DeactivateActCtx(0, cookie);
                        cookie = System.IntPtr.Zero;
                    }
                }
            } catch {
            }
        }
    }
}
