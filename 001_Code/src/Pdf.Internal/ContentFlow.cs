/*
 * Lays out formatted content as a tree of flows, each owning a chain of LayoutBlock lines placed
 * on its parent's lines and a list of LayoutBox2 items. Content arrives as tokens, spacers and
 * inline open and close marks; the nested LineBuilder groups tokens into TokenLines, fits them to
 * the current line's width and commits them as items at the running vertical offset, moving on
 * through FillLines, which asks ancestors for new lines when a chain runs out. After layout,
 * ArrangeContent may shift items down for middle or bottom vertical alignment and align them
 * horizontally, BuildFragments turns item ranges into border rectangles per line, and Render draws
 * the text of the items and then of each child flow. Positions are a current line plus an offset
 * from its top, and saved Spacing states are mapped back to item, line and token indices through
 * ResolvePosition.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Acm;
using VELTELIX.Pdf.Contents;
using System.Collections;
namespace Pdf.Internal
{
    /// <summary>
    /// Render tree node for formatted content.
    /// </summary>
    internal class ContentFlow
    {
        // Constants
        public const float Tolerance = 0.005f;
        // Fields
        private AcmContent content;
        /// <summary>
        /// Flow whose lines this flow's lines are placed on; null for the root, whose
        /// RequestNextLine calls OnReset instead of asking upward.
        /// </summary>
        private ContentFlow parentFlow;
        private List<ContentFlow> children;
        /// <summary>
        /// Maps each child's content to its slot in children, so constructing a second flow for the
        /// same content replaces the earlier one in place instead of adding another entry.
        /// </summary>
        private Dictionary<AcmContent, int> childIndex;
        private LayoutBlock firstLine;
        private LayoutBlock lastLine;
        /// <summary>
        /// Line that new items are committed to; FillLines moves it forward, and LayoutBlock,
        /// ResetLines and SetPosition reassign it.
        /// </summary>
        private LayoutBlock currentLine;
        /// <summary>
        /// Distance from the top of currentLine to where the next item goes; LineBuilder.CommitLine
        /// advances it by each item's height.
        /// </summary>
        private float currentOffset;
        /// <summary>
        /// Parent's line on which this flow's current line was last placed; RequestNextLine steps
        /// it forward one parent line at a time.
        /// </summary>
        private LayoutBlock parentLine;
        /// <summary>
        /// Innermost inline opened by BeginBlock and not yet closed, or null when only this flow's
        /// own content is open; passed with each token to the token builder.
        /// </summary>
        private AcmContent currentInline;
        /// <summary>
        /// Sum of Zoom400 spacing heights given to AddSpacing; with seekGap it is the free space
        /// ComputeVerticalShift can move content into.
        /// </summary>
        private float spacerHeight;
        /// <summary>
        /// Last positive distance SeekPosition jumped over, also counted as free space for vertical
        /// alignment.
        /// </summary>
        private float seekGap;
        /// <summary>
        /// Number of slice items ShiftContent inserted ahead of the content; ResolvePosition adds
        /// it to saved item indices so states captured before the shift still point at the same
        /// items.
        /// </summary>
        private int verticalShift;
        private ContentFlow.LineBuilder lineBuilder;
        // Methods
        public void ClearState()
        {
            // Empties child registrations and items but leaves the line chain and the current
            // position as they are.
            if (children != null)
                children.Clear();
            if (childIndex != null)
                childIndex.Clear();
            items.Clear();
        }
        /// <summary>
        /// Committed boxes in layout order; spacer, filler and end-mark kinds sit among content
        /// lines, and ShiftContent and LayoutBlock rewrite this list in place.
        /// </summary>
        private List<LayoutBox2> items = new List<LayoutBox2>();
        /// <summary>
        /// Registers the new flow with its parent, creating the parent's child list and index on
        /// first use; a flow for content already registered takes over that child's slot, so child
        /// order follows first registration.
        /// </summary>
        public ContentFlow(ContentFlow parent, AcmContent content)
        {
            this.content = content;
            parentFlow = parent;
            if (parent != null)
            {
                if (parentFlow.children == null)
                {
                    parentFlow.children = new List<ContentFlow>();
                    parentFlow.childIndex = new Dictionary<AcmContent, int>();
                }
                int index = -1;
                if (parentFlow.childIndex.TryGetValue(content, out index))
                    parentFlow.children[index] = this;
                else
                {
                    parentFlow.childIndex[content] = parentFlow.children.Count;
                    parentFlow.children.Add(this);
                }
            }
            currentOffset = 0f;
            lineBuilder = new ContentFlow.LineBuilder(this);
        }
        /// <summary>
        /// Appends a line to this flow's chain, taking the page from the parent block when none is
        /// given. The first call also makes the line current; later calls only link it after
        /// lastLine and leave the current position untouched.
        /// </summary>
        public void AppendLine(PdfPage page, LayoutBlock parent, RectangleF bounds, bool isPinned)
        {
            if (page == null)
                page = parent.Page;
            if (firstLine == null)
            {
                LayoutBlock line = new LayoutBlock(this, page, parent, null, bounds, isPinned);
                firstLine = lastLine = currentLine = line;
            }
            else
            {
                lastLine = new LayoutBlock(this, page, parent, lastLine, bounds, isPinned);
            }
        }
        public AcmContent Content { get { return content; } }
        public ContentFlow Parent { get { return parentFlow; } }
        public LayoutBlock FirstLine { get { return firstLine; } }
        public LayoutBlock LastLine { get { return lastLine; } }
        /// <summary>
        /// Reading this before any line exists runs FillLines, which places the first line through
        /// OnLineStart.
        /// </summary>
        public LayoutBlock CurrentLine
        {
            get
            {
                if (currentLine == null)
                    FillLines();
                return currentLine;
            }
        }
        public float CurrentLineOffset { get { return currentOffset; } }
        /// <summary>
        /// Advances to the next line taller than Tolerance: with no line yet it calls OnLineStart,
        /// otherwise it steps to NextBlock, requesting more lines from the ancestors when the chain
        /// ends. Each step resets the offset to 0. Lines no taller than Tolerance are opened and
        /// passed over; the first taller one is closed and stays current.
        /// </summary>
        public void FillLines()
        {
            while (true)
            {
                if (currentLine == null)
                    OnLineStart();
                else
                {
                    if (
                      currentLine.NextBlock == null)
                        RequestNextLine();
                    currentLine = currentLine.NextBlock;
                }
                currentOffset = 0f;
                // Read through the property, so if the start hook left currentLine null this
                // re-enters FillLines.
                if (IsLineTooTall(CurrentLine))
                {
                    currentLine.Close();
                    return;
                }
                currentLine.Open();
            }
        }
        /// <summary>
        /// Decides where FillLines stops: by default any line more than Tolerance tall, so
        /// zero-height lines are skipped.
        /// </summary>
        protected virtual bool IsLineTooTall(LayoutBlock line)
        {
            return line.Height > Tolerance;
        }
        public virtual void OnLineEnd(LayoutBlock line)
        {
        }
        /// <summary>
        /// Extends this flow by one step of the parent: if the parent line in use is already the
        /// parent's last line, the parent first extends its own chain, recursing up to the root,
        /// where OnReset is called instead. The parent's next line then goes to PlaceLine; the base
        /// OnLinePlaced is empty, so this method links no line into this flow by itself.
        /// </summary>
        private void RequestNextLine()
        {
            if (parentFlow == null)
                OnReset();
            else
            {
                if (
                  parentLine == parentFlow.LastLine)
                    parentFlow.RequestNextLine();
                parentLine = parentLine.NextBlock;
                PlaceLine(parentLine);
            }
        }
        /// <summary>
        /// Default completion only fills lines up to the next line taller than Tolerance.
        /// </summary>
        internal virtual void CompleteLayout()
        {
            FillLines();
        }
        /// <summary>
        /// Requires a parent: the first line is placed on the parent's current line, which may
        /// itself run the parent's FillLines.
        /// </summary>
        protected virtual void OnLineStart()
        {
            PlaceLine(parentFlow.CurrentLine);
        }
        /// <summary>
        /// Runs the placement hook before recording the line as parentLine, so an override still
        /// sees the previous parentLine.
        /// </summary>
        protected void PlaceLine(LayoutBlock line)
        {
            OnLinePlaced(line);
            parentLine = line;
        }
        protected virtual void OnLinePlaced(LayoutBlock line)
        {
        }
        /// <summary>
        /// Called when the root flow runs out of lines; empty by default.
        /// </summary>
        protected virtual void OnReset()
        {
        }
        /// <summary>
        /// A null run makes LineBuilder.AppendRun commit the queued token lines instead of keeping
        /// the last group open for more tokens.
        /// </summary>
        public void FlushContent()
        {
            lineBuilder.AppendRun(null);
        }
        /// <summary>
        /// Only Zoom400 spacing counts toward spacerHeight; every kind is committed as its own item
        /// through AddSpacer.
        /// </summary>
        public void AddSpacing(float height, Magnification kind, ContentFlow nested)
        {
            if (kind == Magnification.Zoom400)
                spacerHeight += height;
            lineBuilder.AddSpacer(height, kind, nested);
        }
        /// <summary>
        /// A blank run of the given size, fitted like any other token.
        /// </summary>
        public void AddOffset(float x, float y)
        {
            lineBuilder.AppendRun(Token.CreateSpace(x, y));
        }
        /// <summary>
        /// Wraps an arbitrary object with its size and vertical metrics as one token.
        /// </summary>
        public void AddObject(object value, float width, float height, float ascent, float descent)
        {
            lineBuilder.AppendRun(Token.CreateValue(value, width, height, ascent, descent));
        }
        /// <summary>
        /// Opens an inline for the tokens that follow. It must be an inline and either a direct
        /// child of this flow's content with nothing open, or a child of the inline currently open;
        /// anything else throws InvalidOperationException. The open token carries the inline's left
        /// margin, border and padding width.
        /// </summary>
        public void BeginBlock(AcmContent inline)
        {
            if (inline.IsBlock)
                throw new InvalidOperationException();
            if (
              inline.Parent == content)
            {
                if (currentInline != null)
                    throw new InvalidOperationException();
            }
            else if (
inline.Parent != currentInline)
                throw new InvalidOperationException();
            currentInline = inline;
            lineBuilder.AppendRun(Token.CreateOpen(inline.GetEffectiveStyle().GetMarginBorderPadding().Left));
        }
        /// <summary>
        /// Closes the innermost inline with a token carrying its right edge width and makes its
        /// parent current, mapping this flow's own content back to null.
        /// </summary>
        public void EndBlock()
        {
            lineBuilder.AppendRun(Token.CreateClose(currentInline.GetEffectiveStyle().GetMarginBorderPadding().Right));
            currentInline = currentInline.Parent;
            if (
              currentInline == content)
                currentInline = null;
        }
        /// <summary>
        /// Snapshot of how much content has been taken in so far; ResolvePosition turns it back
        /// into a position.
        /// </summary>
        public Spacing CaptureState()
        {
            return lineBuilder.GetState();
        }
        public Spacing ResolvePosition(Spacing state)
        {
            int itemIndex = state.GroupIndex;
            int lineIndex = state.LeftStrip;
            int tokenIndex = state.RightStrip;
            itemIndex += verticalShift;
            while (tokenIndex > 0 || lineIndex > 0)
            {
                LayoutBox2 item = null;
                while (lineIndex > 0)
                {
                    // Running past the last item ends the walk at the end of the content.
                    if (ClampPosition(ref itemIndex, ref lineIndex, ref tokenIndex))
                        break;
                    item = items[itemIndex];
                    if (item.Lines == null)
                        itemIndex++;
                    else
                    {
                        if (lineIndex < item.Lines.Length)
                            break;
                        lineIndex -= item.Lines.Length;
                        itemIndex++;
                    }
                }
                if (ClampPosition(ref itemIndex, ref lineIndex, ref tokenIndex))
                    break;
                if (tokenIndex == 0)
                    break;
                item = items[itemIndex];
                if (item.Lines == null)
                    itemIndex++;
                else
                {
                    TokenLine line = item.Lines[lineIndex];
                    if (line.TokenCount > tokenIndex)
                        break;
                    tokenIndex -= line.TokenCount;
                    lineIndex++;
                }
            }
            return new Spacing(itemIndex, lineIndex, tokenIndex);
        }
        /// <summary>
        /// Pins an index past the list to the end: the last item with its line index equal to that
        /// item's line count (0 when it has no lines) and token 0, or all zeros for an empty list.
        /// Returns true when it did so, which stops the caller's walk.
        /// </summary>
        private bool ClampPosition(ref int itemIndex, ref int lineIndex, ref int tokenIndex)
        {
            LayoutBox2 item;
            if (itemIndex >= items.Count)
            {
                itemIndex = 0;
                lineIndex = 0;
                tokenIndex = 0;
                if (items.Count > 0)
                {
                    itemIndex = items.Count - 1;
                    item = items[itemIndex];
                    if (item.Lines != null)
                        lineIndex = item.Lines.Length;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// The usable span of a line is its full width from 0; LineBuilder takes right minus left
        /// as the available width.
        /// </summary>
        private void GetLineExtent(LayoutBlock line, out float left, out float right)
        {
            left = 0f;
            right = line.Width;
        }
        /// <summary>
        /// Sums margin, border and padding of the node's inline ancestors, starting above the node
        /// and stopping at the first non-inline ancestor, so the node's own edges are not included.
        /// </summary>
        private void GetInlinePadding(AcmContent node, out float left, out float right)
        {
            left = 0;
            right = 0;
            node = node.Parent;
            while (node != null && node.IsInline)
            {
                AcmPadding padding = node.GetMarginBorderPadding();
                left += padding.Left;
                right += padding.Right;
                node = node.Parent;
            }
        }
        /// <summary>
        /// Builds border rectangles for target over the items from start to end, one
        /// CellBorderBuilder per line the range touches. A null start means the first item and a
        /// null end means past the last item; when end lies inside an item (IsGoodSplit) that item
        /// is included and cut at the measured offset. Rectangles for items on one line go into one
        /// builder, flushed into the list whenever the line changes and once at the end.
        /// </summary>
        public CellBorderBuilder[] BuildFragments(AcmContent target, Spacing start, Spacing end)
        {
            if (start == null)
                start = new Spacing(0, 0, 0);
            if (end == null)
                end = new Spacing(items.Count, 0, 0);
            LayoutBlock line = null;
            CellBorderBuilder border = null;
            int first = start.GroupIndex;
            int last = end.GroupIndex;
            if (end.IsGoodSplit)
                last++;
            float leftPadding = 0;
            float rightPadding = 0;
            GetInlinePadding(target, out leftPadding, out rightPadding);
            AcmStyle style = target.GetEffectiveStyle();
            List<CellBorderBuilder> fragments = new List<CellBorderBuilder>();
            for (int index = first; index < last; index++)
            {
                LayoutBox2 item = items[index];
                // Items beyond the limit add no rectangle and do not switch lines.
                if (item.IsBeyondLimit)
                    continue;
                if (item.Container != line)
                {
                    if (line != null)
                        border.CollectFragments(fragments);
                    // For a Trailing item, each line strictly between the previous line and the
                    // item's line is covered whole, and on the item's line the area from its top
                    // down to the item is added, so the border runs unbroken. This branch starts
                    // from the previous item's line, so it needs an earlier item to have set one.
                    if (item.Kind == Magnification.Trailing)
                    {
                        line = line.NextBlock;
                        for (; line != item.Container; line = line.NextBlock)
                        {
                            border = new CellBorderBuilder(line, target);
                            border.AddRectangle(line.Bounds);
                            border.CollectFragments(fragments);
                        }
                        border = new CellBorderBuilder(line, target);
                        border.AddRectangle(new RectangleF(0, 0, line.Width, item.Bounds.Top));
                    }
                    else
                    {
                        line = item.Container;
                        border = new CellBorderBuilder(line, target);
                    }
                }
                float top = item.Bounds.Top;
                float height = item.Bounds.Height;
                float left = item.Bounds.Left;
                float right = left + item.Bounds.Width;
                // Only inline targets with positive height are trimmed: the left edge moves in by
                // the ancestors' left edges plus the item's alignment offset, the right edge moves
                // in by their right edges, and a negative width is clamped to zero.
                if (item.Bounds.Height > 0 && target.IsInline)
                {
                    left += leftPadding + item.AlignOffset;
                    right -= rightPadding;
                    if (right < left)
                        right = left;
                    // A start inside this item replaces the left edge with the measured offset of
                    // its line and token.
                    if (index == first && start.IsGoodSplit)
                    {
                        left = item.MeasureOffset(start.LeftStrip, start.RightStrip);
                    }
                    if (index == last - 1)
                    {
                        if (end.IsGoodSplit)
                            right = item.MeasureOffset(end.LeftStrip, end.RightStrip);
                        else
                        {
                            // Without a split end, the right edge is set by MeasureOffset(-1, -1)
                            // only when target is the last inline before a block boundary:
                            // climbing through ancestors without a next sibling reaches this
                            // flow's content or a block, or the next sibling found is itself a
                            // block.
                            bool atBlockEnd = false;
                            AcmContent node = target;
                            AcmContent next = node.NextSibling;
                            while (next == null)
                            {
                                node = node.Parent;
                                if (node == null)
                                    break;
                                if (node == content || node.IsBlock)
                                {
                                    atBlockEnd = true;
                                    break;
                                }
                                next = node.NextSibling;
                            }
                            if (next != null &&
                              next.IsBlock)
                                atBlockEnd = true;
                            if (atBlockEnd)
                                right = item.MeasureOffset(-1, -1);
                        }
                    }
                }
                border.AddRectangle(new RectangleF(left, top, right - left, height));
            }
            if (border != null)
            {
                border.CollectFragments(fragments);
            }
            // Edge modes are assigned across all fragments of the call, not per line.
            return ApplyFragmentEdges(fragments.ToArray());
        }
        /// <summary>
        /// Marks each fragment by its place in the sequence: a lone fragment is Whole, otherwise
        /// the first is Top, the last Bottom and those between Always. Example: three fragments get
        /// Top, Always, Bottom.
        /// </summary>
        internal static CellBorderBuilder[] ApplyFragmentEdges(CellBorderBuilder[] fragments)
        {
            for (int index = 0; index < fragments.Length; index++)
            {
                CellBorderBuilder fragment = fragments[index];
                if (fragments.Length == 1)
                    fragment.SetSplitMode(BreakKind.Whole);
                else if (
index == 0)
                    fragment.SetSplitMode(BreakKind.Top);
                else if (
index == fragments.Length - 1)
                    fragment.SetSplitMode(BreakKind.Bottom);
                else
                    fragment.SetSplitMode(BreakKind.Always);
            }
            return fragments;
        }
        /// <summary>
        /// Draws the text of each item with nonzero height, text and within the limit, then renders
        /// each child flow in registration order. The text layer is fetched again only when an
        /// item's page differs from that of the previous drawn item.
        /// </summary>
        public void Render(AcmRender render)
        {
            PdfPage page = null;
            PdfTextLayer layer =
null;
            for (int index = 0; index < items.Count; index++)
            {
                LayoutBox2 item = items[index];
                if (item.Bounds.Height == 0)
                    continue;
                if (!item.HasText)
                    continue;
                if (item.IsBeyondLimit)
                    continue;
                if (
                  item.Container.Page != page)
                {
                    page = item.Container.Page;
                    layer = render.GetTextLayer(page);
                }
                TextRun2[] runs = TextRun2.CreateRuns(item);
                if (runs != null)
                {
                    foreach (TextRun2 run in runs)
                    {
                        run.Draw(layer);
                    }
                }
            }
            if (children != null)
            {
                foreach (ContentFlow child in children)
                {
                    child.Render(render);
                }
            }
        }
        /// <summary>
        /// Lets each line split itself, reading NextBlock before the split so the walk follows the
        /// chain as it stood, then moves to CreateStartPosition and recomputes lastLine by walking
        /// from firstLine. With the base start position and no lines, the mark is null and
        /// SetPosition throws ArgumentException.
        /// </summary>
        public void RelayoutLines()
        {
            LayoutBlock line = FirstLine;
            while (line != null)
            {
                LayoutBlock next = line.NextBlock;
                line.SplitIntoFragments();
                line = next;
            }
            PositionedMark start = CreateStartPosition();
            SetPosition(start);
            line = firstLine;
            lastLine = firstLine;
            while (line != null)
            {
                lastLine = line;
                line = line.NextBlock;
            }
        }
        /// <summary>
        /// Nearest PageLayoutFlow among this flow and its ancestors, or null;
        /// LineBuilder.CommitLine needs one to exist.
        /// </summary>
        public PageLayoutFlow FindPageFlow()
        {
            for (ContentFlow flow = this; flow != null; flow = flow.Parent)
            {
                if (flow is PageLayoutFlow)
                    return (PageLayoutFlow)flow;
            }
            return null;
        }
        public void AddItem(LayoutBox2 item)
        {
            items.Add(item);
        }
        /// <summary>
        /// A position must name a line; the offset is taken as given, with no check against the
        /// line's height.
        /// </summary>
        public void SetPosition(PositionedMark position)
        {
            if (position.Mark == null)
                throw new ArgumentException();
            currentLine = position.Mark;
            currentOffset = position.Offset;
        }
        public PositionedMark GetPosition()
        {
            return new PositionedMark(currentLine, currentOffset);
        }
        public LayoutBox2 GetItem(int index)
        {
            return items[index];
        }
        /// <summary>
        /// Hands out the live list, so changes made through it affect this flow directly.
        /// </summary>
        internal List<LayoutBox2> GetItems()
        {
            return items;
        }
        /// <summary>
        /// Walks forward, requesting lines as needed, to the first line of this flow whose Parent
        /// is the given mark, and converts the offset into that line's coordinates by subtracting
        /// its top. Example: offset 120 with a matching line whose top is 100 gives 20. A forward
        /// jump is stored in seekGap for vertical alignment. The mark must be the parent of the
        /// current line or of a later one.
        /// </summary>
        public void SeekPosition(PositionedMark position)
        {
            PositionedMark previous = GetPosition();
            LayoutBlock line = currentLine;
            while (line.Parent != position.Mark)
            {
                if (line.NextBlock == null)
                    RequestNextLine();
                line = line.NextBlock;
            }
            PositionedMark target = new PositionedMark(line, position.Offset - line.Bounds.Top);
            float distance = PositionedMark.DistanceBetween(previous, target);
            if (distance > 0)
                seekGap = distance;
            SetPosition(target);
        }
        /// <summary>
        /// Applies alignment once layout is done. Only when target is this flow's own content is
        /// verticalShift recomputed, clamped to at least 0 because ShiftContent reports failure as
        /// -2; otherwise the previous value stays. Non-left horizontal alignment is applied to
        /// every Sized item that has lines. Returns true when content was shifted down.
        /// </summary>
        public virtual bool ArrangeContent(AcmContent target)
        {
            if (target == content)
                verticalShift = Math.Max(0, ComputeVerticalShift());
            AcmHorizontalAlign align = content.GetHorizontalAlign();
            if (align != AcmHorizontalAlign.Left)
            {
                for (int index = 0; index < items.Count; index++)
                {
                    LayoutBox2 item = items[index];
                    if (item.Kind != Magnification.Sized)
                        continue;
                    if (item.Lines == null || item.Lines.Length == 0)
                        continue;
                    item.Align(align);
                }
            }
            return verticalShift > 0;
        }
        /// <summary>
        /// Works out how far to push content down: nothing when there are no items, alignment is
        /// Top, there is no free space, lines differ in width, or any descendant is positioned or a
        /// page break. Free space is spacerHeight plus seekGap, taken whole except for Middle,
        /// where it is halved; example: 40 of spacing with Middle shifts by 20. The result is what
        /// ShiftContent returns.
        /// </summary>
        private int ComputeVerticalShift()
        {
            if (items.Count == 0)
                return 0;
            AcmVerticalAlign align = content.GetVerticalAlign();
            if (align == AcmVerticalAlign.Top)
                return 0;
            if (spacerHeight + seekGap == 0)
                return 0;
            bool sameWidth = true;
            LayoutBlock line = FirstLine;
            float width = line.Width;
            line = line.NextBlock;
            while (line != null)
            {
                if (line.Width != width)
                {
                    sameWidth = false;
                    break;
                }
                line = line.NextBlock;
            }
            if (!sameWidth)
                return 0;
            if (!CanShiftVertically(Content))
                return 0;
            float shift = spacerHeight + seekGap;
            if (align == AcmVerticalAlign.Middle)
                shift /= 2;
            return ShiftContent(shift);
        }
        /// <summary>
        /// Recursive over all descendants; one positioned child or page break anywhere below rules
        /// the shift out.
        /// </summary>
        private bool CanShiftVertically(AcmContent parent)
        {
            using (IEnumerator<AcmContent> enumerator = parent.Children.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    AcmContent child = enumerator.Current;
                    if (child.IsPositioned())
                        return false;
                    if (child is AcmPageBreak)
                        return false;
                    if (!CanShiftVertically(child))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Pushes content down by inserting Zoom400 filler slices before the first non-Leading item
        /// and reflowing everything after them. Slices are measured before the list is touched, so
        /// a -2 return (no non-Leading item, or too few lines) leaves items unchanged. Returns the
        /// number of slices inserted, which becomes verticalShift.
        /// </summary>
        private int ShiftContent(float shift)
        {
            // y collects the heights of the leading items, giving the offset on the first content
            // item's line where the inserted space starts.
            float y = 0f;
            int firstIndex = -1;
            for (int index = 0; index < items.Count; index++)
            {
                LayoutBox2 item = items[index];
                if (item.Kind != Magnification.Leading)
                {
                    firstIndex = index;
                    break;
                }
                y += item.Height;
            }
            if (firstIndex < 0)
                return -2;
            LayoutBlock startLine = items[firstIndex].Container;
            List<LineSlice> slices = new List<LineSlice>();
            LayoutBlock line = startLine;
            // Each slice runs to the bottom of its line unless the rest of the shift fits within
            // Tolerance of it. Example: line height 100, y 30 and shift 90 give a 70 slice there
            // and a 20 slice at the top of the next line.
            while (shift > 0)
            {
                if (line == null)
                    return -2;
                float lineHeight = line.Height;
                if (y + shift > lineHeight + Tolerance)
                {
                    float remaining = lineHeight - y;
                    slices.Add(new LineSlice(line, new RectangleF(0, y, line.Width, remaining)));
                    shift -= remaining;
                    line = line.NextBlock;
                    y = 0f;
                }
                else
                {
                    slices.Add(new LineSlice(line, new RectangleF(0, y, line.Width, shift)));
                    y += shift;
                    shift = 0f;
                }
            }
            int sliceCount = slices.Count;
            // The old end of content is the end mark's top when the list ends with one, else the
            // current position; the end mark is lifted out and put back last.
            float endOffset = currentOffset;
            LayoutBlock endLine = currentLine;
            LayoutBox2 endMark = items[items.Count - 1];
            if (endMark.Kind == Magnification.EndMark)
            {
                endOffset = endMark.Bounds.Top;
                items.RemoveAt(items.Count - 1);
            }
            else endMark = null;
            PositionedMark oldEnd = new PositionedMark(endLine, endOffset);
            // Trailing Zoom400 items are the space being moved to the front, so they are dropped
            // before the slices go in.
            while (items.Count > 0)
            {
                LayoutBox2 last = items[items.Count - 1];
                if (last.Kind == Magnification.Zoom400)
                    items.RemoveAt(items.Count - 1);
                else
                {
                    break;
                }
            }
            // After this loop line and y sit at the bottom of the last slice, where reflow
            // continues.
            for (int index = 0; index < sliceCount; index++)
            {
                LineSlice slice = slices[index];
                line = slice.Line;
                y = slice.Bounds.Bottom;
                items.Insert(firstIndex + index, new LayoutBox2(line, slice.Bounds, 0, 0, 0,
null, Magnification.Zoom400, null));
            }
            firstIndex += sliceCount;
            int count = items.Count;
            // Reflows the items after the slices. A Nested item is pinned at zero height, its flow
            // is laid out again from there, and the item after it, which must exist, is pinned on
            // the parent of the current line of the nested content's render-node flow, at that
            // flow's offset plus its line's top. Other items stay on the current line when they
            // fit and otherwise retry at the top of the next line.
            for (int index = firstIndex; index < count; index++)
            {
                LayoutBox2 item = items[index];
                if (item.Kind == Magnification.Nested)
                {
                    ContentFlow nested = item.LayoutContext;
                    item.SetContainerAndBounds(line, new RectangleF(0, y, line.Width,
0));
                    nested.LayoutBlock(line, y);
                    nested = nested.Content.GetRenderNode().Flow;
                    index++;
                    item = items[index];
                    line = nested.CurrentLine.Parent;
                    y = nested.CurrentLineOffset + nested.CurrentLine.Bounds.Top;
                    item.SetContainerAndBounds(line, new RectangleF(0, y, line.Width, 0));
                    continue;
                }
                if (y + item.Bounds.Height <= line.Height)
                {
                    item.SetContainerAndBounds(line, new RectangleF(item.Bounds.Left, y, item.Bounds.Width, item.Bounds.Height));
                    y += item.Bounds.Height;
                    continue;
                }
                index--;
                line = line.NextBlock;
                y = 0f;
            }
            // Anything appended to the list beyond the count recorded before the reflow is
            // discarded.
            if (items.Count > count)
                items.RemoveRange(count, items.Count - count);
            // When content now ends above the old end, Zoom400 fillers cover the rest of each line
            // down to the old end line and then down to the old end offset, so the flow's total
            // height stays as it was.
            PositionedMark newEnd = new PositionedMark(line, y);
            int comparison = PositionedMark.CompareMarks(newEnd, oldEnd);
            if (comparison < 0)
            {
                while (true)
                {
                    if (line != endLine)
                    {
                        if (y < line.Height)
                        {
                            LayoutBox2 filler = new LayoutBox2(line, new RectangleF(0, y, line.Width, line.Height - y),
0, 0, 0, null, Magnification.Zoom400, null);
                            items.Add(filler);
                        }
                        line = line.NextBlock;
                        y = 0f;
                        continue;
                    }
                    if (y < endOffset)
                    {
                        LayoutBox2 filler = new LayoutBox2(line,
new RectangleF(0, y, line.Width, endOffset - y), 0, 0, 0, null, Magnification.Zoom400, null);
                        items.Add(filler);
                        y = endOffset;
                    }
                    break;
                }
            }
            // The original end mark is put back unchanged as the last item.
            if (endMark != null)
                items.Add(endMark);
            return sliceCount;
        }
        /// <summary>
        /// Base version forgets the whole line chain and ignores both arguments, so the next
        /// CurrentLine read starts over through FillLines and OnLineStart.
        /// </summary>
        protected virtual void ResetLines(LayoutBlock startLine, float startOffset)
        {
            firstLine = null;
            lastLine = null;
            currentLine = null;
            currentOffset = 0f;
        }
        /// <summary>
        /// Lays the existing items out again on a fresh line chain and returns the height used,
        /// counted from the top of the first line: the heights of all lines left behind plus the
        /// final offset. Nested flows are laid out at the matching parent position as they are met.
        /// The first Zoom400 or EndMark item and everything after it are dropped; fillers are then
        /// added when the style's Height exceeds the measured content height, and a new end mark is
        /// placed last. An empty list returns 0 without resetting anything.
        /// </summary>
        protected virtual float LayoutBlock(LayoutBlock startLine, float startOffset)
        {
            if (items.Count == 0)
                return 0;
            ResetLines(startLine, startOffset);
            LayoutBox2 endMark = items[items.Count - 1];
            if (endMark.Kind != Magnification.EndMark)
                endMark = null;
            float y = 0;
            float total = 0;
            float? sizedStart = null;
            float contentHeight = 0;
            // Reading CurrentLine after the reset builds the first line.
            LayoutBlock line = CurrentLine;
            float? height;
            for (int index = 0; index < items.Count; index++)
            {
                LayoutBox2 item = items[index];
                if (item.Kind == Magnification.Nested)
                {
                    ContentFlow nested = item.LayoutContext;
                    // The nested flow gets the parent line and this line's top plus y, the same
                    // point in the parent's coordinates.
                    contentHeight += nested.LayoutBlock(line.Parent, y + line.Bounds.Top);
                }
                if (item.Kind == Magnification.Zoom400 || item.Kind == Magnification.EndMark)
                {
                    while (items.Count > index)
                        items.RemoveAt(index);
                    break;
                }
                // contentHeight counts from the latest Sized item's top: at each line change the
                // part of the line below sizedStart is added and sizedStart moves to 0 for the
                // next line, and at the end the part down to y is added.
                if (item.Kind == Magnification.Sized)
                    sizedStart = y;
                // An item that does not fit moves to the next line, requesting one if the chain
                // ends, and is retried there.
                if (y + item.Height > line.Height)
                {
                    if (line.NextBlock == null)
                        RequestNextLine();
                    total += line.Height;
                    if (sizedStart != null)
                    {
                        contentHeight += Math.Max(line.Height - sizedStart.Value, 0);
                        sizedStart = 0f;
                    }
                    line = line.NextBlock;
                    y = 0f;
                    index--;
                }
                else
                {
                    item.SetContainerAndBounds(line, new RectangleF(0, y, line.Width, item.Height));
                    y += item.Height;
                }
            }
            if (sizedStart != null)
                contentHeight += Math.Max(y - sizedStart.Value, 0);
            // Fillers make up the gap to the style height, spanning lines if needed. Example:
            // height 50, contentHeight 30 and y 60 on a 100 line give one 20 filler and y 80; with
            // y 80 instead, the 20 filler reaches the bottom exactly and layout moves on to the
            // next line.
            height = content.GetEffectiveStyle().Height;
            if (height != null &&
              height.Value > contentHeight)
            {
                float remaining = height.Value - contentHeight;
                while (remaining > 0)
                {
                    if (y + remaining < line.Height)
                    {
                        LayoutBox2 filler = new LayoutBox2(line, new RectangleF(0, y, line.Width, remaining), 0, 0, 0, null, Magnification.Zoom400, null);
                        items.Add(filler);
                        y += remaining;
                        remaining = 0;
                    }
                    else
                    {
                        if (y < line.Height)
                        {
                            LayoutBox2 filler = new LayoutBox2(line, new RectangleF(0, y, line.Width, line.Height - y), 0, 0, 0, null, Magnification.Zoom400, null);
                            items.Add(filler);
                            remaining -= line.Height - y;
                        }
                        total += line.Height;
                        y = 0f;
                        if (line.NextBlock == null)
                            RequestNextLine();
                        line = line.NextBlock;
                    }
                }
            }
            // The end mark is recreated on the line that has room for its height, moving to the
            // next line if needed.
            if (endMark != null)
            {
                if (y + endMark.Height > line.Height)
                {
                    if (line.NextBlock == null)
                        RequestNextLine();
                    total += line.Height;
                    line = line.NextBlock;
                    y = 0f;
                }
                endMark =
new LayoutBox2(line, new RectangleF(0, y, line.Width, endMark.Height), 0f, 0f, 0f, null, Magnification.EndMark, null);
                items.Add(endMark);
                y += endMark.Height;
            }
            // The end becomes the current position, so later content continues after this block.
            total += y;
            currentLine = line;
            currentOffset = y;
            return total;
        }
        /// <summary>
        /// Base start is the top of the first line; SetPosition rejects it when there is no line.
        /// </summary>
        protected virtual PositionedMark CreateStartPosition()
        {
            return new PositionedMark(firstLine, 0);
        }
        /// <summary>
        /// Moves the position down by distance, crossing lines through FillLines, and returns how
        /// far it actually went; within Tolerance of a line's bottom the step is clamped to the
        /// bottom. Example: line height 100, offset 90 and distance 30 use the 10 left, move to the
        /// next line and end at offset 20, returning 30; distance 10.003 ends at offset 100 and
        /// returns 10. Zero or negative distance returns 0.
        /// </summary>
        public float AdvanceBy(float distance)
        {
            float advanced = 0;
            while (distance > 0)
            {
                float available = currentLine.Height - currentOffset;
                if (distance < available + Tolerance)
                {
                    currentOffset += distance;
                    advanced += distance;
                    float overflow = currentOffset - currentLine.Height;
                    if (overflow > 0)
                    {
                        currentOffset = currentLine.Height;
                        advanced -= overflow;
                    }
                    break;
                }
                distance -= available;
                advanced += available;
                FillLines();
            }
            return advanced;
        }
        /// <summary>
        /// Fits tokens into committed items for its owner. Tokens go to the token builder, finished
        /// TokenLines wait in lines, the first fittedCount of them are known to fit the current
        /// item, and box holds their inline layout. Items are committed when the next TokenLine
        /// would overflow the width or on a flush; when the height outgrows the room left on the
        /// owner's line, the owner moves to its next line and fitting restarts without committing.
        /// </summary>
        public class LineBuilder
        {
            // Fields
            private ContentFlow owner;
            /// <summary>
            /// How many of the leading entries in lines fit the current item; reset to 0 after each
            /// commit and each restart.
            /// </summary>
            private int fittedCount;
            private AcmContent lineContent;
            private InlineBoxBuilder box;
            private float usedWidth;
            /// <summary>
            /// Line whose width was last measured; SyncLineWidth remeasures only when the owner's
            /// line changes.
            /// </summary>
            private LayoutBlock widthLine;
            private float availableWidth;
            private float lineHeight;
            /// <summary>
            /// global:: is needed because inside ContentFlow the bare name LineBuilder refers to
            /// this nested class.
            /// </summary>
            private global::Pdf.Internal.LineBuilder builder = new global::Pdf.Internal.LineBuilder();
            private List<TokenLine> lines = new List<TokenLine>();
            // Constructors
            public LineBuilder(ContentFlow owner)
            {
                this.owner = owner;
            }
            // Methods
            public void AppendRun(Token token)
            {
                // Each token is tagged with the inline open at the time, and every TokenLine the
                // builder completes is queued.
                builder.AddContent(owner.currentInline, token);
                TokenLine line = builder.Dequeue();
                while (line != null)
                {
                    lines.Add(line);
                    line = builder.Dequeue();
                }
                if (lines.Count > 0)
                    lines[0].RemoveOpenParen();
                // A new item begins when no content is recorded for it: its content is taken from
                // the first queued line, the width is refreshed and fitting restarts at zero
                // height.
                while (fittedCount < lines.Count)
                {
                    if (lineContent == null)
                    {
                        lineContent = lines[0].FirstContent;
                        SyncLineWidth();
                        StartLine(0f);
                    }
                    ProcessLine(lines[fittedCount]);
                }
                // Only a null token flushes: fitted lines are committed and the rest refitted
                // until none are left queued.
                while (token == null && lines.Count > 0)
                {
                    CommitLine(fittedCount - 1);
                    if (lines.Count == 0)
                        return;
                    while (fittedCount < lines.Count)
                        ProcessLine(lines[fittedCount]);
                }
            }
            private void SyncLineWidth()
            {
                // Cached by line, so repeated calls on the same owner line do not remeasure.
                if (
                  widthLine != owner.CurrentLine)
                {
                    widthLine = owner.CurrentLine;
                    float left;
                    float right;
                    owner.GetLineExtent(owner.CurrentLine, out left, out right);
                    availableWidth = right - left;
                }
            }
            private void StartLine(float height)
            {
                // A fresh inline box for the item's content; used width starts at its left inset
                // and fittedCount at 0, so queued lines are fitted again from the first.
                box = new InlineBoxBuilder(lineContent, owner.content);
                usedWidth = box.LeftInset;
                lineHeight = height;
                fittedCount = 0;
            }
            private void ProcessLine(TokenLine line)
            {
                // With no room left the fitted lines are committed; if none fit yet, this line is
                // forced in alone so an item always holds at least one line.
                if (usedWidth + box.RightInset >= availableWidth)
                {
                    if (fittedCount == 0)
                    {
                        box.AddLine(line);
                        CommitLine(fittedCount);
                    }
                    else
                        CommitLine(fittedCount - 1);
                    return;
                }
                // When AddLine reports a change, the item height is taken from the root box's Z.
                if (box.AddLine(line))
                    lineHeight = box.RootBox.Z;
                // If the grown height no longer fits below the owner's offset within Tolerance,
                // the owner moves to its next line and fitting restarts there; at offset 0 this
                // happens only on a line with a pinned ancestor.
                if ((owner.currentOffset > 0 || owner.CurrentLine.HasPinnedAncestor) && owner.currentOffset + lineHeight > owner.CurrentLine.Height + Tolerance)
                {
                    owner.FillLines();
                    SyncLineWidth();
                    StartLine(0f);
                    return;
                }
                // A trailing token of kind Both is left out of the fit test but still counted in
                // usedWidth once the line is accepted. Example: available 200, used 150, advance
                // 55 with a trailing 6, no pending advance or inset: 150 + 49 is 199, so it fits
                // and usedWidth becomes 205, which makes the next call commit.
                float width = line.TotalAdvance;
                if (line.Segments != null && line.Segments.Length > 0)
                {
                    TokenRun run = line.Segments[line.Segments.Length - 1];
                    if (run.Tokens != null && run.Tokens.Length > 0)
                    {
                        Token last = run.Tokens[run.Tokens.Length - 1];
                        if (last.Kind == TrimMode.Both)
                            width -= last.Advance;
                    }
                }
                if (fittedCount == 0 || usedWidth + width + line.PendingAdvance + box.RightInset <= availableWidth)
                {
                    usedWidth += line.TotalAdvance + line.PendingAdvance;
                    fittedCount++;
                }
                else
                {
                    // The shared box already contains the rejected line, so a new box is built
                    // from the fitted lines only before committing them.
                    InlineBoxBuilder fitted = new InlineBoxBuilder(lineContent, owner.content);
                    for (int index = 0; index < fittedCount; index++)
                    {
                        fitted.AddLine(lines[index]);
                    }
                    CommitLine(fittedCount - 1, fitted);
                }
            }
            /// <summary>
            /// Commits the first lastIndex + 1 queued lines as one item at the owner's offset, or
            /// none for -1 as spacers use. A minimum height above the measured height replaces it
            /// and moves the baseline down by half the difference; example: height 12 and minimum
            /// 16 give baseline plus 2 and height 16. The owner's offset grows by the item height
            /// and the page is marked visited on the nearest page flow.
            /// </summary>
            private LayoutBox2 CommitLine(int lastIndex, float height, float minHeight, float leftInset, float rightInset, float baseline, Magnification kind, ContentFlow nested)
            {
                TokenLine[] committed =
null;
                if (lastIndex >= 0)
                {
                    int count = lastIndex + 1;
                    committed = new TokenLine[count];
                    for (int index = 0; index < count; index++)
                    {
                        committed[index] = lines[index];
                    }
                    lines.RemoveRange(0, count);
                }
                if (minHeight > height)
                {
                    baseline += (minHeight - height) / 2f;
                    height = minHeight;
                }
                RectangleF bounds = new RectangleF(0, owner.currentOffset, availableWidth, height);
                LayoutBox2 item = new LayoutBox2(owner.CurrentLine, bounds, leftInset, rightInset, baseline, committed, kind, nested);
                owner.currentOffset += bounds.Height;
                owner.AddItem(item);
                owner.FindPageFlow().MarkPageVisited(owner.CurrentLine.Page);
                lineContent = null;
                fittedCount = 0;
                return item;
            }
            private void CommitLine(int lastIndex, InlineBoxBuilder lineBox)
            {
                // Runs the full inline layout first; if that changed the height by more than
                // Tolerance and the new height would cross the line bottom (at offset 0 only on a
                // line with a continuation), the owner moves to its next line and fitting restarts
                // instead of committing. The root box's Z is passed as the minimum height.
                float before = lineBox.RootBox.Height;
                lineBox.LayoutAll();
                float after = lineBox.RootBox.Height;
                if (Math.Abs(before - after) > Tolerance)
                {
                    if ((owner.currentOffset > 0 || owner.CurrentLine.HasContinuation) && owner.currentOffset + after > owner.CurrentLine.Height + Tolerance)
                    {
                        owner.FillLines();
                        SyncLineWidth();
                        StartLine(0f);
                        return;
                    }
                }
                LayoutBox2 item = CommitLine(lastIndex, lineBox.RootBox.Height, lineBox.RootBox.Z,
lineBox.LeftInset, lineBox.RightInset, lineBox.RootBox.BaselineOffset, Magnification.Sized, null);
                item.SetLineStyle(lineBox);
            }
            private void CommitLine(int lastIndex)
            {
                CommitLine(lastIndex, box);
            }
            public void AddSpacer(float height, Magnification kind, ContentFlow nested)
            {
                // A block's bottom spacing ends with the page it ends on: carried over, it would start the
                // next page (and a page break after the block would leave that page empty)
                if (kind == Magnification.EndMark && owner.currentOffset > 0 && owner.currentOffset + height > owner.CurrentLine.Height + Tolerance)
                    height = Math.Max(0f, owner.CurrentLine.Height - owner.currentOffset);
                // The owner moves to further lines until the spacer fits below the offset; on an
                // empty line without a continuation it is placed even when taller than the line.
                while ((owner.currentOffset > 0 || owner.CurrentLine.HasContinuation) && owner.currentOffset + height > owner.CurrentLine.Height + Tolerance)
                {
                    owner.FillLines();
                }
                SyncLineWidth();
                // Spacers carry no token lines, insets or baseline.
                CommitLine(-1, height, 0f, 0, 0, 0, kind, nested);
            }
            /// <summary>
            /// Item count, queued lines and tokens still pending in the builder; ResolvePosition
            /// reads them as item, line and token indices.
            /// </summary>
            public Spacing GetState()
            {
                return new Spacing(owner.items.Count, lines.Count, builder.PendingCount);
            }
        }
        /// <summary>
        /// Pairs a line with the rectangle of added space that ShiftContent inserts there as a
        /// filler item.
        /// </summary>
        private class LineSlice
        {
            private LayoutBlock line;
            private RectangleF bounds;
            public LineSlice(LayoutBlock line, RectangleF bounds)
            {
                this.line = line;
                this.bounds = bounds;
            }
            public LayoutBlock Line { get { return line; } }
            public RectangleF Bounds { get { return bounds; } }
        }
    }
}
