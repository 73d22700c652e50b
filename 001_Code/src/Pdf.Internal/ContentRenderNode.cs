/*
 * Builds a tree of render nodes, one per content, that works out each content's effective style
 * and drives its layout into a ContentFlow. A root node wraps a given flow. Each child node merges
 * styles when it is constructed, and then BeginLayout and EndLayout bracket its layout. Block
 * contents flush the parent flow and get a flow of their own. Inline contents record start and end
 * Spacing states in the flow they share with their parent. Those states later feed fragment
 * building in GetPageRuns and the margin and border measurements, which walk the line's box tree
 * and the content's sibling and ancestor chain.
 */
using System;
using System.Collections.Generic;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Acm;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
  internal class ContentRenderNode
  {
    private AcmRender render;
    private ContentRenderNode parent;
    private AcmContent content;
    /// <summary>
    /// Style sheets visible to this node: the parent's lookup, extended by a new ChainedStyleLookup
    /// when this content has its own StyleSheet. It stays null at the root, whose constructor never
    /// sets it.
    /// </summary>
    private ChainedStyleLookup styleLookup;

    /// <summary>
    /// Flow this node lays out into. For a child it stays null until CreateLayout returns one, and
    /// until then the Flow property falls back to the parent's.
    /// </summary>
    private ContentFlow flow;
    /// <summary>
    /// Positions in the parent flow captured around an inline content. They stay null for block or
    /// suppressed contents.
    /// </summary>
    private Spacing startState;
    private Spacing endState;
    /// <summary>
    /// Cached result of GetPageRuns, filled on the first successful call.
    /// </summary>
    private CellBorderBuilder[] pageRuns;

    public ContentRenderNode(AcmRender acmRender, ContentFlow containerBuilder)
    {
      this.render = acmRender;
      this.flow = containerBuilder;
    }

    public ContentRenderNode(ContentRenderNode parent, AcmContent content)
    {
      this.parent = parent;
      this.content = content;
      this.render = this.parent.render;

      AcmStyle parentStyle = null;
      AcmContent parentContent = this.content.Parent;
      if (parentContent != null) parentStyle = parentContent.GetEffectiveStyle();
      if (this.content.StyleSheet != null) this.styleLookup = new ChainedStyleLookup(this.parent.styleLookup, this.content.StyleSheet);
      else this.styleLookup = this.parent.styleLookup;
      AcmStyle linkedStyle = null;
      if (this.styleLookup != null && !string.IsNullOrEmpty(this.content.StyleName))
      {
        linkedStyle = this.styleLookup[this.content.StyleName];
      }
      // The content's own style is merged first with the style looked up by StyleName, if any, and
      // that result is then merged with the parent content's effective style. Only the final
      // result is stored on the content.
      AcmStyle mergedStyle = this.content.CreateOwnStyle();
      
      mergedStyle = AcmStyle.Merge(linkedStyle, mergedStyle, false);
      mergedStyle = AcmStyle.Merge(parentStyle, mergedStyle, true);
      this.content.SetEffectiveStyle(mergedStyle);
    }

    public AcmRender Renderer
    {
      get { return this.render; }
    }

    public AcmContent Content
    {
      get { return this.content; }
    }

    public ContentFlow Flow
    {
      // Climbs parents until a node holding its own flow. The root's flow comes from its
      // constructor.
      get { return this.flow != null ? this.flow : this.parent.Flow; }
    }

    public void BeginLayout()
    {
      if (this.parent != null)
      {
        if (!this.IsSuppressed)
        {
          if (this.content.IsBlock)
          {
            // Pending content in the parent flow is flushed before the block creates its own
            // layout.
            this.parent.Flow.FlushContent();
          }
          else
          {
            // this.flow is still null at this point, so Flow resolves to the parent's flow and the
            // captured state marks where the inline content begins.
            this.startState = this.Flow.CaptureState();
          }
          this.flow = this.content.CreateLayout(this);
        }
        // A suppressed node skips CreateLayout, so only a flow it already holds is completed.
        if (this.flow != null) this.flow.CompleteLayout();
      }
      else
      {
        this.flow.CompleteLayout();
      }
    }

    public void EndLayout()
    {
      if (!this.IsSuppressed)
      {
        this.content.CompleteLayout(this);
        // Captured after the content completes its layout, so the end state lies after everything
        // the content added to the parent flow.
        if (!this.content.IsBlock) this.endState = this.parent.Flow.CaptureState();
      }
    }

    public void ResetBoundaries()
    {
      // Both captured states are re-resolved through Flow, so fragment building and the
      // measurements below use the flow's current positions.
      if (this.startState != null) this.startState = this.Flow.ResolvePosition(this.startState);
      if (this.endState != null) this.endState = this.Flow.ResolvePosition(this.endState);
    }

    public virtual bool IsSuppressed
    {
      get { return false; }
    }

    public virtual CellBorderBuilder[] GetPageRuns()
    {
      if (this.pageRuns == null)
      {
        if (this.content.IsBlock)
        {
          // Returns null without caching, so a later call tries again once a flow exists.
          if (this.flow == null) return null;
          // A block's flow is cast to BlockBox, so any other flow type throws InvalidCastException
          // here.
          this.pageRuns = ((BlockBox)this.flow).Fragments;
        }
        else this.pageRuns = this.parent.Flow.BuildFragments(this.content, this.startState, this.endState);
      }
      return this.pageRuns;
    }

    // The line (item of the parent's flow) an inline content starts in.
    public LayoutBox2 GetStartItem()
    {
      return this.parent.Flow.GetItem(this.startState.GroupIndex);
    }

    public float MeasureLeadingSpace()
    {
      float size = 0;
      // Sums the top margin and border widths of the contents this content lies inside, as long as
      // their boxes start on the same group as this content. It walks the list from
      // CollectSiblings from last to first.
      int begin = this.startState.GroupIndex;
      LayoutBox2 begin2 = this.parent.Flow.GetItem(begin);
      InlineBoxBuilder style = begin2.LineStyle;
      LayoutBox iterator = style.FindBox(this.content);
      LayoutBox style2 = style.RootBox;

      List<LayoutBox> list = new List<LayoutBox>();
      style2.CollectSiblings(iterator, list, true);

      for (int i = list.Count - 1; i >= 0; i--)
      {
        iterator = list[i];
        AcmContent content = iterator.Content;
        Spacing pos = content.GetRenderNode().startState;

        // A content whose edges read default then Middle contributes its trailing offset instead,
        // and the walk stops there.
        if (style.GetEdge(content, true) == default(LayerOrder)
          && style.GetEdge(content, false) == LayerOrder.Middle)
        {
          size += content.GetRenderNode().MeasureTrailingOffset();
          break;
        }

        int childPos = pos.GroupIndex;
        // The first box whose content started on another group ends the sum.
        if (childPos != begin) break;

        if (this.content.IsInside(content))
        {
          AcmStyle style3 = content.GetEffectiveStyle();
          size += style3.Margin.Top + style3.Border.Top.Width;
        }
      }
      return size;
    }

    public float MeasureTrailingSpace()
    {
      float size = 0;
      int end = this.endState.GroupIndex;
      // An end state with both strips zero is counted in the previous group. For example,
      // GroupIndex 3 with strips 0 and 0 uses group 2, while group 0 stays 0.
      if (end > 0 && this.endState.LeftStrip == 0 && this.endState.RightStrip == 0) end--;
      LayoutBox2 end2 = this.parent.Flow.GetItem(end);
      InlineBoxBuilder style = end2.LineStyle;
      LayoutBox iterator = style.FindBox(this.content);
      LayoutBox style2 = style.RootBox;

      List<LayoutBox> list = new List<LayoutBox>();
      style2.CollectSiblings(iterator, list, false);

      for (int i = 0; i < list.Count; i++)
      {
        iterator = list[i];
        AcmContent content = iterator.Content;
        Spacing pos = content.GetRenderNode().endState;

        if (style.GetEdge(content, true) == LayerOrder.Middle
          && style.GetEdge(content, false) == LayerOrder.Back)
        {
          size += content.GetRenderNode().MeasureLeadingOffset();
          break;
        }

        int childPos = pos.GroupIndex;
        if (childPos > 0 && pos.LeftStrip == 0 && pos.RightStrip == 0) childPos--;
        if (childPos != end) break;

        if (this.content.IsInside(content))
        {
          AcmStyle style3 = content.GetEffectiveStyle();
          size += style3.Margin.Bottom + style3.Border.Bottom.Width;
        }
      }
      return size;
    }

    public float MeasureLeadingOffset()
    {
      int pos = this.startState.GroupIndex;
      LayoutBox2 pointData = this.parent.Flow.GetItem(pos);
      InlineBoxBuilder formatData = pointData.LineStyle;
      // A line without a line style has nothing to accumulate, so the result is 0.
      if (formatData == null) return 0;
      float offset = 0;
      AcmContent parentContent = this.content.Parent;
      // Scans the siblings from this content's own index through the last child of its parent.
      this.AccumulateOffset(ref offset, formatData, parentContent, true, this.content.ItemIndex, parentContent.Children.Count);
      return offset;
    }

    public float MeasureTrailingOffset()
    {
      int pos = this.endState.GroupIndex;
      if (pos > 0 && this.endState.LeftStrip == 0 && this.endState.RightStrip == 0) pos--;
      LayoutBox2 pointData = this.parent.Flow.GetItem(pos);
      InlineBoxBuilder formatData = pointData.LineStyle;
      if (formatData == null) return 0;
      float offset = 0;
      AcmContent parentContent = this.content.Parent;
      // Scans the siblings from the first one up to and including this content.
      this.AccumulateOffset(ref offset, formatData, parentContent, false, 0, this.content.ItemIndex + 1);
      return offset;
    }

    /// <summary>
    /// Adds margin and border for each child in the range [start, end) whose opposite-side edge is
    /// Back, recursing into that child's whole child list. While the parent is inline and its
    /// opposite edge is not default, it adds the parent's other-side margin and border and climbs
    /// one level. The new range covers the siblings from the index just left onward when before is
    /// true, or the siblings up to and including it when before is false. It stops at the first
    /// block ancestor.
    /// </summary>
    private void AccumulateOffset(ref float offset, InlineBoxBuilder formatData, AcmContent parentCont, bool before, int start, int end)
    {
      while (true)
      {
        for (int i = start; i < end; i++)
        {
          AcmContent childCont = parentCont.Children[i];
          if (formatData.GetEdge(childCont, !before) == LayerOrder.Back)
          {
            AcmStyle childStyle = childCont.GetEffectiveStyle();
            if (before)
            {
              offset += childStyle.Margin.Top;
              offset += childStyle.Border.Top.Width;
            }
            else
            {
              offset += childStyle.Margin.Bottom;
              offset += childStyle.Border.Bottom.Width;
            }
            this.AccumulateOffset(ref offset, formatData, childCont, before, 0, childCont.Children.Count);
          }
        }
        if (parentCont.IsBlock) return;

        if (formatData.GetEdge(parentCont, !before) != default(LayerOrder))
        {
          AcmStyle parentStyle = parentCont.GetEffectiveStyle();
          if (before)
          {
            offset += parentStyle.Margin.Bottom;
            offset += parentStyle.Border.Bottom.Width;
          }
          else
          {
            offset += parentStyle.Margin.Top;
            offset += parentStyle.Border.Top.Width;
          }
          int childPos = parentCont.ItemIndex;
          parentCont = parentCont.Parent;
          if (parentCont.IsBlock) return;
          if (before)
          {
            start = childPos;
            end = parentCont.Children.Count;
          }
          else
          {
            start = 0;
            end = childPos + 1;
          }
        }
        else
        {
          return;
        }
      }
    }

    public void OffsetFlow(float horzBase, float vertBase)
    {
      this.Flow.AddOffset(horzBase, vertBase);
    }

    public void PlaceObject(object key, float left, float right, float top, float bottom)
    {
      this.Flow.AddObject(key, left, right, top, bottom);
    }

    public void EnsureBlock()
    {
      // Inline contents are rejected with InvalidOperationException before any relayout.
      if (!this.content.IsBlock) throw new InvalidOperationException();
      this.flow.RelayoutLines();
    }
  }
}
