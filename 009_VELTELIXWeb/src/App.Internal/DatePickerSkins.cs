/*
 * Builds a table of preconfigured date picker instances keyed by skin ID and hands them to
 * callers. The static constructor runs each Create*Skin method once. Each of those gets an already
 * registered instance from CreateSkin and then sets sizes, image identifiers, CSS text and
 * templates on that same stored object. The skins table is the only shared state; after type
 * initialization every reader and LoadSkin lock on the table itself. GetSortedSkins orders the
 * values with SkinComparer, which takes its default IDs from GetDefaultSkinIds.
 */
namespace App.Internal
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel.Design;
	using System.Collections;
	using System.Drawing;
	using VELTELIX.Web;
	using Calendar = VELTELIX.Web.Calendar;

	public class DatePickerSkins
	{
		/// <summary>
		/// Maps skin ID strings to skin instances and also serves as the lock object. It holds
		/// eight entries after the static constructor, one per Create*Skin call, and LoadSkin can
		/// add more or replace any entry by reusing an ID.
		/// </summary>
		private static Hashtable skins = new Hashtable();

		/// <summary>
		/// Runs once before the class is first used, so the table is full before any public method
		/// reads it. The writes here take no lock because the runtime makes other threads wait
		/// until type initialization completes. Every ID used here is distinct, so no call
		/// overwrites another.
		/// </summary>
		static DatePickerSkins() 
		{			
			// Windows
			CreateWindowsSkin(false);
			// The second call registers a separate instance under a different ID that also has the
			// 2-by-2 month layout set.
			CreateWindowsSkin(true);

			// Windows Vista
			CreateWinVistaSkin();

			// Outlook 2003
			CreateOutlook2003Skin();

			// Scheduler
			CreateStyle3Skin(true);

			// Style 1
			CreateStyle1Skin();

			// Style2
			CreateStyle2Skin();

			// Style3
			CreateStyle3Skin(false);
		}

		/// <summary>
		/// Creates a picker, applies the skin override, stores it under skinId and then labels it.
		/// Because the table keeps the reference, every property the caller sets afterwards lands
		/// on the registered instance. An ID already present is replaced. SelectedDate takes
		/// DateTime.Today when this runs, during type initialization, so these instances keep that
		/// date for the life of the process.
		/// </summary>
		private static DatePicker CreateSkin(string skinId, string description)
		{
			DatePicker b = new DatePicker();
			// Runs before any assignment here or in the callers, so those assignments are the last
			// values written.
			b.ApplySkinOverride();
			skins[skinId] = b;
			b.ControlSkinID = skinId;
			b.DesignOptions.Description = description;
			b.SelectedDate = DateTime.Today;
			return b;
		}

		/// <summary>
		/// Configures the single-month skin, or the multi-month one when multiMonth is true. The
		/// two differ only in the ID, the description and the MonthColumns and MonthRows
		/// assignments; everything else is shared.
		/// </summary>
		private static void CreateWindowsSkin(bool multiMonth)
		{
			// Windows
			Calendar a = multiMonth ? CreateSkin("Windows_Multi_Month", "Windows style calendar with both <b>MonthColumns</b> and <b>MonthRows</b> set to 2.") : CreateSkin("Windows", "Windows style calendar.");

			// Arrows
			a.TitleLeftArrowImageUrl     = "00040101";
			// Arrow images are given as identifier strings rather than paths. The same kind of
			// identifier appears in the url() of TodayStyle and SelectedDayStyle and in the
			// footer's {img:...} token.
			a.TitleRightArrowImageUrl    = "00040102";
			a.TitleLeftArrowDownImageUrl = "00040103";
			a.TitleRightArrowDownImageUrl= "00040104";

			// Header
			a.DayHeaderFormat   = DayNameFormat.Short;

			// Grid
			a.DayCellSpacing   = 0;

			// Week and month selector
			a.WeekSelectorVisible  = true;
			a.MonthSelectorVisible = true;

			// Month rows
			if (multiMonth)
			{
				// Both are set to 2, as the description passed to CreateSkin states, and only for
				// the multi-month instance.
				a.MonthColumns     = 2;
				a.MonthRows        = 2;
			}

			// Cell Size
			a.DayCellHeight = 16;
			a.DayCellWidth  = 22;

			// Days
			a.TodayStyle.CssText       = "background-image:url('00040106');";
			a.DayStyle.CssText         = "FONT-SIZE: 8pt; FONT-FAMILY: Tahoma; text-decoration:none";
			a.DayHoverStyle.CssText    = "FONT-SIZE: 8pt; FONT-FAMILY: Tahoma; text-decoration:underline";
			a.DisabledDayStyle.CssText = "FONT-SIZE: 8pt; FONT-FAMILY: Tahoma; COLOR: gray";

			// Calendar
			a.CalendarStyle.CssText    = "border-bottom-color:Black;border-bottom-style:solid;border-bottom-width:1px;border-left-color:Black;border-left-style:solid;border-left-width:1px;border-right-color:Black;border-right-style:solid;border-right-width:1px;border-top-color:Black;border-top-style:solid;border-top-width:1px;padding-bottom:5px;padding-left:5px;padding-right:5px;padding-top:5px;background-color:white";

			// Header row
			a.DayHeaderStyle.CssText   = "FONT-SIZE: 11px; COLOR: #0054e3; BORDER-BOTTOM: black 1px solid; FONT-FAMILY: Tahoma";

			// Selected day
			a.SelectedDayStyle.CssText = "FONT-SIZE: 8pt; FONT-FAMILY: Tahoma; background-image:url('00040105');color:white;";

			// Title
			a.TitleStyle.CssText       = "PADDING-RIGHT: 3px; PADDING-LEFT: 3px; FONT-WEIGHT: bold; FONT-SIZE: 8pt; PADDING-BOTTOM: 3px; COLOR: white; PADDING-TOP: 3px; FONT-FAMILY: Tahoma; BACKGROUND-COLOR: #0054e3";

			// Month
			a.MonthStyle.CssText       = "MARGIN: 0px 4px; cursor:hand";

			// Footer
			a.FooterTemplate = new ClientTemplate();
			// In a verbatim string the doubled quotes become single quote characters. The braces
			// reach the template unchanged because the text never goes through string formatting,
			// so the {var:today:...} and {img:...} tokens are left for ClientTemplate to handle.
			a.FooterTemplate.Text = @"
<div style=""FONT-WEIGHT: bold; FONT-SIZE: 11px; FONT-FAMILY: Tahoma&quot;"">
<img src=""{img:00040106}"" /> Today: {var:today:MM/dd/yyyy}
</div>";
		}

		/// <summary>
		/// Unlike CreateWindowsSkin, this skin shows days of other months and uses a long month
		/// title format. Its arrows reuse the named icons that CreateOutlook2003Skin also uses.
		/// </summary>
		private static void CreateWinVistaSkin()
		{
			// Windows Vista
			Calendar c = CreateSkin("WinVista", "Windows Vista style calendar.");

			// Cell size
			c.DayCellHeight = 15;
			c.DayCellWidth  = 31;

			// Headers
			c.DayHeaderFormat = DayNameFormat.Short;

			// Arrow
			c.TitleLeftArrowImageUrl    = "DefaultSubMenuIconRTL";
			c.TitleRightArrowImageUrl   = "DefaultSubMenuIcon";

			// Days
			c.OtherMonthDayVisible      = true;

			// Title Format
			c.TitleFormat               = "MMMM, yyyy";

			// Styles
			c.DayStyle.CssText          = "font-family:Verdana;font-size:8pt;";
			// Hover, selected and today cells each get a distinct background image; the today
			// image is also the one shown in the footer.
			c.DayHoverStyle.CssText     = "font-family:Verdana;font-size:8pt;background-image:url('00040402');color:#1c7cdc;";
			c.DisabledDayStyle.CssText  = "font-family:Verdana;font-size:8pt;color: gray";
			c.DayHeaderStyle.CssText    = "font-family:Verdana;font-size:8pt;border-bottom: #f5f5f5 1px solid";
			c.SelectedDayStyle.CssText  = "font-family:Verdana;font-size:8pt;background-image:url('00040403');color:Brown;";
			c.MonthStyle.CssText        = "cursor:hand;margin-bottom:0px;margin-left:4px;margin-right:4px;margin-top:0px;";
			c.TitleStyle.CssText        = "font-family:Verdana;font-size:8.75pt;padding-bottom:5px;padding-left:5px;padding-right:5px;padding-top:5px;";
			c.TitleArrowStyle.CssText   = "cursor: hand";
			c.CalendarStyle.CssText     = "background-color:white;border-bottom-color:Silver;border-bottom-style:solid;border-bottom-width:1px;border-left-color:Silver;border-left-style:solid;border-left-width:1px;border-right-color:Silver;border-right-style:solid;border-right-width:1px;border-top-color:Silver;border-top-style:solid;border-top-width:1px;color:#2C0B1E;padding-bottom:5px;padding-left:5px;padding-right:5px;padding-top:5px;";
			c.TodayStyle.CssText        = "font-family:Verdana;font-size:8pt;background-image:url('00040401');color:#1176db;";
			
			// Footer
			c.FooterTemplate = new ClientTemplate();
			// The footer places an empty 30-pixel cell, the today image and the date in a
			// borderless table.
			c.FooterTemplate.Text = @"
<table style=""font-size: 11px; font-family: Verdana"" border=""0"" cellspacing=""5"" cellPadding=""0"">
	<tr>
		<td width=""30""></td>
		<td valign=""middle""><img src=""{img:00040401}""></td>
		<td valign=""middle"">Today: {var:today:MM/dd/yyyy}</td>
	</tr>
</table>";
		}

		/// <summary>
		/// Builds the skin named by GetDefaultSkinIds. Every day state carries a 1px border, so
		/// changing state changes only color, not cell size. The border is white for normal,
		/// other-month, disabled and selected cells, and colored for hover and today; the selected
		/// cell is also filled.
		/// </summary>
		private static void CreateOutlook2003Skin()
		{
			// Outlook 2003
			DatePicker a = CreateSkin("Outlook2003",  "Outlook 2003 style calendar.");

			// Arrows
			a.TitleArrowStyle.CssText	= "cursor:hand";
			a.TitleLeftArrowImageUrl	= "DefaultSubMenuIconRTL";
			a.TitleRightArrowImageUrl	= "DefaultSubMenuIcon";

			// Cell Size
			a.DayCellWidth               = 19;
			a.DayCellHeight              = 16;

			// Headers
			a.DayHeaderFormat		= DayNameFormat.FirstLetter;

			// Grid
			a.OtherMonthDayVisible  = true;
			a.DayCellSpacing		= 0;

			// Days
			a.DayStyle.CssText        = "font-family: tahoma; font-size: 12px; border-right: white 1px solid; border-top: white 1px solid; border-left: white 1px solid; border-bottom: white 1px solid";
			a.DayHoverStyle.CssText   = "font-family: tahoma; font-size: 12px; border-right: #fbe694 1px solid; border-top: #fbe694 1px solid; border-left: #fbe694 1px solid; border-bottom: #fbe694 1px solid";
			a.OtherMonthDayStyle.CssText  = "font-family: tahoma; font-size: 12px; color: gray; border-right: white 1px solid; border-top: white 1px solid; border-left: white 1px solid; border-bottom: white 1px solid";
			a.DisabledDayStyle.CssText  = "font-family: tahoma; font-size: 12px; color: gray; border-right: white 1px solid; border-top: white 1px solid; border-left: white 1px solid; border-bottom: white 1px solid";

			// Calendar
			a.CalendarStyle.CssText	= "background-color: white; border-right: #7f9db9 1px solid; padding-right: 4px; border-top: #7f9db9 1px solid; padding-left: 4px; font-size: 9px; padding-bottom: 4px; border-left: #7f9db9 1px solid; padding-top: 4px; border-bottom: #7f9db9 1px solid; font-family: tahoma";

			// Header
			a.DayHeaderStyle.CssText	= "font-family: tahoma; font-size: 12px; border-bottom: #aca899 1px solid";
			
			// Selected day
			a.SelectedDayStyle.CssText	= "font-family: tahoma; font-size: 12px; background-color: #fbe694; border-right: white 1px solid; border-top: white 1px solid; border-left: white 1px solid; border-bottom: white 1px solid";

			// Month
			a.MonthStyle.CssText        = "font-family: tahoma; font-size: 12px; margin-left: 14px; cursor: hand; margin-right: 14px";

			// Title
			a.TitleStyle.CssText		= "background-color:#9ebef5;font-family:Tahoma;font-size:12px;padding-bottom:2px;padding-left:6px;padding-right:6px;padding-top:2px;";

			a.TodayStyle.CssText		= "font-family: tahoma; font-size: 12px; border-right: #bb5503 1px solid; border-top: #bb5503 1px solid; border-left: #bb5503 1px solid; border-bottom: #bb5503 1px solid";
			
			// Picker style.
			a.PickerStyle.CssText		= "font-family:Courier New; padding-left:5px; padding-right: 5px;";
		}

		/// <summary>
		/// Uses image identifiers for the popup button in its normal, down and hover states, and
		/// for the title arrows with a separate hover image for each arrow. Weekend days are
		/// disabled and drawn gray through DisabledDayStyle.
		/// </summary>
		private static void CreateStyle1Skin()
		{
			// A simple style (Style 1)
			DatePicker d = CreateSkin("Style1", "A simple style.");

			// Cell size
			d.DayCellHeight               = 16;
			d.DayCellWidth               = 24;

			// Grid
			d.DayCellSpacing		= 0;

			// Picker style
			d.PickerStyle.CssText		= "border-right: black 1px solid; border-top: black 1px solid; font-size: 8pt; border-left: black 1px solid; border-bottom: black 1px solid; font-family: courier new";

			// Images
			d.PopupImageUrl			    = "00040201";
			d.PopupDownImageUrl			= "00040202";
			d.PopupHoverImageUrl		= "00040203";

			// Arrows
			d.TitleLeftArrowImageUrl    = "00040204";
			d.TitleRightArrowImageUrl   = "00040206";
			d.TitleLeftArrowHoverImageUrl = "00040205";
			d.TitleRightArrowHoverImageUrl = "00040207";

			d.DisableWeekendDays		= true;
			d.DayStyle.CssText			= "font-family: verdana; font-size: 8pt;";
			d.CalendarStyle.CssText		= "background-color:#EBE9ED;border-bottom-color:black;border-bottom-style:solid;border-bottom-width:1px;border-left-color:black;border-left-style:solid;border-left-width:1px;border-right-color:black;border-right-style:solid;border-right-width:1px;border-top-color:black;border-top-style:solid;border-top-width:1px;";
			d.DayHeaderStyle.CssText	= "font-weight: bold; font-size: 11px; color: black; border-bottom: black 1px solid; font-family: verdana";
			// Selected and hover days use the same background image, so hovering over a day looks
			// the same as selecting it.
			d.SelectedDayStyle.CssText	= "font-family: verdana; font-size: 8pt; background-image: url(00040208)";
			d.TitleStyle.CssText		= "padding-right: 3px; padding-left: 3px; font-weight: bold; font-size: 8pt; padding-bottom: 3px; color: black; padding-top: 3px; font-family: tahoma; background-color: transparent";
			d.DayHoverStyle.CssText		= "font-family: verdana; font-size: 8pt; background-image:url('00040208');";
			d.DisabledDayStyle.CssText	= "font-family: verdana; font-size: 8pt; color:Gray;";
			d.MonthStyle.CssText        = "font-family: verdana; font-size: 8pt; cursor: hand;";
		}

		/// <summary>
		/// Replaces the default title with TitleTemplate and uses CssBlock to define the anchor
		/// class that the template's buttons need.
		/// </summary>
		private static void CreateStyle2Skin()
		{
			// Style 2
			DatePicker e = CreateSkin("Style2", "<b>Style2</b> uses <b>TitleTemplate</b> and <b>FooterTemplate</b> to implement custom title and footer.");

			// Cell size
			e.DayCellHeight                            = 14;
			e.DayCellWidth                             = 22;

			// Grid
			e.DayCellSpacing		= 0;

			// Defines a.eo_calendar_style1_title_button and its hover state; its only users are
			// the four anchors in TitleTemplate below. Renaming the class means changing both
			// strings.
			e.CssBlock = @"
<style  type=""text/css"">
   a.eo_calendar_style1_title_button 
   { 
        width: 21px;
        height: 17px;
        border-right: #f3f3f3 1px solid; 
        border-top: #f3f3f3 1px solid; 
        border-left: #f3f3f3 1px solid; 
        border-bottom: #f3f3f3 1px solid; 
        background-color: transparent; 
   }   
   
   a.eo_calendar_style1_title_button:hover 
   { 
        width: 21px;
        height: 17px;
        border-right: #0044ff 1px solid; 
        border-top: #0044ff 1px solid; 
        border-left: #0044ff 1px solid; 
        border-bottom: #0044ff 1px solid; 
        background-color: #aaaaff   
   }   
</style>
";
            e.TitleTemplate = new ClientTemplate();
            // The title has five cells. Two left buttons call goTo(-12) and goTo(-1), a 99%-wide
            // center cell shows the visible date, and two right buttons call goTo(1) and goTo(12).
            // The HTML comments label the 12 steps as years and the 1 steps as months. {var:this}
            // and {var:visible_date:...} are template tokens, not C# formatting.
            e.TitleTemplate.Text = @"
<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0""
style=""background-color:#f3f3f3;font-size: 11px; font-family: verdana; "">
   <tr>
       <!-- Previous Year -->
       <td>
           <a href=""javascript: void {var:this}.goTo(-12);"" class=""eo_calendar_style1_title_button"">
             <img src=""{img:00040302}"" border=0/>
           </a>
       </td>

       <!-- Previous Month -->
       <td>
           <a href=""javascript: void {var:this}.goTo(-1);"" class=""eo_calendar_style1_title_button"">
             <img src=""{img:00040301}"" border=0/>
           </a>
       </td>

       <!-- Current Month -->
       <td width=""99%"" align=""middle"">
           {var:visible_date:MMM - yy}
       </td>

       <!-- Next Month -->
       <td>
           <a href=""javascript: void {var:this}.goTo(1);"" class=""eo_calendar_style1_title_button"">
             <img src=""{img:00040303}"" border=""0""/>
           </a>
       </td>

       <!-- Next Year -->
       <td>
           <a href=""javascript: void {var:this}.goTo(12);"" class=""eo_calendar_style1_title_button"">
             <img src=""{img:00040304}"" border=""0""/>
           </a>
       </td>
   </tr>
</table>";
			// Weekends are disabled; DisabledDayStyle repeats DayStyle's #CFD9C0 border and adds
			// gray text.
			e.DisableWeekendDays                       = true;
			e.DayStyle.CssText                         = "font-family: verdana; font-size: 8pt; border-bottom-color:#CFD9C0;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#CFD9C0;border-left-style:solid;border-left-width:1px;border-right-color:#CFD9C0;border-right-style:solid;border-right-width:1px;border-top-color:#CFD9C0;border-top-style:solid;border-top-width:1px;";
			e.DayHoverStyle.CssText                    = "font-family: verdana; font-size: 8pt; border-right: #bbbbbb 1px solid; border-top: #bbbbbb 1px solid; border-left: #bbbbbb 1px solid; border-bottom: #bbbbbb 1px solid; background-color: #ddeeff";
			e.DisabledDayStyle.CssText                 = "font-family: verdana; font-size: 8pt; border-bottom-color:#CFD9C0;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#CFD9C0;border-left-style:solid;border-left-width:1px;border-right-color:#CFD9C0;border-right-style:solid;border-right-width:1px;border-top-color:#CFD9C0;border-top-style:solid;border-top-width:1px;color:gray;";
			e.DayHeaderStyle.CssText                   = "font-weight: bold; font-size: 11px; color: black; border-bottom: #555566 1px solid; font-family: verdana; background-color: #ae9c86";
			e.SelectedDayStyle.CssText                 = "font-family: verdana; font-size: 8pt; background-color:White;border-bottom-color:Black;border-bottom-style:solid;border-bottom-width:1px;border-left-color:Black;border-left-style:solid;border-left-width:1px;border-right-color:Black;border-right-style:solid;border-right-width:1px;border-top-color:Black;border-top-style:solid;border-top-width:1px;";
			e.MonthStyle.CssText                       = "background-color: #cfd9c0; cursor: hand;";
			e.CalendarStyle.CssText                    = "border-right: #555566 1px solid; border-top: #555566 1px solid; border-left: #555566 1px solid; border-bottom: #555566 1px solid; background-color: #ebe9ed";
		}

		/// <summary>
		/// Builds the Scheduler skin when scheduler is true and Style3 otherwise. Grid lines, text
		/// arrows, header, title and calendar styles are shared. Cell size, header format, title
		/// format and day styles come from the branches, and only the non-scheduler branch sets
		/// SelectedDayStyle.
		/// </summary>
		private static void CreateStyle3Skin(bool scheduler)
		{
			// Style 3
			// Scheduler
			DatePicker f = scheduler ? CreateSkin("Scheduler","An online scheduler can be easily achieved by using a large <b>DayCellWidth</b> and <b>DayCellHeight</b> value. <b>RenderDay</b> event can be used to render scheduler contents.") : CreateSkin("Style3", "Another simple style.");

			// Grid
			f.GridLineVisible = true;
			f.GridLineFrameVisible = false;
			// RGB 207,217,227 is #CFD9E3, the same color as the title's bottom border and the
			// calendar border set below.
			f.GridLineColor = Color.FromArgb(207,217,227);

			// Cell Size
			if (scheduler)
			{
				// 80 by 60 pixels versus 21 by 16 for Style3; these are the large cells the
				// description passed to CreateSkin relies on.
				f.DayCellWidth  = 80;
				f.DayCellHeight = 60;
			}
			else
			{
				f.DayCellHeight              = 16;
				f.DayCellWidth               = 21;
			}

			// Arrow
			f.TitleLeftArrowHtml		= "&lt;";
			// The arrows are HTML entities rendered as text, so this skin needs no arrow images.
			f.TitleRightArrowHtml		= "&gt;";

			// Headers
			if (scheduler)
			{
				f.DayHeaderFormat		= DayNameFormat.Full;

				// Title
				f.TitleFormat			= "MMMM, yyyy";

				// Days
				f.DayStyle.CssText		= "font-size: 11px; font-family: verdana;border-right: #eaeaea 1px solid; border-top: #eaeaea 1px solid; border-left: #eaeaea 1px solid; border-bottom: #eaeaea 1px solid; background-color: #eaeaea; text-align: right;";
				// Scheduler days are right-aligned, and hovering only darkens the gray. The border
				// color follows the fill, so the cell size stays the same.
				f.DayHoverStyle.CssText	= "font-size: 11px; font-family: verdana;background-color:#DADADA;border-bottom-color:#DADADA;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#DADADA;border-left-style:solid;border-left-width:1px;border-right-color:#DADADA;border-right-style:solid;border-right-width:1px;border-top-color:#DADADA;border-top-style:solid;border-top-width:1px;text-align:right;";
			}
			else
			{
				f.DayHeaderFormat		= DayNameFormat.FirstLetter;

				// Title
				f.TitleFormat			= "MMM yyyy";	

				// Days
				f.DayStyle.CssText		= "font-size: 11px; font-family: verdana;border-right: #eaeaea 1px solid; border-top: #eaeaea 1px solid; border-left: #eaeaea 1px solid; border-bottom: #eaeaea 1px solid; background-color: #eaeaea";
				f.DayHoverStyle.CssText	= "font-size: 11px; font-family: verdana;border-right: black 1px solid; border-top: black 1px solid; border-left: black 1px solid; border-bottom: black 1px solid; background-color: white";
				f.SelectedDayStyle.CssText= "font-size: 11px; font-family: verdana;border-right: black 1px solid; border-top: black 1px solid; border-left: black 1px solid; border-bottom: black 1px solid; background-color: white";
			}
			f.DayHeaderStyle.CssText	= "font-size: 11px; font-family: verdana;height: 17px";

			// Title
			f.TitleStyle.CssText		= "padding-right: 3px; padding-left: 3px; font-weight: bold; padding-bottom: 3px; color: white; padding-top: 3px; border-bottom: #cfd9e3 1px solid; background-color: #006699; font-size: 11px; font-family: verdana;";

			// Calendar
			f.CalendarStyle.CssText	    = "border-right: #cfd9e3 1px solid; border-top: #cfd9e3 1px solid; font-size: 11px; border-left: #cfd9e3 1px solid; cursor: hand; border-bottom: #cfd9e3 1px solid; font-family: verdana; background-color: #eaeaea";
		}

		/// <summary>
		/// Copies the keys under the lock, so the array is a snapshot that later LoadSkin calls do
		/// not change. Hashtable key order is unspecified; GetSortedSkins gives a defined order.
		/// </summary>
		public static string[] GetSkinIds()
		{
			lock (skins)
			{
				string[] a = new string[skins.Count];
				skins.Keys.CopyTo(a, 0);
				return a;
			}
		}

		public static DatePicker GetSkin(string skinId)
		{
			lock (skins)
			{
				// Returns null for an ID not in the table, while a null skinId makes the Hashtable
				// indexer throw ArgumentNullException. The cast requires the stored value to be a
				// DatePicker.
				return (DatePicker)skins[skinId];
			}
		}

		public static string[] GetDefaultSkinIds()
		{
			// Builds a new array on each call, so callers can change it without affecting the
			// comparer.
			return new string[]{"Outlook2003"};
		}

		/// <summary>
		/// Copies the values into a DatePicker array, so every stored value, including any added by
		/// LoadSkin, must be a DatePicker for the copy to succeed. It then orders them with
		/// SkinComparer, and the lock covers the sort too.
		/// </summary>
		public static DatePicker[] GetSortedSkins()
		{
			lock(skins)
			{
				DatePicker[] a = new DatePicker[skins.Count];
				skins.Values.CopyTo(a, 0);
				Array.Sort(a, new SkinComparer());
				return a;
			}
		}

		/// <summary>
		/// Checks the ID before reading the file, so a null or empty ID throws ArgumentException
		/// without touching the file. The file is loaded outside the lock and only the store is
		/// locked. An existing ID, including a built-in one, is replaced.
		/// </summary>
		public static void LoadSkin(string fileName, string skinId)
		{
			if (skinId == null || skinId == string.Empty)throw new ArgumentException("A skin ID must be provided.");
			Calendar a = Calendar.LoadCalendar(fileName);
			lock (skins)
			{
				skins[skinId] = a;
			}
		}

		/// <summary>
		/// Gives the base name comparer this class's default skin IDs through the GetSkinIds
		/// override; the rest of the ordering comes from the base class.
		/// </summary>
		internal class SkinComparer : SkinNavigatorCollection.SkinNameComparer
		{
			protected override string[] GetSkinIds()
			{
				return App.Internal.DatePickerSkins.GetDefaultSkinIds();
			}
		}
	}
}
