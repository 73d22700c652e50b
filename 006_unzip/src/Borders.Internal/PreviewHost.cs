/*
 * Hosts a design-time web view inside a Windows Forms control and points it at the preview
 * service. Attach sets the control, its content and a host directory on PreviewService's static
 * state before navigating, so requests served afterwards see the new values. The first Attach
 * loads the preview URL and later ones reload it.
 */
using System;
using VELTELIX.WebBrowser;
using System.Windows.Forms;
using VELTELIX.Web;
using System.IO;
using System.ComponentModel.Design;

namespace Borders.Internal
{
    class PreviewHost : IDisposable
    {
        private WebView _browser;
        private bool _baseNavigated;

        /// <summary>
        /// The browser is created as a child of the owner's window handle, after its resource
        /// handler and F5 shortcut are registered.
        /// </summary>
        public PreviewHost(System.Windows.Forms.Control anOwner)
        {
            _browser = new WebView(WebViewFlags.DesignTime, false);
            _browser.RegisterResourceHandler(new PreviewResourceHandler());
            _browser.Shortcuts = new VELTELIX.WebBrowser.Shortcut[] { new VELTELIX.WebBrowser.Shortcut(102, KeyCode.F5) };
            _browser.Create(anOwner.Handle);
        }

        ~PreviewHost()
        {
            Dispose(false);
        }

        public void Attach(WebControl aControl, object content, string aHostDirectory)
        {
            PreviewService.PreviewControl = aControl;
            ((DesignSettings)((ControlBase)aControl).Options).Value = content;

            if (aHostDirectory == null)
            {
                aHostDirectory = ((AppearanceSettings)aControl).Caption;
            }

            PreviewService.HostDirectory = aHostDirectory;

            // Reload reuses the page loaded by the first call, so PreviewService.PreviewUrl is
            // read only once per host.
            if (_baseNavigated)
            {
                _browser.Reload();
            }
            else
            {
                _browser.LoadUrl(PreviewService.PreviewUrl);
                _baseNavigated = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Only an explicit Dispose call destroys the browser; the finalizer passes false and
            // skips this step.
            if (disposing)
            {
                _browser.Destroy();
            }
        }

    }
}
