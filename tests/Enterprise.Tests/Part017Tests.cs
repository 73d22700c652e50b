using System;
using Belsaza.PDF;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// Belsaza.PDF's GetPDF (017): XSL transform of the calculation's XML, then VELTELIX.Pdf's HtmlToPdf on the
    /// stand-in engine; errors come back through Response.HandleException.
    /// </summary>
    public class Part017Tests
    {
        private const string StyleSheet =
            "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>"
            + "<xsl:param name='WhichOne'/>"
            + "<xsl:template match='/berekening'><html><body><h1>Berekening <xsl:value-of select='$WhichOne'/></h1>"
            + "<p>Aflossing: <xsl:value-of select='aflossing'/></p></body></html></xsl:template></xsl:stylesheet>";

        static Part017Tests()
        {
            Environment.SetEnvironmentVariable("VELTELIX_WEBENGINE_ENGINE", "StandIn.StandInEngine, StandInEngine");
        }

        [Fact]
        public void GetPDF_ReturnsThePdfOfTheTransformedDocument()
        {
            IGetPDFResponse response = new BelsazaPDF().GetPDF(StyleSheet, "<berekening><aflossing>125,50</aflossing></berekening>", 2);

            Assert.True(response.Success, response.Error);
            string text = PdfText(response.Result);
            Assert.Contains("Berekening 2", text);
            Assert.Contains("Aflossing: 125,50", text);
        }

        [Fact]
        public void GetPDF_FailsCleanly_OnANullStyleSheetOrMalformedXml()
        {
            IGetPDFResponse noStyleSheet = new BelsazaPDF().GetPDF(null, "<berekening/>", 1);
            Assert.False(noStyleSheet.Success);
            Assert.Equal(new ArgumentNullException("Stylesheet").Message, noStyleSheet.Error);
            Assert.Empty(noStyleSheet.Result);

            IGetPDFResponse badXml = new BelsazaPDF().GetPDF(StyleSheet, "<berekening><aflossing>", 1);
            Assert.False(badXml.Success);
            Assert.False(string.IsNullOrEmpty(badXml.Error));
            Assert.Empty(badXml.Result);
        }
    }
}
