// Part of the stand-in for the native Chromium engine of VELTELIX.WebEngine (see StandInEngine.cs).
namespace StandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.IO.Pipes;
    using System.Text;
    using System.Drawing;

    /// <summary>
    /// The renderer side of VELTELIX.Pdf's HTML to PDF conversion (PdfRenderer.SendCommand): the command names the
    /// converter's pipe and a session in named shared memory. The step to run is in the session's request area
    /// (offset 0: length, step, arguments); the answer goes to its reply area (offset 1 MB: length, bytes).
    /// Step 4 (convert) writes the page's layout and DOM, asks the converter over its pipe how to cut the page
    /// (Layout), prints one PDF page per span into the reply area and tells the converter (GeneratePdf).
    /// </summary>
    internal class RendererSession
    {
        private const long ReplyOffset = 1024 * 1024;
        private const int LayoutMessage = 3, GeneratePdfMessage = 4;

        private readonly Page page;
        private readonly int viewportWidth;
        private readonly bool loaded;

        public RendererSession(Page page, int viewportWidth, bool loaded)
        {
            this.page = page;
            this.viewportWidth = viewportWidth;
            this.loaded = loaded;
        }

        /// <summary>
        /// Runs the session's step; returns the error code the command answers with (0 = done).
        /// </summary>
        public int Run(string channelName, string sessionName)
        {
            using (MemoryMappedFile session = MemoryMappedFile.OpenExisting(sessionName))
            using (MemoryMappedViewStream view = session.CreateViewStream())
            {
                BinaryReader request = new BinaryReader(view);
                int length = request.ReadInt32();
                BinaryReader args = new BinaryReader(new MemoryStream(request.ReadBytes(length)));
                MemoryStream reply = new MemoryStream();
                BinaryWriter output = new BinaryWriter(reply);
                int error = 0;
                Size size = loaded ? page.GetContentSize(viewportWidth) : new Size(-1, -1);
                switch (args.ReadInt32())
                {
                    case 1: // ping
                    case 2: // update layout
                        break;
                    case 3: // measure
                        output.Write(size.Width);
                        output.Write(size.Height);
                        break;
                    case 5: // poll the automatic trigger: nothing is pending, the stand-in runs no scripts
                        output.Write(false);
                        break;
                    case 6: // page style: the stand-in reads no @page rules
                        output.Write(false);
                        break;
                    case 4:
                        error = Convert(args.ReadInt32(), channelName, view, size);
                        return error;
                    default:
                        error = -1;
                        break;
                }
                WriteReply(view, reply.ToArray());
                return error;
            }
        }

        private static void WriteReply(Stream view, byte[] bytes)
        {
            view.Position = ReplyOffset;
            BinaryWriter w = new BinaryWriter(view);
            w.Write(bytes.Length);
            w.Write(bytes);
            w.Flush();
        }

        private int Convert(int requestId, string channelName, Stream view, Size size)
        {
            // a) the page's layout and DOM
            MemoryStream layout = new MemoryStream();
            BinaryWriter w = new BinaryWriter(layout);
            w.Write(size.Width);
            w.Write(size.Height);
            WriteString(w, page.Url);
            WriteString(w, page.Title);
            WriteString(w, null);
            WriteDom(w, size);
            w.Write(false);
            WriteReply(view, layout.ToArray());

            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", channelName, PipeDirection.InOut))
            {
                pipe.Connect(30000);
                // b) how to cut the page
                BinaryReader cut = Call(pipe, LayoutMessage, requestId);
                if (cut == null || !cut.ReadBoolean()) return -2;
                byte[] pdf;
                if (cut.ReadBoolean())
                {
                    pdf = PdfWriter.Print(page, size.Width * 0.75f, Math.Max(size.Height, 1) * 0.75f, 0, 0, 0, 0);
                }
                else
                {
                    int pageWidth = cut.ReadInt32(), pageHeight = cut.ReadInt32();
                    float ptPerPx = cut.ReadSingle();
                    int outputTop = cut.ReadInt32(), outputLeft = cut.ReadInt32();
                    int rows = cut.ReadInt32();
                    for (int i = 0; i < rows * 4; i++) cut.ReadSingle();
                    int spanCount = cut.ReadInt32();
                    cut.ReadInt32(); cut.ReadInt32(); cut.ReadInt32(); cut.ReadInt32();
                    List<float[]> spans = new List<float[]>();
                    for (int i = 0; i < spanCount; i++)
                    {
                        spans.Add(new float[] { cut.ReadSingle(), cut.ReadSingle() });
                        cut.ReadSingle(); cut.ReadInt32(); cut.ReadInt32();
                    }
                    // c) one page per span
                    pdf = PdfWriter.PrintSpans(page, pageWidth, pageHeight, ptPerPx, outputLeft, outputTop, spans);
                }
                WriteReply(view, pdf);
                // d) the PDF is in the reply area
                Call(pipe, GeneratePdfMessage, requestId);
            }
            return 0;
        }

        /// <summary>
        /// Sends a message (length of the rest, type, message ID, payload: the request ID) and reads the reply.
        /// </summary>
        private static BinaryReader Call(Stream pipe, int type, int requestId)
        {
            BinaryWriter w = new BinaryWriter(pipe);
            w.Write(12);
            w.Write(type);
            w.Write(type);
            w.Write(requestId);
            w.Flush();
            BinaryReader r = new BinaryReader(pipe);
            int length = r.ReadInt32();
            byte[] rest = r.ReadBytes(length);
            if (rest.Length < 8) return null;
            BinaryReader reply = new BinaryReader(new MemoryStream(rest));
            reply.ReadInt32();
            reply.ReadInt32();
            return reply;
        }

        /// <summary>
        /// Writes a string as the project's StringCodec does: byte count (0 = null or empty), UTF-16LE bytes.
        /// </summary>
        private static void WriteString(BinaryWriter w, string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                w.Write(0);
                return;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(s);
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        private static void WriteRect(BinaryWriter w, float x, float y, float width, float height)
        {
            w.Write(x); w.Write(y); w.Write(width); w.Write(height);
        }

        /// <summary>
        /// The DOM in pre-order: BODY, an element per block (its tag, id and box) with its text.
        /// </summary>
        private void WriteDom(BinaryWriter w, Size size)
        {
            WriteElementStart(w, 0, "BODY", 0, 0, size.Width, size.Height, null);
            foreach (Page.Block block in page.Blocks)
            {
                w.Write(true);
                WriteElementStart(w, 1, block.Tag.ToUpperInvariant(), block.Box.X, block.Box.Y, block.Box.Width, block.Box.Height, block.Id);
                w.Write(true);
                w.Write(2);
                w.Write(3);
                w.Write(0);
                WriteString(w, block.Text);
                WriteString(w, null);
                w.Write(0);
                w.Write(false);
                w.Write(false);
                WriteElementEnd(w, block.PageBreakAfter);
            }
            w.Write(false);
            WriteElementEnd(w, false);
        }

        private static void WriteElementStart(BinaryWriter w, int depth, string tag, float x, float y, float width, float height, string id)
        {
            w.Write(depth);
            w.Write(1);
            w.Write(0);
            WriteString(w, null);
            WriteString(w, tag);
            WriteRect(w, x, y, width, height);
            WriteRect(w, x, y, width, height);
            WriteString(w, id);
            for (int i = 0; i < 5; i++) WriteString(w, null);
        }

        private static void WriteElementEnd(BinaryWriter w, bool pageBreakAfter)
        {
            w.Write(0);
            if (!pageBreakAfter)
            {
                w.Write(false);
                return;
            }
            w.Write(true);
            w.Write(2);
            w.Write(0);
            w.Write(false);
            w.Write(false);
            w.Write(0);
            w.Write(0);
            w.Write(0);
            WriteString(w, null);
        }
    }
}
