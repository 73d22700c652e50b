using Pdf.Internal;

namespace VELTELIX.Pdf.Contents
{
    /// <summary>
    /// Content kept as the content stream bytes it was loaded with (the existing content of a
    /// loaded page). It is written back unchanged, within its own saved graphics state.
    /// </summary>
    public class PdfRawContent : PdfContent
    {
        private byte[] data;

        internal PdfRawContent(byte[] data)
        {
            this.data = data ?? new byte[0];
        }

        internal byte[] Data
        {
            get { return this.data; }
        }

        protected override bool ShouldWriteState()
        {
            return true;
        }

        protected override bool HasNoOwnState()
        {
            return false;
        }

        internal override void WriteChildren(ObjectWriter writer)
        {
            writer.Write(this.data);
        }

        // Marks which of the contents is the raw content of a page before they are written.
        internal static void PrepareContents(PdfPage page, PdfContentCollection contents)
        {
            if (page == null || contents == null) return;
            foreach (PdfContent content in contents)
            {
                PdfRawContent raw = content as PdfRawContent;
                if (raw != null && raw.Parent != null) raw.Parent.MarkRawContent(raw);
            }
        }
    }
}
