/*
 * Renders a calendar control, or a date picker with a pop-up calendar, as HTML tables written
 * directly into an HtmlTextWriter. Render does a full render, which writes bare markup plus client
 * script. GetClientId first prepares every style and fills in a default first weekday and visible
 * date, then returns a partial render with inline styles and content as a string. Both paths
 * choose a layout in GetRenderType and then write a title, a grid of months built ahead of time by
 * nested MonthBuilder objects, and an optional footer. Once a scroll callback created by
 * GetCssClass has stored its writer in callbackWriter, RenderCalendar writes only the month panel
 * into that writer.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELTELIX.Web;
namespace App.Internal
{
    /// <summary>
    /// The two properties below cast HostControl, so the host must be a VELTELIX.Web.Calendar that
    /// also implements ICallbackHandler; otherwise the first use throws an InvalidCastException.
    /// </summary>
    internal class CalendarRenderer : WebControlAdapter, IHtmlItem, IStyledRenderer
    {
        private VELTELIX.Web.Calendar CalendarControl
        {
            get
            {
                return (VELTELIX.Web.Calendar)this.HostControl;
            }
        }
        private ICallbackHandler CallbackHandler
        {
            get
            {
                return (ICallbackHandler)this.HostControl;
            }
        }
        /// <summary>
        /// Created lazily by GetCssClass and added to the host's child controls. Once it is
        /// non-null, NeedsFullRender returns true.
        /// </summary>
        private ActionCallback scrollCallback;
        /// <summary>
        /// Stays null until OnScrollCallback stores the callback's writer here. From then on
        /// RenderCalendar ignores its own writer argument and writes only the month panel into this
        /// one.
        /// </summary>
        private System.Web.UI.HtmlTextWriter callbackWriter = null;
        /// <summary>
        /// Passing true selects the full render: markup without inline day styles, followed by the
        /// client script.
        /// </summary>
        public void Render(System.Web.UI.HtmlTextWriter writer)
        {
            RenderCalendar(writer, true);
        }
        /// <summary>
        /// Builds the partial rendering into a string. The panel is cleared and every style
        /// prepared first, because the rendering below reads them. The day header style only has
        /// its background image resolved; it is not passed through PrepareStyle. These steps change
        /// the calendar itself, so the new values remain after the call.
        /// </summary>
        public string GetClientId()
        {
            StringBuilder builder = new StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(builder);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            IPanelControl panel = (IPanelControl) HostControl;
            panel.Clear();
            VELTELIX.Web.Calendar calendar = this.CalendarControl;
            ResolveBackgroundImage(calendar.DayHeaderStyle);
            PrepareStyle(calendar.DayStyle, true);
            PrepareStyle(calendar.DayHoverStyle, true);
            PrepareStyle(calendar.TodayStyle, true);
            PrepareStyle(calendar.TodayHoverStyle, true);
            PrepareStyle(calendar.WeekendDayStyle, true);
            PrepareStyle(calendar.WeekendDayHoverStyle, true);
            PrepareStyle(calendar.DisabledDayStyle, true);
            PrepareStyle(calendar.OtherMonthDayStyle, true);
            PrepareStyle(calendar.OutOfRangeDayStyle, true);
            PrepareStyle(calendar.SelectedDayStyle, true);
            PrepareStyle(calendar.MonthStyle, false);
            PrepareStyle(calendar.MonthTitleStyle, false);
            PrepareStyle(calendar.MonthSelectorStyle, false);
            PrepareStyle(calendar.TitleArrowStyle, false);
            PrepareStyle(calendar.TitleArrowHoverStyle, false);
            PrepareStyle(calendar.TitleStyle, false);
            PrepareStyle(calendar.WeekSelectorStyle, false);
            // FirstDayOfWeek.Default carries no weekday value. Casting the current culture's
            // DayOfWeek works because Sunday through Saturday use the numbers 0 to 6 in both
            // enums.
            System.Web.UI.WebControls.FirstDayOfWeek firstDayOfWeek = calendar.FirstDayOfWeek;
            if (firstDayOfWeek == System.Web.UI.WebControls.FirstDayOfWeek.Default)
            {
                calendar.FirstDayOfWeek = (System.Web.UI.WebControls.FirstDayOfWeek)System.Globalization.DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek;
            }
            // An unset VisibleDate is DateTime.MinValue. It is replaced by today so that the month
            // grid and the title start from the current month.
            if (calendar.VisibleDate == DateTime.MinValue)
            {
                calendar.VisibleDate = DateTime.Today;
            }
            // Renders into the in-memory writer. Both writers are flushed before the builder is
            // read, so no buffered text is lost.
            RenderCalendar(htmlWriter, false);
            htmlWriter.Flush();
            stringWriter.Flush();
            string html = builder.ToString();
            return html;
        }
        /// <summary>
        /// Activates the style and centres it when ResolveBackgroundImage reports a background
        /// image. For day styles it also sets an inline pixel width, unless DayCellWidth is
        /// int.MinValue, which marks it as unset. Example: a DayCellWidth of 30 gives width "30px".
        /// </summary>
        private void PrepareStyle(VELTELIX.Web.ElementStyle style, bool isDayStyle)
        {
            ((ICaptionedItem) style).Activate();
            if (this.ResolveBackgroundImage(style))
            {
                WebControlAdapter.ApplyCenteredStyle(style);
            }
            if (isDayStyle)
            {
                VELTELIX.Web.Calendar calendar = this.CalendarControl;
                if (calendar.DayCellWidth != int.MinValue)
                {
                    style.InlineStyle["width"] = calendar.DayCellWidth.ToString() + "px";
                }
            }
        }
        /// <summary>
        /// Chooses which layout to write. When the host provides design options with a non-null
        /// value, that value is tested instead of the host.
        /// </summary>
        private System.Type GetRenderType(bool fullRender)
        {
            object control = this.HostControl;
            if (this.HostControl is IDesignOptionsProvider)
            {
                object optionValue = ((IValueHolder) ((IDesignOptionsProvider) this.HostControl).Options).Value;
                if (optionValue != null)
                {
                    control = optionValue;
                }
            }
            // DatePicker is tested before PopupCalendar, so a DatePicker host always gets the
            // picker layout.
            if (control is DatePicker)
            {
                return typeof(DatePicker);
            }
            // A PopupCalendar keeps its own type only in a full render while
            // WebControlBase.IsRuntimeActive is false. Any partial render, and every other
            // control, falls through to the plain Calendar layout.
            if (control is PopupCalendar)
            {
                if (fullRender)
                {
                    if (!WebControlBase.IsRuntimeActive())
                    {
                        return typeof(PopupCalendar);
                    }
                }
                return typeof(VELTELIX.Web.Calendar);
            }
            return typeof(VELTELIX.Web.Calendar);
        }
        /// <summary>
        /// Outside a scroll callback, the output of GetId is written first and GetCssText last,
        /// around a body that depends on the layout type.
        /// </summary>
        private void RenderCalendar(System.Web.UI.HtmlTextWriter writer, bool fullRender)
        {
            // During a scroll callback only the months are written, with callback ids, and the
            // method returns without writing anything to its own writer.
            if (this.callbackWriter != null)
            {
                this.RenderMonths(this.callbackWriter, true, true);
                return;
            }
            System.Type renderType = this.GetRenderType(fullRender);
            writer.Write(this.GetId());
            if (renderType == typeof(VELTELIX.Web.Calendar))
            {
                this.RenderCalendarBody(writer, fullRender, renderType);
            }
            else
            {
                // For a DatePicker the text box row comes first. The calendar body follows only in
                // a full render, where RenderCalendarBody hides it as a pop-up. A PopupCalendar
                // layout reaches this branch only in a full render, so it gets only the hidden
                // body.
                if (renderType == typeof(DatePicker))
                {
                    this.RenderPicker(writer, fullRender);
                }
                if (fullRender)
                {
                    this.RenderCalendarBody(writer, fullRender, renderType);
                }
            }
            writer.Write(this.GetCssText());
        }
        /// <summary>
        /// Queues zero border, padding and spacing attributes on the writer, then calls
        /// ResourceHost.RenderHeader. Each caller closes the block with ResourceHost.RenderFooter.
        /// </summary>
        private void BeginTable(System.Web.UI.HtmlTextWriter writer)
        {
            writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Border, "0");
            writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Cellspacing, "0");
            ResourceHost.RenderHeader(writer);
        }
        /// <summary>
        /// Writes a one-row table. The first cell holds a div when DisableTextBox is set, or a text
        /// input otherwise. A second cell holds the pop-up image when PopupImageVisible is set. The
        /// hidden field is added only in a full render.
        /// </summary>
        private void RenderPicker(System.Web.UI.HtmlTextWriter writer, bool fullRender)
        {
            DatePicker datePicker = (DatePicker) this.CalendarControl;
            this.BeginTable(writer);
            // The formatter is built from the picker format and name lists without a date. Only
            // the length of its text is used, to size the input.
            DateTextFormatter formatter = new DateTextFormatter(datePicker.PickerFormat, datePicker.AbbreviatedMonthNames, datePicker.MonthNames, datePicker.AbbreviatedDayNames, datePicker.DayNames, datePicker.AMDesignator, datePicker.PMDesignator);
            // Set only in a partial render in design mode, where it narrows the image cell to 1px.
            bool narrowImageCell = false;
            writer.Write("<tr><td");
            // In a partial render outside design mode, the text cell stretches to 99% when the
            // picker has a width.
            if (!fullRender)
            {
                if (DesignerServices.PropertyFilterHost.IsDesignMode())
                {
                    narrowImageCell = true;
                }
                else if (datePicker.Width != Unit.Empty)
                {
                    writer.Write(" width=\"99%\"");
                }
            }
            if (datePicker.DisableTextBox)
            {
                writer.Write("><div");
            }
            else
            {
                writer.Write("><input");
            }
            // This changes the picker's own style. An empty style gets the Courier New font, and a
            // set control width makes the inner element fill its cell.
            if (datePicker.PickerStyle.IsEmpty)
            {
                datePicker.PickerStyle.Font.Name = "Courier New";
            }
            if (datePicker.Width != Unit.Empty)
            {
                datePicker.PickerStyle.InlineStyle["width"] = "100%";
            }
            WebControlAdapter.WriteStyle(writer, datePicker.PickerStyle);
            string pickerText = datePicker.PickerHint;
            // The hint is shown only when it is non-empty and no date is selected (SelectedDate
            // equals DateTime.MinValue). In every other case the selected date is formatted with
            // PickerFormat.
            if (!StringHelpers.IsNonEmpty(pickerText) || datePicker.SelectedDate != DateTime.MinValue)
            {
                pickerText = this.FormatDateText(datePicker.SelectedDate, datePicker.PickerFormat);
            }
            if (datePicker.DisableTextBox)
            {
                writer.Write(string.Format(" id=\"{0}\">{1}</div>", "_eo_" + datePicker.ClientID + "_picker", pickerText));
            }
            else
            {
                // The same id serves as the input's name. The size is the formatter text length
                // plus two; for example, a 10-character text gives size="12".
                writer.Write(string.Format(" type=\"text\" id=\"{0}\" name=\"{0}\" value=\"{1}\" size=\"{2}\"/>", "_eo_" + datePicker.ClientID + "_picker", pickerText, (formatter.ToString().Length + 2)));
            }
            writer.Write("</td>");
            if (datePicker.PopupImageVisible)
            {
                writer.Write("<td");
                if (narrowImageCell)
                {
                    writer.Write(" width=\"1px\"");
                }
                writer.Write(">");
                this.RenderImage(fullRender, writer, datePicker.PopupImageUrl, datePicker.PopupImageWidth, datePicker.PopupImageHeight, "_eo_" + datePicker.ClientID + "_popupimg");
                writer.Write("</td>");
            }
            writer.Write("</tr>");
            ResourceHost.RenderFooter(writer);
            if (fullRender)
            {
                this.RenderHiddenField(writer);
            }
        }
        /// <summary>
        /// For a plain Calendar the body is wrapped in the outer resource table. For a pop-up
        /// layout, the month selector, week selector and autopostback-on-scroll settings are
        /// switched off on the control itself, and the div is positioned absolutely and hidden.
        /// Inside the div, a table holds the optional title row, the body div with the months and
        /// the optional footer row. The client script follows only in a full render.
        /// </summary>
        private void RenderCalendarBody(System.Web.UI.HtmlTextWriter writer, bool fullRender, System.Type renderType)
        {
            VELTELIX.Web.Calendar calendar = this.CalendarControl;
            if (renderType != typeof(VELTELIX.Web.Calendar))
            {
                calendar.MonthSelectorVisible = false;
                calendar.WeekSelectorVisible = false;
                calendar.AutoPostbackOnScroll = false;
            }
            else
            {
                this.BeginTable(writer);
                writer.Write("<tr><td>");
            }
            writer.Write("<div");
            writer.Write(string.Format(" id=\"{0}\"", "_eo_" + calendar.ClientID + "_div"));
            VELTELIX.Web.ElementStyle calendarStyle = calendar.CalendarStyle;
            // These inline settings are written onto CalendarStyle itself, so they stay on the
            // style after this render.
            if (renderType != typeof(VELTELIX.Web.Calendar))
            {
                calendarStyle.InlineStyle["position"] = "absolute";
                calendarStyle.InlineStyle["display"] = "none";
            }
            WebControlAdapter.WriteStyle(writer, calendarStyle);
            writer.Write("><table cellpadding=\"0\" cellspacing=\"0\"");
            writer.Write(string.Format(" id=\"{0}\">", "_eo_" + calendar.ClientID + "_table"));
            if (calendar.TitleVisible)
            {
                writer.Write(string.Format("<tr><td id=\"_eo_{0}_title\">", calendar.ClientID));
                this.RenderTitle(writer, fullRender);
                writer.Write("</td></tr>");
            }
            writer.Write("<tr><td>");
            // HtmlTextWriter.Write with a format argument fills {0}, which gives the id "_eo_" +
            // ClientID + "_bodyDiv".
            writer.Write("<div id=\"_eo_{0}\">", calendar.ClientID + "_bodyDiv");
            this.RenderMonths(writer, fullRender, false);
            writer.Write("</div></td></tr>");
            this.RenderFooterTemplate(writer, fullRender);
            writer.Write("</table></div>");
            if (renderType == typeof(VELTELIX.Web.Calendar))
            {
                writer.Write("</td></tr>");
                ResourceHost.RenderFooter(writer);
            }
            if (fullRender)
            {
                this.RenderClientScript(writer);
            }
        }
        /// <summary>
        /// Week numbers are shown unless WeekNumberBase is Disabled. Any other base adds a leading
        /// column to every month and to the header rows.
        /// </summary>
        private bool HasWeekNumbers()
        {
            if (this.CalendarControl.WeekNumberBase == VELTELIX.Web.CalendarWeekNumberBase.Disabled)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds all month bodies first, then writes them into a table of MonthRows by
        /// MonthColumns. Months run row by row from the first of VisibleDate's month. With 2 rows,
        /// 3 columns and VisibleDate in March, row 0 holds March to May and row 1 holds June to
        /// August, at indexes 0 to 5. In callback mode the panel id gets a "_c" suffix and the
        /// month tables use "_dv_" ids instead of "_month_" ids, keeping them distinct from those
        /// already on the page.
        /// </summary>
        private void RenderMonths(System.Web.UI.HtmlTextWriter writer, bool fullRender, bool isCallback)
        {
            VELTELIX.Web.Calendar calendar = this.CalendarControl;
            MonthBuilder[] monthBuilders = new MonthBuilder[calendar.MonthRows * calendar.MonthColumns];
            DateTime visibleDate = calendar.VisibleDate;
            DateTime monthStart = new DateTime(visibleDate.Year, visibleDate.Month, 1);
            int firstDayOfWeek = (int)calendar.FirstDayOfWeek;
            // Built once and shared by every row of every month. It is an empty string when week
            // selectors are hidden.
            string weekSelectorHtml = this.GetWeekSelectorHtml(fullRender);
            for (int row = 0; row < calendar.MonthRows; row++)
            {
                for (int column = 0; column < calendar.MonthColumns; column++)
                {
                    int index = row * calendar.MonthColumns + column;
                    monthBuilders[index] = new MonthBuilder(monthStart, firstDayOfWeek, weekSelectorHtml, this, calendar, calendar.WeekNumberBase, fullRender);
                    monthStart = monthStart.AddMonths(1);
                }
            }
            // Per-month titles appear only when more than one month is shown. A single month
            // relies on the main title.
            bool multipleMonths = (calendar.MonthRows * calendar.MonthColumns) > 1;
            VELTELIX.Web.ElementStyle monthStyle = this.GetMonthStyle();
            int monthIndex = 0;
            writer.Write(string.Format("<table cellspacing=\"0\" style=\"border-collapse:collapse\" cellpadding=\"0\" id=\"_eo_{0}\"", calendar.ClientID + "_monthPanel" + ((isCallback) ? "_c" : string.Empty)));
            // Month grid lines give border 1, with an optional border colour. The frame is removed
            // unless MonthGridLineFrameVisible is set. Without grid lines, the border is 0 and the
            // frame is void.
            if (calendar.MonthGridLineVisible)
            {
                writer.Write(" border=\"1\"");
                if (calendar.MonthGridLineColor != Color.Empty)
                {
                    writer.Write(string.Format(" borderColor=\"{0}\"", VELTELIX.Web.InlineStyle.ColorToString(calendar.MonthGridLineColor)));
                }
                if (!calendar.MonthGridLineFrameVisible)
                {
                    writer.Write(" frame=\"void\"");
                }
            }
            else
            {
                writer.Write(" border=\"0\" frame=\"void\" ");
            }
            writer.Write(">");
            for (int row = 0; row < calendar.MonthRows; row++)
            {
                writer.Write("<tr>");
                for (int column = 0; column < calendar.MonthColumns; column++)
                {
                    writer.Write("<td valign=\"top\">");
                    // In a partial render where IsLicenseValid is true, the month table is wrapped
                    // in a div that carries the month style. Otherwise the style, together with
                    // the "eo_border_collapse" class value, goes on the table itself. The closing
                    // div is written further down under the same two conditions.
                    if (!fullRender && IsLicenseValid)
                    {
                        writer.Write("<div");
                        WebControlAdapter.WriteStyle(writer, monthStyle);
                        writer.Write("><table style=\"border-collapse: collapse\"");
                    }
                    else
                    {
                        writer.Write("<table");
                        WebControlAdapter.WriteStyle(writer, monthStyle, true, "eo_border_collapse");
                    }
                    if (isCallback)
                    {
                        writer.Write(string.Format(" id=\"_eo_{0}_dv_{1}\" cellpadding=\"0\"", calendar.ClientID, monthIndex));
                    }
                    else
                    {
                        writer.Write(string.Format(" id=\"_eo_{0}_month_{1}\" cellpadding=\"0\"", calendar.ClientID, monthIndex));
                    }
                    // Day grid lines use border 1 with zero cell spacing. Without them,
                    // DayCellSpacing sets the gap between day cells.
                    if (calendar.GridLineVisible)
                    {
                        writer.Write(" border=\"1\" cellspacing=\"0\"");
                        if (calendar.GridLineColor != Color.Empty)
                        {
                            writer.Write(string.Format(" borderColor=\"{0}\"", VELTELIX.Web.InlineStyle.ColorToString(calendar.GridLineColor)));
                        }
                        if (!calendar.GridLineFrameVisible)
                        {
                            writer.Write(" frame=\"void\"");
                        }
                    }
                    else
                    {
                        writer.Write(" border=\"0\" frame=\"void\"");
                        writer.Write(string.Format(" cellspacing=\"{0}\"", calendar.DayCellSpacing));
                    }
                    writer.Write(">");
                    MonthBuilder monthBuilder = monthBuilders[row * calendar.MonthColumns + column];
                    if (calendar.MonthTitleVisible & multipleMonths)
                    {
                        // An extra leading column exists when week selectors or week numbers are
                        // shown, so the title spans 8 cells instead of 7.
                        if (calendar.WeekSelectorVisible || this.HasWeekNumbers())
                        {
                            writer.Write("<tr><td colspan=\"8\" align=\"center\"");
                        }
                        else
                        {
                            writer.Write("<tr><td colspan=\"7\" align=\"center\"");
                        }
                        WebControlAdapter.WriteStyle(writer, calendar.MonthTitleStyle);
                        writer.Write(">");
                        writer.Write(this.FormatDateText(monthBuilder.MonthStart, calendar.TitleFormat));
                        writer.Write("</td></tr>");
                    }
                    if (calendar.DayHeaderVisible)
                    {
                        writer.Write("<tr>");
                        // The leading header cell is empty but styled with MonthSelectorStyle when
                        // week numbers are on. Otherwise it holds the month selector, either an
                        // image or HTML, and only in a partial render. It stays bare when the
                        // month selector is hidden.
                        if (calendar.WeekSelectorVisible || this.HasWeekNumbers())
                        {
                            writer.Write("<td align=\"center\"");
                            if (this.HasWeekNumbers())
                            {
                                WebControlAdapter.WriteStyle(writer, calendar.MonthSelectorStyle);
                                writer.Write("></td>");
                            }
                            else
                            {
                                if (calendar.MonthSelectorVisible)
                                {
                                    WebControlAdapter.WriteStyle(writer, calendar.MonthSelectorStyle);
                                    writer.Write(">");
                                    if (!fullRender)
                                    {
                                        if (StringHelpers.IsNonEmpty(calendar.MonthSelectorImageUrl))
                                        {
                                            this.RenderImage(false, writer, calendar.MonthSelectorImageUrl, calendar.MonthSelectorImageWidth, calendar.MonthSelectorImageHeight, null);
                                        }
                                        else
                                        {
                                            writer.Write(calendar.MonthSelectorHtml);
                                        }
                                    }
                                }
                                else
                                {
                                    writer.Write(">");
                                }
                            }
                            writer.Write("</td>");
                        }
                        // Rotates the header so that column 0 is FirstDayOfWeek. With Monday (1)
                        // first, column 6 gives 7, which wraps to 0, Sunday.
                        for (int dayColumn = 0; dayColumn < 7; dayColumn++)
                        {
                            writer.Write("<td align=\"center\"");
                            WebControlAdapter.WriteStyle(writer, calendar.DayHeaderStyle);
                            writer.Write(">");
                            int dayOfWeek = dayColumn + firstDayOfWeek;
                            if (dayOfWeek >= 7)
                            {
                                dayOfWeek = dayOfWeek - 7;
                            }
                            writer.Write(this.GetDayHeaderText(dayOfWeek));
                            writer.Write("</td>");
                        }
                        writer.Write("</tr>");
                    }
                    // Writes the day rows that the MonthBuilder at the same row-major index has
                    // already rendered.
                    writer.Write(monthBuilders[row * calendar.MonthColumns + column].MonthHtml);
                    if (!fullRender)
                    {
                        if (IsLicenseValid)
                        {
                            writer.Write("</div>");
                        }
                    }
                    writer.Write("</table></td>");
                    // monthIndex counts cells in row-major order, so the month ids match the
                    // builder indexes.
                    monthIndex++;
                }
                writer.Write("</tr>");
            }
            writer.Write("</table>");
        }
        /// <summary>
        /// Prepares the scripts, then passes the script buffer and the name of the full-render
        /// layout type to ClientScripts.RenderControl. That name is Calendar, DatePicker or
        /// PopupCalendar.
        /// </summary>
        private void RenderClientScript(System.Web.UI.HtmlTextWriter writer)
        {
            bool scriptsPrepared = this.PrepareScripts(writer);
            string scriptBuffer = this.GetScriptBuffer();
            System.Type renderType = this.GetRenderType(true);
            ClientScripts.RenderControl(this, scriptsPrepared, true, writer, null, null, renderType.Name, scriptBuffer);
        }
        /// <summary>
        /// The title template replaces the whole title unless TitleTemplateScope is TextOnly. With
        /// TextOnly, or when RenderTemplate returns false, the default title is written instead. It
        /// consists of a left arrow cell, a centred text cell at 99% width and a right arrow cell.
        /// A full render wraps this in an outer table with ids, gives the arrows only a class
        /// attribute, and swaps the arrow image URLs for the result of GetStyleName("Blank").
        /// </summary>
        private void RenderTitle(System.Web.UI.HtmlTextWriter writer, bool fullRender)
        {
            if ((CalendarControl.TitleTemplateScope == VELTELIX.Web.CalendarTitleTemplateScope.TextOnly || !this.RenderTemplate(writer, fullRender, CalendarControl.TitleTemplate, null)))
            {
                if (fullRender)
                {
                    writer.Write(string.Format("<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td id=\"_eo_{0}_titleTd\"", CalendarControl.ClientID));
                    WebControlAdapter.WriteStyle(writer, this.MergeStyles(CalendarControl.TitleStyle));
                    writer.Write(string.Format("><table id=\"_eo_{0}_titleTable\" width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">", CalendarControl.ClientID));
                    writer.Write("<tr>");
                }
                else
                {
                    writer.Write("<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"");
                    WebControlAdapter.WriteStyle(writer, this.MergeStyles(CalendarControl.TitleStyle));
                    writer.Write("><tr>");
                }
                writer.Write(string.Format("<td id=\"_eo_{0}\"", CalendarControl.ClientID + "_left_arrow"));
                if (fullRender)
                {
                    WebControlAdapter.WriteClassAttribute(writer, CalendarControl.TitleArrowStyle);
                }
                else
                {
                    WebControlAdapter.WriteStyle(writer, CalendarControl.TitleArrowStyle);
                }
                writer.Write(">");
                // An arrow image is written only when its URL is set. Otherwise TitleLeftArrowHtml
                // is written as it stands, without encoding.
                if (StringHelpers.IsNonEmpty(CalendarControl.TitleLeftArrowImageUrl))
                {
                    string leftImageUrl = CalendarControl.TitleLeftArrowImageUrl;
                    if (fullRender)
                    {
                        leftImageUrl = this.GetStyleName("Blank");
                    }
                    this.RenderImage(fullRender, writer, leftImageUrl, CalendarControl.TitleArrowImageWidth, CalendarControl.TitleArrowImageHeight, "_eo_" + CalendarControl.ClientID + "_left_arrow_image");
                }
                else
                {
                    writer.Write(CalendarControl.TitleLeftArrowHtml);
                }
                writer.Write("</td>");
                writer.Write(string.Format("<td width=\"99%\" align=\"center\" id=\"_eo_{0}_title_text\">", CalendarControl.ClientID));
                // With TextOnly scope, the template is tried here, inside the text cell. The
                // generated title text is written when the scope is not TextOnly, or when the
                // template renders nothing. In the non-TextOnly case the earlier call has already
                // returned false, so short-circuiting avoids trying the template a second time.
                if ((CalendarControl.TitleTemplateScope != VELTELIX.Web.CalendarTitleTemplateScope.TextOnly || !this.RenderTemplate(writer, fullRender, CalendarControl.TitleTemplate, null)))
                {
                    writer.Write(this.GetTitleText());
                }
                writer.Write("</td>");
                writer.Write(string.Format("<td id=\"_eo_{0}\"", CalendarControl.ClientID + "_right_arrow"));
                if (fullRender)
                {
                    WebControlAdapter.WriteClassAttribute(writer, CalendarControl.TitleArrowStyle);
                }
                else
                {
                    WebControlAdapter.WriteStyle(writer, CalendarControl.TitleArrowStyle);
                }
                writer.Write(">");
                if (StringHelpers.IsNonEmpty(CalendarControl.TitleRightArrowImageUrl))
                {
                    string rightImageUrl = CalendarControl.TitleRightArrowImageUrl;
                    if (fullRender)
                    {
                        rightImageUrl = this.GetStyleName("Blank");
                    }
                    this.RenderImage(fullRender, writer, rightImageUrl, CalendarControl.TitleArrowImageWidth, CalendarControl.TitleArrowImageHeight, "_eo_" + CalendarControl.ClientID + "_right_arrow_image");
                }
                else
                {
                    writer.Write(CalendarControl.TitleRightArrowHtml);
                }
                writer.Write("</td>");
                writer.Write("</tr>");
                writer.Write("</table>");
                // Closes the outer wrapper, which is opened only in a full render.
                if (fullRender)
                {
                    writer.Write("</td></tr></table>");
                }
            }
        }
        /// <summary>
        /// Writes a footer row only when a footer template with non-empty text exists. In a partial
        /// render its content comes from TemplateRenderer; a full render leaves the cell empty.
        /// </summary>
        private void RenderFooterTemplate(System.Web.UI.HtmlTextWriter writer, bool fullRender)
        {
            VELTELIX.Web.ClientTemplate footerTemplate = CalendarControl.FooterTemplate;
            if (footerTemplate != null)
            {
                if (StringHelpers.IsNonEmpty(footerTemplate.Text))
                {
                    writer.Write(string.Format("<tr><td id=\"_eo_{0}_footer\">", CalendarControl.ClientID));
                    if (!fullRender)
                    {
                        writer.Write(new TemplateRenderer(this, footerTemplate.Text, fullRender, this.Styles).ToString());
                    }
                    writer.Write("</td></tr>");
                }
            }
        }
        /// <summary>
        /// MonthStyle is merged through MergeStyles only when day grid lines are shown. Otherwise
        /// it is returned as it stands.
        /// </summary>
        private VELTELIX.Web.ElementStyle GetMonthStyle()
        {
            VELTELIX.Web.Calendar calendar = CalendarControl;
            if (!(calendar.GridLineVisible))
            {
                return calendar.MonthStyle;
            }
            return this.MergeStyles(calendar.MonthStyle);
        }
        /// <summary>
        /// Formats VisibleDate with TitleFormat. When more than one month is shown, it appends the
        /// separator and the last month. Example: 2 rows by 2 columns give 3 extra months, so a
        /// January VisibleDate yields the January text, a space, TitleRangeSeparator, a space and
        /// the April text. The whole result is HTML-encoded.
        /// </summary>
        private string GetTitleText()
        {
            VELTELIX.Web.Calendar calendar = CalendarControl;
            System.DateTime visibleDate = calendar.VisibleDate;
            DateTextFormatter firstFormatter = new DateTextFormatter(visibleDate, calendar.TitleFormat, calendar.AbbreviatedMonthNames, calendar.MonthNames, calendar.AbbreviatedDayNames, calendar.DayNames, null, null);
            string title = firstFormatter.ToString();
            int extraMonths = calendar.MonthRows * calendar.MonthColumns - 1;
            if (extraMonths > 0)
            {
                DateTime lastMonth = visibleDate.AddMonths(extraMonths);
                DateTextFormatter lastFormatter = new DateTextFormatter(lastMonth, calendar.TitleFormat, calendar.AbbreviatedMonthNames, calendar.MonthNames, calendar.AbbreviatedDayNames, calendar.DayNames, null, null);
                title = title + " " + calendar.TitleRangeSeparator + " ";
                title = title + lastFormatter.ToString();
            }
            return System.Web.HttpUtility.HtmlEncode(title);
        }
        /// <summary>
        /// dayOfWeek runs from 0 to 6 with Sunday as 0. The name is chosen by DayHeaderFormat and
        /// then HTML-encoded.
        /// </summary>
        private string GetDayHeaderText(int dayOfWeek)
        {
            VELTELIX.Web.Calendar calendar = CalendarControl;
            DateTextFormatter formatter = new DateTextFormatter(dayOfWeek, calendar.AbbreviatedDayNames, calendar.DayNames, calendar.DayHeaderFormat);
            return System.Web.HttpUtility.HtmlEncode(formatter.ToString());
        }
        /// <summary>
        /// Returns the HTML of one week-selector cell, or an empty string when the selector is
        /// hidden. MonthBuilder treats the empty string as meaning there is no selector. The image
        /// or HTML content is included only in a partial render; a full render gives only the
        /// styled empty cell.
        /// </summary>
        private string GetWeekSelectorHtml(bool fullRender)
        {
            if (!(CalendarControl.WeekSelectorVisible))
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(builder);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            htmlWriter.Write("<td align=\"center\"");
            WebControlAdapter.WriteStyle(htmlWriter, CalendarControl.WeekSelectorStyle);
            htmlWriter.Write(">");
            if (!fullRender)
            {
                if (StringHelpers.IsNonEmpty(CalendarControl.WeekSelectorImageUrl))
                {
                    this.RenderImage(false, htmlWriter, CalendarControl.WeekSelectorImageUrl, CalendarControl.WeekSelectorImageWidth, CalendarControl.WeekSelectorImageHeight, null);
                }
                else
                {
                    htmlWriter.Write(CalendarControl.WeekSelectorHtml);
                }
            }
            htmlWriter.Write("</td>");
            htmlWriter.Flush();
            stringWriter.Flush();
            return builder.ToString();
        }
        /// <summary>
        /// The postback value has the form "date|message". The first part is parsed into
        /// VisibleDate and the second is passed to SetMessage. Any text after a second '|' is
        /// ignored.
        /// </summary>
        protected override void ApplyPostback(StateEntry entry)
        {
            string[] parts = entry.Value.Split(new char[]{'|'});
            CalendarControl.VisibleDate = VELTELIX.Web.Calendar.StringToDate(parts[0]);
            CallbackHandler.SetMessage(parts[1]);
        }
        /// <summary>
        /// Weekends are always Saturday and Sunday, regardless of culture or FirstDayOfWeek.
        /// </summary>
        private static bool IsWeekend(System.DateTime date)
        {
            System.DayOfWeek dayOfWeek = GetDayOfWeek(date);
            return dayOfWeek == System.DayOfWeek.Saturday || dayOfWeek == System.DayOfWeek.Sunday;
        }
        /// <summary>
        /// base.ConfigureScripts always runs. When the host is not attached to the property filter
        /// host, or the runtime is active, the calendar's CSS file and seven client script
        /// features, given by identifier, are also registered.
        /// </summary>
        protected override void ConfigureScripts()
        {
            base.ConfigureScripts();
            if (!DesignerServices.PropertyFilterHost.IsAttached(HostControl) || WebControlBase.IsRuntimeActive())
            {
                this.RenderCssFile(CalendarControl, false);
                this.AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
                this.AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
                this.AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
                this.AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
                this.AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
                this.AddScriptFeature("4AD5CEBA-0FCB-4F63-BE9F-27A5F1AA9D65");
                this.AddScriptFeature("A2A2F939-8ABC-4B8F-A8E3-94C5FC3D2DA8");
            }
        }
        /// <summary>
        /// Uses the calendar's month and day names. The AM and PM designators come only from a
        /// DatePicker host and are null otherwise.
        /// </summary>
        public string FormatDateText(System.DateTime date, string format)
        {
            VELTELIX.Web.Calendar calendar = CalendarControl;
            string amDesignator = null;
            string pmDesignator = null;
            VELTELIX.Web.DatePicker datePicker = calendar as VELTELIX.Web.DatePicker;
            if (datePicker != null)
            {
                amDesignator = datePicker.AMDesignator;
                pmDesignator = datePicker.PMDesignator;
            }
            DateTextFormatter formatter = new DateTextFormatter(date, format, calendar.AbbreviatedMonthNames, calendar.MonthNames, calendar.AbbreviatedDayNames, calendar.DayNames, amDesignator, pmDesignator);
            return formatter.ToString();
        }
        /// <summary>
        /// Computes the weekday with its own arithmetic. The result, 0 to 6 with Sunday as 0, is
        /// cast to DayOfWeek.
        /// </summary>
        public static System.DayOfWeek GetDayOfWeek(System.DateTime date)
        {
            return (DayOfWeek)ComputeDayOfWeek(date.Day, date.Month, date.Year);
        }
        /// <summary>
        /// January and February count as months 13 and 14 of the previous year, so a leap day falls
        /// at the end of the counted year. All division is integer division. Example for 1 January
        /// 2024: month 13 and year 2023 give (13*13-27)/5 = 28, and 1+28+2023+505-20+5 = 2542.
        /// Since 2542 % 7 = 1, the result is Monday.
        /// </summary>
        private static int ComputeDayOfWeek(int day, int month, int year)
        {
            if (month < 3)
            {
                month += 12;
                year--;
            }
            // Check for 1 March 2024: (39-27)/5 = 2, and 1+2+2024+506-20+5 = 2518. Since 2518 % 7
            // = 5, the result is Friday.
            int total = day + ((13 * month - 27) / 5) + year + (year / 4) - (year / 100) + (year / 400);
            return total % 7;
        }
        internal override bool NeedsFullRender()
        {
            VELTELIX.Web.Calendar calendar = (VELTELIX.Web.Calendar)this.HostControl;
            // Returns true when any of these conditions holds: the skin id is not one of the
            // default date picker skins, or the host is a PopupCalendar, or the panel reports
            // IsReady. Any selector or title arrow image URL being set also counts, as does a
            // title or footer template with text, week numbers being on, a multi-select modifier
            // other than Shift, or an existing scroll callback. Only when none of these holds does
            // it return false.
            if (!WebControlAdapter.HasSkinId(calendar, DatePickerSkins.GetDefaultSkinIds()) || (this.HostControl is PopupCalendar) || ((IPanelControl) calendar).IsReady
                || StringHelpers.IsNonEmpty(calendar.MonthSelectorImageUrl) || StringHelpers.IsNonEmpty(calendar.WeekSelectorImageUrl)
                || StringHelpers.IsNonEmpty(calendar.TitleLeftArrowImageUrl) || StringHelpers.IsNonEmpty(calendar.TitleLeftArrowDownImageUrl)
                || StringHelpers.IsNonEmpty(calendar.TitleLeftArrowHoverImageUrl) || StringHelpers.IsNonEmpty(calendar.TitleRightArrowImageUrl)
                || StringHelpers.IsNonEmpty(calendar.TitleRightArrowDownImageUrl) || StringHelpers.IsNonEmpty(calendar.TitleRightArrowHoverImageUrl)
                || StringHelpers.IsNonEmpty(WebControlAdapter.GetTemplateText(calendar.TitleTemplate, null)) || StringHelpers.IsNonEmpty(WebControlAdapter.GetTemplateText(calendar.FooterTemplate, null))
                || this.HasWeekNumbers() || this.CalendarControl.MultiSelectModifier != VELTELIX.Web.ModifierKeys.Shift
                || this.scrollCallback != null
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// On the first call, creates the scroll ActionCallback, adds it as a child of the host
        /// with caching off, and attaches OnScrollCallback. It then returns the callback's
        /// ClientID. Later calls return the id of that same callback.
        /// </summary>
        public string GetCssClass()
        {
            if (this.scrollCallback == null)
            {
                ActionCallback callback = new ActionCallback();
                this.HostControl.Controls.Add(callback);
                callback.EnableCache = false;
                callback.Execute += new CallbackEventHandler(this.OnScrollCallback);
                this.scrollCallback = callback;
            }
            return this.scrollCallback.ClientID;
        }
        /// <summary>
        /// The callback parameter is parsed with Calendar.StringToDate and becomes the new
        /// VisibleDate.
        /// </summary>
        private void OnScrollCallback(object sender, VELTELIX.Web.CallbackEventArgs e)
        {
            DateTime visibleDate = VELTELIX.Web.Calendar.StringToDate(e.Parameter);
            this.CalendarControl.VisibleDate = visibleDate;
            // Storing the writer switches RenderCalendar into callback mode for every later call
            // on this renderer.
            this.callbackWriter = e.Writer;
            IPostBackEventHandler postBackHandler = this.CalendarControl;
            postBackHandler.RaisePostBackEvent("scroll");
            // The reply data has four fields joined by '|': the disabled dates text, "1" or "0"
            // for DisableWeekendDays, and the minimum and maximum valid dates written by
            // DateToString.
            e.Data = string.Format("{0}|{1}|{2}|{3}", this.CalendarControl.DisabledDates.ToString(), this.CalendarControl.DisableWeekendDays ? "1" : "0", VELTELIX.Web.Calendar.DateToString(this.CalendarControl.MinValidDate), VELTELIX.Web.Calendar.DateToString(this.CalendarControl.MaxValidDate));
        }
        /// <summary>
        /// Renders the day rows of one month into its own string buffer, entirely within the
        /// constructor. MonthHtml returns that text, and MonthStart returns the first of the month.
        /// The grid always has six rows of seven days.
        /// </summary>
        private class MonthBuilder
        {
            private System.DateTime monthStart;
            private bool hasWeekSelector;
            private System.Text.StringBuilder builder;
            private System.IO.StringWriter stringWriter;
            private System.Web.UI.HtmlTextWriter writer;
            private VELTELIX.Web.Calendar calendar;
            private CalendarRenderer renderer;
            private ICallbackHandler callbackHandler;
            private VELTELIX.Web.DateCollection selectedDates;
            private VELTELIX.Web.DateCollection disabledDates;
            private System.DateTime minValidDate;
            private System.DateTime maxValidDate;
            private bool otherMonthDayVisible;
            private int dayCellHeight;
            private bool fullRender;
            private VELTELIX.Web.CalendarWeekNumberBase weekNumberBase;
            /// <summary>
            /// These flags describe the day being rendered. RenderDay overwrites them for each cell
            /// and passes them to Notify.
            /// </summary>
            private bool isOtherMonth;
            private bool isOutOfRange;
            private bool isWeekend;
            private bool isListedDisabled;
            private bool isDisabled;
            private bool isSelected;
            private bool isToday;
            /// <summary>
            /// dayOffset counts days from the 1st, where 0 is the 1st. It starts at zero or below,
            /// so the first cell falls on FirstDayOfWeek.
            /// </summary>
            public MonthBuilder(System.DateTime monthStart, int firstDayOfWeek, string weekSelectorHtml, CalendarRenderer renderer, VELTELIX.Web.Calendar calendar, VELTELIX.Web.CalendarWeekNumberBase weekNumberBase, bool fullRender)
            {
                this.monthStart = monthStart;
                // An empty weekSelectorHtml, which GetWeekSelectorHtml returns when the selector
                // is hidden, means no selector column.
                this.hasWeekSelector = weekSelectorHtml != string.Empty;
                this.weekNumberBase = weekNumberBase;
                int startDayOfWeek = (int)CalendarRenderer.GetDayOfWeek(monthStart);
                this.renderer = renderer;
                this.calendar = calendar;
                this.selectedDates = calendar.SelectedDates;
                this.disabledDates = calendar.DisabledDates;
                this.minValidDate = calendar.MinValidDate;
                this.maxValidDate = calendar.MaxValidDate;
                this.otherMonthDayVisible = calendar.OtherMonthDayVisible;
                this.dayCellHeight = calendar.DayCellHeight;
                this.callbackHandler = calendar;
                this.fullRender = fullRender;
                this.builder = new StringBuilder();
                this.stringWriter = new System.IO.StringWriter(this.builder);
                this.writer = new HtmlTextWriter(this.stringWriter);
                // Example: a month starting on Friday (5) with Sunday (0) first gives -5, so the
                // first row starts on the Sunday five days earlier. A month starting on Sunday (0)
                // with Monday (1) first gives -(7+0-1) = -6. When the month begins on the first
                // weekday the offset stays 0, and no previous-month days are shown.
                int dayOffset = 0;
                if (firstDayOfWeek <= startDayOfWeek)
                {
                    dayOffset -= startDayOfWeek - firstDayOfWeek;
                }
                else
                {
                    dayOffset -= 7 + startDayOfWeek - firstDayOfWeek;
                }
                int daysInMonth = System.DateTime.DaysInMonth(monthStart.Year, monthStart.Month);
                // Six rows always cover 42 cells, so trailing rows may lie entirely in the next
                // month.
                for (int row = 0; row < 6; row++)
                {
                    this.writer.Write("<tr>");
                    // When week numbers are on and the whole row lies after the month (the offset
                    // at the row start is at least daysInMonth) while other-month days are hidden,
                    // the number cell is left blank. Otherwise the number is taken from the row's
                    // first cell. The cell uses WeekSelectorStyle when that style is not empty and
                    // DayStyle otherwise, and gets a pixel width only when DayCellWidth is
                    // positive.
                    if (this.weekNumberBase != VELTELIX.Web.CalendarWeekNumberBase.Disabled)
                    {
                        if (dayOffset >= daysInMonth && !(this.calendar.OtherMonthDayVisible))
                        {
                            this.writer.Write("<td></td>");
                        }
                        else
                        {
                            this.writer.Write("<td align=\"center\" ");
                            if (this.calendar.WeekSelectorStyle.IsEmpty)
                            {
                                WebControlAdapter.WriteStyle(this.writer, this.calendar.DayStyle);
                            }
                            else
                            {
                                WebControlAdapter.WriteStyle(this.writer, this.calendar.WeekSelectorStyle);
                            }
                            int cellWidth = this.calendar.DayCellWidth;
                            if (cellWidth > 0)
                            {
                                this.writer.Write(" width=\"{0}px\" ", cellWidth);
                            }
                            this.writer.Write(">{0}</td>", this.GetWeekNumber(monthStart, dayOffset));
                        }
                    }
                    else
                    {
                        // Without week numbers, the shared week-selector cell is written, or a
                        // blank cell for a row past the month's end when other-month days are
                        // hidden.
                        if (this.hasWeekSelector)
                        {
                            if (dayOffset >= daysInMonth && !(this.otherMonthDayVisible))
                            {
                                this.writer.Write("<td></td>");
                            }
                            else
                            {
                                this.writer.Write(weekSelectorHtml);
                            }
                        }
                    }
                    // Each row renders seven days and advances dayOffset, which therefore
                    // continues across rows into the next month.
                    for (int day = 0; day < 7; day++)
                    {
                        this.RenderDay(monthStart, dayOffset, daysInMonth);
                        dayOffset++;
                    }
                    this.writer.Write("</tr>");
                }
            }
            /// <summary>
            /// Moves start back to the first weekday on or before it, then counts 7-day steps while
            /// start is not after date, so a date in the first aligned week gives 1. Example: start
            /// 1 January 2024 (Monday) with Sunday first becomes 31 December 2023. A date of 1
            /// January then gives 1, and 7 January gives 2.
            /// </summary>
            private int GetWeekNumber(System.DateTime date, System.DateTime start)
            {
                int weeks = 0;
                int startDayOfWeek = (int)CalendarRenderer.GetDayOfWeek(start);
                int firstDayOfWeek = (int)this.calendar.FirstDayOfWeek;
                if (firstDayOfWeek <= startDayOfWeek)
                {
                    start = start.AddDays(firstDayOfWeek - startDayOfWeek);
                }
                else
                {
                    start = start.AddDays(firstDayOfWeek - startDayOfWeek - 7);
                }
                while (start <= date)
                {
                    start = start.AddDays(7);
                    weeks++;
                }
                return weeks;
            }
            /// <summary>
            /// Uses the date of the row's first cell. A Year base counts from 1 January of the
            /// month's year. Any other enabled base counts from the 1st of the month, which gives 1
            /// to 6.
            /// </summary>
            private int GetWeekNumber(System.DateTime monthStart, int dayOffset)
            {
                System.DateTime date = monthStart.AddDays(dayOffset);
                System.DateTime start = monthStart;
                if (this.calendar.WeekNumberBase == VELTELIX.Web.CalendarWeekNumberBase.Year)
                {
                    start = new System.DateTime(start.Year, 1, 1);
                }
                return this.GetWeekNumber(date, start);
            }
            /// <summary>
            /// Writes one day cell: a td with an optional fixed height, holding a div with the
            /// chosen style and the day's content.
            /// </summary>
            private void RenderDay(System.DateTime monthStart, int dayOffset, int daysInMonth)
            {
                System.DateTime date = monthStart;
                // AddDays throws when the result falls outside the DateTime range. In that case
                // the cell shows no number and counts as out of range.
                try
                {
                    date = monthStart.AddDays(dayOffset);
                    this.isOtherMonth = dayOffset < 0 || !(dayOffset < daysInMonth);
                    this.isOutOfRange = (date < this.minValidDate) || date > this.maxValidDate;
                    this.isWeekend = CalendarRenderer.IsWeekend(date);
                    this.isListedDisabled = this.disabledDates.Contains(date);
                    this.isToday = date == System.DateTime.Today;
                    this.isSelected = false;
                    this.isDisabled = false;
                }
                catch
                {
                    date = System.DateTime.MinValue;
                    this.isOutOfRange = true;
                }
                VELTELIX.Web.ElementStyle dayStyle = null;
                VELTELIX.Web.ElementStyle[] candidateStyles = null;
                // A day is disabled when it is listed in DisabledDates, lies outside MinValidDate
                // to MaxValidDate, belongs to another month, or is a weekend day while
                // DisableWeekendDays is set. Hidden other-month days get DateTime.MinValue and are
                // rendered as &nbsp;.
                if (this.isListedDisabled || this.isOutOfRange || this.isOtherMonth || (this.isWeekend && this.calendar.DisableWeekendDays))
                {
                    this.isDisabled = true;
                    if (this.isOtherMonth)
                    {
                        if (!this.otherMonthDayVisible)
                        {
                            date = System.DateTime.MinValue;
                        }
                    }
                    // Candidate styles are listed from most to least specific, and only in a
                    // partial render. A full render leaves candidateStyles null, and the cell's
                    // div gets no style.
                    if (!(this.fullRender))
                    {
                        if (this.isOutOfRange)
                        {
                            candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.OutOfRangeDayStyle, this.calendar.DisabledDayStyle, this.calendar.DayStyle};
                        }
                        else
                        {
                            if (this.isWeekend)
                            {
                                if (this.isOtherMonth)
                                {
                                    candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.OtherMonthDayStyle, this.calendar.WeekendDayStyle, this.calendar.DisabledDayStyle, this.calendar.DayStyle};
                                }
                                else
                                {
                                    candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.WeekendDayStyle, this.calendar.DisabledDayStyle, this.calendar.DayStyle};
                                }
                            }
                            else
                            {
                                if (this.isOtherMonth)
                                {
                                    candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.OtherMonthDayStyle, this.calendar.DisabledDayStyle, this.calendar.DayStyle};
                                }
                                else
                                {
                                    candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.DisabledDayStyle, this.calendar.DayStyle};
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Only enabled days are checked against SelectedDates, so a disabled day is
                    // never reported as selected.
                    this.isSelected = this.selectedDates.Contains(date);
                    if (!(this.fullRender))
                    {
                        if (this.isSelected && !this.isOtherMonth)
                        {
                            candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.SelectedDayStyle, this.calendar.DayStyle};
                        }
                        else
                        {
                            if (this.isWeekend)
                            {
                                candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.WeekendDayStyle, this.calendar.DayStyle};
                            }
                            else
                            {
                                candidateStyles = new VELTELIX.Web.ElementStyle[]{this.calendar.DayStyle};
                            }
                        }
                    }
                }
                // Takes the first candidate that is not IsEmpty, or failing that the first with
                // non-empty CssText. Example: an enabled Saturday with an empty WeekendDayStyle
                // and a set DayStyle uses DayStyle. The result may stay null.
                if (!(this.fullRender))
                {
                    for (int index = 0; index < candidateStyles.Length; index++)
                    {
                        if (!(candidateStyles[index].IsEmpty))
                        {
                            dayStyle = candidateStyles[index];
                            break;
                        }
                    }
                    if (dayStyle == null)
                    {
                        for (int index = 0; index < candidateStyles.Length; index++)
                        {
                            if (StringHelpers.IsNonEmpty(candidateStyles[index].CssText))
                            {
                                dayStyle = candidateStyles[index];
                                break;
                            }
                        }
                    }
                    // Today within the month being rendered is merged with TodayStyle through
                    // StyleHelpers.MergeElementStyles.
                    if (this.isToday)
                    {
                        if (!this.isOtherMonth)
                        {
                            dayStyle = StyleHelpers.MergeElementStyles(this.calendar.TodayStyle, dayStyle);
                        }
                    }
                }
                this.writer.Write("<td align=\"center\" valign=\"top\"");
                // int.MinValue marks DayCellHeight as unset, so the cell then gets no height
                // style.
                if (this.dayCellHeight != int.MinValue)
                {
                    this.writer.Write(string.Format(" style=\"height:{0}px\"", this.dayCellHeight));
                }
                this.writer.Write("><div ");
                if (dayStyle != null)
                {
                    WebControlAdapter.WriteStyle(this.writer, dayStyle, true, "eo_fullheight");
                }
                this.writer.Write(">");
                // Notify is first given the cell writer, the date and every flag. When it returns
                // false, the plain day number is written instead.
                if (date != System.DateTime.MinValue)
                {
                    string dayText = date.Day.ToString();
                    if (!this.callbackHandler.Notify(this.writer, date, this.isWeekend, this.isToday, this.isSelected, this.isDisabled, this.isOtherMonth, this.isOutOfRange, dayText))
                    {
                        writer.Write(dayText);
                    }
                }
                else
                {
                    this.writer.Write("&nbsp;");
                }
                this.writer.Write("</div></td>");
            }
            /// <summary>
            /// Flushes both writers before reading the builder, so the complete month text is
            /// returned.
            /// </summary>
            public string MonthHtml
            {
                get
                {
                    this.writer.Flush();
                    this.stringWriter.Flush();
                    return this.builder.ToString();
                }
            }
            public System.DateTime MonthStart
            {
                get
                {
                    return this.monthStart;
                }
            }
        }
    }
}
