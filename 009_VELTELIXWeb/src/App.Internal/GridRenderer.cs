/*
 * Renders a data grid as absolutely positioned HTML divs, sends its rows to the browser as array
 * text in hidden fields, and reads the edited rows back on postback. RenderContent lays out the
 * outer table, group box, scroll divs, header and pager, and RowRenderer writes the fixed top,
 * scrollable and fixed bottom rows. BuildClientData turns column defaults, row values, cell styles
 * and value type codes into bracketed array strings. On postback, ApplyPostback parses the posted
 * strings with LoadModel and ParseArray into the parallel model arrays, replays the client's edit,
 * sort and delete commands, copies the values into the grid items and raises Changed, Added and
 * Deleted notifications. Callbacks rebuild the same strings and return them inside a script call.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;
using CultureInfo = System.Globalization.CultureInfo;
using Web = VELTELIX.Web;

namespace App.Internal
{
	//
	// Summary:
	//     Provide grid rendering support
	internal class GridRenderer: WebControlAdapter, INavigationRenderer, IStyledRenderer
	{
		/// <summary>
		/// Content style text taken from the grid in RenderContent and appended to the group box,
		/// header and item holder styles.
		/// </summary>
		private string contentStyle = null;
		/// <summary>
		/// Number of row entries RowRenderer builds; set in RenderContent before RenderRows, so it
		/// must be computed before any row is drawn.
		/// </summary>
		private int estimatedRowCount = 0;
		/// <summary>
		/// Border css for each cell, built by InitGridLineStyles from the grid line mode and
		/// colour; empty when no colour is set.
		/// </summary>
		private string cellBorderStyle = null;
		private string rowBorderStyle = null;
		private Web.Callback callbackControl = null;
		private const int NoIndex = -1;
		/// <summary>
		/// One array per row holding 3 system entries (flag, unique identity, style set index)
		/// followed by one value per column; rebuilt by LoadModel on every postback.
		/// </summary>
		private object[][] modelValues = null;
		/// <summary>
		/// Per row, per column style strings parallel to modelValues; kept in step with it when
		/// rows are sorted.
		/// </summary>
		private string[][] modelStyles = null;
		/// <summary>
		/// Per row state parallel to modelValues; drives which notification RaiseItemEvents sends
		/// for each row.
		/// </summary>
		private RowState[] rowStates = null;
		/// <summary>
		/// Per row flags for columns edited on the client, indexed by column without the 3 system
		/// entries; a row's array stays null until one of its cells changes.
		/// </summary>
		private bool[][] changedCells = null;
		/// <summary>
		/// Rows added on the client, read from the "n" entry; LoadModel needs it to size the model
		/// and to place the fixed bottom rows after the added ones.
		/// </summary>
		private int addedRowCount = 0;
		private int deletedRowCount = 0;
		/// <summary>
		/// Column default values parsed from the posted _defValues field; applied back onto the
		/// columns in ApplyPostback.
		/// </summary>
		private string[] defaultValues = null;
		/// <summary>
		/// Raw posted row values and their type codes, parsed from the _data and _types fields; row
		/// and column indexes match the model before any sort.
		/// </summary>
		private string[][] dataValues = null;
		private string[][] dataTypes = null;
		/// <summary>
		/// Items collected by RaiseItemEvents for each row state; each list stays null when no row
		/// has that state.
		/// </summary>
		private ArrayList changedItems = null;
		private ArrayList addedItems = null;
		private ArrayList deletedItems = null;
		/// <summary>
		/// Count of leading system entries in each row (flag, unique identity, style set index);
		/// the index arithmetic below uses the literal 3 for the same offset.
		/// </summary>
		private const int SystemColumnCount = 3;
		/// <summary>
		/// Lookup of ItemStyleCache objects keyed by style set ID; an empty string stands for the
		/// default set.
		/// </summary>
		private IDictionary styleCache = new Hashtable();

		//
		// Summary:
		//     Gets the owner control that using this instance.
		private Web.Grid Owner
		{
			// HostControl must be a Web.Grid; the cast throws otherwise.
			get { return (Web.Grid)this.HostControl; }
		}

		/// <summary>
		/// Registers the style sheet and client script features the grid needs, then binds
		/// placeholder rows when the grid has none.
		/// </summary>
		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();

			//
			// Nothing to register at design time without a page
			//
			if (DesignerServices.PropertyFilterHost.IsAttached(this.HostControl) &&
				this.HostControl.Page == null)
			{
				// Without a page at design time there is nothing to register scripts on, so
				// everything below is skipped.
				return;
			}

			//
			// Register the common style sheet
			//
			RenderCssFile(this.Owner, false);

            //
            // Import the core library scripts
            //
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");

            //
            // Register my client library
            //
            AddScriptFeature("FCB78576-04BD-4176-99E0-0719180291E0");

            //
            // Register the required serie of the scripts
            //
            AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
            AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
            AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
            AddScriptFeature("4AD5CEBA-0FCB-4F63-BE9F-27A5F1AA9D65");
            AddScriptFeature("A2A2F939-8ABC-4B8F-A8E3-94C5FC3D2DA8");
            AddScriptFeature("32C4FB66-3CB8-412B-9AF8-290BCD5D3807");

			// Placeholder items are bound only when the runtime is active and the control sits on
			// a page.
			if (Web.WebControlBase.IsRuntimeActive() && this.HostControl.Page != null)
				EnsureItems();

			ResetScripts();
		}

		void INavigationRenderer.Render(System.Web.UI.HtmlTextWriter writer)
		{
			// Navigation rendering always draws the interactive version, with hidden data fields
			// and the callback control.
			RenderGrid(writer, true);
		}

		/// <summary>
		/// On a callback raised by the grid's own callback control, the grid body is not written
		/// again and only the callback control renders its response.
		/// </summary>
		private void RenderGrid(System.Web.UI.HtmlTextWriter writer, bool interactive)
		{
			//
			// Initialize the scroll-client first, because the scroll client information
			// will be needed by the child instances (they will be rendered after the grid)
			//
			if (callbackControl == null || !callbackControl.IsCallbackByMe)
				RenderContent(writer, interactive);

			//
			// Render all the child instances
			//
			if (callbackControl != null && interactive)
				callbackControl.RenderControl(writer);
		}

		/// <summary>
		/// Writes the outer table in this order: hidden data inputs, optional group box row,
		/// content row with scroll divs and rows, optional pager row, then css text and the client
		/// start-up script.
		/// </summary>
		private void RenderContent(System.Web.UI.HtmlTextWriter writer, bool interactive)
		{
			//
			// Get some frequently used objects
			//
			Web.Grid grid = Owner;
			IGridRenderer gridCtx = grid;

			Web.ScrollBars clientScroll = grid.ScrollBars;
			bool allowScrollX = GridRenderer.ScrollsHorizontally(clientScroll);
			bool allowScrollY = GridRenderer.ScrollsVertically(clientScroll);

			writer.Write(GetId());
			//
			// Retrieve the string expression of grid height
			//
			string shareHeightString = null;
			// Pixel height is read before the interactive branch may clear Height, so the scroll
			// client keeps the configured height; -1 means "not a pixel height" and later defaults
			// to 1500.
			int shareHeightVal = -1;
			if (grid.Height.Type == System.Web.UI.WebControls.UnitType.Pixel)
			{
				shareHeightVal = (int)grid.Height.Value;
			}

			if (interactive)
			{
				// Without vertical scrolling the grid grows with its rows, so the fixed height is
				// dropped.
				if (!allowScrollY)
					grid.Height = System.Web.UI.WebControls.Unit.Empty;
				if (grid.Height.Type == System.Web.UI.WebControls.UnitType.Pixel)
				{
					int h = (int)grid.Height.Value;
					shareHeightString = h.ToString();
				}
			}
			else
			{
				// A static render cannot resolve a percentage height, so it is replaced by 150
				// pixels; shareHeightString gets the same number.
				if (grid.Height.Type == System.Web.UI.WebControls.UnitType.Percentage)
				{
					//
					// Set to a specific height instead
					//
					shareHeightString = "150";
					grid.Height = new System.Web.UI.WebControls.Unit("150px");
				}
			}

			//
			// Resolve the style expression attribute
			//
			contentStyle = ((IPanelControl)grid).GetContent();

			//
			// If the row number column exists, insert it
			//
			if (grid.ShowRowNumbers)
			{
				// BuildClientData reads gridCtx.PageIndex as the number of leading columns to
				// leave out of the row data, so setting 1 here matches the one row number column
				// inserted below.
				gridCtx.PageIndex = 1;

				Web.GridColumn rowNumberColumn = new Web.RowNumberColumn();
				rowNumberColumn.AllowResize = false;
				rowNumberColumn.Width = 40;
				// The row number column goes first and is counted as fixed, so it keeps the fixed
				// column cell style.
				grid.Columns.Insert(0, rowNumberColumn);

				grid.FixedColumnCount++;
			}

			//
			// Render hidden inputs of the client-side values for all the data rows
			//
			if (interactive)
			{
				int count = grid.Items.Count;
				int fixCount = grid.FixedTopItemCount + grid.FixedBottomItemCount;
				// Fixed top and bottom items are carved out of the item list, so there must be at
				// least as many items as fixed ones; for example 3 items with 2 fixed top and 2
				// fixed bottom throw.
				if (count < fixCount)
					throw new Exception(string.Format(
						"The total number of items in the Grid is {0}, but the total " +
						"number of fixed items (FixedTopItemCount + FixedBottomItemCount) " +
						"for the Grid is {1}. This is not allowed. The total number of " +
						"items must be equal or greater than the total number of fixed items",
						count, fixCount));

				string enGenDefVals, enGenDataVals, enStyleSetIndices, enGenDataTypes;
				BuildClientData(out enGenDefVals, out enGenDataVals, out enStyleSetIndices, out enGenDataTypes);
				// Only the data values are encoded with escaper, because they go into an attribute
				// value; LoadModel decodes them with the same escaper before parsing.
				enGenDataVals = escaper.Encode(enGenDataVals);
				
				writer.Write("<input type=\"hidden\" id=\"{0}_defValues\" name=\"{0}_defValues\" value=\"{1}\" />", grid.ClientID, enGenDefVals);
				writer.Write("<input type=\"hidden\" id=\"{0}_data\" name=\"{0}_data\" value=\"{1}\" />", grid.ClientID, enGenDataVals);
				// The types field is written only with view state on; ApplyPostback returns early
				// when view state is off, and LoadModel treats a missing types field as no data.
				if (grid.EnableViewState)
					writer.Write("<input type=\"hidden\" id=\"{0}_types\" name=\"{0}_types\" value=\"{1}\" />", grid.ClientID, enGenDataTypes);
				writer.Write("<input type=\"hidden\" id=\"{0}_styles\" name=\"{0}_styles\" value=\"{1}\" />", grid.ClientID, enStyleSetIndices);
			}

			//
			// Render the main grid table
			//
			RenderOptional(writer, true);
			// A borderless, full size layout table holds the group box, content and pager rows.
			writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, string.Format("{0}_table", HostControl.ClientID));
			writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Border, "0");
			writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Cellpadding, "0");
			writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Cellspacing, "0");
			writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Width, "100%");
			writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Height, "100%");
			writer.RenderBeginTag(HtmlTextWriterTag.Table);

			//
			// Render the group value box if necessary
			//
			if (grid.GroupBoxVisible)
			{
				writer.Write(string.Format(
						"<tr><td id=\"{0}_groupbox\" align=\"{1}\" height=\"{2}px\" style=\"{3}\"",
						grid.ClientID, grid.GroupBoxAlign.ToString().ToLower(), grid.GroupBoxHeight, contentStyle));
				GridRenderer.RenderStyle(writer, grid.GroupBoxStyle);
				writer.Write(">");
				writer.Write(grid.GroupBoxText);
				writer.Write("&nbsp");
				writer.Write(string.Format("<span id=\"{0}_groupspan\"></span>", grid.ClientID));
				writer.Write("</td></tr>");
			}

			//
			// Render the cell content holder
			//
			string sHeight = "100%";
			// When the group box or pager shares the table, the content row takes 99% instead of
			// 100%.
			if (grid.GroupBoxVisible || grid.AllowPaging)
				sHeight = "99%";

			writer.Write(string.Format("<tr height=\"{0}\" id=\"{1}_contentTr\"", sHeight, grid.ClientID));
			writer.Write(string.Format("><td valign=\"top\" id=\"{0}_contentTd\" height=\"{1}\" ", grid.ClientID, sHeight));
			GridRenderer.RenderStyle(writer, grid.ContentPaneStyle);
			writer.Write(">");
			writer.Write(string.Format(
					"<div id=\"{0}_contentInner\" style=\"position:relative;{1}height:100%;\">",
					grid.ClientID, allowScrollX ? "width:100%;" : string.Empty));

			//
			// Resolve scrolling policy
			//
			Kind itemCountPolicy = grid.ItemCountPolicy;
			// Option1 and Option3 add a trailing padding column; Option2 and Option3 add blank
			// rows up to the visible height. A negative item height disables both.
			if (grid.ItemHeight < 0)
				itemCountPolicy = Kind.None;

			// Without vertical scrolling blank rows are dropped: Option3 becomes Option1 and
			// Option2 becomes None.
			if (!allowScrollY)
			{
				if (itemCountPolicy == Kind.Option3)
					itemCountPolicy = Kind.Option1;
				else if (itemCountPolicy == Kind.Option2)
					itemCountPolicy = Kind.None;
			}

			// Without horizontal scrolling the padding column is dropped: Option3 becomes Option2
			// and Option1 becomes None. With neither scroll bar, Option3 goes to Option1 then to
			// None.
			if (!allowScrollX)
			{
				if (itemCountPolicy == Kind.Option3)
					itemCountPolicy = Kind.Option2;
				else if (itemCountPolicy == Kind.Option1)
					itemCountPolicy = Kind.None;
			}

			// The resolved policy is written back because RenderHeader and RenderItemCells read
			// grid.ItemCountPolicy to decide on the padding column.
			grid.ItemCountPolicy = itemCountPolicy;

			//
			// Calculate number of empty rows to add for the exact height
			//
			int exactBlankRowCount = 0;
			// Default scroll client height when the grid has no pixel height.
			int scrollClientHeight = 1500;
			if (shareHeightVal > 0)
				scrollClientHeight = shareHeightVal;
			if (itemCountPolicy == Kind.Option3 ||
				itemCountPolicy == Kind.Option2)
			{
				// Ceiling division of the client height by the row height; for example 300px with
				// 25px rows gives (300+24)/25 = 12 rows, and 5 existing items leave 7 blank rows.
				exactBlankRowCount = (scrollClientHeight + grid.ItemHeight - 1) / grid.ItemHeight;
				//
				// Subtract the existing items
				exactBlankRowCount -= grid.Items.Count;
				if (exactBlankRowCount < 0)
					exactBlankRowCount = 0;

				if (exactBlankRowCount > 0)
				{
					// With blank rows to add, the page size is set to the blank count and the
					// estimate covers items plus blanks.
					gridCtx.SetPageSize(exactBlankRowCount);
					estimatedRowCount = grid.Items.Count + exactBlankRowCount;
				}
			}

			if (exactBlankRowCount == 0)
			{
				//
				// Estimate the total row count
				int rowCount = grid.Items.Count;
				int itemHeight = grid.ItemHeight;
				var fixedTopRowHeight = grid.FixedTopItemHeight;
				var fixedBottomRowHeight = grid.FixedBottomItemHeight;
				// The smallest of the item and fixed row heights is used, so the estimate errs
				// towards more rows.
				if (fixedTopRowHeight != 0)
					itemHeight = Math.Min(itemHeight, fixedTopRowHeight);
				if (fixedBottomRowHeight != 0)
					itemHeight = Math.Min(itemHeight, fixedBottomRowHeight);

				if (grid.AllowNewItem)
					++rowCount;

				// With paging, for example PageSize 10 with 1 fixed top and 1 fixed bottom item
				// gives 10 + 2 + 1 = 13 rows.
				if (grid.AllowPaging)
				{
					//
					// The total number of client page rows is always PageSize plus the fixed row's count
					estimatedRowCount = grid.PageSize + grid.FixedTopItemCount + grid.FixedBottomItemCount;
					
					//
					// Add an additional row for the partial row at the bottom
					estimatedRowCount ++;
				}
				else if (allowScrollY)
				{
					//
					// We have to estimate the row count here upon the client's height
					// We use the number of three screens as the total client row count
					int estimateRowCount = (scrollClientHeight + itemHeight - 1) / itemHeight;
					// For example the default 1500px with 20px rows gives 75 rows per screen, so
					// 225 rows are estimated.
					estimatedRowCount = estimateRowCount * 3;
				}
				else
				{
					estimatedRowCount = rowCount;
				}

				if (!GridRenderer.ScrollsVertically(grid.ScrollBars) || IsInAsyncPostBack())
				{
					// Without vertical scrolling, or during an asynchronous postback, the estimate
					// never exceeds the actual row count (items plus one for a new item row); the
					// fixed row count below then sets the minimum.
					estimatedRowCount = Math.Min(estimatedRowCount, rowCount);
				}

				//
				// We should also estimate at least the number of the fixed rows
				if (estimatedRowCount < grid.FixedTopItemCount + grid.FixedBottomItemCount)
					estimatedRowCount = grid.FixedTopItemCount + grid.FixedBottomItemCount;

				//
				// Set the estimated row count to the scroll helper
				gridCtx.SetPageIndex(estimatedRowCount);
			}

			//
			// Begin the scroll-outter div
			//
			writer.Write(string.Format(
					"<div id=\"{0}_scrollOutter\" style=\"position:{1};left:0px;top:0px;z-index:1;{2}height:100%;{3}\">",
					grid.ClientID, interactive ? "absolute" : "relative",
					allowScrollX ? "width:100%;" : string.Empty, StyleHelpers.GetOverflowCss(grid.ScrollBars,
					!interactive && exactBlankRowCount > 0)));

			//
			// Render the scroll-inner div which is only used to keep a scroll metric
			if (interactive)
			{
				// Interactive mode: the outer div scrolls only a zero-size inner div, and the rows
				// sit in a separate, non-scrolling scroll client div layered above it.
				writer.Write(string.Format(
					"<div id=\"{0}_scrollInner\" style=\"height:0px;width:0px;\"></div>", grid.ClientID));
				writer.Write("</div>");

				//
				// Render the scroll-client div wrapper
				//
				writer.Write(string.Format(
					"<div id=\"{0}_scrollClient\" style=\"position:absolute;z-index:2;left:0px;top:0px;overflow:hidden;\">", grid.ClientID));
				writer.Write(string.Format(
					"<div id=\"{0}_dividerLine\" style=\"position:absolute;z-index:10000;top:0px;height:100%;width:8px;cursor:col-resize;left:-100px;padding-left:4px;\"><div style=\"height:100%;width:1px;background-color:black;\"></div></div>", grid.ClientID));
				//
				// Render the header row div wrapper
				//
				writer.Write(string.Format(
					"<div id=\"{0}_scrollRegion\" style=\"position:absolute;left:0px;top:0px;width:100%\">", grid.ClientID));

				// The header and row holders go inside the scroll region so the client script can
				// move them as one block.
				RenderRows(grid, gridCtx, writer, interactive, allowScrollY, allowScrollX, exactBlankRowCount);

				writer.Write("</div></div>");
			}
			else
			{
				//
				// Render everything straight to the view port directly
				//
				RenderRows(grid, gridCtx, writer, interactive, allowScrollY, allowScrollX, exactBlankRowCount);

				// Static mode renders the rows straight inside the outer div, which takes the
				// overflow css, and this closes that div.
				writer.Write("</div>");
			}

			//
			// End the scroll-outter div
			//
			writer.Write("</div>");

			//
			// End the cell content holder
			//
			writer.Write("</td></tr>");

			//
			// Render the grid pager td
			//
			if (grid.AllowPaging)
			{
				// The pager row renders below the content row with the footer style; PagerRenderer
				// draws it into the header control's context.
				writer.Write(string.Format("<tr id=\"{0}_pagerTr\"><td ", grid.ClientID));
				GridRenderer.RenderStyle(writer, grid.FooterStyle);
				writer.Write(">");
				writer.Write("<div id=\"{0}_pagerDiv\">", grid.ClientID);
				PagerRenderer.RenderPager(this, grid, writer, gridCtx.GetHeaderControl(), interactive);
				writer.Write("</div></td></tr>");
			}

			// Closes the layout table opened with RenderBeginTag.
			writer.RenderEndTag();
			RenderAttributes(writer);	// End render grid

			writer.Write(GetCssText());

			if (interactive)
			{
				// The client script gets the pixel height string, which is null when the grid has
				// no pixel height after the adjustments above.
				bool needInitDiv = this.NeedsInitDiv(writer);
				string styleDivId = GetScriptBuffer();

				ClientScripts.RenderControl(this, needInitDiv, true, writer, null, shareHeightString, "Grid", styleDivId);
			}
		}

		/// <summary>
		/// Writes the header, then the row holders; fixed top and fixed bottom rows are only
		/// rendered in interactive mode, so a static render shows just the scrollable range.
		/// </summary>
		private void RenderRows(Web.Grid grid, IGridRenderer gridCtx, System.Web.UI.HtmlTextWriter writer,
			bool interactive, bool allowScrollY, bool allowScrollX, int exactBlankRowCount)
		{
			if (grid.Columns.Count == 0)
			{
				throw new Exception(string.Format(
					"There are no columns for grid '{0}'. Please define at least one column.", grid.ClientID));
			}

			//
			// Render the inner header row
			//
			if (grid.ColumnHeaderVisible)
				RenderHeader(grid, gridCtx, writer, interactive, allowScrollY, allowScrollX);

			//
			// <-------------------------- Following are items ---------------------->
			//
			RowRenderer exprFmtHelper = new RowRenderer(
				this, grid, gridCtx, writer, interactive, -1);

			//
			// Render the fixed head
			if (interactive && grid.FixedTopItemCount > 0)
			{
				// The fixed top holder is positioned directly under the header so these rows stay
				// visible while the scrollable rows move.
				RenderItemsHolderBegin(grid, RowRegion.FixedTop,
					gridCtx, writer, interactive, allowScrollY, allowScrollX, -1);

				exprFmtHelper.RenderFixedTopRows();
				writer.Write("</div>");
			}

			//
			// Render the items
			RenderItemsHolderBegin(grid,
				RowRegion.Scrollable, gridCtx, writer, interactive, allowScrollY, allowScrollX, -1);
			if (interactive)
			{
				// The footer control renders into the scrollable holder, before the rows.
				System.Web.UI.Control emptyGrid = gridCtx.GetFooterControl();
				emptyGrid.RenderControl(writer);
			}

			// Both branches below close the scrollable holder opened by RenderItemsHolderBegin.
			exprFmtHelper.RenderScrollableRows();

			if (interactive)
				writer.Write("</div>");
			else
				writer.Write("</div>");

			//
			// Render the fixed bottom
			if (interactive && grid.FixedBottomItemCount > 0)
			{
				// The fixed bottom holder is anchored to the bottom of the scroll client.
				RenderItemsHolderBegin(grid, RowRegion.FixedBottom,
					gridCtx, writer, interactive, allowScrollY, allowScrollX, -1);

				exprFmtHelper.RenderFixedBottomRows();

				writer.Write("</div>");
			}
		}

		/// <summary>
		/// A negative width means no fixed width: static output uses 100 pixels and interactive
		/// output uses the column's MinWidth.
		/// </summary>
		private int GetColumnWidth(Web.GridColumn column, bool interactive)
		{
			int width = column.Width;
			if (width < 0)
			{
				if (!interactive)
					width = 100;
				else
					width = column.MinWidth;
			}

			return width;
		}

		/// <summary>
		/// Sum of the widths from GetColumnWidth; used for the item holder width in static output
		/// without horizontal scrolling.
		/// </summary>
		private int GetTotalWidth(Web.Grid grid, bool interactive)
		{
			int cumWidth = 0;

			foreach (Web.GridColumn column in grid.Columns)
			{
				cumWidth += GetColumnWidth(column, interactive);
			}

			return cumWidth;
		}

		/// <summary>
		/// Writes the header row div with one absolutely positioned div per column laid side by
		/// side, plus sort and divider images at each column's right edge.
		/// </summary>
		private void RenderHeader(Web.Grid grid, IGridRenderer gridCtx, System.Web.UI.HtmlTextWriter writer,
			bool interactive, bool allowScrollY, bool allowScrollX)
		{
			writer.Write(string.Format(
				"<div id=\"{0}_headerRow\" style=\"position:{1};left:0px;top:0px;z-index:10;height:{2}px;width:100%;{3}\"",
				grid.ClientID, interactive ? "absolute" : "relative", grid.ColumnHeaderHeight, contentStyle));
			writer.Write(">");

			int columnViewPos = 0;

			// built-in image names become their URLs (the client script does not resolve them)
			string colSplitterImgUrl = grid.ColumnHeaderDividerImage;
			if (!string.IsNullOrEmpty(colSplitterImgUrl))
				colSplitterImgUrl = this.GetClientScript(colSplitterImgUrl);

			string ascImgUrl = grid.ColumnHeaderAscImage;
			if (!string.IsNullOrEmpty(ascImgUrl))
				ascImgUrl = this.GetClientScript(ascImgUrl);

			string descImgUrl = grid.ColumnHeaderDescImage;
			if (!string.IsNullOrEmpty(descImgUrl))
				descImgUrl = this.GetClientScript(descImgUrl);

			int colSplitterOffset = grid.ColumnHeaderDividerOffset;
			int colDescOrderOffset = grid.ColumnHeaderSortImageOffset;

			int gridColCount = grid.Columns.Count;
			// One extra loop pass renders the padding column when the policy is Option1 or
			// Option3.
			int loopCount = gridColCount;
			if (grid.ItemCountPolicy == Kind.Option1 ||
				grid.ItemCountPolicy == Kind.Option3)
			{
				loopCount ++;
			}

			// Images for a column are drawn on the next pass, when columnViewPos holds that
			// column's right edge. For example with widths 100 and 80, column 0 images go at 100
			// minus the offset, and column 1 images go at 180 minus the offset after the loop.
			int prevColId = -1;

			//
			// Render the column headers
			//
			for (int gridColIndex = 0; gridColIndex < loopCount; ++ gridColIndex)
			{
				//
				// The last column may be a padding column
				//
				Web.GridColumn gridColumn = null;
				if (gridColIndex < gridColCount)
					gridColumn = grid.Columns[gridColIndex];

				// The header cell id is ClientID_c plus the column index, the same index the sort
				// and divider image ids use.
				writer.Write(string.Format("<div id=\"{0}_c{1}\" ", grid.ClientID, gridColIndex));
					
				// The padding column sits at left 0 with width 100% and z-index 0, behind the real
				// columns, which use 1000 plus their index.
				string viewStyle = string.Format(
					"position:absolute;left:{0}px;top:0px;width:{1};height:{2}px;z-index:{3};overflow:hidden;",
					gridColumn == null ? 0 : columnViewPos,
					gridColumn == null ? "100%" : GetColumnWidth(gridColumn, interactive).ToString() + "px",
					grid.ColumnHeaderHeight,
					gridColumn == null ? 0 : gridColIndex + 1000);
				// Interactive headers use an outer positioning div and an inner div carrying the
				// header style; static headers put the position into the style itself.
				if (interactive)
				{
					writer.Write(string.Format("style=\"{0}\">", viewStyle));
					RenderDivBegin(writer, 
						string.Format("{0}_c{1}_i", grid.ClientID, gridColIndex), string.Empty, interactive, false);
                    GridRenderer.RenderStyle(writer, grid.ColumnHeaderStyle, false);
					writer.Write(">");
					if (gridColumn != null)
						writer.Write(gridColumn.HeaderText);
					writer.Write("</div></div>");
				}
				else
				{
					// The static branch gets a style from the header style through
					// ICaptionedItem.GetStyle and adds the positioning as important rules before
					// rendering it.
					Web.ElementStyle elementStyle = grid.ColumnHeaderStyle;
					elementStyle = ((ICaptionedItem)elementStyle).GetStyle();
					elementStyle.InlineStyle.AddImportant(viewStyle);
					GridRenderer.RenderStyle(writer, elementStyle);
					writer.Write(">");
					if (gridColumn != null)
						writer.Write(gridColumn.HeaderText);
					writer.Write("</div>");
				}

				//
				// Render the image after a column
				if (prevColId >= 0)
				{
					//
					// The sort image
					RenderSortImage(grid, writer, prevColId, ascImgUrl, descImgUrl, columnViewPos - colDescOrderOffset);

					//
					// The image of the column splitter
					RenderDividerImage(grid, writer, prevColId,
						columnViewPos - colSplitterOffset, colSplitterImgUrl);
				}

				// Only real columns move the position, so the padding column leaves columnViewPos
				// at the right edge of the last real column.
				if (gridColumn != null)
					columnViewPos += GetColumnWidth(gridColumn, interactive);

				prevColId = gridColIndex;
			}

			//
			// Because the last column may or may not be a padding column, so we need render
			// the splitter of the last column outside the loop
			if (loopCount == grid.Columns.Count)
			{
				// When there is no padding column, the last column's images are drawn here; its
				// divider appears only with horizontal scrolling.
				RenderSortImage(grid, writer, loopCount - 1, ascImgUrl, descImgUrl, columnViewPos - colDescOrderOffset);

				if (allowScrollX)
					RenderDividerImage(grid, writer, loopCount - 1,
						columnViewPos - colSplitterOffset, colSplitterImgUrl);
			}

			writer.Write("</div>");
		}

		//
		// Render the column sorting image
		private void RenderSortImage(Web.Grid grid, System.Web.UI.HtmlTextWriter writer,
			int colIndex, string ascImgUrl, string descImgUrl, int leftPos)
		{
			//
			// When we have neither sort image, we can safely omit the sort image from rendering
			if (string.IsNullOrEmpty(ascImgUrl) && string.IsNullOrEmpty(descImgUrl))
				return;

			// Only sortable columns get an image; a column with no sort order gets a hidden image,
			// which the client script can show later.
			var column = grid.Columns[colIndex];
			if (column.AllowSort)
			{
				// Sort images use z-index 2000 plus the column index, above every header cell.
				writer.Write(
					"<img id=\"{0}_c{1}_sort\" style=\"position:absolute;left:{2}px;top:0px;z-index:{3};{5}\" src=\"{4}\" />",
					grid.ClientID, colIndex, leftPos, colIndex + 2000,
					column.SortOrder == Web.SortOrder.Ascending ? ascImgUrl : descImgUrl,
					column.SortOrder == Web.SortOrder.None ? "display:none" : string.Empty);
			}
		}

		//
		// Render the column splitter image
		private void RenderDividerImage(Web.Grid grid, System.Web.UI.HtmlTextWriter writer,
			int colIndex, int leftPos, string colSplitterImgUrl)
		{
			// The divider image is skipped when no image URL is set, and shows a resize cursor
			// only on resizable columns.
			var column = grid.Columns[colIndex];
			if (!string.IsNullOrEmpty(colSplitterImgUrl))
			{
				writer.Write(
					"<img id=\"{0}_c{1}_img\" style=\"position:absolute;left:{2}px;top:0px;z-index:{3};{4}\" src=\"{5}\" />",
					grid.ClientID, colIndex, leftPos, colIndex + 2001,
					column.AllowResize ? "cursor:col-resize;" : string.Empty,
					colSplitterImgUrl);
			}
		}

		/// <summary>
		/// Opens the div that holds one row region; the caller writes the rows and the closing tag.
		/// </summary>
		private void RenderItemsHolderBegin(Web.Grid grid, RowRegion region,
			IGridRenderer gridCtx, System.Web.UI.HtmlTextWriter writer, bool interactive, bool allowScrollY, bool allowScrollX,
			int exactBlankRowCount)
		{
			int layer = 1;

			// Calculate all the positions for fixed show
			string posStyle = "position:absolute;";
			string posSuffix = string.Empty;

			int pixelPosShift = grid.ColumnHeaderHeight;
			if (!grid.ColumnHeaderVisible)
				pixelPosShift = 0;

			// Fixed top rows start just below the header (at 0 when the header is hidden), fixed
			// bottom rows are anchored at the bottom, and both use layer 2 over the scrollable
			// layer 1.
			if (region == RowRegion.FixedTop) {
				posStyle += string.Format("top:{0}px;", pixelPosShift);
				posSuffix = "_t";
				layer = 2;
			}
			else if (region == RowRegion.FixedBottom) {
				posStyle += "bottom:0px;";
				posSuffix = "_b";
				layer = 2;
			}
			else {
				// In static mode the header is in normal flow, so the scrollable holder starts at
				// 0 instead of below the header height.
				posStyle += string.Format("top:{0}px;", interactive ? pixelPosShift : 0);
			}

			// Holder width is 100% in interactive mode or with horizontal scrolling, otherwise the
			// summed column widths in pixels; for example columns of 100 and 80 give 180px.
			writer.Write(string.Format(
				"<div id=\"{0}_itemsHolder{1}\" style=\"{2}z-index:{3};left:0px;width:{4};{5}\">",
				grid.ClientID, posSuffix, posStyle, layer,
				(interactive || allowScrollX)?"100%":GetTotalWidth(grid, interactive).ToString() + "px", contentStyle));

			//
			// Render the empty text div
			//
			if (region == RowRegion.Scrollable)
				writer.Write("<div style=\"position:absolute;\" id=\"{0}\"></div>", grid.ClientID + "_emptyText");
		}

		/// <summary>
		/// Turns the grid line mode and colour into border css for cells and rows; called by the
		/// RowRenderer constructor, so the css is ready before any cell is written.
		/// </summary>
		private void InitGridLineStyles(Web.Grid grid)
		{
			//
			// Get all primary properties
			//
			System.Web.UI.WebControls.GridLines borderMode = grid.GridLines;
			System.Drawing.Color borderColor = grid.GridLineColor;

			this.cellBorderStyle = string.Empty;
			this.rowBorderStyle = string.Empty;

			//
			// For grid line separations
			//
			if (borderColor != System.Drawing.Color.Empty)
			{
				// An empty colour leaves both styles empty, whatever the grid line mode.
				string strBorderColor = VELTELIX.Web.InlineStyle.ColorToString(borderColor);

				switch (borderMode)
				{
					default:
						break;

					case System.Web.UI.WebControls.GridLines.Both:
						this.cellBorderStyle = string.Format(
							"border-right:1px solid {0};border-bottom:1px solid {0};",
							strBorderColor);
						this.rowBorderStyle = string.Format(
							"border-bottom:1px solid {0};", strBorderColor);
						break;

					case System.Web.UI.WebControls.GridLines.Horizontal:
						rowBorderStyle = cellBorderStyle = string.Format(
							"border-bottom:1px solid {0};", strBorderColor);
						break;

					// Vertical lines only add right borders to cells; rowBorderStyle stays empty.
					case System.Web.UI.WebControls.GridLines.Vertical:
						cellBorderStyle = string.Format(
							"border-right:1px solid {0};", strBorderColor);
						break;
				}
			}
		}

		/// <summary>
		/// Returns the cached style set for the ID when present, otherwise builds a new
		/// ItemStyleCache.
		/// </summary>
		private ItemStyleCache GetStyleCache(Web.Grid grid, string itemStyleSetID)
		{
			if (itemStyleSetID == null)
				itemStyleSetID = string.Empty;

			var styleSet = styleCache[itemStyleSetID];

			if (styleSet != null)
				return (ItemStyleCache)styleSet;

			return new ItemStyleCache(grid, itemStyleSetID);
		}

		//
		// Render the item cell content
		private void RenderItemCells(Web.Grid grid, IGridRenderer gridCtx, Web.GridItem gridItem,
			int itemIndex, System.Web.UI.HtmlTextWriter writer, bool shareHeightBool,
			ItemStyleCache fmtHelper)
		{
			// Writes one absolutely positioned div per column, left to right, inside a relative
			// container that fills the row. shareHeightBool receives the interactive flag from
			// RowRenderer.
			int cumCellPos = 0;

			int fixedColCount = grid.FixedColumnCount;

			//
			// Set the position for the item container
			writer.Write("<div style=\"position:relative;height:100%;\">");

			int count = grid.Columns.Count;
			int loopCount = count;

			if (grid.ItemCountPolicy == Kind.Option1 ||
				grid.ItemCountPolicy == Kind.Option3)
			{
				loopCount ++;
			}

			for (int iCol = 0; iCol < loopCount; ++ iCol)
			{
				//
				// It is possible that the final column is a padding column
				//
				Web.GridColumn gridColumn = null;
				if (iCol < count)
					gridColumn = grid.Columns[iCol];

				// The padding column takes no width in the running position and fills 100%
				// instead.
				int colWidth = gridColumn == null ? 0 : GetColumnWidth(gridColumn, shareHeightBool);

				// The z-index counts down from loopCount, so earlier columns sit above later ones;
				// with 3 columns and a padding column the values are 4, 3, 2 and 1.
				writer.Write(string.Format(
					"<div id=\"{0}_i{1}_c{2}\" gridLineApplied=\"true\" " +
					"style=\"position:absolute;left:{3}px;top:0px;height:100%;width:{4};overflow:hidden;text-overflow:ellipsis;{5};z-index:{6};\">",
					grid.ClientID, itemIndex, iCol, gridColumn == null ? 0 : cumCellPos,
					gridColumn == null ? "100%" : colWidth.ToString() + "px", cellBorderStyle, loopCount - iCol));

				// With the Step1 browser kind in interactive mode, the inner div is begun with the
				// interactive argument passed as false.
				if (shareHeightBool && Browser == StepKind.Step1)
				{
					RenderDivBegin(writer, null, null, false, true);
				}
				else
				{
					RenderDivBegin(writer, null, null, shareHeightBool, true);
				}

				// Columns before FixedColumnCount, including an inserted row number column, use
				// the fixed column cell style.
				if (iCol < fixedColCount)
				{
					GridRenderer.RenderStyle(writer, fmtHelper.FixedColumnCellStyle, !shareHeightBool);
				}
				else
				{
					GridRenderer.RenderStyle(writer, fmtHelper.CellStyle, !shareHeightBool);
				}
				
				writer.Write(">");
				if (gridColumn != null)
				{
					if (gridItem != null)
					{
						// Cell content is written only in static mode; interactive cells stay
						// empty here and their values travel in the hidden data field.
						if (!shareHeightBool)
							gridCtx.RenderCell(writer, gridColumn, gridItem);
					}
				}
				writer.Write("</div></div>");

				cumCellPos += colWidth;
			}

			writer.Write("</div>");
		}

		//
		// Bind placeholder rows when the grid has no items
		//
		private void EnsureItems()
		{
			// Binds null placeholder records when the grid has no items, so layout and scripts
			// have rows to work with.
			Web.Grid grid = Owner;

			if (grid.Items.Count == 0)
			{	
				//
				// Use 30 rows, or 5 rows when the grid does not scroll vertically
				int fakeRow = 30;
				// Later checks win: 30 rows by default, 5 without vertical scrolling or with a
				// percentage height, and 4 during an asynchronous postback.
				if (!GridRenderer.ScrollsVertically(grid.ScrollBars))
					fakeRow = 5;

				//
				// For percentage height it is not necessary to paint too many rows
				//
				if (grid.Height.Type == System.Web.UI.WebControls.UnitType.Percentage)
				{
					fakeRow = 5;
				}

				if (IsInAsyncPostBack())
				{
					fakeRow = 4;
				}

				// Each record is null; RecordCount is set to the same number before binding.
				grid.DataSource = new object[fakeRow];
				grid.RecordCount = fakeRow;
				grid.DataBind();
			}
		}

		//
		// Summary:
		//     Gets the grid output
		public string GetTagName7()
		{
			// Renders the static grid into a string: clears the panel, makes sure items exist,
			// refreshes, builds the pager unselected, then renders without hidden fields or
			// callback output.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.IO.StringWriter sw = new System.IO.StringWriter(sb);
			System.Web.UI.HtmlTextWriter hw = new StyleCountFixWriter(sw);

			((IPanelControl)HostControl).Clear();

			EnsureItems();
			((IGridRenderer)HostControl).Refresh();
			this.SetSelected(((IGridRenderer)HostControl).GetHeaderControl(), false);

			// The false flag selects static output, so RenderContent skips the hidden data inputs
			// and the client start-up script.
			RenderGrid(hw, false);

			hw.Flush();
			sw.Flush();

			//
			// Return the generated HTML
			string s = sb.ToString();
			return s;
		}

		public void SetSelected(System.Web.UI.Control control, bool selected)
		{
			// Delegates to PagerRenderer with the owning grid and the given control.
			PagerRenderer.BuildPager(Owner, control, selected);
		}

		//
		// Builds the client-side arrays: the column default values, the row data values,
		// the cell styles and the value type codes of each row
		private void BuildClientData(out string genUserDef, out string genDataVal, out string genStyles, out string genTypes)
		{
			// Builds four bracketed array strings: defaults as a single row "[[d0,d1,...,]]", and
			// per row the values, styles and type codes. Values and type codes share positions, so
			// LoadModel can match each value with its type.
			Web.Grid grid = Owner;
			IGridRenderer gridCtx = grid;

			StringBuilder colDefValSb = new StringBuilder();
			StringBuilder styleSb = new StringBuilder();
			StringBuilder typeSb = new StringBuilder();

			Web.GridColumn[] columnArray = new Web.GridColumn[grid.Columns.Count];
			grid.Columns.CopyTo(columnArray, 0);

			//
			// Get all primary properties
			//
			int skippedColumnCount = gridCtx.PageIndex;
			//
			// Add default column values
			colDefValSb.Append("[[");
			// Every default is followed by a comma, so ParseArray later yields one extra null
			// entry; ApplyPostback stops at Columns.Count.
			for (int iCol = 0; iCol < columnArray.Length; ++ iCol)
			{
				object defVal = columnArray[iCol].DefaultValue;
				AppendValue(colDefValSb, null, defVal);
				colDefValSb.Append(',');
			}
			colDefValSb.Append("]]");
			genUserDef = colDefValSb.ToString();

			//
			// Add data values
			colDefValSb = new StringBuilder();
			colDefValSb.Append('[');
			styleSb.Append('[');
			typeSb.Append('[');

			// A null value writes nothing between its commas, which ParseArray reads back as null.
			for (int iRow = 0; iRow < grid.Items.Count; ++ iRow)
			{
				if (iRow > 0)
				{
					colDefValSb.Append(',');
					styleSb.Append(',');
					typeSb.Append(',');
				}

				Web.GridItem gridItem = grid.Items[iRow];

				object[] cellVals;
				string[] cellStyles;
				gridCtx.GetItemValues(gridItem, out cellVals, out cellStyles);

				colDefValSb.Append('[');
				typeSb.Append('[');

				// Remembers where this row's style array starts, so a row without styles can be
				// rewritten as "[]".
				int tailComma = styleSb.Length;

				styleSb.Append('[');

				// The first three values come from the three system entries, in the same order
				// modelValues keeps them.
				AppendValue(colDefValSb, typeSb, cellVals[0]); // Flag
				colDefValSb.Append(',');
				typeSb.Append(',');
				AppendValue(colDefValSb, typeSb, cellVals[1]); // Unique identity
				colDefValSb.Append(',');
				typeSb.Append(',');
				AppendValue(colDefValSb, typeSb, cellVals[2]); // StyleSetIndex
				bool anyCellTypeAdded = false;
				// Columns before skippedColumnCount are left out, and each remaining column maps
				// to cellVals at offset 3 and to cellStyles at offset 0; with one skipped column,
				// column 1 uses cellVals[3] and cellStyles[0].
				for (int iCol = skippedColumnCount; iCol < columnArray.Length; ++iCol)
				{
					colDefValSb.Append(',');
					typeSb.Append(',');
					
					if (iCol > skippedColumnCount)
						styleSb.Append(',');

					object itemVal = null;
					if (iCol >= skippedColumnCount)
						itemVal = cellVals[iCol - skippedColumnCount + 3];
					if (itemVal != null)
						AppendValue(colDefValSb, typeSb, itemVal);

					// Styles stay positional through commas; empty styles write nothing, so a
					// missing style reads back as null.
					string cellStyle = cellStyles[iCol - skippedColumnCount];
					if (!string.IsNullOrEmpty(cellStyle))
					{
						AppendString(styleSb, cellStyle);
						anyCellTypeAdded = true;
					}
				}

				colDefValSb.Append(']');
				if (anyCellTypeAdded)
				{
					styleSb.Append(']');
				}
				else
				{
					// When no cell had a style, everything written for this row is removed and
					// replaced by an empty array.
					styleSb.Remove(tailComma, styleSb.Length - tailComma);
					styleSb.Append("[]");
				}

				typeSb.Append(']');
			}

			colDefValSb.Append(']');
			styleSb.Append(']');
			typeSb.Append(']');

			genDataVal = colDefValSb.ToString();
			genStyles = styleSb.ToString();
			genTypes = typeSb.ToString();
		}

        public object GetNodeValue(object item, string name)
        {
            return ReadValue(item, name);
        }

		/// <summary>
		/// Writes a JavaScript Date constructor call, leaving out the time part when it is
		/// midnight; DateTime.MinValue writes nothing, which ParseValue reads back as MinValue.
		/// </summary>
		private void AppendDate(DateTime dt, StringBuilder sb)
		{
			if (dt == DateTime.MinValue)
				return;

			sb.Append("new Date(");
			sb.Append(dt.Year);
			sb.Append(',');
			// JavaScript months count from 0, so the month is written one lower; ParseDate adds
			// the 1 back.
			sb.Append(dt.Month - 1);
			sb.Append(',');
			sb.Append(dt.Day);

			int hour = dt.Hour;
			int minute = dt.Minute;
			int second = dt.Second;

			if (hour != 0 || minute != 0 || second != 0)
			{
				sb.Append(',');
				sb.Append(hour);
				sb.Append(',');
				sb.Append(minute);
				sb.Append(',');
				sb.Append(second);
			}

			sb.Append(")");
		}

		private DateTime ParseDate(string dt)
		{
			if (dt == null)
				return DateTime.MinValue;

			// Text that is not a constructor call is handed to the calendar's own string parser.
			if (!dt.StartsWith("new Date"))
				return VELTELIX.Web.Calendar.StringToDate(dt);

			//
			// Eliminate "new Date("
			dt = dt.Substring(9, dt.Length - 10);
			// The Substring above drops the 9 characters of "new Date(" and the closing
			// parenthesis, leaving year,month,day and optionally hour,minute,second.
			string[] eles = dt.Split(',');

			int year = int.Parse(eles[0], CultureInfo.InvariantCulture);
			int month = int.Parse(eles[1], CultureInfo.InvariantCulture) + 1;
			int day = int.Parse(eles[2], CultureInfo.InvariantCulture);
			int hour = (eles.Length > 3) ? int.Parse(eles[3], CultureInfo.InvariantCulture) : 0;
			int minute = (eles.Length > 4) ? int.Parse(eles[4], CultureInfo.InvariantCulture) : 0;
			int second = (eles.Length > 5) ? int.Parse(eles[5], CultureInfo.InvariantCulture) : 0;

			return new DateTime(year, month, day, hour, minute, second);
		}

		/// <summary>
		/// Writes a value as script literal text into sb1 and its TypeCode number into sb2 when sb2
		/// is given; ParseValue uses that number to rebuild the value.
		/// </summary>
		private void AppendValue(StringBuilder sb1, StringBuilder sb2, object val)
		{
			// A null value writes nothing to either builder, leaving an empty slot.
			if (val == null)
				return;		

			Type type = val.GetType();
			System.TypeCode typeCode = Type.GetTypeCode(type);

			switch (typeCode)
			{
				case System.TypeCode.Boolean:
					// Booleans are written as 1 or 0, and ParseValue treats only "1" as true.
					sb1.Append(((bool)val) ? '1' : '0');
					break;

				case System.TypeCode.DBNull:
				case System.TypeCode.Char:
				case System.TypeCode.SByte:
				case System.TypeCode.Byte:
				case System.TypeCode.Int16:
				case System.TypeCode.UInt16:
				case System.TypeCode.Int32:
				case System.TypeCode.UInt32:
				case System.TypeCode.Int64:
				case System.TypeCode.UInt64:
					sb1.Append(val.ToString());
					break;

				case System.TypeCode.Single:
					sb1.Append(((float)val).ToString(CultureInfo.InvariantCulture));
					break;

				case System.TypeCode.Decimal:
					sb1.Append(((decimal)val).ToString(CultureInfo.InvariantCulture));
					break;

				case System.TypeCode.Double:
					sb1.Append(((double)val).ToString(CultureInfo.InvariantCulture));
					break;

				case System.TypeCode.String:
					AppendString(sb1, (string)val);
					break;

				case System.TypeCode.DateTime:
					AppendDate((DateTime)val, sb1);
					break;

				case System.TypeCode.Object:
				default:
					AppendString(sb1, val.ToString());
					break;
			}

			// Guids report TypeCode.Object, so they get the code -1, which ParseValue turns back
			// into a Guid.
			int typeCodeInt = (int)typeCode;
			if (type == typeof(Guid))
			{
				typeCodeInt = -1;
			}
			if (sb2 != null)
				sb2.Append(typeCodeInt.ToString());
		}

		//
		// Write a string to a string builder, encode it properly
		private void AppendString(StringBuilder sb, string s)
		{
			// The text is script escaped before quoting; the posted side undoes this with
			// ScriptEscaper.Unescape for non-result strings.
			s = ScriptEscaper.Escape(s);
			this.AppendQuoted(sb, s);
		}

		private void AppendQuoted(StringBuilder sb, string s)
		{
			sb.Append("'");
			sb.Append(s);
			sb.Append("'");
		}

		// Summary:
		//     Create a div tag as the root holder for everything else that
		//     is dynamically added by Javascript
		public void RenderNode(System.Web.UI.HtmlTextWriter writer, string id)
		{
			// Opens a hidden, absolutely positioned div with z-index 1000; RenderPath writes its
			// closing tag.
			writer.Write("\r\n<div id=\"{0}\" style=\"position:absolute;z-index:1000;display:none;\">",
				id);
		}

		//
		// Summary:
		//     Terminates the root holder
		public void RenderPath(System.Web.UI.HtmlTextWriter writer)
		{
			writer.Write("</div>");
		}

		//
		// Summary:
		//     Creates an iterator on the underlying data reader
		public System.Collections.IEnumerable ReadNodes(System.Data.IDataReader reader)
		{
			return new DataReaderEnumerable(reader);
		}

		/// <summary>
		/// Encodes the quote, ampersand and angle bracket characters of the data string; LoadModel
		/// decodes the posted data field with the same instance.
		/// </summary>
		private CharEscaper escaper = new CharEscaper(new char[] { '"', '&', '<', '>' });

		//
		// Summary:
		//     Initialize all the callback values from the value provider
		protected override void ApplyPostback(StateEntry entry)
		{
			//
			// Ignore this call if !EnableViewState
			//
			if (!Owner.EnableViewState)
				return;

			base.ApplyPostback(entry);

			// Child entries are collected first because LoadModel needs addedRowCount, the item
			// changes must act on the loaded model, and column changes are applied only after the
			// items have their values.
			StateEntry actionCode = null;
			StateEntry itemChangeCode = null;
			StateEntry selectionCode = null;
			int switchToPage = -1;
			int selectedCol = -1;
			int selectedRow = -1;

			foreach (StateEntry code in entry.Children)
			{
				if (code.Name == "n")
				{
					// "n" holds the client-added row count and "d" the deleted row count, both as
					// invariant integers.
					addedRowCount = int.Parse(code.Value, CultureInfo.InvariantCulture);
				}
				else if (code.Name == "d")
				{
					deletedRowCount = int.Parse(code.Value, CultureInfo.InvariantCulture);
				}
				else if (code.Name == "c")
				{
					//
					// Column changes are applied after the items have been loaded
					//
					actionCode = code;
				}
				else if (code.Name == "s")
				{
					selectionCode = code;
				}
				else if (code.Name == "changes")
				{
					itemChangeCode = code;
				}
				else if (code.Name == "p")
				{
					switchToPage = int.Parse(code.Value, CultureInfo.InvariantCulture);
				}
				else if (code.Name == "ctx")
				{
					// "ctx" holds "row" or "row|column"; a missing column leaves selectedCol at
					// -1.
					string[] ctxInfo = code.Value.Split(new char[] {'|'});
					selectedRow = int.Parse(ctxInfo[0]);
					if (ctxInfo.Length > 1)
						selectedCol = int.Parse(ctxInfo[1]);
				}
			}

			//
			// Load the model values
			//
			LoadModel();

			//
			// Load the default values from the Grid definition
			var grid = Owner;
			// Defaults apply by position, and any extra trailing entries from the parsed array are
			// ignored.
			if (defaultValues != null)
			{
				for (int i = 0; i < grid.Columns.Count; ++i)
				{
					var gridItem = grid.Columns[i];
					if (i < defaultValues.Length)
						gridItem.DefaultValue = defaultValues[i];
				}
			}

			//
			// Reset the grid row information
			//
			if (modelValues != null)
				((IGridRenderer)HostControl).SetRowCount(modelValues.Length);

			// Edits, sorts and deletes are replayed on the model arrays before any grid item is
			// touched.
			if (itemChangeCode != null)
			{
				ApplyItemChanges(itemChangeCode.Children);
			}

			// Pushes the final model values, styles and changed cell flags into the grid items.
			ApplyModelToItems();

			// Notifications are raised after the values are copied, so handlers see the edited
			// items.
			if (rowStates != null)
				RaiseItemEvents();

			if (actionCode != null)
				ApplyColumnChanges(actionCode.Children);

			// Editing state is cleared on every postback; the selection is then restored from "s"
			// when present.
			grid.EditCellIndex = -1;
			grid.EditItemIndex = -1;
			if (selectionCode != null)
			{
				// A malformed selection entry is ignored; a parse failure on the cell part still
				// leaves the already set item index.
				try
				{
					string[] selInfo = selectionCode.Value.Split(new char[] {'|'});
					grid.SelectedItemIndex = int.Parse(selInfo[0]);
					if (selInfo.Length > 1)
						grid.SelectedCellIndex = int.Parse(selInfo[1]);
				}
				catch
				{
					//
					// Don't set the values if they are invalid
					//
				}
			}

			//
			// Setup the context
			//
			if (selectedRow >= 0)
				((IGridRenderer)grid).SetRange(selectedRow, selectedCol);

			//
			// Switch to the page
			//
			if (switchToPage >= 0)
				grid.CurrentPage = switchToPage;
		}

		/// <summary>
		/// Each entry is "index|sortOrder|width|visible", sent in display order; an index differing
		/// from its position means the columns were reordered. For example entries for columns 2,
		/// 0, 1 reorder the grid to that order and send a "Reorder" notification.
		/// </summary>
		private void ApplyColumnChanges(StateEntry[] codes)
		{
			var grid = Owner;
			IPanelControl runtime = grid;
			IGridRenderer gridCtx = grid;

			bool sortStyleChanged = false;

			ArrayList sortedColumnList = new ArrayList();

			//
			// Loop for all the columns, change setting values both for view-only properties
			//
			int displayIndex = 0;
			foreach (StateEntry code in codes)
			{
				int i = 0, k = 0, l = 0;
                bool b = false;

				// Fewer than four fields make the indexing below throw.
				string[] sColumnValue = code.Value.Split(new char[] {'|'});

				i = int.Parse(sColumnValue[0], CultureInfo.InvariantCulture);		//0：columnIndex
				k = int.Parse(sColumnValue[1], CultureInfo.InvariantCulture);		//1：SortOrder
				l = int.Parse(sColumnValue[2], CultureInfo.InvariantCulture);		//2：Width
				b = sColumnValue[3] == "1";			                                //3：Visible

				if (i >= 0 && i < grid.Columns.Count)
				{
					var gridColumn = grid.Columns[i];
					sortedColumnList.Add(gridColumn);

					if (i != displayIndex)
						sortStyleChanged = true;

					//
					// Take over the client's sort order unless the grid runs in client mode
					//
					if (grid.RunningMode != Web.RunningMode.Client &&
						gridColumn.SortOrder != (Web.SortOrder)k)
						gridColumn.SortOrder = (Web.SortOrder)k;

					//
					// Changes the column width here
					//
					if (gridColumn.Width != l && gridColumn.Width > 0)
						gridColumn.Width = l;

					//
					// Set the visible value
					//
					if (gridColumn.Visible != b)
						gridColumn.Visible = b;
				}

				// The display position advances even for an out-of-range index, so later entries
				// keep their positions.
				++displayIndex;
			}
			
			// Only a reorder replaces the column list; sort order, width and visibility changes
			// are applied in place above. Width is taken from the client only when the column
			// already has a positive width.
			if (sortStyleChanged)
			{
				Web.GridColumn[] sortedColumnArray = (Web.GridColumn[])sortedColumnList.ToArray(typeof(Web.GridColumn));
				gridCtx.SetColumns(sortedColumnArray);

				runtime.Notify("Reorder", EventArgs.Empty);
			}
		}

		//
		// Raise the events for the changed, added and deleted rows
        private void RaiseItemEvents()
		{
			// Walks rowStates by index against grid.Items, collecting changed, added and deleted
			// items and sending one notification per non-unchanged row.
			var grid = Owner;
			var runtime = (IPanelControl)grid;

			for (int i = 0; i < rowStates.Length; ++i)
			{
				RowState flag = rowStates[i];
				if (flag != RowState.Unchanged)
				{
					var item = grid.Items[i];
					var eventArgs = new Web.GridItemEventArgs(item);

					switch (flag)
					{
						case RowState.Modified:
							if (changedItems == null)
								changedItems = new ArrayList();
							changedItems.Add(item);
							runtime.Notify("Changed", eventArgs);
							break;

						case RowState.Added:
							if (addedItems == null)
								addedItems = new ArrayList();
							addedItems.Add(item);
							runtime.Notify("Added", eventArgs);
							break;

						case RowState.Deleted:
							if (deletedItems == null)
								deletedItems = new ArrayList();
							deletedItems.Add(item);
							runtime.Notify("Deleted", eventArgs);
							// Deleted items are flagged after their notification; SplitNodes uses
							// this flag to drop them from the changed and added lists.
							item.Deleted = true;	// Mark it deleted
							break;
					}
				}
			}
		}

		//
		// Load the model values in this function
		//
        private void LoadModel()
		{
			//
			// Load the model values from requests
			//
			string modelDefTxt = System.Web.HttpContext.Current.Request.Form[this.HostControl.ClientID + "_defValues"];
			// Reads the hidden fields written by RenderContent, whose names are the client ID plus
			// _defValues, _data, _types and _styles.
			string modelValTxt = System.Web.HttpContext.Current.Request.Form[this.HostControl.ClientID + "_data"];
			string modelTypeTxt = System.Web.HttpContext.Current.Request.Form[this.HostControl.ClientID + "_types"];
			string modelStyleTxt = System.Web.HttpContext.Current.Request.Form[this.HostControl.ClientID + "_styles"];

			if (modelDefTxt != null)
			{
				defaultValues = ParseArray(modelDefTxt)[0];
			}

			string[][] styleValues;
			// Without data or types the model holds only client-added rows, each with all values
			// null.
			if (modelValTxt == null || modelTypeTxt == null)
			{
				dataValues = new string[0][];
				dataTypes = new string[0][];
				styleValues = new string[0][];
			}
			else
			{
                // Undoes the escaper encoding applied when the data field was rendered.
                modelValTxt = escaper.Decode(modelValTxt);

				dataValues = ParseArray(modelValTxt);
				dataTypes = ParseArray(modelTypeTxt);
				styleValues = ParseArray(modelStyleTxt);
			}

			int columnCount = Owner.Columns.Count;
			// Client-added rows are counted on top of the posted rows, and each model row gets
			// columnCount + 3 slots for the system entries.
			int rowCount = dataValues.Length + addedRowCount;

            modelValues = new Object[rowCount][];
            modelStyles = new String[rowCount][];
			rowStates = new RowState[rowCount];
			changedCells = new bool[rowCount][];

			for (int iRow = 0; iRow < rowCount; ++iRow)
			{
				object[] rowVals = modelValues[iRow] = new Object[columnCount + 3];
				string[] rowStyleValues = modelStyles[iRow] = new string[columnCount];

				//
				// Calc the getter input row index
				//
				int dataIndex = -1;
				// Rows before the fixed bottom ones map directly, the last FixedBottomItemCount
				// rows map to the posted tail shifted back by the added count, and the rows in
				// between are client-added with null values. For example 5 posted rows, 1 fixed
				// bottom and 2 added give 7 rows: 0 to 3 map directly, 4 and 5 are added, 6 maps
				// to posted row 4.
				if (iRow < dataValues.Length - Owner.FixedBottomItemCount)
					dataIndex = iRow;
				else if (iRow >= rowCount - Owner.FixedBottomItemCount)
					dataIndex = iRow - addedRowCount;

				if (dataIndex >= 0)
				{
					// Each posted row is read for columnCount + 3 entries, so the posted rows must
					// carry at least that many.
					for (int col = 0; col < rowVals.Length; ++col)
					{
						string s = dataValues[dataIndex][col];
						rowVals[col] = ParseValue(dataIndex, col, s, false);
					}

					for (int col = 0; col < rowStyleValues.Length; ++col)
					{
						// A row with fewer styles than columns leaves the rest of its styles null.
						if (styleValues[dataIndex] != null && col < styleValues[dataIndex].Length)
							rowStyleValues[col] = styleValues[dataIndex][col];
					}
				}
			}
		}

		//
		// Get type of unparsed value of cell with (rowVal, colVal)
		private System.TypeCode GetStoredType(int rowVal, int colVal)
		{
			// Returns the posted TypeCode for a cell, or Empty when the row, column or code is
			// missing.
			if (rowVal < dataTypes.Length)
			{
				string[] typeKVP = dataTypes[rowVal];
				if (colVal >= typeKVP.Length)
					return TypeCode.Empty;

				string val = typeKVP[colVal];
				if (string.IsNullOrEmpty(val))
					return TypeCode.Empty;

				return (TypeCode)int.Parse(typeKVP[colVal], CultureInfo.InvariantCulture);
			}

			return TypeCode.Empty;
		}

		//
		// Summary:
		//     Gets the presumptive cell value type
		private System.TypeCode GetValueType(int rowVal, int colVal, bool inResult)
		{
			// The posted type wins when present; DBNull is kept only for loaded values, so a
			// client edit of a null cell is parsed using the column's data type instead.
			System.TypeCode type = GetStoredType(rowVal, colVal);

			if (type == TypeCode.DBNull && !inResult)
				return type;

			if (type != TypeCode.Empty && type != TypeCode.DBNull)
				return type;

			var grid = (Web.Grid)HostControl;
			int columnCount = grid.Columns.Count;

			//
			// Columns 0 to 2 are system columns (flag, uniqueId and styleSetIndex)
			if (colVal >= 3 && colVal < columnCount + 3)
			{
				// Model columns 0 to 2 are the system entries, so model column k maps to grid
				// column k - 3.
				var column = grid.Columns[colVal - 3];

				switch (column.DataType)
				{
					// Auto columns infer Boolean for check box columns, DateTime for date time
					// columns and String for all others.
					case Web.GridColumnDataType.Auto:
						if (column is Web.CheckBoxColumn)
							return TypeCode.Boolean;
						else if (column is Web.DateTimeColumn)
							return TypeCode.DateTime;
						return TypeCode.String;

					case Web.GridColumnDataType.Boolean:
						return TypeCode.Boolean;

					case Web.GridColumnDataType.DateTime:
						return TypeCode.DateTime;

					case Web.GridColumnDataType.Float:
						return TypeCode.Decimal;

					case Web.GridColumnDataType.Integer:
						return TypeCode.Int32;
				}
			}

			return TypeCode.String;
		}

		//
		// Summary:
		//     Parse the cell value, convert it to appropriate type
		private object ParseValue(int rowVal, int colVal, string valTxt, bool inResult)
		{
			// Converts posted text to the typed value; any exception thrown during conversion
			// makes the result null.
			try {
				int typeCode = (int)GetValueType(rowVal, colVal, inResult);

				//
				// Strings are not trimmed
				//
				TypeCode typeCode2 = (TypeCode)typeCode;
				// Character and string values keep their whitespace; all other types are trimmed
				// before parsing.
				switch (typeCode2)
				{
					case TypeCode.Char:
					case TypeCode.String:
						break;
					default:
						if (valTxt != null)
							valTxt = valTxt.Trim();
						break;
				}

				// -1 is the code AppendValue writes for Guids; unparsable text becomes Guid.Empty.
				if (typeCode == -1)
				{
					try	{
						return new Guid(valTxt);
					} catch {
						return System.Guid.Empty;
					}
				}

				switch ((TypeCode)typeCode)
				{
					case TypeCode.Boolean:
						// Any text other than "1", including "true", gives false.
						return valTxt == "1";	// Boolean must accept only "1"

					case TypeCode.Byte:
						return string.IsNullOrEmpty(valTxt) ? (byte)0 : byte.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.Int16:
						return string.IsNullOrEmpty(valTxt) ? (short)0 : short.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.Int32:
						return string.IsNullOrEmpty(valTxt) ? (int)0 : int.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.Int64:
						return string.IsNullOrEmpty(valTxt) ? (long)0 : long.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.SByte:
						return string.IsNullOrEmpty(valTxt) ? (sbyte)0 : sbyte.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.UInt16:
						return string.IsNullOrEmpty(valTxt) ? (ushort)0 : ushort.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.UInt32:
						return string.IsNullOrEmpty(valTxt) ? (uint)0 : uint.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.UInt64:
						return string.IsNullOrEmpty(valTxt) ? (ulong)0 : ulong.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.Single:
						return string.IsNullOrEmpty(valTxt) ? (float)0 : float.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.Decimal:
						return string.IsNullOrEmpty(valTxt) ? decimal.Zero : decimal.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.Char:
						return string.IsNullOrEmpty(valTxt) ? (char)' ' : (char)valTxt[0];

					case TypeCode.Double:
						return string.IsNullOrEmpty(valTxt) ? (double)0 : double.Parse(valTxt, CultureInfo.InvariantCulture);

					case TypeCode.DBNull:
						return DBNull.Value;

					case TypeCode.String:
						// Values typed on the client (inResult) are taken as posted, null becoming
						// empty; rendered values are unescaped from the script form AppendString
						// wrote.
						return inResult ? (valTxt == null ? string.Empty : valTxt) : ScriptEscaper.Unescape(valTxt);

					case TypeCode.DateTime:
						// Empty date text returns DateTime.MinValue, mirroring AppendDate, which
						// writes nothing for it.
						return string.IsNullOrEmpty(valTxt) ? DateTime.MinValue : ParseDate(valTxt);

					default:
						break;
				}
			} catch {}

			return null;
		}

		//
		// Load the values into the cell
		private void ApplyModelToItems()
		{
			// Copies model rows to grid items by index; items beyond the model's length keep their
			// current values.
			Web.GridItemCollection gridItems = Owner.Items;
			IGridRenderer gridCtx = Owner;

			for (int iItem = 0; iItem < gridItems.Count; ++iItem)
			{
				Web.GridItem item = gridItems[iItem];
				if (iItem < modelValues.Length)
					gridCtx.SetItemValues(item, modelValues[iItem], modelStyles[iItem], changedCells[iItem]);
			}
		}

		/// <summary>
		/// Hand-written parser for the bracketed array text built by BuildClientData. It returns
		/// one string array per inner bracket group, null for unquoted empty entries and quoted
		/// text without its quotes. For example "[[1,'a',]]" gives one row of "1", "a" and null.
		/// </summary>
		private string[][] ParseArray(string json)
		{
			ArrayList rowArray = new ArrayList();
			ArrayList cellArray = null;

			char[] chars = json.ToCharArray();
			// Parsing starts at 1 to skip the outer opening bracket.
			for (int cur = 1; cur < chars.Length; )
			{
				char ch = chars[cur];
				if (ch == '[')
				{
					cellArray = new ArrayList();
					++ cur;
				}
				else if (ch == ']')
				{
					// A closing bracket outside a row is the outer bracket and adds nothing.
					if (cellArray != null)
					{
						//
						// Since we discard trailing "," we have to add a null if the cellArray
						// ends with such a string
						//
						if (chars[cur - 1] == ',')
							cellArray.Add(null);

						rowArray.Add(cellArray);
					}
					cellArray = null;
					// Skips the closing bracket and the comma or outer bracket that follows it.
					cur += 2;
				}
				else
				{
					int i = cur;
					bool isQuotedStr = false;

					//
					// Quoted value, skip escaped characters
					if (ch == '"' || ch == '\'')
					{
						i++;
						for (; chars[i] != ch; ++i)
						{
							if (chars[i] == '\\')
							{
								i++;
								// The quoted scan has no bound check, so an unterminated quote
								// runs past the end of the text.
								if (chars[i] == 'u')
								{
									i += 3;
								}
							}
						}
						isQuotedStr = true;
						i++;	// Put position after the closing quotation
					}
					else
					{
						// Unquoted values run to the next comma or bracket, jumping over a
						// parenthesised part so a "new Date(y,m,d)" call stays one value.
						for (; chars[i] != ',' && chars[i] != ']'; ++i)
						{
							if (chars[i] == '(')	// dive into functions
								for (; chars[i] != ')'; ++i);
						}
					}

					string s;
					// For quoted values the start and end quotes are cut off, leaving i - cur - 2
					// characters.
					if (isQuotedStr)
						s = new string(chars, cur + 1, i - cur - 2);
					else
						s = new string(chars, cur, i - cur);

					// Only unquoted empty text means null; a quoted empty string stays empty.
					if (s == string.Empty && !isQuotedStr)
						s = null;

					cellArray.Add(s);

					// A value ending at a closing bracket steps back so the next pass handles the
					// bracket; otherwise the comma is skipped.
					if (chars[i] == ']')
						-- i;
					cur = i + 1;
				}
			}

			//
			// Now we should build the user value, build a jagged array
			string[][] resultVals;
			// Row groups become a jagged array in the order they appeared.
			resultVals = new string[rowArray.Count][];
			for (int i = 0; i < resultVals.Length; ++i)
			{
				ArrayList arr = (ArrayList)rowArray[i];
				if (arr != null)
					resultVals[i] = (string[])arr.ToArray(typeof(string));
			}

			return resultVals;
		}

		private string NextToken(ref string cmd)
		{
			// Returns the text before the first bar and keeps the rest; with no bar, or a bar at
			// position 0, the whole remaining text is returned and cmd becomes empty.
			int punctPos = cmd.IndexOf('|');
			if (punctPos > 0)
			{
				string s = cmd.Substring(0, punctPos);
				cmd = cmd.Substring(punctPos + 1);
				return s;
			}
			else
			{
				string s2 = cmd;
				cmd = string.Empty;
				return s2;
			}
		}

		//
		// Rows outside the range of the rows added on the client
		private bool IsExistingRow(int rowVal)
		{
			// True for rows that came from the server: those before the client-added block and the
			// fixed bottom rows after it. With 7 model rows, 2 added and 1 fixed bottom, rows 0 to
			// 3 and row 6 are existing.
			int fixedBottomRowCount = Owner.FixedBottomItemCount;
			if (rowVal < modelValues.Length - addedRowCount - fixedBottomRowCount || rowVal >= modelValues.Length - fixedBottomRowCount)
				return true;

			return false;
		}

		private void ApplyItemChanges(StateEntry[] codes)
		{
			// Replays client commands in posted order: 0 edits a cell, 1 sorts by a column, 2
			// deletes or restores a row.
			Web.Grid grid = Owner;
			Web.GridColumnCollection gridColumns = grid.Columns;

			foreach (StateEntry code in codes)
			{
				string actData = code.Value;

				// The first token selects the action and NextToken keeps the rest for the action's
				// fields.
				int action = int.Parse(NextToken(ref actData), CultureInfo.InvariantCulture); // Action name

				if (action == 0)	// Change a cell value
				{
					int colVal = int.Parse(NextToken(ref actData), CultureInfo.InvariantCulture);
					int rowVal = int.Parse(NextToken(ref actData), CultureInfo.InvariantCulture);

					//
					// Parse the new value using the stored type as a hint
					//
					object newVal = null;
					// The value is whatever remains after the column and row tokens, so it may
					// itself contain bars. A column of -1 marks the row without changing any
					// value.
					if (colVal >= 0)
                        newVal = ParseValue(rowVal, colVal + 3, actData, true);

					// Row indexes refer to the model's current order, so they reflect any earlier
					// sort in the same list.
					RowState itemFlag = rowStates[rowVal];

					// Update model engine
					if (colVal >= 0)
						modelValues[rowVal][colVal + 3] = newVal;

					//
					// Existing rows track the changed cells, rows added on the client become Added
					//
					if (IsExistingRow(rowVal))
					{
						// Server rows become Modified and record which column changed; rows
						// already marked Added or Deleted keep their state.
						switch (itemFlag)
						{
							case RowState.Added:	// If is inserted items
								break;

							case RowState.Deleted:	// If is deleted items
								break;

							case RowState.Unchanged:		// If is really data item
							case RowState.Modified:	// If is already modified items
								if (changedCells[rowVal] == null)
									changedCells[rowVal] = new bool[gridColumns.Count];

								if (colVal >= 0)
									changedCells[rowVal][colVal] = true;
								rowStates[rowVal] = RowState.Modified;
								break;
						}
					}
					else
					{
						// An edit to an unchanged client-added row marks it Added; other states
						// are kept.
						switch (itemFlag)
						{
							case RowState.Modified:
								break;

							case RowState.Added:
								break;

							case RowState.Deleted:
								break;

							case RowState.Unchanged:	// If is really data item
								rowStates[rowVal] = RowState.Added;
								break;
						}
					}
				}
				else if (action == 1)	// Sort by a column
				{
					int colVal = int.Parse(NextToken(ref actData), CultureInfo.InvariantCulture);
					int sortOrder = int.Parse(NextToken(ref actData), CultureInfo.InvariantCulture);

					// Sorts an index map instead of the rows, then rebuilds all four parallel
					// arrays from it so values, styles, states and changed flags move together.
					int[] idxMap = new int[modelValues.Length];
					for (int k = 0; k < idxMap.Length; ++k)
						idxMap[k] = k;
          
					// Only the range between the fixed top and fixed bottom rows is sorted; with 4
					// rows, 1 fixed top and 1 fixed bottom, only rows 1 and 2 move.
					QuickSort(new RowComparer(
						this, colVal, sortOrder), idxMap, Owner.FixedTopItemCount, idxMap.Length - Owner.FixedBottomItemCount);

					// The old arrays are kept so row k of the new arrays can be copied from old
					// row idxMap[k].
					object[][] newModelVals = modelValues;
					string[][] newModelStyles = modelStyles;
					RowState[] newModelFlags = rowStates;
					bool[][] newModelFlags2 = changedCells;
					modelValues = new Object[newModelVals.Length][];
					modelStyles = new String[newModelVals.Length][];
					rowStates = new RowState[newModelVals.Length];
					changedCells = new bool[newModelVals.Length][];
					for (int k = 0; k < idxMap.Length; ++k)
					{
						int oldIdx = idxMap[k];
						modelValues[k] = newModelVals[oldIdx];
						modelStyles[k] = newModelStyles[oldIdx];
						rowStates[k] = newModelFlags[oldIdx];
						changedCells[k] = newModelFlags2[oldIdx];
					}

					// The column records the new order and that its data has been sorted.
					if ((int)grid.Columns[colVal].SortOrder != sortOrder)
						grid.Columns[colVal].SortOrder = (Web.SortOrder)sortOrder;
					grid.Columns[colVal].DataSorted = true;
				}
				else if (action == 2)	// Delete or restore a row
				{
					int rowVal = int.Parse(NextToken(ref actData), CultureInfo.InvariantCulture);
					bool i2 = 1 == int.Parse(NextToken(ref actData), CultureInfo.InvariantCulture);

					// Flag 1 deletes the row; any other flag restores it as Modified for a server
					// row or Added for a client-added row.
					if (i2)
						rowStates[rowVal] = RowState.Deleted;
					else if (IsExistingRow(rowVal))
						rowStates[rowVal] = RowState.Modified;
					else
						rowStates[rowVal] = RowState.Added;
				}
			}
		}

		private void Swap(int[] indices, int index1, int index2)
		{
			int num = indices[index1];
			indices[index1] = indices[index2];
			indices[index2] = num;
		}

		//
		// Partition the range around the pivot and return the pivot's new position
		private int Partition(IComparer itemComparer, int[] indices, int left, int right, int pivot)
		{
			// Lomuto partition over the half-open range [left, right): the pivot is parked at
			// right - 1, smaller or equal entries are swapped forward, and the pivot is finally
			// swapped into store.
			int pval = indices[pivot];                    // Move pivot to end (by swapping)...
			Swap(indices, pivot, right - 1);
			int store = left;
			for (int i = left; i < right - 1; ++i)
			{
				if (itemComparer.Compare(indices[i], pval) <= 0)
				{
					Swap(indices, store, i);
					store++;
				}
			}
			Swap(indices, right - 1, store);
			return (store);
		}

		private void QuickSort(IComparer itemComparer, int[] indices, int left, int right)
		{
			// Sorts the half-open range [left, right) recursively around the middle element; equal
			// rows may change their relative order.
			if ((right - 1) > left)
			{
				int pivot = (left + right) >> 1;
				pivot = Partition(itemComparer, indices, left, right, pivot);
				QuickSort(itemComparer, indices, left, pivot);
				QuickSort(itemComparer, indices, pivot + 1, right);
			}
		}

		public System.Web.UI.Control GetTemplateControl()
		{
			if (callbackControl == null)
			{
				// Creates the callback control once, adds it to the grid's controls with caching
				// off and hooks its execute event; later calls return the same control.
				Web.Callback callback = new ActionCallback();
				Owner.Controls.Add(callback);
				callback.EnableCache = false;
				callback.Execute += new Web.CallbackEventHandler(OnCallbackExecute);

				callbackControl = callback;
			}

			return callbackControl;
		}

		public void ExpandAll()
		{
			// Removes the callback control from the grid and forgets it, so GetTemplateControl
			// creates a new one next time.
			if (callbackControl != null)
			{
				Owner.Controls.Remove(callbackControl);
				callbackControl = null;
			}
		}

		private void OnCallbackExecute(object sender, Web.CallbackEventArgs e)
		{
			//
			// A command of the control that owns the grid (the FileExplorer's "update", "delete_gridview"): "name|argument"
			//
			if (StringHelpers.IsNonEmpty(e.Parameter))
			{
				// The parameter is "name|argument" split at the first bar; without a bar the whole
				// text is the name and the argument is empty.
				int bar = e.Parameter.IndexOf('|');
				Owner.OnInternalCommand(new System.Web.UI.WebControls.CommandEventArgs(bar < 0 ? e.Parameter : e.Parameter.Substring(0, bar),
					bar < 0 ? string.Empty : e.Parameter.Substring(bar + 1)));
			}

			string genDef, genVal, genType, genStyle;
			// After the command runs, the client data is rebuilt from the grid's current items.
			BuildClientData(out genDef, out genVal, out genStyle, out genType);

			// The default and data strings get the same character encoding as the hidden fields,
			// then all four are escaped to sit inside double-quoted script strings.
			genDef = escaper.Encode(genDef);
			genDef = ScriptEscaper.EscapeString(genDef, false);
			genVal = escaper.Encode(genVal);
			genVal = ScriptEscaper.EscapeString(genVal, false);
			genType = ScriptEscaper.EscapeString(genType, false);
			genStyle = ScriptEscaper.EscapeString(genStyle, false);

            var grid = (Web.Grid)HostControl;
			// The client done-callback gets the client ID, record count, item count, current page
			// and the four data strings, in the order defaults, values, styles, types.
			string s = string.Format(DesignerServices.Scripts.GetFunctionName("_fx_eo_Grid_DoneCallback") + "(\"{0}\", {1}, {2}, {3}, \"{4}\", \"{5}\", \"{6}\", \"{7}\");",
				grid.ClientID, grid.RecordCount, grid.Items.Count, grid.CurrentPage,
				genDef, genVal, genStyle, genType);

			s = string.Format("{0}{1}{2}",
				"\r\n<script type=\"text/javascript\">\r\n" + "//<![CDATA[\r\n", s,
				"\r\n" +"//]]>\r\n</script>");

			e.Writer.Write(s);					
		}

		bool INavigationRenderer.IsExpanded()
		{
			// True only while the current request is a callback raised by this grid's callback
			// control.
			if (callbackControl == null)
				return false;

			return callbackControl.IsCallbackByMe;
		}

		void INavigationRenderer.SplitNodes(out System.Collections.ArrayList changed,
			out System.Collections.ArrayList added, out System.Collections.ArrayList deleted)
		{
			//
			// Remove all the deleted items from the changed and added sets
			//
			changed = changedItems;
			// Deleted items are removed from the changed and added lists in place before they are
			// handed out; each list may be null.
			RemoveDeleted(changed);
			added = addedItems;
			RemoveDeleted(added);
			deleted = deletedItems;
		}

		//
		// Summary:
		//     Remove all the deleted items from the item set
		private void RemoveDeleted(ArrayList items)
		{
			if (items != null)
			{
				// After a removal the index steps back so the item that moved into this slot is
				// checked too.
				for (int i = 0; i < items.Count; ++i)
				{
					Web.GridItem item = (Web.GridItem)items[i];
					if (item.Deleted)
					{
						items.RemoveAt(i);
						-- i;
					}
				}
			}
		}

		//
		// Summary:
		//     Provides property helper class
		private class ItemStyleCache
		{
			//
			// The item style
			public Web.ElementStyle ItemStyle;

			//
			// The alternating item style
			public Web.ElementStyle AlternatingItemStyle;

			//
			// The cell style (non-fixed column)
			public Web.ElementStyle CellStyle;

			//
			// The cell style (fixed column)
			public Web.ElementStyle FixedColumnCellStyle;

			//
			// Summary:
			//     Initializes a new instance of the ItemStyleCache class
			public ItemStyleCache(Web.Grid grid, string itemStyleSetID)
			{
				// An unknown style set ID falls back to the grid's default style set.
				Web.GridItemStyleSet styleSet = grid.ItemStyles.GetItemByID(itemStyleSetID);
				if (styleSet == null)
					styleSet = grid.ItemStyles.Default;

				ItemStyle = styleSet.ItemStyle;
				AlternatingItemStyle = styleSet.AlternatingItemStyle;
				// Empty alternating and fixed column styles fall back to the plain item and cell
				// styles, so callers never get an empty one of these.
				if (AlternatingItemStyle.IsEmpty)
					AlternatingItemStyle = ItemStyle;

				CellStyle = styleSet.CellStyle;
				FixedColumnCellStyle = styleSet.FixedColumnCellStyle;
				if (FixedColumnCellStyle.IsEmpty)
					FixedColumnCellStyle = CellStyle;
			}
		}

		private class RowRenderer
		{
			/// <summary>
			/// One entry per rendered row, in order: fixed top rows, scrollable rows, then fixed
			/// bottom rows.
			/// </summary>
			private List<RowEntry> entries = new List<RowEntry>();
			private GridRenderer owner;
			private Web.Grid grid;
			private IGridRenderer gridContext;
			private System.Web.UI.HtmlTextWriter writer;
			private bool interactive;
			private int startIndex;
			/// <summary>
			/// Entries before scrollStart are fixed top rows, entries from scrollEnd on are fixed
			/// bottom rows, and the rest scroll.
			/// </summary>
			private int scrollStart;
			private int scrollEnd;
			public RowRenderer(GridRenderer owner, Web.Grid grid, IGridRenderer gridContext, System.Web.UI.HtmlTextWriter writer, bool interactive, int startIndex)
			{
				this.owner = owner;
				this.grid = grid;
				this.gridContext = gridContext;
				this.writer = writer;
				this.interactive = interactive;
				this.startIndex = startIndex;

				// Border css must be ready before RenderItemCells writes any cell.
				this.owner.InitGridLineStyles(grid);

				int idx = -1;
				// Builds estimatedRowCount entries; beyond the real items each entry has a null
				// item and renders as a blank row. For example an estimate of 6 with 4 items, one
				// of them deleted, gives 3 item entries and 3 blank ones.
				for (int i = 0; i < this.owner.estimatedRowCount; ++ i)
				{
					++ idx;
					Web.GridItem gridItem = null;
					if (idx < this.grid.Items.Count)
					{
						gridItem = this.grid.Items[idx];
						if (gridItem.Deleted)
						{
							// A deleted item is skipped without using up an entry, so the entry
							// count stays at the estimate.
							-- i;
							continue;
						}
					}

					// Blank rows use the default style set.
					ItemStyleCache fmtHelper = this.owner.GetStyleCache(this.grid, gridItem == null ? null : gridItem.StyleSetID);
					entries.Add(new RowEntry(gridItem, fmtHelper));
				}

				scrollStart = this.grid.FixedTopItemCount;
				scrollEnd = entries.Count - this.grid.FixedBottomItemCount;
			}

			// Summary:
			//     Render the correct item area
			private void RenderRange(int rowStart, int rowEnd, RowRegion itemArea)
			{
				// Fixed rows use their own height when it is non-zero; all other rows use
				// ItemHeight.
				int itemHeight = grid.ItemHeight;
				if (itemArea == RowRegion.FixedTop)
				{
					var headHeight = grid.FixedTopItemHeight;
					if (headHeight != 0)
						itemHeight = headHeight;
				}
				else if (itemArea == RowRegion.FixedBottom)
				{
					var tailHeight = grid.FixedBottomItemHeight;
					if (tailHeight != 0)
						itemHeight = tailHeight;
				}

				//
				// Loop to generate real data items
				for (int iRow = rowStart; iRow < rowEnd; ++iRow)
				{
					RowEntry current = entries[iRow];

					writer.Write(string.Format("<div id=\"{0}_i{1}\" ", grid.ClientID, iRow));

					//
					// Render the specify style set (probably fixed rows)
					//
					Web.ElementStyle itemStyle = null;
					if (itemArea == RowRegion.FixedTop)
					{
						itemStyle = grid.FixedTopItemStyle;
					}
					else if (itemArea == RowRegion.FixedBottom)
					{
						itemStyle = grid.FixedBottomItemStyle;
					}

					// An empty fixed row style is treated as unset, falling back to the
					// alternating item styles.
					if (itemStyle != null && itemStyle.IsEmpty)
						itemStyle = null;

					if (itemStyle == null)
					{
						// Alternation counts the entry index across all regions, so the first
						// scrollable row's style depends on how many fixed top rows come before
						// it.
						if (iRow % 2 == 0)
							itemStyle = current.StyleCache.ItemStyle;
						else
							itemStyle = current.StyleCache.AlternatingItemStyle;
					}

					GridRenderer.RenderStyle(writer, itemStyle, !interactive);

					// A height attribute is written only for positive heights.
					if (itemHeight > 0)
						writer.Write(" style=\"height:{0}px;\"", itemHeight);

					writer.Write(">");

					//
					// Render the column inside the data item
					//
					owner.RenderItemCells(grid, gridContext, current.Item, iRow, writer, interactive, current.StyleCache);

					writer.Write("</div>");
				}
			}

			//
			// Render the fixed top rows into the HTML output
			//
			public void RenderFixedTopRows()
			{
				// The three region methods together cover every entry exactly once.
				RenderRange(0, scrollStart, RowRegion.FixedTop);
			}

			//
			// Render the unfixed rows into the HTML output
			//
			public void RenderScrollableRows()
			{
				RenderRange(scrollStart, scrollEnd, RowRegion.Scrollable);
			}

			//
			// Render the fixed bottom rows into the HTML output
			//
			public void RenderFixedBottomRows()
			{
				RenderRange(scrollEnd, entries.Count, RowRegion.FixedBottom);
			}

			//
			// Summary:
			//     Store the item and the format helper
			private class RowEntry
			{
				//
				// The grid item
				private Web.GridItem item;
				public Web.GridItem Item {
					get { return item; }
				}

				//
				// The format helper
				private ItemStyleCache styleCache;
				public ItemStyleCache StyleCache {
					get { return styleCache; }
				}

				//
				// Summary:
				//     Initialize all parameters
				public RowEntry(Web.GridItem item, ItemStyleCache styleCache)
				{
					this.item = item;
					this.styleCache = styleCache;
				}
			}
		}

		/// <summary>
		/// Compares two row indexes, passed as boxed integers, by their model values in one column;
		/// null and DBNull sort first in ascending order and last in descending order.
		/// </summary>
		private class RowComparer : IComparer
		{
			private GridRenderer owner;
			private int column;
			private bool ascending;
			private Comparer comparer;

			//
			// Summary:
			//     Create a new instance of the RowComparer class
			public RowComparer(GridRenderer owner, int column, int sortOrder) {
				this.owner = owner;
				this.column = column;
				// Sort order 1 is ascending; any other value sorts descending.
				ascending = sortOrder == 1;
				comparer = new Comparer(CultureInfo.InvariantCulture);
			}

			// Specifies the sort order to use when comparing row indices
			int IComparer.Compare(Object x, Object y) {
			    // Descending order negates the ascending result, which also moves nulls to the
			    // end.
			    if(ascending == true) {
			        return (CompareValues(x, y));
			    } else {
			        return -(CompareValues(x, y));
			    }
			}

			//
			// Summary:
			//     Compare the values of two rows in the sort column, null values first
			private int CompareValues(Object x, Object y) {
				// The column index is a grid column index, so 3 is added to skip the system
				// entries in modelValues.
				int left = (int)x;
				int right = (int)y;

			    Object leftValue = owner.modelValues[left][column + 3];
			    Object rightValue = owner.modelValues[right][column + 3];
					// DBNull is treated like null so both sort together.
					if (leftValue == DBNull.Value)
						leftValue = null;
					if (rightValue == DBNull.Value)
						rightValue = null;

			    if (leftValue == null && rightValue == null)
			    {
			        return 0;
			    }
			    else if (leftValue == null)
			    {
			        return -1;
			    }
			    else if (rightValue == null)
			    {
			        return 1;
			    }
			    else
			    {
			        // Non-null values use an invariant culture Comparer, which throws when the two
			        // values cannot be compared.
			        return comparer.Compare(leftValue, rightValue); 
			    }
			}
		}

		//
		// Summary:
		//     The state of a cached row
		private enum RowState
		{
			//
			// Invariant
			Unchanged = 0x0000,

			//
			// Changed
			Modified = 0x0001,

			//
			// Added
			Added = 0x0002,

			//
			// Deleted
			Deleted = 0x0003,
		}

		public GridRenderer()
			: base()
		{
		}

		//
		// Summary:
		//     Indicate the area that a iteration item should be rendered to
		private enum RowRegion
		{
			//
			// The fixed top rows
			FixedTop,

			//
			// Fill the non-fixed area
			Scrollable,

			//
			// Fill the footing rows
			FixedBottom,
		}
	}
}
