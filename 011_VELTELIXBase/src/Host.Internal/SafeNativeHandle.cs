/*
 * Wraps a native handle that is closed through NativeMethods.CloseHandle when owned, with zero and
 * minus one treated as invalid.
 */
using System;
using System.Runtime.ConstrainedExecution;
using Microsoft;
using Microsoft.Win32.SafeHandles;

namespace Host.Internal
{
    public sealed class SafeNativeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeNativeHandle() : base(true)
        {
        }
        /// <summary>
        /// Marks construction as unable to corrupt state, though it may fail.
        /// </summary>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public SafeNativeHandle(System.IntPtr preexistingHandle, bool ownsHandle) : base(ownsHandle)
        {
            base.SetHandle(preexistingHandle);
        }
        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(base.handle);
        }
    }
}
