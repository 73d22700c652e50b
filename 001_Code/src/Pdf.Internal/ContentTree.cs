using System.Collections.Generic;
using System.IO;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;

namespace Pdf.Internal
{
    // The content of a page (or form XObject) as a tree of PdfContent objects. A loaded page's
    // content stream(s) become one PdfRawContent; Build writes the tree back as content streams:
    // the tree itself, then each LayerContent in a stream of its own.
    internal class ContentTree
    {
        private PdfContentContainer container;
        private PdfDictionary dictionary;
        private ResourceManager resources;
        private PdfContent root;

        public ContentTree(PdfContentContainer container, PdfDictionary dictionary, ResourceManager resources)
        {
            this.container = container;
            this.dictionary = dictionary;
            this.resources = resources;
        }

        public PdfContent Root
        {
            get
            {
                if (this.root == null) this.Load();
                return this.root;
            }
        }

        private void Load()
        {
            this.root = new PdfContent();
            this.root.SetOwner(this.container);
            byte[] data = this.ReadExistingContent();
            if (data.Length > 0) this.root.Contents.Add(new PdfRawContent(data));
        }

        private byte[] ReadExistingContent()
        {
            PdfStream own = this.dictionary as PdfStream;
            if (own != null) return own.DecodedData;
            MemoryStream output = new MemoryStream();
            PdfObject2 contents = this.dictionary["Contents"].Resolved;
            List<PdfStream> streams = new List<PdfStream>();
            if (contents is PdfStream) streams.Add((PdfStream)contents);
            else if (contents is PdfArray)
            {
                foreach (PdfObject2 item in (PdfArray)contents)
                {
                    PdfStream stream = item.Resolved as PdfStream;
                    if (stream != null) streams.Add(stream);
                }
            }
            foreach (PdfStream stream in streams)
            {
                byte[] data = stream.DecodedData;
                output.Write(data, 0, data.Length);
                output.WriteByte((byte)'\n');
            }
            return output.ToArray();
        }

        public void Clear()
        {
            this.Root.Contents.Clear();
        }

        public void Reset()
        {
            this.root = null;
        }

        public bool HasContent(PdfDocumentCore document)
        {
            return this.Root.HasChildren;
        }

        private static byte[] WriteContent(PdfContent content)
        {
            ObjectWriter writer = new ObjectWriter();
            content.Write(writer);
            return writer.Writer.GetBytes();
        }

        private static PdfStream CreateStream(byte[] data)
        {
            PdfStream stream = new PdfStream();
            stream["Filter"] = new PdfName("FlateDecode");
            stream.DecodedData = data;
            return stream;
        }

        // Writes the content tree into the container's content stream(s).
        public void Build()
        {
            PdfContent content = this.Root;
            content.BuildContent();
            List<byte[]> parts = new List<byte[]>();
            parts.Add(WriteContent(content));
            foreach (PdfContent child in content.Contents)
            {
                if (child is LayerContent) parts.Add(WriteContent(child));
            }
            PdfStream own = this.dictionary as PdfStream;
            if (own != null)
            {
                MemoryStream all = new MemoryStream();
                foreach (byte[] part in parts) all.Write(part, 0, part.Length);
                own.DecodedData = all.ToArray();
                return;
            }
            if (parts.Count == 1)
            {
                this.dictionary["Contents"] = new PdfReference(CreateStream(parts[0]));
                return;
            }
            PdfArray streams = new PdfArray();
            foreach (byte[] part in parts) streams.Add(new PdfReference(CreateStream(part)));
            this.dictionary["Contents"] = streams;
        }
    }
}
