using System;
using System.Drawing;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;
namespace Pdf.Internal
{
    /// <summary>
    /// Represents a link annotation.
    /// </summary>
    public class PdfLinkAnnotation : PdfAnnotation
    {
        VELTELIX.Pdf.PdfAction action;
        VELTELIX.Pdf.PdfDestination destination;
        string altText;

        internal PdfLinkAnnotation(VELTELIX.Pdf.PdfPage page, PdfDictionary dict)
            : base(ContentKind.Link, dict)
        {
            FormDocument ctx = page.Document.GetInternalData().FormDocument;
            if (ctx == null) ctx = page.FindParent<FormDocument>();
            PdfDictionary a = dict.GetDictionary<PdfDictionary>("A", false);
            if (a != null) this.action = VELTELIX.Pdf.PdfAction.Load(ctx, a);
            //Now load the destination.
            var d = dict.GetDictionary<PdfObject2>("Dest", false);
            if (d != null) this.destination = VELTELIX.Pdf.PdfDestination.Load(ctx, d);
        }
        /// <summary>
        /// Creates a link with the specified bounding rectangle and action.
        /// </summary>
        /// <param name="linkBounds">The bounding rectangle of this link. Unit is 1/72 inch.</param>
        /// <param name="action">The action of this link.</param>
        /// <param name="dest">The destination in the document this link points to. No user interaction is involved.</param>
        /// <param name="altText">The alternative text for this link. It's useful for ADA and accessibility requirements.</param>
        public PdfLinkAnnotation(System.Drawing.RectangleF linkBounds, VELTELIX.Pdf.PdfAction action, VELTELIX.Pdf.PdfDestination dest, string altText)
            : base(ContentKind.Link, linkBounds)
        {
            this.action = action;
            this.destination = dest;
            this.altText = altText;
        }
        /// <summary>
        /// Gets or sets the action performed when the user clicks on this link.
        /// </summary>
        public VELTELIX.Pdf.PdfAction Action
        {
            get { return action; }
            set
            {
                if (this.action != value)
                {
                    this.action = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets a PDF destination this link points to. The value of this property differs from that of <see cref="Action"/> in that no action or user interaction is involved - just jump to another part of the document.
        /// </summary>
        public VELTELIX.Pdf.PdfDestination Destination
        {
            get { return destination; }
            set
            {
                if (this.destination != value)
                {
                    this.destination = value;
                }
            }
        }
        internal override void PopulateDictionary()
        {
            base.PopulateDictionary();
            var dict = GetPdfDictionary();
            dict["Border"] = new PdfArray(0, 0, 0);
            if (action != null)
                dict["A"] = action.ToPdfObject();
            if (destination != null)
                dict["Dest"] = destination.ToPdfObject();
            //Set the alternative text.
            if (!string.IsNullOrEmpty(this.altText)) dict["Contents"] = new PdfString(this.altText);
        }
    }
}
