/*
 * Declares where an input message is routed, a filter interface that picks that target before
 * dispatch, and three cookie policies.
 */
using System;

namespace VELTELIX.WebBrowser
{
    public enum InputMsgTarget {
        None,
        WebView,
        Application
    }

    public interface IInputMsgFilter
    {
        InputMsgTarget PreDispatchMsg(int Msg, IntPtr wParam, IntPtr lParam);
    }
}

namespace App.Internal
{
    internal enum CookiePolicy
    {
        AcceptAll = 0,

        AcceptOriginOnly = 1,

        Block = 2,
    }
}
