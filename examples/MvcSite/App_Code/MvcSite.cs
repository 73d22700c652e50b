using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace MvcSite
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{action}", new { controller = "Home", action = "Mvc3" });
        }
    }

    /// <summary>One action per RenderAsPDF attribute version, and the attributes' settings.</summary>
    public class HomeController : Controller
    {
        [VELTELIX.Pdf.Mvc2.RenderAsPDF]
        public ActionResult Mvc2() { return Report("Mvc2"); }

        [VELTELIX.Pdf.Mvc3.RenderAsPDF]
        public ActionResult Mvc3() { return Report("Mvc3"); }

        [VELTELIX.Pdf.Mvc4.RenderAsPDF]
        public ActionResult Mvc4() { return Report("Mvc4"); }

        [VELTELIX.Pdf.Mvc5.RenderAsPDF]
        public ActionResult Mvc5() { return Report("Mvc5"); }

        [VELTELIX.Pdf.Mvc3.RenderAsPDF(ResultFileName = "Quarterly.pdf")]
        public ActionResult Named() { return Report("Mvc3"); }

        [VELTELIX.Pdf.Mvc4.RenderAsPDF(ResultAsDownload = false)]
        public ActionResult Inline() { return Report("Mvc4"); }

        [VELTELIX.Pdf.Mvc5.RenderAsPDF(AutoConvert = false)]
        public ActionResult Html() { return Report("Mvc5"); }

        private ActionResult Report(string version)
        {
            ViewData["Version"] = version;
            return View("Report");
        }
    }
}
