/*
 * Forces a page break by flushing pending content and then filling the flow's remaining lines.
 */
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm {
    public class AcmPageBreak
        : AcmContent, IFormElement {
        internal override void AddOwnItems(ContentRenderNode node) {
            node.Flow.FlushContent();
            node.Flow.FillLines();   // Break the page.
        }

        public AcmPageBreak() : base() { }
    }
}
