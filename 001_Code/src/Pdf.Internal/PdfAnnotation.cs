using System;
using System.Drawing;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    /// <summary>
    /// Base class for PDF annotations (comments, links, etc).
    /// </summary>
    public abstract class PdfAnnotation : VELTELIX.Pdf.PdfObject, ITreeNode
    {
        //Represents the type of annotation.
        ContentKind kind;
        //The location of the annotation on the parent PdfPage. Unit is point.
        VELTELIX.Pdf.Drawing.PdfRectangle bounds;
        /// <summary>
        /// Creates a new PdfAnnotation object.
        /// </summary>
        /// <param name="type">The type of this annotation.</param>
        /// <param name="rect">The location of this annotation on the parent PdfPage. Unit is point.</param>
        protected PdfAnnotation(ContentKind type, VELTELIX.Pdf.Drawing.PdfRectangle rect)
            : base(new PdfDictionary(), null)
        {
            this.kind = type;
            this.Bounds =rect;
        }

        protected PdfAnnotation(ContentKind type, PdfDictionary dict)
            : base(dict, null)
        {
            this.kind = type;
            this.bounds = VELTELIX.Pdf.Drawing.PdfRectangle.FromDictionary(dict, "Rect", false);
        }
        internal static PdfAnnotation CreateAnnotation(VELTELIX.Pdf.PdfPage page, PdfDictionary dict)
        {
            switch (dict.SubtypeName)
            {
                case "Text":
                    return new PdfTextAnnotation(page, dict);
                case "Link":
                    return new PdfLinkAnnotation(page, dict);
                case "Widget":
                    return new PdfWidgetAnnotation(page, dict);
                default:
                    return new PdfGenericAnnotation(page, dict);
            }
        }
        /// <summary>
        /// Represents the type of this annotation.
        /// </summary>
        public ContentKind Kind
        {
            get { return kind; }
        }
        /// <summary>
        /// Represents the location of the annotation on the parent PdfPage.
        /// <para>Unit is point.</para>
        /// </summary>
        public VELTELIX.Pdf.Drawing.PdfRectangle Bounds
        {
            get { return bounds; }
            set
            {
                this.bounds = value;
                this.GetPdfDictionary()["Rect"] = bounds.ToPdfArray();
            }
        }
        /// <summary>
        /// Gets the parent PdfPage object of this annotation.
        /// </summary>
        public VELTELIX.Pdf.PdfPage Page
        {
            get { return this.FindParent<VELTELIX.Pdf.PdfPage>(); }
        }
        internal override void PopulateDictionary()
        {
            this.GetPdfDictionary().TypeName = "Annot";
            this.GetPdfDictionary().SubtypeName = kind.ToString();
            if (bounds != null) this.GetPdfDictionary()["Rect"] = bounds.ToPdfArray();
            //int 4 means print this annotation.
            this.GetPdfDictionary()["F"] = new PdfNumber(4);
            this.GetPdfDictionary()["P"] = new PdfReference(Page.GetPdfDictionary());
        }
        internal void TransformRect(VELTELIX.Pdf.Drawing.PdfMatrix matrixToApply)
        {
            PointF p1 = (PointF)bounds.Location;
            PointF p2 = new PointF(bounds.X2, bounds.Y2);
            PointF[] array = { p1, p2 };
            System.Drawing.Drawing2D.Matrix matrix = (System.Drawing.Drawing2D.Matrix)matrixToApply;
            matrix.TransformPoints(array);
            p1 = array[0];
            p2 = array[1];
            var np = new VELTELIX.Pdf.Drawing.PdfRectangle(p1.X, p1.Y, p2.X, p2.Y);
            np.Normalize();
            bounds = np;
        }
    }
}
