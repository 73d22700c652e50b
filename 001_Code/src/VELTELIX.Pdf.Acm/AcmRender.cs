/*
 * Lays out content objects across PDF pages and then draws them. A render call wraps the given
 * contents in a temporary block, lays it out against a root render node bound to the page flow,
 * arranges block contents into their flows, and marks pages before emitting page content. Per-page
 * bookkeeping (the first and last content on a page, plus a lazily created text layer) lives in a
 * dictionary that is rebuilt on every render call. An optional element limit walks the flow tree,
 * counts sized items and flags every item past the limit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VELTELIX;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
  public class AcmRender
  {
    /// <summary>
    /// Root of the render-node tree that block layout starts from; it shares this instance's page
    /// flow.
    /// </summary>
    private ContentRenderNode rootNode;
    private PageLayoutFlow pageFlow;

    // The page info associated with each page
    private Dictionary<PdfPage, PageInfo> pageInfos;

    public AcmRender(PdfDocument doc, params AcmPageLayout[] pageLayouts)
    {
      this.pageFlow = new PageLayoutFlow(doc, pageLayouts);
      this.rootNode = new ContentRenderNode(this, this.pageFlow);
    }

    public AcmRender(PdfPage startPage, float startPosition, params AcmPageLayout[] pageLayouts)
    {
      this.pageFlow = new PageLayoutFlow(startPage, startPosition, pageLayouts);
      this.rootNode = new ContentRenderNode(this, this.pageFlow);
    }

    /// <summary>
    /// Creates and stores an empty entry on first lookup. The dictionary exists only after
    /// RenderWithLimit has started.
    /// </summary>
    private PageInfo GetPageInfo(PdfPage page)
    {
      PageInfo pageInfo = null;
      if (!this.pageInfos.TryGetValue(page, out pageInfo))
      {
        pageInfo = new PageInfo();
        this.pageInfos[page] = pageInfo;
      }
      return pageInfo;
    }

    /// <summary>
    /// Builds one text layer per page, appends it to the page contents and caches it, so later
    /// calls return that same layer.
    /// </summary>
    internal PdfTextLayer GetTextLayer(PdfPage page)
    {
      PageInfo pageInfo = this.GetPageInfo(page);
      if (pageInfo.TextLayer == null)
      {
        PdfTextLayer textLayer = new PdfTextLayer();
        textLayer.SaveGfxState = true;
        page.Contents.Add(textLayer);
        pageInfo.TextLayer = textLayer;
      }
      return pageInfo.TextLayer;
    }

    private class PageInfo
    {
      public AcmContent FirstContent;
      public AcmContent LastContent;
      public PdfTextLayer TextLayer;
    }

    /// <summary>
    /// Covers page indices from first to last inclusive. FirstContent keeps the first content
    /// marked on a page, while LastContent is overwritten on each call. For example, A on pages 2–3
    /// and then B on pages 3–4 leave page 3 with First A and Last B.
    /// </summary>
    internal void MarkPageRangeContent(AcmContent content, PdfPage firstPage, PdfPage lastPage)
    {
      PdfDocument doc = firstPage.Document;
      int firstPageIndex = firstPage.Index;
      for (int i = lastPage.Index, j = firstPageIndex; j <= i; j++)
      {
        PageInfo pageInfo = this.GetPageInfo(doc.Pages[j]);
        if (pageInfo.FirstContent == null) pageInfo.FirstContent = content;
        pageInfo.LastContent = content;
      }
    }

    public PdfDocument Document
    {
      get { return this.pageFlow.Document; }
    }

    public void SetDefPageSize(SizeF size)
    {
      this.pageFlow.SetDefaultPageSize(size);
    }

    public event AcmPageEventHandler BeforeRenderPage;

    public event AcmPageEventHandler AfterRenderPage;

    /// <summary>
    /// Visits depth-first. Only block contents that have a render node are arranged, but children
    /// are always visited.
    /// </summary>
    private void ArrangeContent(AcmContent content)
    {
      ContentRenderNode node = content.GetRenderNode();
      if (node != null && content.IsBlock)
      {
        node.Flow.ArrangeContent(content);
      }
      foreach (AcmContent child in content.Children)
      {
        this.ArrangeContent(child);
      }
    }

    /// <summary>
    /// Unlike ArrangeContent, stops descending at any content without a render node.
    /// </summary>
    private void ResetBoundaries(AcmContent content)
    {
      ContentRenderNode node = content.GetRenderNode();
      if (node != null)
      {
        node.ResetBoundaries();
        foreach (AcmContent child in content.Children)
        {
          this.ResetBoundaries(child);
        }
      }
    }

    private void RenderBlock(AcmBlock block, int maxPages)
    {
      block.LayOut(this.rootNode);
      block.ApplyColors();

      // Flushes before the limit pass so that counting sees the laid-out items, then flushes again
      // after arranging.
      this.pageFlow.FlushContent();
      if (maxPages != int.MaxValue)
      {
        this.LayoutUpToLimit(maxPages);
      }
      this.ArrangeContent(block);

      this.pageFlow.FlushContent();
      this.ResetBoundaries(block);
      block.MarkPages();

      // The rendered range runs from the flow's current page to the page of its current line.
      int firstPageIndex = this.pageFlow.CurrentPage.Index;
      int lastPageIndex = this.pageFlow.CurrentLine.Page.Index;

      // Every page in the range is opened before any content is added, and each is closed only
      // after its AfterRenderPage handlers run.
      for (int j = firstPageIndex; j <= lastPageIndex; j++)
      {
        PdfPage page = this.Document.Pages[j];
        page.BeginPageContent();
        if (this.BeforeRenderPage != null)
        {
          PageInfo pageInfo = this.GetPageInfo(page);
          AcmPageEventArgs e = new AcmPageEventArgs(page, pageInfo.FirstContent, pageInfo.LastContent);
          this.BeforeRenderPage(this, e);
        }
      }
      block.AddAllToDocument();
      this.pageFlow.Render(this);
      block.EmitAnnotations();

      for (int j = firstPageIndex; j <= lastPageIndex; ++j)
      {
        PdfPage page = this.Document.Pages[j];
        if (this.AfterRenderPage != null)
        {
          PageInfo pageInfo = this.GetPageInfo(page);
          AcmPageEventArgs e = new AcmPageEventArgs(page, pageInfo.FirstContent, pageInfo.LastContent);
          this.AfterRenderPage(this, e);
        }
        page.EndPageContent();
      }
    }

    public void Render(params AcmContent[] contents)
    {
      this.RenderWithLimit(int.MaxValue, contents);
    }
    
    internal void RenderWithLimit(int maxPages, params AcmContent[] contents)
    {
      // State is reset before the empty check, so a failed call still discards the previous page
      // bookkeeping.
      this.pageInfos = new Dictionary<PdfPage, PageInfo>();
      this.pageFlow.ClearState();
      if (contents.Length == 0)
      {
        throw new Exception("You must provide at least one content object to render.");
      }
      AcmBlock block = new AcmBlock();
      // The caller's contents are attached only for this render and detached afterwards.
      block.Children.AddRange(contents);
      this.RenderBlock(block, maxPages);
      block.Children.Clear();
    }

    internal int LayoutUpToLimit(int maxElems = int.MaxValue)
    {
      int totalElems = 0;
      ObjectSet<ContentFlow> containers = new ObjectSet<ContentFlow>();
      this.CountItems(this.pageFlow, containers, maxElems, ref totalElems);
      return totalElems;
    }

    /// <summary>
    /// Example: with maxElems 3 and five sized items, the count reaches 3 at index 2, so beginTrim
    /// becomes 3 and the last two items are flagged. Nested flows are counted recursively with the
    /// shared total.
    /// </summary>
    private void CountItems(ContentFlow builder, ObjectSet<ContentFlow> iteratedContainers, int maxElems, ref int totalElems)
    {
      // Avoid iterating containers more than one time
      if (iteratedContainers.Contains(builder)) return;
      iteratedContainers.Add(builder);

      List<LayoutBox2> list = builder.GetItems();
      int beginTrim = int.MaxValue;

      for (int i = 0; i < list.Count; i++)
      {
        LayoutBox2 item = list[i];
        if (item.LayoutContext != null)
        {
          this.CountItems(item.LayoutContext, iteratedContainers, maxElems, ref totalElems);
        }
        else if (item.Kind == Magnification.Sized)
        {
          totalElems++;
        }

        // Checked after each item, including after a nested flow, so hitting the limit inside a
        // child flow also stops this list.
        if (totalElems >= maxElems) {
          beginTrim = i + 1;
          break;
        }
      }

      for (int i = beginTrim; i < list.Count; i++)
      {
        LayoutBox2 item = list[i];
        // Items that have a nested flow are flagged as a whole without being descended into.
        if (item.LayoutContext != null || item.Kind == Magnification.Sized) item.IsBeyondLimit = true;
      }
    }
  }
}
