/*
 * Declares one delegate per web view event, each in the standard .NET shape of a sender object
 * plus a dedicated event-args type, so subscribers receive both the raising object and its event
 * data.
 */
namespace VELTELIX.WebBrowser
{
    public delegate void FileDialogHandler(object sender, FileDialogEventArgs e);

    public delegate void FrameEventHandler(object sender, FrameEventArgs e);

    /// <summary>
    /// The args type is spelled FullscreenModeChangedArgs, with a lowercase s and no Event, unlike
    /// the handler name.
    /// </summary>
    public delegate void FullScreenModeChangedHandler(object sender, FullscreenModeChangedArgs e);

    /// <summary>
    /// Pairs with NeedClientCertificateEventArgs; the handler and args names differ, so search by
    /// the args type when tracing subscribers.
    /// </summary>
    public delegate void GetClientCertificateHandler(object sender, NeedClientCertificateEventArgs e);

    public delegate void GiveFocusHandler(object sender, GiveFocusEventArgs e);

    public delegate void JSDialogEventHandler(object sender, JSDialogEventArgs e);

    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);

    public delegate void LaunchUrlHandler(object sender, LaunchUrlEventArgs e);

    public delegate void LoadCompletedEventHandler(object sender, LoadCompletedEventArgs e);

    public delegate void LoadFailedEventHandler(object sender, LoadFailedEventArgs e);

    public delegate void NeedCredentialsHandler(object sender, NeedCredentialsEventArgs e);

    public delegate void NewWindowHandler(object sender, NewWindowEventArgs e);

    public delegate void RenderUnresponsiveEventHandler(object sender, RenderUnresponsiveEventArgs e);

    public delegate void RequestEventHandler(object sender, RequestEventArgs e);

    public delegate void RequestPermissionEventHandler(object sender, RequestPermissionEventArgs e);

    public delegate void ResponseEventHandler(object sender, ResponseEventArgs e);

    public delegate void ScriptTaskDoneHandler(object sender, ScriptTaskDoneEventArgs e);

    public delegate void ShouldForceDownloadHandler(object sender, ShouldForceDownloadEventArgs e);

    /// <summary>
    /// Closed and Closing are separate delegate types with separate args, WebViewClosedEventArgs
    /// and WebViewClosingEventArgs.
    /// </summary>
    public delegate void WebViewClosedEventHandler(object sender, WebViewClosedEventArgs e);

    public delegate void WebViewClosingEventHandler(object sender, WebViewClosingEventArgs e);
}
