using System;
using System.Runtime.InteropServices;

namespace Host.Internal
{
    /// <summary>SECURITY_ATTRIBUTES for the named pipes, events and file mappings the base classes create.</summary>
    internal class SecurityDescriptor
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct SecurityAttributes
        {
            public int Length;

            public IntPtr Descriptor;

            public bool InheritHandle;
        }

        /// <summary>Fills the structure size; the object gets the default security of the process.</summary>
        public static void InitializeAttributes(ref SecurityAttributes attributes)
        {
            attributes.Length = Marshal.SizeOf(typeof(SecurityAttributes));
            attributes.Descriptor = IntPtr.Zero;
            attributes.InheritHandle = false;
        }
    }
}
