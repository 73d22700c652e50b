using System;
using System.Drawing;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;
namespace Pdf.Internal
{
    /// <summary>
    /// Represents an input field of PDF form.
    /// <para>In PDF, form fields actually have two flavors: annotation and interactive form field (named PdfField under the Form Fields category).</para>
    /// <para>This class represents the annotation part of a form field. EO.Pdf further wraps the annotation and interactive form field into a single object PdfField.</para>
    /// <para>In EO.Pdf, we recommend you always use the PdfField object first when dealing with input fields. This class is only used when EO.Pdf can't automatically map this annotation to a PdfField and fails to recognize it.</para>
    /// </summary>
    public class PdfWidgetAnnotation : PdfAnnotation
    {
        VELTELIX.Pdf.PdfField field;

        internal PdfWidgetAnnotation(VELTELIX.Pdf.PdfPage page, PdfDictionary dict)
            : base(ContentKind.Widget, dict)
        {
            //Do nothing.
        }
        /// <summary>
        /// Creates a new instance of the class for the specified form field.
        /// </summary>
        /// <param name="field">The form field this annotation belongs to.</param>
        public PdfWidgetAnnotation(VELTELIX.Pdf.PdfField field)
            : base(ContentKind.Widget, field.GetPdfDictionary())
        {
            this.field = field;
            if (this.field.Annotation != null) throw new System.Exception("This PdfField is already associated to another PdfAnnotation object.");
            this.field.Annotation = this;
        }
        /// <summary>
        /// Gets the associated form field.
        /// </summary>
        public VELTELIX.Pdf.PdfField Field
        {
            get { return this.field; }
        }
        /// <summary>
        /// Gets or sets the font this field uses.
        /// </summary>
        internal VELTELIX.Pdf.Drawing.PdfFont TextFont
        {
            get { return this.field.Font; }
            set { this.field.Font = value; }
        }
    }
}
