/*
 * Wraps a native handle that is released through NativeMethods.FreeHandle when owned. Zero and
 * minus one count as invalid, and the private constructor serves interop marshalling.
 */
using System;
using System.Runtime.ConstrainedExecution;
using Microsoft;
using Microsoft.Win32.SafeHandles;

namespace Host.Internal
{
    public sealed class SafeDisposableHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeDisposableHandle() : base(true)
        {
        }
        public SafeDisposableHandle(System.IntPtr preexistingHandle, bool ownsHandle) : base(ownsHandle)
        {
            base.SetHandle(preexistingHandle);
        }
        protected override bool ReleaseHandle()
        {
            return NativeMethods.FreeHandle(base.handle);
        }
    }
}
