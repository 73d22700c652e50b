using System;
using System.IO;
using System.Text;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// Tests of 002/004/005/010, the RenderAsPDF MVC filters (VELTELIX.Pdf.Mvc3/Mvc5/Mvc4/Mvc2) and their
    /// VELTELIX.Pdf.Mvc.RenderAsPDFActionFilter: the example MVC 3 site (examples/MvcSite) on the xsp4 stand-in.
    /// </summary>
    public class Part002MvcTests : IClassFixture<Part002MvcTests.MvcSite>
    {
        private readonly ExampleSite site;

        public Part002MvcTests(MvcSite fixture)
        {
            site = fixture.Site;
        }

        [Fact]
        public void EachAttributeVersion_SendsTheViewAsPdf()
        {
            foreach (string version in new string[] { "Mvc2", "Mvc3", "Mvc4", "Mvc5" })
            {
                SiteResponse response = site.Request(version);
                Assert.Equal("application/pdf", response.ContentType);
                string text = PdfText(response.Body);
                Assert.Contains("Quarterly report\nSales rose in every region.\nRendered by the " + version + " filter.", text);
                // No licence: the trial mark of VELTELIX.Pdf.
                Assert.Contains("trial version", text);
            }
        }

        [Fact]
        public void ResultAsDownload_NamesTheAttachment()
        {
            // ResultFileName given; else the action's name; inline when ResultAsDownload is false.
            Assert.Equal("attachment; filename=Quarterly.pdf", site.Request("Named").Disposition);
            Assert.Equal("attachment; filename=Mvc4.pdf", site.Request("Mvc4").Disposition);
            SiteResponse inline = site.Request("Inline");
            Assert.Equal("application/pdf", inline.ContentType);
            Assert.Null(inline.Disposition);
        }

        [Fact]
        public void AutoConvertOff_SendsTheHtmlUnchanged()
        {
            SiteResponse response = site.Request("Html");
            Assert.StartsWith("text/html", response.ContentType);
            Assert.Null(response.Disposition);
            string view = File.ReadAllText(Path.Combine(site.Root, "Views", "Home", "Report.aspx"));
            string expected = view.Substring(view.IndexOf("<!DOCTYPE")).Replace("<%: ViewData[\"Version\"] %>", "Mvc5");
            Assert.Equal(expected, Encoding.UTF8.GetString(response.Body));
        }

        /// <summary>
        /// The example MVC site, with this test run's build in its bin folder, served on 127.0.0.1 by the xsp4
        /// stand-in (stubs/XspHost); HtmlToPdf's engine is the stand-in engine its Web.config names.
        /// </summary>
        public sealed class MvcSite : IDisposable
        {
            internal readonly ExampleSite Site = new ExampleSite("MvcSite", "VELTELIX.Pdf.Mvc2.dll", "VELTELIX.Pdf.Mvc3.dll",
                "VELTELIX.Pdf.Mvc4.dll", "VELTELIX.Pdf.Mvc5.dll", "VELTELIX.Pdf.dll", "VELTELIX.Pdf.dll.config", "libgdifontdata.so",
                "VELTELIX.Base.dll", "VELTELIX.Base.dll.config", "VELTELIX.WebBrowser.dll", "VELTELIX.WebEngine.dll", "StandInEngine.dll",
                "HtmlAgilityPack.dll");

            public void Dispose()
            {
                Site.Dispose();
            }
        }
    }
}
