/*
 * Renders a progress bar and carries its channel for progress updates from the server to the
 * browser. ProgressBarAdapter writes the bar: optional side images, an indicator div whose width
 * is the percentage, and two overlaid percentage tables. When the control is available it also
 * writes a hidden iframe whose URL is served by ProgressTaskHandler. That handler writes the
 * frame's opening markup, pulls a task id from the request path and passes it to the callback
 * stored by StartTimer, then closes and ends the response. The scripts from WriteProgress and
 * WriteContent pass the_form, which only the handler's header defines, so the header must be
 * written first.
 */
namespace App.Internal {
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Web;
    using System.Web.UI;
    using VELTELIX.Web;

    /// <summary>
    ///   Serves the hidden frame through which a progress task reports.
    /// </summary>
    internal class ProgressTaskHandler : CachedResource {
        /// <summary>
        /// This is the name the handler is registered under. The iframe URL built in _AddIn uses
        /// the same literal, so the two must stay equal.
        /// </summary>
        private const string HandlerName = "pbtask";

        public ProgressTaskHandler() :
            base(HandlerName) {
            // Registration happens in the constructor, so building an instance is what puts the
            // handler in place. EnsureTaskHandler creates the single instance this adapter uses.
            VirtualUrlRegistry.RegisterHandler(this);
            VirtualUrlRegistry.GetUrl(HandlerName, string.Empty,
                                      "519FD9F3-C6D7-48e3-BA83-F53A15A3CD20");
        }

        public override bool IsEnabled() {
            return false;
        }

        /// <summary>
        /// Clears any buffered output and writes the opening html and body. It then writes a form
        /// whose id the script line uses to bind the_form. The flush delivers that variable before
        /// any progress script arrives. Body and html are left open for the script blocks that
        /// follow, and WriteFooter closes them.
        /// </summary>
        public static void WriteHeader(HttpResponse response) {
            response.Clear();
            response.ContentType = "text/html";
            response.Write("<html>\r\n");
            response.Write("<body>\r\n");
            response.Write("<form id=\"frm\">\r\n");
            response.Write("<input type=\"hidden\" value=\"dummy\" />\r\n");
            response.Write("</form>\r\n");
            response.Write("<script type=\"text/javascript\">var the_form=document.getElementById(\"frm\");</script>\r\n");
            response.Flush();
        }

        public static void WriteFooter(HttpResponse response) {
            response.Write("</body>\r\n");
            response.Write("</html>");
            response.Flush();
            // In classic ASP.NET, HttpResponse.End stops the request by aborting the current
            // thread, so code after a WriteFooter call does not run.
            response.End();
        }

        /// <summary>
        /// A frame request writes the header first, then runs the task's callback, then writes the
        /// footer, all on one response.
        /// </summary>
        protected override void WriteContent(StyleRequest request, HttpResponse response, object state) {
            WriteHeader(response);
            // The id is whatever follows "taskId" plus one separator character, so a path ending
            // in "taskId=42" yields "42". A match at index 0 is not taken, and with no match the
            // callback is skipped.
            int _pos = request.HandlerPath.IndexOf("taskId");
            if (_pos > 0) {
                string _taskId = request.HandlerPath.Substring(_pos + 7);
                // The callback runs synchronously on this request's thread while the frame's
                // response is still open, before the footer ends it.
                ProgressBarAdapter.InvokeCallback(_taskId);
            }
            WriteFooter(response);
        }
    }

    /// <summary>
    ///   Renders the ProgressBar control.
    /// </summary>
    internal class ProgressBarAdapter : WebControlAdapter, IPollingRenderer, IStyledRenderer {
        /// <summary>
        /// The field is static, so one callback is shared by every bar and every request, and each
        /// StartTimer call replaces it.
        /// </summary>
        private static TimerCallback s_callback;
        private static ProgressTaskHandler s_taskHandler;

        /// <summary>Registers the "pbtask" handler (the task frame's URL) on first use.</summary>
        private static void EnsureTaskHandler() {
            // Locking on the handler type means concurrent first renders create the handler only
            // once.
            lock (typeof(ProgressTaskHandler)) {
                if (s_taskHandler == null)
                    s_taskHandler = new ProgressTaskHandler();
            }
        }

        private VELTELIX.Web.ProgressBar BarControl {
            get { return (VELTELIX.Web.ProgressBar)HostControl; }
        }

        protected override void ConfigureScripts() {
            base.ConfigureScripts();

            // Scripts and the CSS file are set up in every case except one: the control is
            // attached to the designer's property filter host and the active render host has no
            // output.
            if (!DesignerServices.PropertyFilterHost.IsAttached(HostControl) ||
                DesignerServices.ActiveRenderHost.Output != null) {
                RenderCssFile(BarControl, false);
                AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
                AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
                AddScriptFeature("5ED82841-4703-47FC-8FE7-03A321780CDA");
            }
        }

        /// <summary>
        ///   Return only the control's inner content.
        /// </summary>
        public string GetTagName8() {
            // Produces the bar's markup as a string in non-client mode. Image URLs pass through
            // GetClientScript, the positioning div gets no id, and no client script is appended.
            // IPanelControl.Clear runs before rendering.
            System.Text.StringBuilder _sb = new System.Text.StringBuilder();
            using (System.IO.StringWriter _sw = new System.IO.StringWriter(_sb))
            using (HtmlTextWriter _writer = new HtmlTextWriter(_sw)) {
                ((IPanelControl)HostControl).Clear();
                _AddIn(_writer, false);
                _writer.Flush();
                _sw.Flush();
            }
            string _result = _sb.ToString();
            return _result;
        }

        /// <summary>
        ///   Render the control.
        /// </summary>
        public void Render(HtmlTextWriter output) {
            // Client mode keeps the raw image URLs and gives the indicator's positioning div an
            // id. The client script follows the markup.
            _AddIn(output, true);

            string _strAttrs = GetScriptBuffer();
            ClientScripts.RenderControl(this, true, true,
                                        output, null, null,
                                        "ProgressBar", _strAttrs);
        }

        /// <summary>
        ///   Add inner content of control.
        /// </summary>
        private void _AddIn(HtmlTextWriter output, bool isClientMode) {
            output.Write(GetId());

            RenderOptional(output, true);
            // the bar's own element is a table: its content goes into a cell (a browser moves what stands straight in a table out of it)
            output.Write("<tr><td>");
            string _clientId = HostControl.ClientID;

            string _bgImage = BarControl.BackgroundImage;
            string _leftImage = BarControl.BackgroundImageLeft;
            string _rightImage = BarControl.BackgroundImageRight;
            string _indImage = BarControl.IndicatorImage;

            // Outside client mode, each image URL is first passed through GetClientScript.
            if (!isClientMode) {
                _bgImage = GetClientScript(_bgImage);
                _leftImage = GetClientScript(_leftImage);
                _rightImage = GetClientScript(_rightImage);
                _indImage = GetClientScript(_indImage);
            }
            // The background image becomes a style fragment: "bg.png" gives
            // background-image:url('bg.png');background-repeat:repeat-x;. It is HTML-encoded
            // because it sits inside a style attribute, and it is written only in the side-image
            // branch below.
            if (StringHelpers.IsNonEmpty(_bgImage)) {
                _bgImage = string.Format("background-image:url('{0}');background-repeat:repeat-x;",
                                         HttpUtility.HtmlEncode(_bgImage));
            }

            //
            // render the outer table
            if (StringHelpers.IsNonEmpty(_leftImage) ||
                StringHelpers.IsNonEmpty(_rightImage)) {
                // Side images need a three-cell table holding the left image, a stretching middle
                // cell and the right image. The background tiles behind all three.
                output.Write("<table id=\"{0}_table\" style=\"{1}font-size:1px;\" ",
                             _clientId, _bgImage);
                output.Write(" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr>");

                // left side image
                if (StringHelpers.IsNonEmpty(_leftImage)) {
                    output.Write(string.Format("<td valign=\"top\"><img alt=\"\" src=\"{0}\" /></td>", _leftImage));
                }

                // background table
                output.Write(string.Format("<td width=\"100%\" height=\"100%\" valign=\"top\" style=\"position:relative;\">", _clientId));
                // The middle cell is position:relative, so the absolutely placed indicator inside
                // it is sized against this cell.
                _AddInMain(output, _indImage, isClientMode);
                output.Write("</td>");

                // right side image
                if (StringHelpers.IsNonEmpty(_rightImage)) {
                    output.Write(string.Format("<td valign=\"top\"><img alt=\"\" src=\"{0}\" /></td>", _rightImage));
                }
                output.Write("</tr></table>");
            }
            else {
                // Without side images, a relative div holds the indicator instead, and no
                // background image style is written.
                output.Write("<div style=\"width:auto;height:100%;position:relative;\">");
                _AddInMain(output, _indImage, isClientMode);
                output.Write("</div>");
            }
            // Closes the cell and row opened before the content, then writes the control's
            // attributes and CSS text.
            output.Write("</td></tr>");
            RenderAttributes(output);
            output.Write(GetCssText());

            //
            // render the iframe object for cross-domain callback
            if (((IAvailable)HostControl).IsAvailable()) {
                // The handler must be registered before the iframe requests its URL. The frame,
                // with id and name {clientId}_frame, is 1 by 1 pixel and placed at -3000px, out of
                // view.
                EnsureTaskHandler();
                string _srcAttr = string.Format(
                    " src=\"{0}\"",
                    VirtualUrlRegistry.GetUrl("pbtask", "519FD9F3-C6D7-48e3-BA83-F53A15A3CD20")
                    );

                output.Write(
                    "<iframe id=\"{0}_frame\" name=\"{0}_frame\" " +
                    "{1} style=\"position:absolute;left:-3000px;top:-3000px;width:1px;height:1px;\"></iframe>",
                    HostControl.ClientID, _srcAttr);
            }
        }

        /// <summary>
        ///   Render the indicator.
        /// </summary>
        private void _AddInMain(HtmlTextWriter output, string indImage, bool isClientMode) {
            VELTELIX.Web.ProgressBar _pb = BarControl;

            string _isrHtmlId = _pb.ClientID;

            string _colorStyle = string.Empty;
            string _imageStyle = string.Empty;

            // indicator style
            if (_pb.IndicatorColor != Color.Empty) {
                // IndicatorColor becomes a background-color fragment only when it is set.
                _colorStyle = string.Format("background-color:{0};",
                                            VELTELIX.Web.InlineStyle.ColorToString(_pb.IndicatorColor));
            }
            if (StringHelpers.IsNonEmpty(indImage)) {
                // With RepeatIndicatorImage False, the image is drawn once at the top right of the
                // indicator, so it stays at the growing edge. True or unset tiles it across.
                if (_pb.RepeatIndicatorImage == VELTELIX.Web.NullableBool.False) {
                    _imageStyle = string.Format(
                        "background-image:url('{0}');background-position:top right;background-repeat:no-repeat;",
                        HttpUtility.HtmlEncode(indImage));
                }
                else {
                    _imageStyle = string.Format(
                        "background-image:url('{0}');background-repeat:repeat-x;",
                        HttpUtility.HtmlEncode(indImage));
                }
            }
            // The value is a truncated percentage of the range: Minimum 0, Maximum 200 and Value
            // 50 give 25, and Value 1 of 3 gives 33. Values outside Minimum..Maximum give ratios
            // outside 0..100.
            int _onRatio = (int) ((_pb.Value - _pb.Minimum)*100d/(_pb.Maximum - _pb.Minimum));

            Color _foreColor = _pb.ForeColor;
            // An unset ForeColor falls back to black, which matters because the left percentage
            // table inverts it.
            if (_foreColor == Color.Empty) {
                _foreColor = Color.Black;
            }

            // begin
            if (isClientMode) {
                // In client mode the positioning div is anchored on all four sides and carries the
                // {id}_pos id. Otherwise it fills its parent at 100% with no id.
                output.Write(string.Format(
                                 "<div id=\"{0}_pos\" style=\"position:absolute;left:0px;top:0px;right:0px;bottom:0px;\"",
                                 _isrHtmlId));
            }
            else {
                output.Write("<div style=\"position:absolute;width:100%;height:100%\" ");
            }
            output.Write(">");

            // indicator image
            if (_pb.ShowPercentage) {
                // The percentage text's style starts from the panel's content string, and 9px is
                // added when no font size is set. The text tables are written after the indicator
                // so they layer over it.
                string _textStyle = ((IPanelControl) _pb).GetContent();
                if (_pb.Font.Size == System.Web.UI.WebControls.FontUnit.Empty) {
                    _textStyle += "font-size:9px;";
                }
                _AddInner1(output, _isrHtmlId, _onRatio, _imageStyle, indImage, _colorStyle,
                                 isClientMode);
                _AddInner2(output, _textStyle, _foreColor, _onRatio, isClientMode);
            }
            else {
                _AddInner1(output, _isrHtmlId, _onRatio, _imageStyle, indImage, _colorStyle,
                                 isClientMode);
            }

            output.Write("</div>");
        }

        private void _AddInner1(HtmlTextWriter output, string clsid, int curRatio,
                                    string indStyle, string indImage, string indcolor, bool isClientMode) {
            string _preload = string.Empty;

            // when image is empty, no need to use the load-saver trick
            if (StringHelpers.IsNonEmpty(indImage)) {
                // With an indicator image, client mode writes a hidden, empty placeholder div with
                // id {id}_firstImage0. Server mode instead writes an img clipped to one pixel, so
                // the image is requested.
                if (isClientMode) {
                    // support the load saver for first image
                    string _placeholderId = clsid + "_firstImage0";
                    _preload = string.Format("<div style=\"display:none\" id=\"{0}\"></div>",
                                             _placeholderId);
                }
                else {
                    _preload = string.Format("<img alt=\"\" style=\"clip:rect(0px 1px 1px 0px);\" src=\"{0}\" />",
                                             indImage);
                }
            }
            // The indicator div {id}_ind sits at z-index 2 and its width is the percentage, e.g.
            // 25%. Overflow is hidden, so only that share of the image and color shows.
            output.Write("<div id=\"{0}_ind\" " +
                         "style=\"position:absolute;z-index:2;height:100%;width:{1}%;overflow:hidden;{2}{3}\">{4}</div>",
                         clsid, curRatio, indStyle, indcolor, _preload);
        }

        private void _AddInner2(HtmlTextWriter output, string strAttrs, Color foreColor,
                                   int curRatio, bool isClientMode) {
            // The left copy, at z-index 3 above the indicator, shows only the filled part, in the
            // inverted color. The right copy, at z-index 1 under the indicator, shows the original
            // color, so the text stays readable on both sides of the fill edge.
            _AddRectTable(output, strAttrs, foreColor, curRatio, true, isClientMode);
            _AddRectTable(output, strAttrs, foreColor, curRatio, false, isClientMode);
        }

        private void _AddRectTable(HtmlTextWriter output,
                                       string strAttrs, Color foreColor, int curRatio,
                                       bool isLeft, bool isClientMode) {
            string htmlId = BarControl.ClientID;

            string _style = string.Format(
                "position:absolute;left:0px;top:0px;z-index:{0};",
                isLeft ? 3 : 1);
            if (isLeft) {
                // The clip keeps only the first curRatio percent of the left table's width, which
                // matches the indicator's width.
                _style += string.Format("clip:rect(0px {0}% 100% 0px);", curRatio);

                // Each channel is bitwise inverted: black (0,0,0) becomes white (255,255,255), and
                // (200,100,0) becomes (55,155,255). Color.FromArgb with three values makes the
                // result opaque.
                byte _r = (byte) ~foreColor.R;
                byte _g = (byte) ~foreColor.G;
                byte _b = (byte) ~foreColor.B;
                foreColor = Color.FromArgb(_r, _g, _b);
            }

            // The table id is {id}_perl or {id}_perr, and the span holding the text is {id}_pertl
            // or {id}_pertr.
            output.Write("<table id=\"{0}_per{1}\" style=\"width:100%;height:100%;{2};\"",
                         htmlId, isLeft ? "l" : "r", _style);
            output.Write(
                " border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td height=\"100%\" valign=\"middle\" align=\"center\" style=\"{0};color:{1}\"><span id=\"{2}_pert{3}\">",
                strAttrs, VELTELIX.Web.InlineStyle.ColorToString(foreColor), htmlId, isLeft ? "l" : "r");
            // The text is the truncated ratio, e.g. "25%".
            output.Write("{0}%", curRatio);
            output.Write("</span></td></tr></table>");
        }

        ///<summary>
        ///  Writes the start of the progress response.
        ///</summary>
        public void WriteHeaders(HttpResponse response) {
            ProgressTaskHandler.WriteHeader(response);
        }

        /// <summary>
        /// Each call writes one script block that calls the parent page's update function with
        /// the_form, the bar's client id, the status, the value and the escaped data. Flushing lets
        /// the browser run each block as the task goes on. WriteHeaders must already have opened
        /// the frame page.
        /// </summary>
        public void WriteProgress(HttpResponse response, string status, int value, string data) {
            string _script = string.Format(
                "<script type=\"text/javascript\">parent." +
                "{0}(the_form, \"{1}\", \"{2}\", {3}, {4});</script>\r\n", ScriptLibrary.GetFunctionSymbol("_fx_eo_ProgressBar_Update"), HostControl.ClientID, status, value,
                ScriptEscaper.EscapeString(data, true));
            response.Write(_script);
            response.Flush();
        }

        /// <summary>
        /// Sends a last update with null value and data, then the footer closes the page and ends
        /// the response.
        /// </summary>
        public void WriteContent(HttpResponse response, string status) {
            string _script = string.Format(
                "<script type=\"text/javascript\">parent." +
                "{0}(the_form, \"{1}\", \"{2}\", null, null);</script>\r\n", ScriptLibrary.GetFunctionSymbol("_fx_eo_ProgressBar_Update"), HostControl.ClientID, status);
            response.Write(_script);
            ProgressTaskHandler.WriteFooter(response);
        }

        ///<summary>
        ///  Set the callback before running callback threads.
        ///</summary>
        public void StartTimer(TimerCallback callback) {
            // Only stores the callback in the shared static field. No timer is started here, and
            // InvokeCallback is what calls the callback.
            s_callback = callback;
        }

        ///<summary>
        ///  Called when a new task request arrives.
        ///</summary>
        public static void InvokeCallback(string taskId) {
            // Without a stored callback, a task request produces only the frame markup.
            if (s_callback != null) {
                s_callback(taskId);
            }
        }
    }
}
