/*
 * Walks a flow's lines from a start mark, or from its first line, and measures the height of each
 * effective block. Consecutive lines that share an effective block form one group, and the tallest
 * of them sets the group's height; lines marked as opened are skipped. The walk stops at the
 * flow's current line, whose height is its current offset. Each group goes to ProcessItem, which
 * subclasses override, and the heights add up into TotalHeight.
 */
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
    internal class LayoutPass
    {
        private ContentFlow owner;
        private LayoutBlock firstItem;
        private LayoutBlock lastItem;
        private float totalHeight;
        private PositionedMark startPosition;
        /// <summary>
        /// True until the first block is processed, and only that block has the start offset
        /// removed.
        /// </summary>
        private bool isFirst = false;
        /// <summary>
        /// Untrimmed height of the last processed block, which BlockBox uses as the offset into
        /// LastItem.
        /// </summary>
        private float currentOffset = 0;

        public LayoutPass(ContentFlow flow, PositionedMark start)
        {
            this.owner = flow;
            this.startPosition = start;
            if(start == null)
                firstItem = flow.FirstLine.EffectiveBlock;
            else
                firstItem = start.Mark.EffectiveBlock;
            lastItem = flow.LastLine.EffectiveBlock;
        }

        public void Layout()
        {
            LayoutBlock block = null;
            float blockHeight = 0f;
            this.isFirst = true;
            for (LayoutBlock line = (startPosition != null) ? startPosition.Mark : owner.FirstLine; (line != null); line = line.NextBlock)
            {
                if((line.IsOpened != false))
                    continue;
                LayoutBlock effective = line.EffectiveBlock;
                // A change of effective block closes the previous group.
                if((effective != block))
                {
                    if((block != null))
                        ProcessBlock(block, blockHeight);
                    block = effective;
                    blockHeight = 0f;
                }
                bool isCurrent = false;
                float height = line.Height;
                if(((line == owner.CurrentLine)))
                {
                    height = owner.CurrentLineOffset;
                    isCurrent = true;
                }
                if((line.HasContinuation))
                {
                    height = height + line.Bounds.Top - line.EffectiveBlock.Bounds.Top;
                    // If the effective block is the current line, its current offset is used
                    // instead.
                    if(((line.EffectiveBlock == owner.CurrentLine)))
                    {
                        height = owner.CurrentLineOffset;
                        isCurrent = true;
                    }
                }
                if((height > blockHeight))
                    blockHeight = height;
                if((isCurrent != false))
                {
                    // Lines after the current line are not filled yet, so the walk ends here.
                    break;
                }
            }
            // The last open group is processed after the loop.
            this.ProcessBlock(block, blockHeight);
        }

        public ContentFlow Owner
        {
            get
            {
                return this.owner;
            }
        }

        public LayoutBlock FirstItem
        {
            get
            {
                return this.firstItem;
            }
        }

        public LayoutBlock LastItem
        {
            get
            {
                return this.lastItem;
            }
        }

        public float CurrentOffset
        {
            get
            {
                return this.currentOffset;
            }
        }

        public float TotalHeight
        {
            get
            {
                return this.totalHeight;
            }
        }

        private void ProcessBlock(LayoutBlock block, float height)
        {
            // Keeps the height before trimming; for the first block of a pass started at offset 15
            // with height 40, CurrentOffset is 40 but only 25 is added to TotalHeight.
            this.currentOffset = height;
            if((isFirst != false))
            {
                if(((this.startPosition != null) && (block == FirstItem)))
                    height = height - startPosition.Offset;
                if((height < 0))
                    height = 0;
                this.isFirst = false;
            }
            this.totalHeight = this.totalHeight + height;
            this.ProcessItem(block, height);
        }

        /// <summary>
        /// Called once per block in order; the base does nothing, so a plain pass only measures.
        /// </summary>
        protected virtual void ProcessItem(LayoutBlock item, float height)
        {
        }
    }
}
