/*
 * Wraps a SpanNode root covering one range of a page, exposing its bounds and passing insert,
 * split and neighbour lookups to the node. SplitAt turns each node piece into a new view. The
 * pieces' Marker, SourceStart, SourceEnd and KeepTogether are not copied, so they start at their
 * defaults.
 */
using System;

namespace Pdf.Internal
{
    /// <summary>
    /// Range of a set of pages in PDF page.
    /// </summary>
    internal class SpanView
    {
        public SpanView(int start, int end)
            : this(new SpanNode(null, start, end))
        {
        }

        /// <summary>
        /// A value of int.MinValue means no marker; -1 leaves a source bound unset.
        /// </summary>
        public int Marker = int.MinValue;
        public int SourceStart = -1;
        public int SourceEnd = -1;
        public bool KeepTogether;

        private SpanView(SpanNode node)
        {
            this.node = node;
        }

        public int Start { get { return node.start; } }
        public int End
        {
            get { return node.end; }
            // The setter writes straight into the node, so Length follows it; Start cannot be set.
            set { node.end = value; }
        }
        public int Length { get { return End - Start; } }

        public SpanView[] SplitAt(int position, bool hitTest)
        {
            SpanNode[] nodes = node.SplitAt(position, hitTest);
            // The node returns null when position lies outside [Start, End).
            if (nodes == null) return null;
            SpanView[] views = new SpanView[nodes.Length];
            for (int i = 0; i < views.Length; i++)
            {
                SpanView view = new SpanView(nodes[i]);
                views[i] = view;
            }
            return views;
        }

        public void Apply(HtmlBox box, int start, int end)
        {
            // Depth starts at 0; beyond depth 100 the node stops merging ranges that are too
            // close.
            node.Insert(0, box, start, end);
        }

        public SpanNode GetNode(int position, bool before)
        {
            return node.GetNeighbor(position, before);
        }

        private SpanNode node;
    }
}
