/*
 * Contract for a host that owns a WebView, navigates it and raises StateChanged.
 */
using System;
using VELTELIX.WebBrowser;

namespace App.Internal
{
    internal interface IWebViewHost
    {
        bool IsLoaded { get;  }

        event EventHandler StateChanged;

        WebView View { get; set; }

        void Navigate(string url);
    }
}
