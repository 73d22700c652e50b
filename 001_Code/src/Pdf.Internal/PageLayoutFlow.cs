/*
 * Supplies the page regions that a ContentFlow lays content into, reusing or adding pages of a
 * PdfDocument as layout advances. OnLineStart lays out the starting page. Each OnReset moves to
 * the next page index and the next page layout, adding a page when the document runs out. A page
 * layout yields either one region below the start position or one region per column, and each
 * region is passed to AppendLine.
 */
using System;
using System.Drawing;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
  internal class PageLayoutFlow : ContentFlow
  {
    private PdfDocument document;
    private PdfPage currentPage;
    /// <summary>
    /// True only when the constructor had to add the first page, so that page is sized from the
    /// layout.
    /// </summary>
    private bool isNewPage;
    /// <summary>
    /// Vertical offset into the content area of the starting page; pages reached through OnReset
    /// start at 0.
    /// </summary>
    private float startPosition;

    private AcmPageLayout[] pageLayouts;
    /// <summary>
    /// Index of the page layout for the current page; past the array's end, the last layout is
    /// reused.
    /// </summary>
    private int layoutIndex;

    private int pageIndex;
    private SizeF? defaultPageSize;

    private ObjectSet<PdfPage> visitedPages = new ObjectSet<PdfPage>();

    public PageLayoutFlow(PdfDocument doc, params AcmPageLayout[] pageLayouts)
      : base(null, null)
    {
      this.document = doc;
      this.pageLayouts = pageLayouts;

      if (this.document.Pages.Count == 0)
      {
        this.currentPage = this.document.Pages.Add();
        this.isNewPage = true;
      }
      else this.currentPage = this.document.Pages[0];
      this.pageIndex = 0;
    }

    public PageLayoutFlow(PdfPage startPage, float startPosition, params AcmPageLayout[] pageLayouts)
      : base(null, null)
    {
      this.document = startPage.Document;
      this.currentPage = startPage;
      this.pageIndex = this.currentPage.Index;
      this.startPosition = startPosition;
      this.pageLayouts = pageLayouts;
    }

    public PdfDocument Document
    {
      get { return this.document; }
    }

    public PdfPage CurrentPage
    {
      get { return this.currentPage; }
    }

    public void SetDefaultPageSize(SizeF size)
    {
      this.defaultPageSize = size;
    }

    public void MarkPageVisited(PdfPage page)
    {
      this.visitedPages.Add(page);
    }

    public bool IsPageVisited(PdfPage page)
    {
      return this.visitedPages.Contains(page);
    }

    protected override void OnLineStart()
    {
      if (this.pageLayouts == null || this.pageLayouts.Length == 0)
      {
        // When no layouts are given, a single layout with AcmPadding(1f) is used.
        this.pageLayouts = new AcmPageLayout[] { new AcmPageLayout(new AcmPadding(1f)) };
      }
      this.LayoutPage(this.currentPage, this.startPosition, this.isNewPage);
    }

    private void LayoutPage(PdfPage page, float pos, bool newPage)
    {
      AcmPageLayout pd = null;
      // For example, with two layouts and layoutIndex 4, the second layout applies.
      if (this.layoutIndex < this.pageLayouts.Length) pd = this.pageLayouts[this.layoutIndex];
      else pd = this.pageLayouts[this.pageLayouts.Length - 1];

      PdfSize pageSize = page.Size;

      // Only new pages are resized, and existing pages keep their size. The media and crop boxes
      // take InchesToPoints of the width and height, rounded to whole numbers.
      if (newPage)
      {
        SizeF? sizeF = pd.PageSize;
        if (!sizeF.HasValue) sizeF = this.defaultPageSize;
        if (sizeF.HasValue)
        {
          pageSize = new PdfSize(sizeF.Value.Width, sizeF.Value.Height);
          int newWidth = (int)Math.Round((double)AcmUnit.InchesToPoints(sizeF.Value.Width));
          int newHeight = (int)Math.Round((double)AcmUnit.InchesToPoints(sizeF.Value.Height));
          page.MediaBox = new PdfRectangle(0, 0, newWidth, newHeight);
          page.CropBox = new PdfRectangle(0, 0, newWidth, newHeight);
        }
      }
      RectangleF rect = new RectangleF(0, 0, pageSize.Width, pageSize.Height);
      if (pd.Margin != null) rect = pd.Margin.GetContentBounds(rect);
      // The start position is clamped to the content height, so a region's height never goes
      // negative.
      if (pos > rect.Height) pos = rect.Height;

      if (pd.Columns == null || pd.Columns.Length == 0)
      {
        rect = new RectangleF(rect.Left, rect.Top + pos, rect.Width, rect.Height - pos);
        // pos > 0 tells AppendLine that the region begins partway down the page.
        this.AppendLine(page, null, rect, pos > 0);
      }
      else
      {
        for (int i = 0; i < pd.Columns.Length; i++)
        {
          AcmColumn col = pd.Columns[i];
          // Only the first column uses the start position; the other columns start at the top of
          // the content area.
          if (i > 0) pos = 0;

          RectangleF colRect = new RectangleF(
            col.Position,
            rect.Top + pos,
            col.Width,
            rect.Height - pos
          );
          this.AppendLine(page, null, colRect, pos > 0);
        }
      }
    }

    protected override void OnReset()
    {
      this.pageIndex++;
      this.layoutIndex++;
      // Past the last existing page, a new page is added and sized from the layout; otherwise the
      // existing page is reused at its own size.
      if (this.pageIndex >= this.document.Pages.Count)
      {
        PdfPage newPage = this.document.Pages.Add();
        this.LayoutPage(newPage, 0, true);
      }
      else
      {
        PdfPage newPage = this.document.Pages[this.pageIndex];
        this.LayoutPage(newPage, 0, false);
      }
    }
  }
}
