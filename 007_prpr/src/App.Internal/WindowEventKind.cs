/*
 * Names window events by fixed, gapped codes and declares a hook callback with a ref bContinue
 * flag.
 */
using System;
using VELTELIX.Base;
using System.Runtime.InteropServices;
using VELTELIX.WebBrowser;

namespace App.Internal
{
    internal enum WindowEventKind
    {
        Destroyed = 2,
        Created = 3,
        Activated = 4,
        Resized = 12
    }

    internal delegate int HookCallback([In] int nCode, [In] IntPtr wParam, [In] IntPtr lParam, ref bool bContinue);
}
