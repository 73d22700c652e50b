using Pdf.Internal;

namespace VELTELIX.Pdf.Acm {
    public class AcmParagraph : AcmBlock
    {
        public AcmParagraph(params AcmContent[] children)
            : base(children){}

        internal override void lvvt(AcmStyle style)
        {
            base.lvvt(style);
            float? spacing = iwgj().ParagraphSpacing;
            if (spacing == null)
                spacing = 0.14f;
            AcmPadding margin = this.Style.Margin;
            if (margin.IsEmpty)
            {
                margin = iwgj().Margin;
                if (margin.IsEmpty)
                {
                    margin = new AcmPadding();
                    iwgj().Margin = margin;
                }
                margin.Bottom = spacing.Value;
            }
        }
    }
}
