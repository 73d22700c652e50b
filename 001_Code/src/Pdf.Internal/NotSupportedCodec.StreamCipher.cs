using System;
using System.IO;

namespace Pdf.Internal
{
    // The codec of a filter this library does not decode or encode (DCTDecode, JBIG2Decode ...):
    // the data of such streams stays encoded.
    public partial class NotSupportedCodec
    {
        private string filterName;

        public NotSupportedCodec(string filterName)
        {
            this.filterName = filterName;
        }

        public void Encrypt(byte[] key, Stream stream, PdfDictionary dictionary, int objectNumber)
        {
            throw new NotSupportedException(string.Format("The stream filter '{0}' is not supported.", this.filterName));
        }

        public void Decrypt(byte[] key, Stream stream, PdfDictionary dictionary, int objectNumber)
        {
            throw new NotSupportedException(string.Format("The stream filter '{0}' is not supported.", this.filterName));
        }
    }
}
