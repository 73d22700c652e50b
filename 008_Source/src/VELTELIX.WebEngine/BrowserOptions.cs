using System;
namespace VELTELIX.WebEngine
{
    /// <summary>
    /// A compatibility class for older code versions.
    /// Please uses WebViewOptions instead.
    /// </summary>
    [Obsolete("Please uses WebViewOptions instead.")]
    public class BrowserOptions : WebViewOptions
    {
      public BrowserOptions()
      {
      }
    }
}
