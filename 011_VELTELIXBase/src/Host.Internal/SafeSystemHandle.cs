/*
 * Wraps a native handle closed through NativeMethods.CloseHandle when owned.
 */
using System;
using System.Runtime.ConstrainedExecution;
using Microsoft;
using Microsoft.Win32.SafeHandles;

namespace Host.Internal
{
    public sealed class SafeSystemHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeSystemHandle() : base(true)
        {
        }
        public SafeSystemHandle(System.IntPtr preexistingHandle, bool ownsHandle) : base(ownsHandle)
        {
            // SetHandle stores the raw value unchecked. If it is zero or minus one, IsInvalid
            // reports true and the handle is never released.
            base.SetHandle(preexistingHandle);
        }
        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(base.handle);
        }
    }
}
