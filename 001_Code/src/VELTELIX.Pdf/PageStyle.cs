using System.Drawing;
using System.IO;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// The @page style of a loaded page, as the renderer reports it: page size and margins, in inches.
    /// </summary>
    public class PageStyle
    {
        internal PageStyle(BinaryReader reader)
        {
            PageSize = new SizeF(reader.ReadSingle(), reader.ReadSingle());
            MarginLeft = reader.ReadSingle();
            MarginTop = reader.ReadSingle();
            MarginRight = reader.ReadSingle();
            MarginBottom = reader.ReadSingle();
        }

        public SizeF PageSize { get; private set; }

        public float MarginLeft { get; private set; }

        public float MarginTop { get; private set; }

        public float MarginRight { get; private set; }

        public float MarginBottom { get; private set; }

        /// <summary>
        /// Makes the options use this page size and, where the options give none, these margins.
        /// </summary>
        internal void Apply(HtmlToPdfOptions options)
        {
            options.PageSize = PageSize;
            if (options.OutputArea.IsEmpty)
            {
                options.OutputArea = new RectangleF(MarginLeft, MarginTop,
                    PageSize.Width - MarginLeft - MarginRight, PageSize.Height - MarginTop - MarginBottom);
            }
        }
    }
}
