using System.IO;
using System.Xml;
using System.Xml.Xsl;
using VELTELIX.Pdf;

namespace Kredit.IO.Interop.PDF
{
    /// <summary>
    /// Turns a calculation's XML into a PDF: the XSL stylesheet makes the HTML, VELTELIX.Pdf makes the PDF.
    /// </summary>
    public class KreditXMLtoPDF
    {
        /// <summary>
        /// Transforms <paramref name="xml"/> with <paramref name="styleSheet"/> and returns the PDF bytes.
        /// <paramref name="whichOne"/> is handed to the stylesheet as its parameter "WhichOne", so one
        /// stylesheet can hold several documents and render the one asked for.
        /// </summary>
        public byte[] XMLtoPDF(string styleSheet, string xml, int whichOne)
        {
            var transform = new XslCompiledTransform();
            using (var reader = XmlReader.Create(new StringReader(styleSheet)))
                transform.Load(reader);

            var arguments = new XsltArgumentList();
            arguments.AddParam("WhichOne", string.Empty, whichOne);

            var html = new StringWriter();
            using (var reader = XmlReader.Create(new StringReader(xml)))
                transform.Transform(reader, arguments, html);

            using (var pdf = new MemoryStream())
            {
                HtmlToPdf.ConvertHtml(html.ToString(), pdf);
                return pdf.ToArray();
            }
        }
    }
}
