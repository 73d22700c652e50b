using System.IO;
using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// The security settings of a document. A document without passwords is written unencrypted:
    /// no Encrypt dictionary, object data passes through unchanged. Passwords, permissions and the
    /// encryption handler come with the security issue (issue 8).
    /// </summary>
    public class PdfDocumentSecurity
    {
        // Returns a copy of the settings.
        internal PdfDocumentSecurity hfhy()
        {
            return (PdfDocumentSecurity)this.MemberwiseClone();
        }

        // Returns the Encrypt dictionary to write for the document ID, or null when the
        // document is not encrypted.
        internal PdfDictionary pbbe(PdfArray documentId)
        {
            return null;
        }

        // Encrypts (or decrypts) the data of an object: without encryption the data is copied.
        internal void hfie(int objectNumber, int generation, Stream input, Stream output, bool encrypt)
        {
            input.CopyTo(output);
        }
    }
}
