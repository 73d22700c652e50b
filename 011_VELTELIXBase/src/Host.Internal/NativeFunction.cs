/*
 * Wraps one exported native function as a delegate of type TDelegate, resolved once in the
 * constructor; callers check IsLoaded or call Get, which throws when the export was not found.
 */
using System;

namespace Host.Internal
{
    internal class NativeFunction<TDelegate> where TDelegate : class
    {
        TDelegate function;
        string name;

        public NativeFunction(string dll, string name) :
            this(NativeMethods.LoadLibrary(dll), name)
        { }

        public NativeFunction(IntPtr hModule, string name)
        {
            this.name = name;
            // A zero address leaves function null rather than throwing, so a missing export only
            // surfaces at Get.
            IntPtr v = NativeMethods.GetProcAddress(new System.Runtime.InteropServices.HandleRef(this, hModule), name);
            if (v != IntPtr.Zero)
            {
                object m =
                    System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(
                        v, typeof(TDelegate));
                function = (TDelegate)m;
            }
        }

        public bool IsLoaded { get { return function != null; } }

        public TDelegate Get()
        {
            if (function == null)
            {
                string txt = string.Format("API {0} is missing.", name);
                throw new Exception(txt);
            }
            return function;
        }
    }
}
