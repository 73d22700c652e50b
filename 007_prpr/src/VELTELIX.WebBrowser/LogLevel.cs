using App.Internal;

namespace VELTELIX.WebBrowser
{
    /// <summary>
    /// Defines the criteria for the navigation.
    /// </summary>
    public enum NavigationType
    {
        /// <summary>
        /// Denotes a navigation due to the user clicking a link.
        /// </summary>
        LinkClicked = 0,

        /// <summary>
        /// Denotes a navigation due to the user submitting a form.
        /// </summary>
        FormSubmitted,

        /// <summary>
        /// Denotes a navigation due to the user navigating forward or backward in the history.
        /// </summary>
        BackOrForward,

        /// <summary>
        /// Denotes a navigation due to reload.
        /// </summary>
        Reload,

        /// <summary>
        /// Denotes a navigation due to a call to LoadUrl or other miscellaneous causes.
        /// </summary>
        Other = 5,
    }
}

namespace App.Internal
{
    internal enum LogLevel
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Critical = 10,
        Off = 11,
    }
}
