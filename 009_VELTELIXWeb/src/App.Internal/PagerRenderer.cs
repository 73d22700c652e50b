/*
 * Builds and renders the pager area of a VELTELIX.Web.Grid. BuildPager fills the pager control
 * either from the grid's template or from a default table that holds "PageButtons" and,
 * optionally, "GoToBox" placeholders. RenderPager passes the renderer's pager header parts to the
 * grid. It then finds those placeholders by ID, replaces their contents with freshly generated
 * page-button and go-to-box HTML, and renders the pager. A template gets this dynamic HTML only if
 * it declares controls with those IDs. Every page link calls the grid dispatcher script with '_Go'
 * and a page index.
 */
namespace App.Internal
{
	using System.Text;
	using System.Drawing.Design;
		
	internal class PagerRenderer
	{
		public static void RenderPager(GridRenderer renderer,VELTELIX.Web.Grid grid,System.Web.UI.HtmlTextWriter writer,System.Web.UI.Control pager,bool designMode)
		{
			IGridRenderer gridRenderer=grid;
			string[] headers=renderer.GetPagerPartsHtml(pager,designMode);
			gridRenderer.SetHeaders(headers);
			
			System.Web.UI.Control placeHolder;
			placeHolder=pager.FindControl("PageButtons");
			// A missing placeholder is skipped, so a template may leave it out.
			if(placeHolder!=null)
			{
				placeHolder.Controls.Clear();
				placeHolder.Controls.Add(WebControlAdapter.CreateLiteral(BuildPageButtons(renderer,grid,designMode)));
			}
			
			
			placeHolder=pager.FindControl("GoToBox");
			if(placeHolder!=null)
			{
				placeHolder.Controls.Clear();
				placeHolder.Controls.Add(WebControlAdapter.CreateLiteral(BuildGoToBox(grid,designMode)));
			}
			
			
			pager.RenderControl(writer);
		}
		
		
		public static void BuildPager(VELTELIX.Web.Grid grid,System.Web.UI.Control pager,bool designMode)
		{
			pager.Controls.Clear();
			System.Web.UI.ITemplate template=grid.ycws;
			// When the grid supplies a template, it replaces the default layout entirely.
			if(template!=null)
			{
				template.InstantiateIn(pager);
				return;
			}
			string style;
			style=((IPanelControl)grid).GetContent();
			BuildDefaultPager(grid,pager,style);
		}
		
		
		private static void BuildDefaultPager(VELTELIX.Web.Grid grid,System.Web.UI.Control pager,string style)
		{
			pager.Controls.Add
				(
				WebControlAdapter.CreateLiteral(string.Format("<table id=\"{1}_pagerT\" style=\"width:100%;{0}\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr><td nowrap=\"nowrap\">",
					style,grid.ClientID))
				);
			
			pager.Controls.Add(WebControlAdapter.CreateClientTemplate(grid.PagerLabelTemplate));
			pager.Controls.Add(WebControlAdapter.CreateLiteral("</td><td nowrap=\"nowrap\">"));
			pager.Controls.Add(WebControlAdapter.CreatePlaceHolder("PageButtons"));
			pager.Controls.Add(WebControlAdapter.CreateLiteral("</td><td width=\"99%\"></td>"));
			
			if(grid.GoToBoxVisible)
			{
				pager.Controls.Add(WebControlAdapter.CreateLiteral(string.Format("<td nowrap=\"nowrap\">{0}&nbsp;",grid.GoToLabelText)));
				pager.Controls.Add(WebControlAdapter.CreatePlaceHolder("GoToBox"));
				pager.Controls.Add(WebControlAdapter.CreateLiteral("&nbsp"));
				
				System.Web.UI.WebControls.HyperLink link;
				link=new System.Web.UI.WebControls.HyperLink();
				link.Text=grid.GoToButtonText;
				link.ID="GoToButton";
				// The Go button passes -1 instead of a concrete page index.
				link.NavigateUrl="javascript:"+GetGoToScript(grid.ClientID,-1);
				pager.Controls.Add(link);
				
				pager.Controls.Add(WebControlAdapter.CreateLiteral("&nbsp"));
				pager.Controls.Add(WebControlAdapter.CreateLiteral("</td>"));
			}
			pager.Controls.Add(WebControlAdapter.CreateLiteral("</tr></table>"));
		}
		
		
		private static string BuildPageButtons(GridRenderer renderer,VELTELIX.Web.Grid grid,bool designMode)
		{
			System.Text.StringBuilder html;
			html=new System.Text.StringBuilder();
			html.Append(string.Format("<div id=\"{0}_pb\">",grid.ClientID));
			html.Append(string.Format("<table id=\"{0}_pbt\"><tr>",grid.ClientID));
			
			string clientId,pageFormat,currentPageFormat;
			int totalPages,currentPage,pagerSize,firstPage;
			clientId=grid.ClientID;
			totalPages=grid.TotalPages;
			currentPage=grid.CurrentPage;
			pagerSize=grid.PagerSize;
			
			
			// The window is centred on the current page and clamped to the page range. With 20
			// pages and PagerSize 10, page 15 gives firstPage 10, so pages 11–20 show; page 3
			// gives firstPage 0.
			firstPage=currentPage-pagerSize/2;
			if(firstPage>totalPages-pagerSize)firstPage=totalPages-pagerSize;
			if(firstPage<0)firstPage=0;
			// First and Prev links appear only when the window does not start at page 0.
			if(firstPage>0)
			{
				AppendPageButton(html,clientId,grid.FirstPageButtonHtml,0);
				AppendPageButton(html,clientId,grid.PrevPageButtonHtml,currentPage-1);
			}
			
			
			bool hasMore;
			int count;
			hasMore=false;
			count=totalPages-firstPage;
			// Next and Last links appear only when pages remain after the window, as when
			// firstPage 0 is followed by 10 more of 20 pages.
			if(count>pagerSize)
			{
				count=pagerSize;
				hasMore=true;
			}
			
			pageFormat=grid.PageButtonFormat;
			currentPageFormat=grid.CurrentPageButtonFormat;
			for(int i=0;i<count;i++)
			{
				int page;
				page=firstPage+i;
				if(page==currentPage)
				{
					// The current page is plain text, not a link, and both formats receive the
					// 1-based page number.
					html.Append("<td nowrap=\"nowrap\">"+string.Format(currentPageFormat,page+1)+"</td>");
				}
				else
				{
					string text;
					text=string.Format(pageFormat,page+1);
					AppendPageButton(html,clientId,text,page);
				}
			}
			
			
			if(hasMore)
			{
				AppendPageButton(html,clientId,grid.NextPageButtonHtml,currentPage+1);
				AppendPageButton(html,clientId,grid.LastPageButtonHtml,totalPages-1);
			}
			
			html.Append("</tr></table>");
			html.Append("</div>");
			return html.ToString();
		}
		
		
		private static string GetGoToScript(string clientId,int pageIndex)
		{
			return string.Format("{0}(null, '{1}', '_Go', {2});",ScriptLibrary.GetFunctionSymbol("_fx_eo_Grid_Dispatcher"),clientId,pageIndex);
		}
		
		
		private static void AppendPageButton(System.Text.StringBuilder html,string clientId,string buttonHtml,int pageIndex)
		{
			// The onclick handler calls VELTELIX.Web.linkClicked before the javascript href runs
			// the dispatcher call.
			html.Append(string.Format("<td nowrap=\"nowrap\"><a href=\"javascript:"+
				"{0}\" onclick=\"VELTELIX.Web.linkClicked();"+
				"\">{1}</a></td>",
				GetGoToScript(clientId,pageIndex),buttonHtml));
		}
		
		
		private static string BuildGoToBox(VELTELIX.Web.Grid grid,bool designMode)
		{
			HtmlBuffer buffer;
			buffer=new HtmlBuffer();
			
			buffer.HtmlWriter.Write(string.Format("<input type=\"text\" id=\"{0}_gototb\" ",
				grid.ClientID));
			
			WebControlAdapter.WriteStyleAttribute(buffer.HtmlWriter,grid.GoToBoxStyle);
			buffer.HtmlWriter.Write(" size=\"9\" />");
			// The go-to box is returned as the HTML text collected in the buffer.
			return buffer.Reset(false);
		}
	}
}
