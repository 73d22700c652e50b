/*
 * Lays out a block element inside its parent flow. The constructor anchors the block at the
 * parent's current line and offset, shifted by Top and Left when the block is positioned. After
 * the base layout, top padding is added and the position just after it becomes the start for later
 * passes. Each placed line gets bounds inset by margin, border and padding, narrowed to a fixed
 * width and aligned. Arrange then measures the content, fills it to a set height, adds bottom
 * padding, insets positioned content and collects border fragments, which also add edge markers to
 * the parent flow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
    internal class BlockBox : ContentFlow
    {
        /// <summary>
        /// Offset from the top of the start line where the first placed line begins; OnLinePlaced
        /// clears it to 0, so only the first line is shifted down.
        /// </summary>
        private float lineOffset;
        private LayoutBlock startLine;
        /// <summary>
        /// Set only for positioned blocks, as style Left plus the left margin-border-padding; when
        /// set it replaces the normal left inset and makes Arrange run the horizontal inset pass.
        /// </summary>
        private float? leftOffset;
        /// <summary>
        /// Style width when positive, otherwise 0; a line is narrowed to it only when it is smaller
        /// than the available width.
        /// </summary>
        private float fixedWidth = 0;
        /// <summary>
        /// Position just after the top padding, set by ApplyTopPadding; it starts the measuring
        /// pass and is what CreateStartPosition returns, so it stays null until CompleteLayout
        /// runs.
        /// </summary>
        private PositionedMark startPosition = null;
        /// <summary>
        /// Border fragments from the latest collection pass; null until CollectFragments runs.
        /// </summary>
        private CellBorderBuilder[] fragments = null;

        public BlockBox(ContentFlow parent, AcmBlock block)
            : base(parent, block)
        {
            float topOffset = 0;
            AcmStyle style = block.GetEffectiveStyle();
            // A positioned block with no Top or Left counts them as 0, so only its left inset
            // moves it.
            if (block.IsPositioned())
            {
                float? top = block.GetEffectiveStyle().Top;
                float? left = block.GetEffectiveStyle().Left;
                if (top == null) top = 0f;
                if (left == null) left = 0f;
                topOffset = top.Value;
                leftOffset = left.Value + block.GetMarginBorderPadding().Left;
            }
            LayoutBlock currentLine = parent.CurrentLine;
            // The block begins where the parent flow currently is, plus the positioned top offset.
            this.lineOffset = parent.CurrentLineOffset + topOffset;
            this.startLine = currentLine;
            float? width = style.Width;
            if (width != null && width.Value > 0)
            {
                this.fixedWidth = width.Value;
            }
        }

        protected override void ResetLines(LayoutBlock line, float offset)
        {
            base.ResetLines(line, offset);
            // Keeps the anchor in step with the base, so OnLineStart places the given line at the
            // given offset.
            this.startLine = line;
            this.lineOffset = offset;
        }

        public CellBorderBuilder[] Fragments
        {
            get
            {
                return this.fragments;
            }
        }

        protected void ApplyTopPadding()
        {
            AcmPadding padding = Content.GetEffectiveStyle().GetMarginBorderPadding();
            if((padding.Top > 0))
                AddSpacing(padding.Top, Magnification.Leading, null);
            // Taken after the padding, so measuring passes and CreateStartPosition begin below it.
            this.startPosition = GetPosition();
        }

        internal override void CompleteLayout()
        {
            base.CompleteLayout();
            ApplyTopPadding();
        }

        protected void SplitAcrossPages()
        {
            AcmStyle style = this.Content.GetEffectiveStyle();
            AcmBlock block = (this.Content as AcmBlock);
            // Only blocks that draw a border or have a positive height are measured; other blocks
            // keep their position as it is.
            if ((block.DrawsBorder()
                        || ((style.Height != null)
                        && (style.Height > 0))))
            {
                LayoutPass pass = new LayoutPass(this, this.startPosition);
                pass.Layout();
                float usedHeight = pass.TotalHeight;
                // Moves the flow to the end of the measured content before any filling.
                this.SetPosition(new PositionedMark(pass.LastItem, pass.CurrentOffset));
                if ((style.Height != null))
                {
                    // Fill the height.
                    float remaining = (style.Height.Value - usedHeight);
                    // Adds empty space until the set height is reached, splitting it over lines
                    // when it does not fit; height 100 with 40 used leaves 60, and on a line of
                    // height 50 at offset 30 the first step adds 20 and leaves 40.
                    while ((remaining > Tolerance))
                    {
                        float lineHeight = CurrentLine.Height;
                        // A line filled to within Tolerance is closed with FillLines before more
                        // space is added.
                        if ((this.CurrentLineOffset + Tolerance) >= lineHeight)
                        {
                            this.FillLines();
                        }
                        if ((this.CurrentLineOffset + remaining) > (lineHeight + Tolerance))
                        {
                            float available = (lineHeight - this.CurrentLineOffset);
                            AddSpacing(available, Magnification.Zoom400, null);
                            remaining = (remaining - available);
                        }
                        else
                        {
                            AddSpacing(remaining, Magnification.Zoom400, null);
                            remaining = 0;
                        }
                    }
                }
            }
        }

        protected void ApplyBottomPadding()
        {
            AcmPadding padding = (this.Content as AcmBlock).GetMarginBorderPadding();
            if((padding.Bottom > 0))
                AddSpacing(padding.Bottom, Magnification.EndMark, null);
        }

        protected override void OnLineStart()
        {
            PlaceLine(this.startLine);
        }

        protected override void OnLinePlaced(LayoutBlock line)
        {
            RectangleF bounds = line.Bounds;
            float top = this.lineOffset;
            float left = (Content.GetMarginBorderPadding().Left);
            if (leftOffset != null)
                left = this.leftOffset.Value;
            float fullWidth = (bounds.Width - left - Content.GetMarginBorderPadding().Right);
            float width = fullWidth;
            if (fixedWidth > 0 && fixedWidth < width)
                width = fixedWidth;
            // Only the first placed line loses lineOffset from its height; negative sizes are
            // clamped to 0.
            float height = (bounds.Height - lineOffset);
            if ((width < 0))
                width = 0;
            if ((height < 0))
                height = 0;
            bounds = new RectangleF(left, top, width, height);
            AlignHorizontally(fullWidth, ref bounds);
            base.AppendLine(null, line, bounds, (top > 0));
            this.lineOffset = 0;
        }

        internal bool AlignHorizontally(float fullWidth, ref RectangleF bounds)
        {
            // Alignment applies only when the line was narrowed by more than Tolerance; the parent
            // block's alignment decides, and any alignment other than right or center leaves X
            // unchanged and returns false.
            if ((Math.Abs(fullWidth - bounds.Width) > Tolerance))
            {
                AcmHorizontalAlign align = Content.BlockParent.GetHorizontalAlign();
                if (align == AcmHorizontalAlign.Right)
                {
                    bounds.X = bounds.X + fullWidth - bounds.Width;
                    return true;
                }
                if (align == AcmHorizontalAlign.Center)
                {
                    bounds.X = bounds.X + (fullWidth - bounds.Width) / 2;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Order matters: content is flushed before it is measured, the height fill comes before
        /// bottom padding so the padding follows it, and fragments are collected last over the
        /// final lines.
        /// </summary>
        public void Arrange()
        {
            FlushContent();
            this.SplitAcrossPages();
            this.ApplyBottomPadding();
            this.ApplyLeftIndent();
            this.CollectFragments();
        }

        protected void ApplyLeftIndent()
        {
            if((this.leftOffset != null))
            {
                new HorizontalInsetPass(this).Layout();
            }
        }

        public override bool ArrangeContent(AcmContent content)
        {
            if (base.ArrangeContent(content))
            {
                this.CollectFragments();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the fragment pass over all lines from the first, not from the start position; with
        /// updateParent false the parent flow is left untouched.
        /// </summary>
        public void CollectFragments(bool updateParent)
        {
            FragmentCollector collector = new FragmentCollector(this, updateParent);
            collector.Layout();
            this.fragments = ContentFlow.ApplyFragmentEdges(collector.Fragments);
        }

        protected void CollectFragments()
        {
            CollectFragments(true);
        }

        protected override bool IsLineTooTall(LayoutBlock line)
        {
            // A line the base finds too tall is still accepted when the style sets a width, the
            // line is narrower than that width and its page was already visited by the page flow.
            if ((base.IsLineTooTall(line) == false))
            {
                return false;
            }
            float? width = this.Content.GetEffectiveStyle().Width;
            if (width != null)
            {
                if ((line.Bounds.Width < width.Value))
                {
                    if (FindPageFlow().IsPageVisited(line.Page))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected override PositionedMark CreateStartPosition()
        {
            return this.startPosition;
        }

        /// <summary>
        /// Pushes the block's left and right insets into the parent fragments of each measured
        /// block; Arrange runs it only for positioned blocks.
        /// </summary>
        private class HorizontalInsetPass : LayoutPass
        {
            private float leftInset;
            private float rightInset;
            public HorizontalInsetPass(ContentFlow flow)
                : base(flow, null)
            {
                leftInset = flow.Content.GetMarginBorderPadding().Left;
                rightInset = flow.Content.GetMarginBorderPadding().Right;
            }

            protected override void ProcessItem(LayoutBlock item, float height)
            {
                item.UpdateParentFragments(height, leftInset, rightInset);
            }
        }

        /// <summary>
        /// Builds one border rectangle per effective block, widened by the horizontal insets and
        /// shifted left by the left inset so it surrounds the padding, with the height the pass
        /// measured.
        /// </summary>
        private class FragmentCollector : LayoutPass
        {
            private List<CellBorderBuilder> fragments = new List<CellBorderBuilder>();
            private bool updateParent;

            public FragmentCollector(ContentFlow flow, bool updateParent)
                : base(flow, null)
            {
                this.updateParent = updateParent;
            }

            protected override void ProcessItem(LayoutBlock item, float height)
            {
                AcmStyle style = base.Owner.Content.GetEffectiveStyle();
                float width = item.Bounds.Width;
                width = width + style.GetMarginBorderPadding().Horizontal;
                RectangleF rect = new RectangleF(-style.GetMarginBorderPadding().Left, 0, width, height);
                CellBorderBuilder builder = new CellBorderBuilder(item, base.Owner.Content);
                builder.AddRectangle(rect);
                builder.CollectFragments(fragments);
                // Zero-height boxes mark the top of the first block and the bottom of the last in
                // the coordinates of the block's parent; a block that is both first and last gets
                // both.
                if((updateParent && base.Owner.Parent != null))
                {
                    if ((item == FirstItem || item == LastItem))
                    {
                        rect.Offset(item.Bounds.Location);
                        if (item == FirstItem)
                        {
                            LayoutBox2 box = new LayoutBox2(
                                item.Parent,
                                new RectangleF(rect.X, rect.Y,
                                rect.Width, 0),
                                0, 0, 0, null,
                                Magnification.Nested,
                                base.Owner
                                );
                            base.Owner.Parent.AddItem(box);
                        }
                        if (item == LastItem)
                        {
                            LayoutBox2 box = new LayoutBox2(
                                item.Parent,
                                new RectangleF(rect.X, rect.Bottom,
                                rect.Width, 0),
                                0, 0, 0, null,
                                Magnification.Trailing,
                                base.Owner
                                );
                            base.Owner.Parent.AddItem(box);
                        }
                        // A non-positioned block moves the parent's position to its bottom so
                        // following content continues below it; a positioned block leaves the
                        // parent's position where it was.
                        if (((item == LastItem) && (base.Owner.Content.IsPositioned() == false)))
                            base.Owner.Parent.SetPosition(new PositionedMark(item.Parent, rect.Bottom));
                    }
                }
            }

            public CellBorderBuilder[] Fragments
            {
                get
                {
                    // Returns a new array on each read.
                    return this.fragments.ToArray();
                }
            }
        }

    }
}
