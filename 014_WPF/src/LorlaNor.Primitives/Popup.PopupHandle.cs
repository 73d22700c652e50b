
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;

namespace LorlaNor.Primitives
{
    /// <summary>
    /// Represents a pop-up window, which can host a child element whose contents will be accessible
    ///  to users even if they are located outside of the parent window.
    /// </summary>
    [ContentProperty("Child")]
    [DefaultProperty("Child")]
    [DefaultEvent("Opened")]
    [Localizability(LocalizationCategory.None)]
    public partial class Popup : FrameworkElement, IAddChild
    {
        private sealed class PopupHandle : SafeHandle
        {
            public PopupHandle() : base(IntPtr.Zero, true)
            {
            }

            public PopupHandle(nint existingHandle, bool ownsHandle) : base(existingHandle, ownsHandle)
            {
            }

            public HandleRef CreateHandleRef(object wrapper)
            {
                return new HandleRef(wrapper, handle);
            }

            protected override bool ReleaseHandle()
            {
                return DestroyWindowHandle(handle);
            }

            public override bool IsInvalid
            {
                get
                {
                    var zero = IntPtr.Zero;
                    return handle == zero;
                }
            }
        }
    }
}
