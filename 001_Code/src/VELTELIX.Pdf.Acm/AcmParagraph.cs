/*
 * Gives a paragraph a bottom margin equal to its paragraph spacing, or 0.14 when none is set. This
 * applies only when the paragraph's own style has no margin; if the effective style has none
 * either, it first gets a new empty margin.
 */
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm {
    public class AcmParagraph : AcmBlock
    {
        public AcmParagraph(params AcmContent[] children)
            : base(children){}

        internal override void SetEffectiveStyle(AcmStyle style)
        {
            base.SetEffectiveStyle(style);
            float? spacing = GetEffectiveStyle().ParagraphSpacing;
            if (spacing == null)
                spacing = 0.14f;
            AcmPadding margin = this.Style.Margin;
            if (margin.IsEmpty)
            {
                margin = GetEffectiveStyle().Margin;
                if (margin.IsEmpty)
                {
                    margin = new AcmPadding();
                    GetEffectiveStyle().Margin = margin;
                }
                margin.Bottom = spacing.Value;
            }
        }
    }
}
