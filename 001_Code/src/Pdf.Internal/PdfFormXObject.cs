using Pdf.Internal;
namespace Pdf.Internal
{
    /// <summary>
    /// Represents a XObject form which can be repeatedly painted in a content.
    /// </summary>
    public class PdfFormXObject : VELTELIX.Pdf.Contents.PdfContentContainer
    {
        internal PdfFormXObject(PdfDictionary dictionary)
            : base(dictionary, null, "XObject")
        { }
        /// <summary>
        /// Initialzies a new XForm.
        /// </summary>
        public PdfFormXObject()
            : this(PdfDictionary.Create("XObject", "Form"))
        { }
        internal override void BuildContent()
        {
            base.BuildContent();
            this.GetDictionary()["FormType"] = new PdfNumber(1);
        }
    }
}
