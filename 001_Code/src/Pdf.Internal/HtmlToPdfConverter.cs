using System;
using System.Drawing;
using System.Text;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace Pdf.Internal
{
	/// <summary>
	/// This class converts HTML into PDF pages.
	/// </summary>
	internal class HtmlToPdfConverter
	{
		private VELTELIX.Pdf.HtmlToPdfSession _pdf;
		internal VELTELIX.Pdf.HtmlToPdfOptions options;
		private VELTELIX.Pdf.PdfDocument _tempdoc;
		private VELTELIX.Pdf.PdfPage _page;

		private PageRenderContext _drres;
		private RectangleF _area;
		private int _columncount;
		private float _columnwidth;
		private float _columngap;
		private PageMetrics _dpis = new PageMetrics();
		private int _pagenum = -1;

		internal HtmlToPdfConverter(
			VELTELIX.Pdf.HtmlToPdfSession pdf,
			VELTELIX.Pdf.HtmlToPdfOptions options,
			VELTELIX.Pdf.PdfDocument tempdoc,
			VELTELIX.Pdf.PdfPage page
			)
		{
			_pdf = pdf;
			this.options = options;
			_tempdoc = tempdoc;
			_page = page;
			_LoadAndAdjustOptions();
		}

		/// <summary>
		/// Gets horizontal dpi.
		/// </summary>
		internal double DpiX
		{
			get
			{
				return _dpis.DpiX;
			}
		}

		/// <summary>
		/// Gets vertical dpi.
		/// </summary>
		internal double DpiY
		{
			get
			{
				return _dpis.DpiY;
			}
		}

		// Load the options and make necessary adjustments.
		private void _LoadAndAdjustOptions()
		{
			VELTELIX.Pdf.HtmlToPdfOptions options = (VELTELIX.Pdf.HtmlToPdfOptions)((ICloneable)this.options).Clone(); //copy the options.
			if (_page != null)
				options.PageSize = _page.Size;

			if (options.Mode == VELTELIX.Pdf.HtmlToPdfMode.Integrated)
			{
				options.UsePrintMedia = false;
				options.ColumnCount = -1;
				options.StartColumnIndex = 0;
				options.GeneratePageImages = false;
				options.RepeatTableHeaderAndFooter = false;
			}

			// make sure the PageSize is valid.
			if (options.PageSize.IsEmpty)
			{
				options.PageSize = VELTELIX.Pdf.PdfPageSizes.Letter; //default to Letter.
				if (!options.UsePrintMedia && options.Mode != VELTELIX.Pdf.HtmlToPdfMode.Integrated)
				{ //check the page style when it is not integrated mode.
					VELTELIX.Pdf.PageStyle pagestyle = _pdf.GetPageStyle();
					if (pagestyle != null)
						pagestyle.Apply(options);
				}
			}
			if (options.PageSize.Width <= 0 || options.PageSize.Height <= 0)
				throw new Exception("Invalid page size.");

			// Make sure output area is valid.
			if (options.OutputArea.IsEmpty)
			{ //no output area set.
				options.OutputArea = new RectangleF(
					1, 1, options.PageSize.Width - 2, options.PageSize.Height - 2); //default to one inch margin.
				if (options.OutputArea.Width < 0 || options.OutputArea.Height < 0)
					options.OutputArea = new RectangleF(
						0, 0, options.PageSize.Width, options.PageSize.Height);
				if (_page != null)
					options.OutputArea = _page._GetRectangleFromDrawingSpace(options.OutputArea, true);
			}
			if (options.OutputArea.Width < 0 || options.OutputArea.Height < 0)
				throw new Exception("Invalid OutputArea.");

			// Check PageOrientation.
			if (options.Orientation == VELTELIX.Base.Orientation.Landscape)
			{
				options.PageSize = new SizeF(
					options.PageSize.Height, options.PageSize.Width);
				options.OutputArea = new RectangleF(
					options.OutputArea.Location, new SizeF(options.OutputArea.Height, options.OutputArea.Width));
			}

			// Check StartColumn.
			if (options.StartPageIndex >= 0)
			{
				int pheight = (int)Math.Round(options.OutputArea.Height * _dpis.DpiX);
				int sy = (int)Math.Round(options.StartPosition * _dpis.DpiX);
				int passed = 0;
				while (sy > pheight)
				{ // we are in a later page.
					sy -= pheight;
					++passed;
				}
				options.StartPosition = sy / _dpis.DpiX;
				if (options.ColumnCount > 1)
					options.StartColumnIndex += passed;
				else
					options.StartPageIndex += passed;
			}

			//save current values into fields for easier access.
			_area = options.OutputArea;

			// calc Column parms.
			int startColumn = this.options.StartColumnIndex;
			if (options.ColumnCount > 1)
			{
				int pageprocessed =
					options.GetColumnLayout(out this._columncount, out startColumn, out this._columnwidth, out this._columngap);
				if (options.StartPageIndex >= 0)
					options.StartPageIndex += pageprocessed;
				RectangleF outout = options.OutputArea;
				options.OutputArea = new RectangleF(outout.X, outout.Y, this._columnwidth, outout.Height);
				options.StartColumnIndex = startColumn;
			}

			// Set HeaderHtmlPosition.
			if (float.IsNaN(options.HeaderHtmlPosition))
				options.HeaderHtmlPosition = 0.2f;

			// Set FooterHtmlPosition.
			if (float.IsNaN(options.FooterHtmlPosition))
				options.FooterHtmlPosition = options.PageSize.Height - 0.5f;

			if (options.ZoomLevel < 0.01)
				options.ZoomLevel = 1;

			this.options = options;
		}

		/// <summary>
		/// Render the input into the current page at specified position.
		/// </summary>
		/// <returns></returns>
		public VELTELIX.Pdf.HtmlToPdfResult Convert()
		{
			return this.Convert(null);
		}

		/// <summary>
		/// Render the input into the current page at specified position.
		/// </summary>
		/// <param name="monitor">The monitor.</param>
		/// <returns></returns>
		public VELTELIX.Pdf.HtmlToPdfResult Convert(PaginationContext monitor)
		{
			if (monitor == null)
				monitor = new PaginationContext();
			if (_tempdoc == null && _page != null)
				monitor.IsPaginated = true;

			_dpis = new PageMetrics(options.AutoAdjustForDPI);
			VELTELIX.Pdf.HtmlToPdfResult result = new VELTELIX.Pdf.HtmlToPdfResult();
			try
			{
				float outputScale;
				_drres = this._CreateDrawData(monitor, out outputScale);
				if (monitor.FromSession)
					return null;
				PdfRenderer canvas = _pdf.GetRenderer();

				int startPageIndex = 0;
				int pagecount = this._drres.Document.Pages.Count;
				if (this._columncount > 1)
					pagecount = (options.StartColumnIndex + pagecount + _columncount - 1) / _columncount;

				// Determine the functional pdf document.
				VELTELIX.Pdf.PdfDocument pdfdoc = null; // The document receives output from HTML to PDF.
				if (_tempdoc != null)
				{
					if (_tempdoc.Pages.Count == 0)
					{ // first page of this doc, get Lanugage for the doc.
						if (string.IsNullOrEmpty(_tempdoc.Language) && !string.IsNullOrEmpty(_drres.Document.Language))
							_tempdoc.Language = _drres.Document.Language; // substitude it.
						if (string.IsNullOrEmpty(_tempdoc.Info.Title) && !string.IsNullOrEmpty(_drres.Label))
							_tempdoc.Info.Title = _drres.Label;
					}
					startPageIndex = options.StartPageIndex;
					pdfdoc = _tempdoc;
					if (startPageIndex < 0 || startPageIndex >= pdfdoc.Pages.Count)
					{ //no page added.
						VELTELIX.Pdf.PdfPage addedpage = this.AddPdfpage(pdfdoc);
						startPageIndex = addedpage.Index;
					}
				}
				else if (_page != null)
				{
					startPageIndex = _page.Index;
					if (startPageIndex < 0)
						startPageIndex = 0; // not has parent.
					pdfdoc = _page.Document;
				}
				else
					pdfdoc = null; //no parent page/doc, we should disable output.
				PageRenderTracker tracker = new PageRenderTracker();
				// Call BeforeRenderPage first, and then Call AfterRenderPage after the main content is rendered.
				if (options.BeforeRenderPage != null)
				{
					if (_page != null)//current has parent page for output.
						this._RaiseBeforeRenderPage(_page, tracker);
					else
					{ // we should add new pages and then be rendered with BeforeRenderPage, AfterRenderPage.
						if (_tempdoc == null)
							_tempdoc = new VELTELIX.Pdf.PdfDocument();
						int neededPages = startPageIndex + pagecount - _tempdoc.Pages.Count;
						for (int i = 0; i < neededPages; ++i)
							this.AddPdfpage(_tempdoc);
						pdfdoc = _tempdoc;
						//
						for (int i = 0; i < pagecount; ++i)
							this._RaiseBeforeRenderPage(_tempdoc.Pages[startPageIndex + i], tracker);
					}
				}

				// Merge header footer html.
				this.OutputMainOnto(result, pdfdoc, startPageIndex);
				bool hasHeader = options.HasHeader();
				bool hasFooter = options.HasFooter();
				if (options.Mode == VELTELIX.Pdf.HtmlToPdfMode.Classic && (hasHeader || hasFooter))
				{ //write in the mode of Classic, else do not support.
					string url = _pdf.GetCurrentUrl();
					StringBuilder combinedHeaderFooter = new StringBuilder();
					for (int i = 0; i < pagecount - options.FirstHeaderFooterPageIndex; ++i)
					{
						if (hasHeader)
						{
							string header = options.HeaderHtmlFormat;
							this._formatHeaderFooter(ref header, options.HeaderHtmls, url, i, pagecount);
							combinedHeaderFooter.AppendLine(
								string.Format(
								"<div style='clear:both;overflow:auto;page-break-after:always'>{0}</div>", header)
									);
						}
						if (hasFooter)
						{
							string footer = options.FooterHtmlFormat;
							this._formatHeaderFooter(ref footer, options.FooterHtmls, url, i, pagecount);
							combinedHeaderFooter.AppendLine(
								string.Format(
								"<div style='clear:both;overflow:auto;page-break-after:always'>{0}</div>", footer)
								);
						}
					}
					if (combinedHeaderFooter.Length > 0)
					{ // do something to output combiend header footer.
						VELTELIX.Pdf.HtmlToPdfOptions hfoptions = (VELTELIX.Pdf.HtmlToPdfOptions)((ICloneable)options).Clone();
						hfoptions.OutputArea = this._area;
						VELTELIX.Pdf.HtmlToPdfResult hfresult = _pdf._ConvertHtml(combinedHeaderFooter.ToString(), hfoptions, outputScale);
						hfresult.PdfDocument.Locked = true;

						VELTELIX.Pdf.PdfDocument.HeaderFooterMerger mergeHF =
							new VELTELIX.Pdf.PdfDocument.HeaderFooterMerger(
							   result.PdfDocument,
							   hfresult.PdfDocument,
							   options,
							   startPageIndex + options.FirstHeaderFooterPageIndex// begin with this page to output.
							   );
						mergeHF.Draw();
					}
				}

				// After render the page, plugin pages.
				if (options.AfterRenderPage != null)
				{
					for (int i = 0; i < pagecount; ++i)
					{
						VELTELIX.Pdf.PdfPage page = result.PdfDocument.Pages[startPageIndex + i];
						this._RaiseAfterRenderPage(page, tracker);
					}
				}


				result.OutputScale = outputScale;
				result.StartPosition = this._PixelToInch(this._drres.FirstPage);
				if (canvas.IsContentEmpty())
					result.EndPosition = result.StartPosition;
				else
					result.EndPosition = this._PixelToInch(this._drres.OffsetX);

				// PageNumber.
				if (_pagenum >= 0)
				{ // the page number should be adjusted.
					result.NextPageNumber = _pagenum + 1; // keep current count.
				}
				else
				{ //calc current page num.
					result.NextPageNumber = options.FirstPageNumber;
				}

				// for links
				PageLayouter layouter = new PageLayouter(this._drres.Regions, this._drres.Spans, this._page, this.options.OutputArea.Location,
						result.StartPageIndex,
						result.StartPosition,
						this._columncount,
						result.StartColumnIndex,
						this._columnwidth,
						this._columngap,
						this._drres.Zoom * options._GetValidzoomlevel(DpiX)
						);
				VELTELIX.Pdf.HtmlDocument htmldoc = new VELTELIX.Pdf.HtmlDocument(
					result.PdfDocument,
					this._drres.Options,
					this._drres.Label,
					layouter,
					DpiX,
					DpiY);
				result.HtmlDocument = htmldoc;
				if (_drres.Cache != null)
					_drres.Cache.SetHtmlDocument(result.HtmlDocument);
				// render all the link.
				if (!options.NoLink)
					this.RenderBrowserLinks(result, layouter, _drres.Cache);

#if PDFBOOKMARKS // bookmarks (PdfBookmark, HtmlElement.CreateBookmark)
				// Bookmarks.
				if (options.AutoBookmark)
				{
					VELTELIX.Pdf.HtmlElement[] elems = result.HtmlDocument.GetElementsByTagName(new System.Text.RegularExpressions.Regex("H[1-6]", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
					this.AddBookmarks(result.PdfDocument.Bookmarks, elems, 1, 0, elems.Length);
				}
#endif

				// unlock document
				result.PdfDocument.UnlockDocument(_drres.Cache);
			}
			catch (Exception ex)
			{
				VELTELIX.Pdf.HtmlToPdfException.WrapAndThrow(ex);
			}

			VELTELIX.Pdf.HtmlToPdf.SetDefaultLogProps(result);

			return result;
		}

		// Retrieve if using Mode `HtmlToPdfMode.Classic`.
		private bool _IsClassic()
		{
			return options.Mode == VELTELIX.Pdf.HtmlToPdfMode.Classic;
		}

		// output the given document onto.
		private void OutputMainOnto(VELTELIX.Pdf.HtmlToPdfResult result, VELTELIX.Pdf.PdfDocument targetdoc, int startPageIndex)
		{
			if (targetdoc == null)
			{ // didn't specify target document, so we just output normally.
				result.PdfDocument = this._drres.Document;
			}
			else
			{ // do something to merge the source document to the target document.
				this._drres.Document.Locked = true;// lock the document to avoid modification.

				// Inherit the standard of the target document.
				if (targetdoc.Standard == VELTELIX.Pdf.PdfStandard.PDF_A && this._drres.Document.Standard == VELTELIX.Pdf.PdfStandard.None)
					this._drres.Document.Standard = VELTELIX.Pdf.PdfStandard.PDF_A;

				VELTELIX.Pdf.PdfDocument.PageMerger merger =
					new VELTELIX.Pdf.PdfDocument.PageMerger(targetdoc, this._drres.Document, startPageIndex, this._drres.Cache);
				merger.Draw();
				result.PdfDocument = targetdoc;
			}
			result.StartPageIndex = startPageIndex;
			result.StartColumnIndex = options.StartColumnIndex;
			result.EndPageIndex = result.StartPageIndex + this._drres.Document.Pages.Count - 1;
			result.EndColumnIndex = (result.StartColumnIndex + this._drres.Rotation) / options.ColumnCount;
			if (options.GeneratePageImages)
			{
				int count = this._drres.Document.Pages.Count;
				Image[] imgs = new Image[count];
				for (int i = 0; i < count; ++i)
					imgs[i] = this._drres.Regions[i].Image;
				result.PageImages = imgs;
			}
		}

		// Render all the link, also need to do some checking on the options.
		private void RenderBrowserLinks(VELTELIX.Pdf.HtmlToPdfResult result, PageLayouter layouter, StructTreeRebuilder.StructContentMap cache)
		{
			// get all the link element at first.
			VELTELIX.Pdf.HtmlElement[] linkels = result.HtmlDocument.GetElementsByTagName("A");
			foreach (VELTELIX.Pdf.HtmlElement linkel in linkels)
			{
				if (!linkel.IsVisible) continue;

				var pdflink = linkel.CreateLink();
				pdflink._Render(false, cache);
			}

			if (_drres.Spans == null) return; //the layout info is not prepared, so we return.
			if (_drres.Spans.Length == 0) return; //no line info.

			foreach (LayoutSpan line in _drres.Spans)
				line._LinkEnhance(linkels);

			// Support the link spanning multipe lines.
			for (int i = 0; i < _drres.Spans.Length; ++i)
			{
				int istart = -1;
				int iend = -1;
				for (int j = 0; j < _drres.Regions.Length; ++j)
				{
					PageSlice surface = _drres.Regions[j];
					if (surface.SourceStart < 0 && surface.SourceEnd == i)
						istart = j;
					if (surface.SourceStart == i && surface.SourceEnd < 0)
						iend = j;
				}
				LayoutSpan line = _drres.Spans[i];
				if (istart >= 0 && iend >= 0) //spanning multiple pages.
				{ // Has surface spanning mutilple lines.
					PageSlice surface = _drres.Regions[istart];
					int offposy = surface.Length - line.HeadOffset;
					for (int ilinesurface = istart + 1; ilinesurface <= iend; ++ilinesurface)
					{ // go through all the continuing lines.
						line._FeedLink(result.HtmlDocument, cache, layouter, true, ilinesurface, offposy);
						surface = _drres.Regions[ilinesurface];
						offposy += surface.Length;
					}
					for (int ilinesurface = istart; ilinesurface < iend; ++ilinesurface)
					{ // go through all the continuing lines.
						surface = _drres.Regions[ilinesurface];
						int posy = surface.Offset + surface.Length + line.TailExtent - line.TailOffset;
						if (ilinesurface > istart)
							posy += line.HeadExtent;
						line._FeedLink(result.HtmlDocument, cache, layouter, false, ilinesurface, posy);
					}
				}
			}
		}

#if PDFBOOKMARKS
		// Add bookmars.
		private void AddBookmarks(
			VELTELIX.Pdf.PdfBookmarkCollection bookmarks, VELTELIX.Pdf.HtmlElement[] elems,
			int nHLevel, int iStart, int iEnd)
		{
			if (iStart >= iEnd) return;
			string nHTag = string.Format(System.Globalization.CultureInfo.InvariantCulture, "H{0}", nHLevel);
			List<int> hlist = new List<int>();
			for (int i = iStart; i < iEnd; ++i)
			{
				VELTELIX.Pdf.HtmlElement elem = elems[i];
				if (elem.IsVisible && elem.TagName == nHTag)
					hlist.Add(i);
			}
			if (hlist.Count == 0 && nHLevel < 6)
			{
				this.AddBookmarks(bookmarks, elems, nHLevel + 1, iStart, iEnd);
			}
			else
			{
				for (int i = 0; i < hlist.Count; ++i)
				{
					int iIndex = hlist[i];
					VELTELIX.Pdf.HtmlElement elem = elems[iIndex];
					VELTELIX.Pdf.PdfBookmark bk = elem.CreateBookmark();
					bookmarks.Add(bk);
					if (nHLevel < 6)
					{
						++iIndex;
						int iEndNext = iEnd;
						if (i < hlist.Count - 1)
							iEndNext = hlist[i + 1];

						this.AddBookmarks(bk.ChildNodes, elems, nHLevel + 1, iIndex, iEndNext);
					}
				}
			}
		}

#endif
		// Calc the given pixel position into inch.
		private float _PixelToInch(int px)
		{
			return (float)(UnitScale.ScaleDown(px) * this._drres.Zoom * options._GetValidzoomlevel(this._dpis.DpiX) / this._dpis.DpiX);
		}

		// Create Draw Data,
		// Render the source into page at specified position, also return the required area to render the result.
		private PageRenderContext _CreateDrawData(PaginationContext monitor, out float outputScale)
		{
			if (monitor == null)
				monitor = new PaginationContext();

			// Forbid the toolbox mode option.
			if (!this._IsClassic())
				monitor.IsEnabled = false;

			// Get the render engine.
			PdfRenderer canvas = _pdf.GetRenderer();

			outputScale = options._GetValidzoomlevel(_dpis.DpiX); //the output scale.

			System.IDisposable lockobject = ExecutionTracker.Enter();
			try
			{
				// Dir for layout result.
				List<PageSlice> runs = new List<PageSlice>();
				PageRenderContext drres = canvas.RenderDocument(options, this._columnwidth, this._columngap, _dpis, runs, monitor);
				if (!monitor.FromSession)
				{
					_CalcDrawData(drres, runs,
						options.StartPosition, this._columnwidth, this._columngap,
						_dpis.DpiX, //horizontal dpi.
						_dpis.DpiY, // vertical dpi.
						monitor.IsEnabled
						, ref outputScale);
				}

				if (drres.Document != null && drres.Document.Standard == VELTELIX.Pdf.PdfStandard.PDF_UA)
				{
					drres.Cache = new StructTreeRebuilder.StructContentMap();
					foreach (VELTELIX.Pdf.PdfPage page in drres.Document.Pages)
						drres.Cache.MapPage(page);
				}

				return drres;
			}
			finally
			{
				if (lockobject != null)
					lockobject.Dispose();
			}
		}

		// There are avalible pdf lines, let's adjust it.
		private static void _CalcDrawData(
			PageRenderContext drres, List<PageSlice> runs, float start, float columnWidth, float columnGap,
			double horizDpi, double vertDpi, bool isEnabled, ref float outputScale)
		{
			if (isEnabled)
			{
				// Simple white space removal from the end and the beginning.
				for (int i = runs.Count - 1; i > 0; i--)
				{
					PageSlice it1 = runs[i - 1];
					PageSlice it2 = runs[i];
					if (_ws(it2))
					{
						it1.Append(it2);
						it2.RemovePage();
						runs.RemoveAt(i);
					}
				}
				if (runs.Count > 1 && start <= 0f)
				{
					PageSlice it = runs[0];
					if (_ws(it))
					{
						for (int i = 1; i < runs.Count; ++i) // shift each run back to compensate the pixel removed.
							runs[i].Shift(-it.Length);
						it.RemovePage();
						runs.RemoveAt(0);
						start = 0;

						// Adjust the drdoc.
						if (drres.Options != null)
							drres.Options.ShiftVertically(-it.Length);
					}
				}
			}

			// Calc header stuff
			outputScale = outputScale * drres.Zoom;

			int yOffset = (int)Math.Round(start * vertDpi / outputScale); // the offset into Css pixel.
			drres.FirstPage = yOffset;
			drres.PageCount = (int)Math.Round(columnGap * horizDpi / outputScale); // the column gap into Css pixel.
			drres.OffsetY = (int)Math.Round(columnWidth * horizDpi / outputScale); // the column widht into Css pixel.

			// calc actual lines data.
			drres.Regions = runs.ToArray();
			int nTotal = yOffset;
			if (drres.Regions.Length > 0)
			{
				PageSlice last = drres.Regions[drres.Regions.Length - 1];
				// For last rune.
				nTotal = last.Length;
				if (last.SourceStart >= 0)
					nTotal += drres.Spans[last.SourceStart].HeadExtent;
				if (last.SourceEnd >= 0)
					nTotal += drres.Spans[last.SourceEnd].TailExtent;
				// For first rune.
				if (drres.Regions.Length == 1)
					nTotal += yOffset;
			}
			drres.OffsetX = nTotal;
		}

		private static bool _ws(PageSlice run)
		{
			return !run.HasContent && run.Length < 10;
		}

		private PageSlice _ToDrawDocOnly(string html, string baseUrl)
		{
			_pdf.SetHtml(
				AlignMode.Center, html, null, false
				);
			float outputScale;
			PageRenderContext drres = this._CreateDrawData(null, out outputScale);
			if (drres.Regions != null && drres.Regions.Length > 0)
				return drres.Regions[0];
			return null;
		}

		// Add PdfPage into the specified document.
		private VELTELIX.Pdf.PdfPage AddPdfpage(VELTELIX.Pdf.PdfDocument doc)
		{
			VELTELIX.Pdf.PdfPage page = doc.Pages.Add();
			int w = (int)Math.Round((double)(options.PageSize.Width * 72f));
			int h = (int)Math.Round((double)(options.PageSize.Height * 72f));
			page.MediaBox = new VELTELIX.Pdf.Drawing.PdfRectangle(0, 0, w, h);
			page.CropBox = new VELTELIX.Pdf.Drawing.PdfRectangle(0, 0, w, h);
			page._Commit();
			return page;
		}

		private class PageRenderTracker
		{
			public void MarkRendered(VELTELIX.Pdf.PdfPage page, PageRenderFlag flag)
			{
				PageRenderFlag type = PageRenderFlag.None;
				if (_flags.TryGetValue(page, out type))
					type = type | flag;
				else
					type = flag;
				_flags[page] = type;
			}
			public bool IsRendered(VELTELIX.Pdf.PdfPage page, PageRenderFlag flag)
			{
				PageRenderFlag type = PageRenderFlag.None;
				if (_flags.TryGetValue(page, out type) &&
					(type & flag) != 0)
				{
					return true;
				}
				return false;
			}
			private Dictionary<VELTELIX.Pdf.PdfPage, PageRenderFlag> _flags =
				new Dictionary<VELTELIX.Pdf.PdfPage, PageRenderFlag>();
		}
		[Flags]
		private enum PageRenderFlag
		{
			None = 0,
			BeforeRender = 1,
			AfterRender = 2,
		}
		// Raise BeforeRenderPage for a pdf page.
		private void _RaiseBeforeRenderPage(VELTELIX.Pdf.PdfPage page, PageRenderTracker processed)
		{
			// Avoid repeated processing.
			if (!processed.IsRendered(page, PageRenderFlag.BeforeRender))
			{
				processed.MarkRendered(page, PageRenderFlag.BeforeRender);
				if (options.BeforeRenderPage != null)
				{
					try
					{
						VELTELIX.Pdf.HtmlToPdf.ResetOptionsFromCascade();

						// Column/Visiblity option are not applied to the received pdf page.
						VELTELIX.Pdf.HtmlToPdf.Options.ColumnCount = -1;
						VELTELIX.Pdf.HtmlToPdf.Options.VisibleElementIds = null;

						options.BeforeRenderPage(this, new VELTELIX.Pdf.PdfPageEventArgs(page));
					}
					finally
					{
						VELTELIX.Pdf.HtmlToPdf.PopOptions();
					}
				}
			}
		}
		// Raise AfterRenderPage for a pdf page.
		private void _RaiseAfterRenderPage(VELTELIX.Pdf.PdfPage page, PageRenderTracker processed)
		{
			// Avoid repeated processing.
			if (!processed.IsRendered(page, PageRenderFlag.AfterRender))
			{
				processed.MarkRendered(page, PageRenderFlag.AfterRender);
				if (options.AfterRenderPage != null)
				{
					try
					{
						VELTELIX.Pdf.HtmlToPdf.ResetOptionsFromCascade();

						// Column/Visiblity option are not applied to the received pdf page.
						VELTELIX.Pdf.HtmlToPdf.Options.ColumnCount = -1;
						VELTELIX.Pdf.HtmlToPdf.Options.VisibleElementIds = null;

						options.AfterRenderPage(this, new VELTELIX.Pdf.PdfPageEventArgs(page));
					}
					finally
					{
						VELTELIX.Pdf.HtmlToPdf.PopOptions();
					}
				}
			}
		}

		// value the formatting header/footer,
		// pageCount is the total pdf page count.
		private bool _formatHeaderFooter(ref string dst, string[] headerFooters, string sUrl, int curPage, int pageCount)
		{
			_pagenum = curPage + options.FirstPageNumber;
			bool hasPageNumber = false;
			if (headerFooters != null)
			{
				if (curPage >= 0 && curPage < headerFooters.Length)
					dst = headerFooters[curPage];
				else
					dst = string.Empty; //no header/footer
			}
			else
			{
				if (sUrl != null)
				{
					dst = dst.Replace("{url}", EscapeHtml(sUrl));
				}
				hasPageNumber = dst.IndexOf("{page_number}") >= 0;
				dst = dst.Replace("{page_number}", _pagenum.ToString());
				pageCount = pageCount + options.FirstPageNumber - 1 - options.FirstHeaderFooterPageIndex;
				dst = dst.Replace("{total_pages}", pageCount.ToString());
			}
			if (string.IsNullOrEmpty(dst))
				dst = "&nbsp;";
			return hasPageNumber;
		}

		/// <summary>
		/// Encode html.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string EscapeHtml(string s)
		{
			StringBuilder result = new StringBuilder();

			if (!string.IsNullOrEmpty(s))
			{
				foreach (char c in s)
				{
					if (c == '&')
						result.Append("&amp;");
					else if (c == '<')
						result.Append("&lt;");
					else if (c == '>')
						result.Append("&gt;");
					else if (c == '`')
						result.Append("'");
					else if (c > 127)
					{
						result.AppendFormat("&#{0};", (int)c);
					}
					else
						result.Append(c);
				}
			}

			return result.ToString();
		}
	}
}
