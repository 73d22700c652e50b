namespace VELTELIX.WebBrowser
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    public delegate void BeforeRequestLoadHandler(object sender, BeforeRequestLoadEventArgs e);

    public delegate void ConsoleMessageHandler(object sender, ConsoleMessageEventArgs e);

    public delegate void CertificateErrorHandler(object sender, CertificateErrorEventArgs e);

    /// <summary>
    /// Raised before the view loads a request; the handler may change its headers, cookies or post data.
    /// </summary>
    public class BeforeRequestLoadEventArgs : EventArgs
    {
        internal BeforeRequestLoadEventArgs(Request request) { Request = request; }

        public Request Request { get; private set; }
    }

    /// <summary>
    /// Raised when a navigation ends with a network error.
    /// </summary>
    public class LoadFailedEventArgs : EventArgs
    {
        internal LoadFailedEventArgs(NavigationTask task, string url, ErrorCode errorCode, string errorMessage)
        {
            Task = task;
            Url = url;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public NavigationTask Task { get; private set; }

        public string Url { get; private set; }

        public ErrorCode ErrorCode { get; private set; }

        public string ErrorMessage { get; private set; }
    }

    /// <summary>
    /// Raised when a navigation has finished loading.
    /// </summary>
    public class LoadCompletedEventArgs : EventArgs
    {
        internal LoadCompletedEventArgs(NavigationTask task, string url) { Task = task; Url = url; }

        public NavigationTask Task { get; private set; }

        public string Url { get; private set; }
    }

    /// <summary>
    /// Raised when the view is closed.
    /// </summary>
    public class WebViewClosedEventArgs : EventArgs
    {
        internal WebViewClosedEventArgs(WebViewCloseReason reason) { Reason = reason; }

        public WebViewCloseReason Reason { get; private set; }
    }

    /// <summary>
    /// Raised when the page calls eoapi.extInvoke(name, args).
    /// </summary>
    public class JSExtInvokeArgs : EventArgs
    {
        internal JSExtInvokeArgs(string functionName, object[] arguments) { FunctionName = functionName; Arguments = arguments; }

        public string FunctionName { get; private set; }

        public object[] Arguments { get; private set; }
    }

    /// <summary>
    /// Raised for a message the page writes to the console.
    /// </summary>
    public class ConsoleMessageEventArgs : EventArgs
    {
        internal ConsoleMessageEventArgs(string source, int lineNumber, int severity, string message)
        {
            Source = source;
            LineNumber = lineNumber;
            Severity = severity;
            Message = message;
        }

        public string Source { get; private set; }

        public int LineNumber { get; private set; }

        public int Severity { get; private set; }

        public string Message { get; private set; }
    }

    /// <summary>
    /// Raised when the server's certificate fails verification; Continue() accepts it.
    /// </summary>
    public class CertificateErrorEventArgs : EventArgs
    {
        internal CertificateErrorEventArgs(string url, ErrorCode errorCode, X509Certificate2 certificate)
        {
            Url = url;
            ErrorCode = errorCode;
            Certificate = certificate;
        }

        public string Url { get; private set; }

        public ErrorCode ErrorCode { get; private set; }

        public X509Certificate2 Certificate { get; private set; }

        internal bool Continued { get; private set; }

        public void Continue() { Continued = true; }
    }

    /// <summary>
    /// Raised when the server asks for a user name and password.
    /// </summary>
    public class NeedCredentialsEventArgs : EventArgs
    {
        internal NeedCredentialsEventArgs(string url, string realm) { Url = url; Realm = realm; }

        public string Url { get; private set; }

        public string Realm { get; private set; }

        internal string UserName { get; private set; }

        internal string Password { get; private set; }

        public void Continue(string userName, string password) { UserName = userName; Password = password; }
    }

    /// <summary>
    /// Raised when the server asks for a client certificate.
    /// </summary>
    public class NeedClientCertificateEventArgs : EventArgs
    {
        internal NeedClientCertificateEventArgs(string url) { Url = url; }

        public string Url { get; private set; }

        internal string CertificateFile { get; private set; }

        internal string Password { get; private set; }

        internal bool Answered { get; private set; }

        public void Continue(string certificateFile, string password) { CertificateFile = certificateFile; Password = password; Answered = true; }

        public void ContinueWithoutCertificate() { CertificateFile = null; Password = null; Answered = true; }
    }

    /// <summary>
    /// Raised when the page opens a URL the view does not handle itself (mailto: and the like).
    /// </summary>
    public class LaunchUrlEventArgs : EventArgs
    {
        internal LaunchUrlEventArgs(string url) { Url = url; }

        public string Url { get; private set; }
    }

    /// <summary>
    /// Raised when the page asks for a file dialog.
    /// </summary>
    public class FileDialogEventArgs : EventArgs
    {
        internal FileDialogEventArgs(FileDialogMode mode) { Mode = mode; }

        public FileDialogMode Mode { get; private set; }

        internal string[] FileNames { get; private set; }

        /// <summary>
        /// Answers the dialog with the chosen files instead of showing it.
        /// </summary>
        public void Continue(string[] fileNames) { FileNames = fileNames; }
    }

    // The events below belong to the windowed browser (frames, dialogs, downloads, new windows); the stand-in
    // engine does not raise them.
    public class FrameEventArgs : EventArgs { }

    public class FullscreenModeChangedArgs : EventArgs { }

    public class GiveFocusEventArgs : EventArgs { }

    public class JSDialogEventArgs : EventArgs { }

    public class NewWindowEventArgs : EventArgs { }

    public class RenderUnresponsiveEventArgs : EventArgs { }

    public class RequestEventArgs : EventArgs { }

    public class RequestPermissionEventArgs : EventArgs { }

    public class ResponseEventArgs : EventArgs { }

    public class ScriptTaskDoneEventArgs : EventArgs { }

    public class ShouldForceDownloadEventArgs : EventArgs { }

    public class WebViewClosingEventArgs : EventArgs { }
}
