using VELTELIX.Base;
using VELTELIX.WebEngine;

namespace Pdf.Internal
{
    /// <summary>
    /// What decides which engine and view a conversion runs on: the options of the engine the pool creates,
    /// a view of the caller's own (WebView), JavaScript off (DisableJavaScript) and the proxy (Proxy). PoolKey is the pool key:
    /// conversions with equal keys share engines.
    /// </summary>
    internal class ConversionOptions : EngineOptions
    {
        // A WebView of the caller to convert in (instead of one from the pool).
        internal object WebView;

        // Runs the page without JavaScript.
        internal bool DisableJavaScript;

        // The proxy of the engine (null: none).
        internal ProxyInfo Proxy;

        internal string PoolKey
        {
            get
            {
                return string.Format("js={0};proxy={1}", !DisableJavaScript, Proxy == null ? string.Empty : Proxy.ToString());
            }
        }
    }
}
