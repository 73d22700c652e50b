/*
 * Ends the current line by flushing the flow's pending content when the element is rendered.
 */
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm {
    /// <summary>
    /// Represents a line break.
    /// </summary>
    public class AcmLineBreak
        : AcmContent, IFormElement {
        internal override void AddOwnItems(ContentRenderNode node) {
            node.Flow.FlushContent();
        }

        public AcmLineBreak() : base() { }
    }
}
