/*
 * Lays out its children as a block box, which is created first and then arranged once layout
 * completes.
 */
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    public class AcmBlock : AcmContent
    {
        public AcmBlock(params AcmContent[] children)
            : base(children) { }

        internal override ContentFlow CreateLayout(ContentRenderNode node)
        {
            return new BlockBox(node.Flow, this);
        }

        /// <summary>
        /// Casts node.Flow to BlockBox, so CreateLayout must already have run for this node.
        /// </summary>
        internal override void CompleteLayout(ContentRenderNode node)
        {
            ((BlockBox)(node.Flow)).Arrange();
        }
    }
}
