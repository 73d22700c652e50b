using System;
using App.Internal;

namespace Borders.Internal
{
    /// <summary>
    /// The designer side of the design host: gives the builder pages their preview panels (through the
    /// registered preview service) and serves the preview requests of the preview browser with the
    /// content VELTELIX.Web renders at design time.
    /// </summary>
    internal class DesignHost
    {
        private static readonly DesignHost instance = new DesignHost();

        public static DesignHost Instance
        {
            get { return instance; }
        }

        private HostServiceBase Service
        {
            get { return PreviewService.GetInstance(); }
        }

        /// <summary>Creates a preview browser inside the panel; disposing the handle closes it.</summary>
        public IDisposable CreatePreview(System.Windows.Forms.Control panel)
        {
            return this.Service.CreateScope(panel);
        }

        public void RenderPreview(IDisposable preview, VELTELIX.Web.WebControl control, string rootPath)
        {
            this.Service.ApplyScope(preview, control, null, rootPath);
        }

        /// <summary>Shows a template control with the content of the edited control.</summary>
        public void RenderPreview(IDisposable preview, VELTELIX.Web.WebControl template, VELTELIX.Web.WebControl edited, string rootPath)
        {
            this.Service.ApplyScope(preview, template, edited, rootPath);
        }

        public void UpdatePreview(IDisposable preview, VELTELIX.Web.WebControl control, PreviewOptions options)
        {
            this.Service.ApplyScope(preview, control, null, options.RootPath);
        }

        /// <summary>A preview panel that follows the control selected in a form (grid column editors).</summary>
        public IDisposable TrackSelection(System.Windows.Forms.Control panel)
        {
            return this.CreatePreview(panel);
        }

        /// <summary>Shows the selected control in the preview made by TrackSelection.</summary>
        public void RefreshControl(IDisposable selection, VELTELIX.Web.WebControl control, string rootPath)
        {
            this.Service.ApplyScope(selection, control, null, rootPath);
        }

        /// <summary>The control that markup saved by the Deploy tab declares.</summary>
        public System.Web.UI.Control FromText(string markup)
        {
            try
            {
                return DesignerServices.PropertyFilterHost.FindControl(markup);
            }
            catch (NotImplementedException)
            {
                // Mono: System.Design's ControlParser is not implemented; the stand-in reads the markup
                return StandIn.Design.ControlMarkupParser.Parse(markup);
            }
        }

        /// <summary>Starts serving one preview request: VELTELIX.Web renders into a fresh context.</summary>
        public void BeginRequest(string url, string hostDirectory)
        {
            DesignerServices.ActiveRenderHost.Output = new PreviewRenderContext(url, new System.IO.MemoryStream());
        }

        public void EndRequest()
        {
            DesignerServices.ActiveRenderHost.Output = null;
        }

        /// <summary>Writes the resource VELTELIX.Web registered under the id (eo_web.ashx?id=...) into the current context.</summary>
        public void SelectContent(string id)
        {
            VirtualUrlRegistry.ProcessVirtualUrl(id);
        }

        public PreviewRenderContext CurrentContext
        {
            get { return DesignerServices.ActiveRenderHost.Output; }
        }
    }

    /// <summary>What a builder page passes with a preview update.</summary>
    internal class PreviewOptions
    {
        public PreviewOptions(string rootPath)
        {
            this.RootPath = rootPath;
        }

        /// <summary>Web application root the preview resolves "~/" paths against.</summary>
        public string RootPath { get; private set; }
    }

    /// <summary>The preview service a design host hands its preview panels to.</summary>
    internal abstract class HostServiceBase
    {
        public abstract IDisposable CreateScope(System.Windows.Forms.Control owner);

        public abstract void ApplyScope(IDisposable scope, VELTELIX.Web.WebControl control, object value, string rootPath);
    }
}
