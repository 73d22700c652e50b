using Pdf.Internal;

namespace VELTELIX.Pdf.Contents
{
    // Paints a form XObject (e.g. another page, see PdfPage.DrawPage) moved by an offset in points.
    internal class PdfFormContent : PdfContent
    {
        private PdfStream form;
        private float dx;
        private float dy;
        private string resourceName;

        public PdfFormContent(PdfStream form, float dx, float dy)
        {
            this.form = form;
            this.dx = dx;
            this.dy = dy;
        }

        protected override bool HasNoOwnState()
        {
            return false;
        }

        protected override bool ShouldWriteState()
        {
            return true;
        }

        internal override void BuildContent()
        {
            base.BuildContent();
            ResourceManager scope = this.GetResourceScope();
            if (scope != null) this.resourceName = scope.GetOrAddResourceName(ProcessStatus.XObject, this.form);
        }

        internal override void WriteChildren(ObjectWriter writer)
        {
            if (this.resourceName == null) return;
            if (this.dx != 0 || this.dy != 0) writer.Write(new PdfOperator.ConcatMatrixOperator(1, 0, 0, 1, this.dx, this.dy));
            writer.Write(new PdfOperator.DrawXObjectOperator(this.resourceName));
        }
    }
}
