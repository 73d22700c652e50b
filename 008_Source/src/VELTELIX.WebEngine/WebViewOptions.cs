namespace VELTELIX.WebEngine
{
    /// <summary>
    /// Options of a WebView (set with WebView.SetOptions or EngineOptions.SetDefaultWebViewOptions).
    /// </summary>
    public class WebViewOptions
    {
        private bool? allowJavaScript;

        /// <summary>
        /// Gets or sets whether the page's JavaScript runs. Null keeps the engine's default (enabled).
        /// </summary>
        public bool? AllowJavaScript
        {
            get { return allowJavaScript; }
            set { allowJavaScript = value; }
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        public WebViewOptions Clone() { return ( WebViewOptions ) MemberwiseClone(); }
    }
}
