using System.Drawing;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// A text field of the document's form, placed in the text like a word; its text is the field's value.
    /// </summary>
    public class AcmTextBox : AcmField
    {
        public AcmTextBox()
            : base(new PdfTextField())
        {
        }

        public string Text
        {
            get { return this.Value; }
            set { this.Value = value; }
        }

        protected override SizeF DefaultSize()
        {
            return new SizeF(2f, 0.25f);
        }
    }
}
