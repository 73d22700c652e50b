using VELTELIX.Base;
using VELTELIX.WebEngine;

namespace Pdf.Internal
{
    /// <summary>
    /// What decides which engine and view a conversion runs on: the options of the engine the pool creates,
    /// a view of the caller's own (dolb), JavaScript off (dolf) and the proxy (dolg). dolc is the pool key:
    /// conversions with equal keys share engines.
    /// </summary>
    internal class ConversionOptions : EngineOptions
    {
        // A WebView of the caller to convert in (instead of one from the pool).
        internal object dolb;

        // Runs the page without JavaScript.
        internal bool dolf;

        // The proxy of the engine (null: none).
        internal ProxyInfo dolg;

        internal string dolc
        {
            get
            {
                return string.Format("js={0};proxy={1}", !dolf, dolg == null ? string.Empty : dolg.ToString());
            }
        }
    }
}
