using System;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>
    /// ASPXToPDF's renderer: RenderAsPDF (ASPXToPDF.StartRender -> Reset) hooks the page's output (RenderHookManager's
    /// PdfRenderer): the rendered HTML is converted with VELTELIX.Pdf's HtmlToPdf (PdfBridge) and sent instead of it.
    /// </summary>
    internal class ASPXToPDFRenderer : WebControlAdapter, IStyledRenderer
    {
        public override void Reset()
        {
            base.Reset();
            RenderHookManager hook = Prerender;
            if (hook != null)
                hook.GetPdfRenderer(true).Attach((ASPXToPDF)HostControl);
        }
    }
}
