/*
 * Renders a slide show as an HTML table with an optional big-item strip, an optional small-item
 * strip and a navigation panel above or below them, then hands off to ClientScripts.RenderControl
 * for client script. Each strip sits in a fixed-size div that hides horizontal overflow, and its
 * inner table is shifted left by FirstItemIndex times the item width, so the first visible item
 * lines up with the div's left edge. Render and GetItemNumberText each clamp FirstItemIndex the
 * same way. A postback stores a new FirstItemIndex on the host control, and the next Render uses
 * it.
 */
using System;

using VELTELIX.Web;

namespace App.Internal
{
	// Supports slide show engine.
	internal class SlideRenderer : WebControlAdapter, IBadgeRenderer, IStyledRenderer
	{
		protected override void ApplyPostback(StateEntry view)
		{
			// The posted value becomes the new first item index; int.Parse throws on non-numeric
			// text, and the range is not checked here but clamped at render time.
			int index = int.Parse(view.Value);
			this.Slide.FirstItemIndex = index;
		}

		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();

			RenderCssFile(this.Slide, false);
			AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
			AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
			AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
			AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
			AddScriptFeature("7F98365E-9DCE-4D65-A659-0DCA7D1DE208");
		}

		/// <summary>
		/// Casts HostControl, so an InvalidCastException results if the host is not a Slide.
		/// </summary>
		private VELTELIX.Web.Slide Slide
		{
			get { return (VELTELIX.Web.Slide)this.HostControl; }
		}

		public string GetBadgeText(bool first)
		{
			if (first)
				return GetStyleName("00020017");
			return GetStyleName("00020018");
		}

		// Output slide show control.
		public void Render(System.Web.UI.HtmlTextWriter output)
		{
			RenderHeader(output);

			VELTELIX.Web.Slide slide = this.Slide;

			output.Write("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

			int firstItemIndex = slide.FirstItemIndex;
			// Clamps to the last item, then to zero: with 5 items an index of 9 becomes 4, and
			// with no items the first step gives -1, which the second raises to 0.
			if (firstItemIndex >= slide.Items.Count)
				firstItemIndex = slide.Items.Count - 1;
			if (firstItemIndex < 0)
				firstItemIndex = 0;

			if (slide.NavPanelOnTop)
				WriteNavPanel(slide, output);

			VELTELIX.Web.SlideItemCollection items = slide.Items;

			if (slide.BigItemTemplate != null)
			{
				output.Write("<tr><td");
				if (StringHelpers.IsNonEmpty(slide.BigItemPanelStyle))
					output.Write(" class='{0}'", slide.BigItemPanelStyle);
				output.Write("><div id='{0}_divB'", slide.ClientID);
				output.Write(" style='width:{0}px;height:{1}px;overflow-x:hidden;position:relative;'>",
					slide.BigItemWidth, slide.BigItemHeight);

				output.Write("<table id=\"{0}_itemTableB\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" style=\"position:relative;",
					slide.ClientID);
				// Shifts the inner table so that item firstItemIndex starts at the div's left
				// edge, e.g. index 2 with BigItemWidth 300 writes left:-600px.
				if (firstItemIndex > 0)
					output.Write("left:-{0}px;", firstItemIndex * slide.BigItemWidth);
				output.Write("\">" );
				output.Write("<tr>");

				// Runs one past the last item: the extra cell repeats item 0, giving the strip a
				// trailing copy of the first slide; with no items that cell is written empty.
				for (int i = 0; i <= items.Count; i++)
				{
					output.Write("<td");
					output.Write("><div id='{0}_bi{1}' style='width:{2}px;height:{3}px;overflow:hidden;'>",
						slide.ClientID, i, slide.BigItemWidth, slide.BigItemHeight);
					if (i < items.Count)
						items[i].BigItem.RenderControl(output);
					else if (items.Count > 0)
						items[0].BigItem.RenderControl(output);
					output.Write("</div></td>");
				}
				output.Write("</tr></table>");

				output.Write("</div></td></tr>");
			}

			if (slide.SmallItemTemplate != null)
			{
				output.Write("<tr><td");
				if (StringHelpers.IsNonEmpty(slide.SmallItemPanelStyle))
					output.Write(" class='{0}'", slide.SmallItemPanelStyle);
				// The viewport is as wide as VisibleSmallItemCount small items, e.g. 4 items of
				// 80px give a 320px div.
				output.Write("><div id='{0}_divS' style='width:{1}px;height:{2}px;overflow-x:hidden;overflow-y:hidden;position:relative;'>",
					slide.ClientID, slide.SmallItemWidth * slide.VisibleSmallItemCount,
					slide.SmallItemHeight);

				output.Write("<table id=\"{0}_itemTableS\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" style=\"position:relative;",
					slide.ClientID);
				if (firstItemIndex > 0)
					output.Write("left:-{0}px;", firstItemIndex * slide.SmallItemWidth);
				output.Write("\">");

				output.Write("<tr>");

				int vCount = slide.VisibleSmallItemCount;
				// Writes items.Count + vCount cells; the trailing vCount cells repeat items from
				// index 0 when there are at least vCount items, otherwise they stay empty. E.g. 6
				// items and vCount 3 give cells for items 0 to 5, then copies of items 0, 1 and 2.
				for (int i = 0; i < items.Count + vCount; i++)
				{
					SlideItem item = null;
					if (i < items.Count)
						item = items[i];
					else if (items.Count >= vCount)
						item = items[i - items.Count];
					output.Write("<td>");
					output.Write("<div id='{0}_si{1}' style='width:{2}px;height:{3}px;'",
						slide.ClientID, i, slide.SmallItemWidth, slide.SmallItemHeight);
					if (StringHelpers.IsNonEmpty(slide.SmallItemStyle))
						output.Write(" class=\"{0}\"", slide.SmallItemStyle);
					output.Write(">");
					if (item != null)
						item.SmallItem.RenderControl(output);
					output.Write("</div>");
					output.Write("</td>");
				}
				output.Write("</tr></table>");

				output.Write("</div></td></tr>");
			}

			if (!slide.NavPanelOnTop)
				WriteNavPanel(slide, output);

			output.Write("</table>");

			// Runs after the closing table tag, so all the ClientID-based element ids written
			// above already precede the script output.
			bool hasClientEvents = NeedClientSide(output);
			ClientScripts.RenderControl(this, hasClientEvents, true, output, null, null, "Slide", GetScriptBuffer());
		}

		private void WriteNavPanel(VELTELIX.Web.Slide slide, System.Web.UI.HtmlTextWriter output)
		{
			output.Write("<tr><td><div");
			if (StringHelpers.IsNonEmpty(slide.NavPanelStyle))
				output.Write(" class=\"{0}\"", slide.NavPanelStyle);
			output.Write(">");

			// Show Arrows?
			bool showArrows = true;
			// Arrows are hidden only when both templates are set and all items fit in the small
			// strip, e.g. 3 items with VisibleSmallItemCount 4; with just one template they are
			// always shown.
			if (slide.BigItemTemplate != null &&
				(slide.SmallItemTemplate != null && slide.Items.Count <= slide.VisibleSmallItemCount))
				showArrows = false;
			if (showArrows)
			{
				output.Write("<div style=\"float:right;\">", slide.ClientID);
				output.Write("<img id=\"{0}_left\" src=\"{1}\" />", slide.ClientID, slide.ScrollLeftImageUrl);
				output.Write("<img id=\"{0}_right\" src=\"{1}\" />", slide.ClientID, slide.ScrollRightImageUrl);
				output.Write("</div>");
			}

            output.Write("<span id=\"{0}_text\"", slide.ClientID);
            if (StringHelpers.IsNonEmpty(slide.ItemNumberStyle))
                output.Write(" class=\"{0}\"", slide.ItemNumberStyle);
            // The counter span gets its initial text from GetItemNumberText.
            output.Write(">{0}</span>", GetItemNumberText());
			output.Write("</div>");
			output.Write("</td></tr>");
		}

		private string GetItemNumberText()
		{
			VELTELIX.Web.Slide slide = this.Slide;
			int firstItemIndex = slide.FirstItemIndex;

			int itemCount = slide.Items.Count;
			// Repeats Render's clamping because this method reads FirstItemIndex itself.
			if (firstItemIndex >= itemCount)
				firstItemIndex = itemCount - 1;
			if (firstItemIndex < 0)
				firstItemIndex = 0;

			// The last shown position is the first index plus the visible count, capped at the
			// total: index 4, count 3 and 6 items give 7, capped to 6.
			int lastItemIndex = firstItemIndex + slide.VisibleSmallItemCount;
			if (lastItemIndex > itemCount)
				lastItemIndex = itemCount;
			if (lastItemIndex < firstItemIndex)
				return "&nbsp";

			// Only the first index is made 1-based; lastItemIndex already equals the 1-based
			// position of the last visible item, so index 4, count 3 and 6 items display 5 and 6.
			firstItemIndex++;

			// The range format is used only when small items are rendered and more than one is
			// visible. Placeholders are replaced as plain text, so a format may use any subset of
			// them.
			string format = ((slide.SmallItemTemplate != null) && (slide.VisibleSmallItemCount > 1)) ?
				slide.ItemNumberRangeFormat : slide.ItemNumberFormat;
			format = format.Replace("{cur_item}", firstItemIndex.ToString());
			format = format.Replace("{cur_first_item}", firstItemIndex.ToString());
			format = format.Replace("{cur_last_item}", lastItemIndex.ToString());
			format = format.Replace("{total_items}", itemCount.ToString());
			return format;
		}
	}
}
