namespace LorlaNor.Primitives {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Runtime.InteropServices;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.Win32;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using LorlaNor.Internal;
    using LorlaNor.Internal.R;
    

    /// <summary>
    /// Popup is used to create pop-up windows, display information in a small pop-up window over the top of other content.
    /// </summary>
    [DefaultEvent("Opened")]
    [Localizability(LocalizationCategory.None)]
    [ContentProperty("Child")]
    [DefaultProperty("Child")]
    public partial class Popup: FrameworkElement, IAddChild, LorlaNor.Internal.R.WY {

        /// <summary>
        /// SafeHandle on Win32 HWND.
        /// </summary>
        private sealed class SafeWindowHandle : SafeHandle {
            /// <summary>
            /// Create the instance.
            /// </summary>
            public SafeWindowHandle(): base(IntPtr.Zero, true) { }
            /// <summary>
            /// Create the instance.
            /// </summary>
            /// <param name="existingHandle">Handle.</param>
            /// <param name="ownsHandle">OwnsHandle.</param>
            public SafeWindowHandle(IntPtr existingHandle, bool ownsHandle): base(existingHandle, ownsHandle) {
            }
            /// <summary>
            /// Gets the HandleRef holding this instance.
            /// </summary>
            /// <param name="wrapper">Object holding this instance.</param>
            /// <returns>HandleRef.</returns>
            public System.Runtime.InteropServices.HandleRef ToHandleRef(object wrapper) {
                return new System.Runtime.InteropServices.HandleRef(wrapper, handle);
            }
            /// <summary>
            /// SafeHandle release event handler.
            /// </summary>
            /// <returns>Success or not.</returns>
            protected override bool ReleaseHandle() {
                return Popup.w(handle);
            }

            /// <summary>
            /// Whether the handle is invalid.
            /// </summary>
            public override bool IsInvalid {
                get {
                    return handle == IntPtr.Zero;
                }
            }

            [System.Security.SecuritySafeCritical]
            static SafeWindowHandle() {
                WeekDaysCollection.f();
            }
        }
    }
}
