/*
 * Exposes a COM-creatable object whose GetPDF passes a stylesheet, XML and selector to
 * KreditXMLtoPDF.XMLtoPDF and wraps the bytes in a GetPDFResponse, catching any exception (a null
 * stylesheet included) into that response instead of letting it propagate.
 */
using Kredit.Diagnostics;
using Kredit.IO.Interop.PDF;

namespace Belsaza.PDF
{
    [
    System.Runtime.InteropServices.Guid("33032399-5184-41BA-97DE-B08963528A92"),
    System.Runtime.InteropServices.ProgId("Belsaza.PDF.BelsazaPDF"),
    System.Runtime.InteropServices.ClassInterface(
        System.Runtime.InteropServices.ClassInterfaceType.None)
    ]
    public class BelsazaPDF : IBelsazaPDF
    {
        public BelsazaPDF()
        {
            
        }

        public IGetPDFResponse GetPDF(string styleSheet, string xml, int WhichOne)
        {
            Log.AppendLine("->GetPDF");
            var Result = new GetPDFResponse();

            try
            {
                if (styleSheet == null)
                {
                    throw new System.ArgumentNullException("Stylesheet");
                }

                var processor = new KreditXMLtoPDF();
                Result.Result = processor.XMLtoPDF(styleSheet, xml, WhichOne);
            }
            catch (System.Exception x)
            {
                Result.HandleException(x);
            }

            // Reached on both success and failure, because the catch block records the exception
            // and does not rethrow.
            Log.AppendLine("<-GetPDF");
            return Result;
        }
    }
}
