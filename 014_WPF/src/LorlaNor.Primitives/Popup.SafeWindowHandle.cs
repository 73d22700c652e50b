/*
 * Wraps a native window handle in a SafeHandle nested in Popup, so the runtime frees it by passing
 * it to Popup.V.
 */
using System;
using System.Windows;
using LorlaNor.Internal.Core;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace LorlaNor.Primitives
{
    [DefaultProperty("Child")]
    [DefaultEvent("Opened")]
    [ContentProperty("Child")]
    [Localizability(LocalizationCategory.None)]
    public partial class Popup : FrameworkElement, IAddChild, Ih
    {
        private sealed class SafeWindowHandle : SafeHandle
        {
            /// <summary>
            /// Starts with a zero handle, which counts as invalid, and owns whatever handle is
            /// later stored.
            /// </summary>
            public SafeWindowHandle()
                : base(IntPtr.Zero, true)
            { }
            public SafeWindowHandle(IntPtr existingHandle, bool ownsHandle)
                : base(existingHandle, ownsHandle)
            { }
            /// <summary>
            /// The HandleRef keeps the given wrapper reachable while the raw handle is used in a
            /// native call.
            /// </summary>
            public HandleRef CreateHandleRef(object wrapper)
            {
                return new HandleRef(wrapper, this.handle);
            }

            protected override bool ReleaseHandle()
            {
                return Popup.V(handle);
            }

            public override bool IsInvalid
            {
                // A zero handle means there is nothing to free, so the runtime skips ReleaseHandle
                // for it.
                get { return this.handle == IntPtr.Zero; }
            }
        }
    }
}
