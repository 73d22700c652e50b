using System;
using VELTELIX.Base;
using VELTELIX.WebBrowser;
using App.Internal;

namespace VELTELIX.WebBrowser {
    /// <summary>
    /// Defines results of the print operation.
    /// </summary>
    public enum PrintResult {
        OK, 
        Canceled, 
        Failed
    }

    /// <summary>
    /// Defines resource types.
    /// </summary>
    public enum ResourceType {
        Unknown =  - 1, 
        MainFrame =  0, 
        SubFrame, 
        StyleSheet, 
        Script, 
        Image, 
        Font, 
        SubResource, 
        Object, 
        Media, 
        Favicon =  12, 
        XMLHttpRequest
    }

    /// <summary>
    /// Defines the reason why the web view is closed.
    /// </summary>
    public enum WebViewCloseReason {
        Normal, 
        RenderCrash, 
        EngineCrash, 
        EngineShutdown, 
        WebViewCrash,
        /// <summary>The reason is not known (the view was closed by its owner).</summary>
        Unknown,
        /// <summary>The engine the view ran on was stopped.</summary>
        EngineStopped,
        /// <summary>The view is not closed.</summary>
        NotClosed = -1
    }
    public delegate object WebViewCallback(WebView webView, Object args);
}

namespace App.Internal {
    internal enum DownloadState {
        Pending = 0, 
        InProgress = 1, 
        Completed = 2, 
        Canceled = 3, 
        Failed = 4
    }
}
