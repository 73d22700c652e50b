/*
 * Makes its content bold by adding the Bold flag to its own font style.
 */
using System.Drawing;

namespace VELTELIX.Pdf.Acm
{
    public class AcmBold
        : AcmContent
    {
        public AcmBold(params AcmContent[] children)
            : base(children) { }
        internal override void ApplyStyle(AcmStyle style)
        {
            // An unset style counts as Regular, and OR keeps the existing flags, so Italic becomes
            // Italic|Bold.
            base.ApplyStyle(style); FontStyle? fontStyle = GetOwnStyle().FontStyle; if (!fontStyle.HasValue) { fontStyle = (FontStyle?)FontStyle.Regular; } GetOwnStyle().FontStyle = (FontStyle?)((FontStyle)(fontStyle | FontStyle.Bold));
        }
    }
}
