/*
 * Renders an editor control as HTML in one of two modes and moves its HTML content to and from the
 * client. ConfigureScripts registers the CSS, the script features and the emoticon set key, and
 * creates the one shared EmoticonRegistry that serves emoticon images. With runtime false,
 * RenderEditor writes a static table that shows header, placeholder content and footer. With
 * runtime true, it writes hidden containers, an iframe-based edit area and the client start-up
 * script. Open fills and wires the toolbar drop-downs. GetDisplayText and ApplyPostback escape and
 * unescape '<' and '>' so the HTML survives the hidden field, and GetTemplateText sets up a
 * callback that OnFormatCallback answers with a script.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Web.UI.WebControls;
using System.Drawing;
using VELTELIX.Web;
using Control = System.Web.UI.Control;

namespace App.Internal{
    internal class EditorAdapter : WebControlAdapter , IMenuRenderer , IStyledRenderer{
        /// <summary>
        /// Stays null until GetTemplateText first runs. After that, the runtime branch of
        /// RenderEditor renders it, so GetTemplateText has to be called before rendering for the
        /// callback to reach the page.
        /// </summary>
        private Callback formatCallback;
        /// <summary>
        /// Casts HostControl on every read, so an adapter attached to any other control type fails
        /// here with an InvalidCastException.
        /// </summary>
        private VELTELIX.Web.Editor EditorControl{
            get{return (VELTELIX.Web.Editor)HostControl;}
        }
        protected override void ConfigureScripts(){
            base.ConfigureScripts();

            // Skips the CSS and all script registration when the designer filter is attached and
            // there is no render output. The emoticon handler is then not created either.
            if(DesignerServices.PropertyFilterHost.IsAttached(HostControl) && DesignerServices.ActiveRenderHost.Output == null)return;
        
            RenderCssFile(EditorControl , false);
            // The feature keys are opaque identifiers and are registered in this order.
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("BE4FC493-3396-4151-BB41-B6BB20E37BCF");
            AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
            AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
            AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
            AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
            AddScriptFeature("EEDAF886-DA85-4135-9A5F-A76A3C02E6EA");  
            AddScriptFeature("2F3A4F4D-8C6F-4FB3-8162-48CF202E59D1");

            AddScriptFeature("47519DC0-86F0-4328-ACCB-CFF0498A08D1");
            AddScriptFeature("1DA87E1E-F3F2-4AB2-B1DB-25FD3A8B2CA5");
            AddScriptFeature("8D3179D3-ED55-4CC2-A25B-152E0059BE6E");

            ClientScripts.EnsureEmitter(); // a page without a ScriptManager has none yet
            // Registers the editor's emoticon set name as a script key. RenderEmoticons later
            // emits the list under that same name.
            ClientScripts.RegisterScriptKey(EditorControl.EmoticonSet);
            // The lock on the type makes concurrent first requests create only one registry. Each
            // construction calls VirtualUrlRegistry.RegisterHandler, so a second instance would
            // register a second handler.
            lock(typeof(EmoticonRegistry)){
                if(emoticonImages == null)
                    emoticonImages = new EmoticonRegistry(); // the "emoticon" image handler the emoticon drop-down shows
            }
        }

        /// <summary>
        /// Static and shared by every editor adapter. It is null until some adapter's
        /// ConfigureScripts gets past the early return.
        /// </summary>
        private static EmoticonRegistry emoticonImages;

        /// <summary>
        /// Returns the static (runtime false) markup as a string instead of writing it to the
        /// response. It first empties the editor's child controls and calls Finish so the render
        /// starts from that state.
        /// </summary>
        public string GetTagName6(){
            StringBuilder b  = new StringBuilder();
            StringWriter sw = new StringWriter(b); 
            HtmlTextWriter output= new HtmlTextWriter(sw);
        
            ((IContainerControl)EditorControl).ClearControls();
            ((IControlHost)EditorControl).Finish();

            RenderEditor(output , false);
        
            output.Flush();
            sw.Flush();
        
            string r = b.ToString();

            return r;
        }

        public void Render(HtmlTextWriter  writer){
            RenderEditor(writer , true);
        }

        private void RenderEditor(HtmlTextWriter writer, bool runtime){
            VELTELIX.Web.Editor editor = EditorControl;
            writer.Write(GetId());
        
            // Sets the control's own Height, so an empty height becomes 250px for this render and
            // for every later one.
            if( editor.Height.IsEmpty){
                editor.Height = new Unit("250px");
            }
            // Static layout: a three-row table whose middle row holds fixed placeholder text
            // instead of an editable area.
            if(runtime == false){
                // 输出div控件的布局样式.
                IPanelControl panel;
                panel = editor;
                panel.Render2(writer);
             
                writer.AddAttribute("border" , "0");
                writer.AddAttribute("cellspacing" , "0");
                writer.AddAttribute("cellpadding" , "0");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
        
                // header part.
                writer.Write("<tr><td ");
            
            
                // Inside this branch runtime is false, so the third argument is always true here.
                WebControlAdapter.WriteStyle(writer , editor.HeaderStyle , runtime == false);
                writer.Write(">");
                this.RenderHeaderArea(writer);
                writer.Write("</td></tr>");
             
                // edit part.
                writer.Write("<tr height=\"99%\"><td valign=\"top\"");
                WebControlAdapter.WriteStyle(writer , editor.EditAreaStyle , runtime == false);
                writer.Write("><span style=\"font-size:12px; font-family:tahoma; padding: 5px 5px 5px 5px;\">Editor content area.</span>");
                writer.Write("</td></tr>");

                // the footer.
                if(EditorControl.FooterVisible){
                    writer.Write("<tr><td");
                    WebControlAdapter.WriteStyle(writer , editor.FooterStyle , runtime == false);
                    writer.Write(">");
                
                    this.RenderFooterArea(writer , runtime);
                
                    writer.Write("</td></tr>");
                }

                writer.RenderEndTag();
            }else{
                // Runtime layout: the hidden value field goes first, then the optional format
                // callback, then an off-screen "_p" div placed at top -3000px.
                RenderValueField(writer);
                if(this.formatCallback != null){
                    formatCallback.RenderControl(writer);
                }
                writer.Write(string.Format("<div id=\"{0}_p\" style=\"position:absolute;top:-3000px;width:1px;height:1px;z-index:-3000;overflow:hidden;\"></div>" , editor.ClientID));
            
            
                this.RenderOptional(writer , true);
                IControlHost host;
                host = editor;
                // The body control supplied by the host is rendered before the "_ct" container
                // opens, so it sits outside it.
                Control control = host.GetBody();
        
                control.RenderControl(writer);
                // HtmlTextWriter.Write(format, arg) fills {0} with ClientID, the same as the
                // string.Format calls used elsewhere.
                writer.Write( "<div id=\"{0}_ctref\" style=\"position:absolute;width:1px;height:1px;\"></div>" , editor.ClientID );
                // render the layout infomation.
                writer.Write("<div id=\"{0}_ct\" style=\"width:1px;height:1px;overflow:hidden;\">" , editor.ClientID);
                writer.Write(string.Format("<div id=\"{0}_header\"", editor.ClientID));
                // The extra "eo_align_left" argument is passed only in runtime mode.
                WebControlAdapter.WriteStyle(writer , editor.HeaderStyle , runtime == false , "eo_align_left");
                writer.Write(">");
                this.RenderHeaderArea(writer);
                writer.Write("</div>");
                writer.Write(string.Format("<div id=\"{0}_contentDiv\"" , editor.ClientID));
            
                WebControlAdapter.WriteStyle(writer , editor.EditAreaStyle , runtime == false , "eo_align_left");
            
                writer.Write(">");
                // The content div always gets a hidden textarea and the "_iframe" frame. Both
                // start at 1px and are sized on the client.
                writer.Write(string.Format("<textarea id=\"{0}_textArea\" style=\"position:absolute; width:1px; height:1px; display:none; border: 0 none black;\"></textArea>" , editor.ClientID));
                string src = "";
                writer.Write(string.Format("<iframe id=\"{0}_iframe\" name=\"{0}_iframe\" style=\"position:absolute; width:1px;height:1px;\" frameborder=\"0\" scrolling=\"auto\"{1}></iframe>" , editor.ClientID , src));
                // The "_iframep" preview frame is written only when PreviewTabButtonText is
                // non-empty, and it starts with display:none.
                if(StringHelpers.IsNonEmpty(EditorControl.PreviewTabButtonText)){
                    writer.Write(string.Format("<iframe id=\"{0}_iframep\" name=\"{0}_iframep\" style=\"position:absolute; width:1px;height:1px;display:none;\" frameborder=\"0\" scrolling=\"auto\"{1}></iframe>" , editor.ClientID , src));
                }
                writer.Write("</div>");

                if(EditorControl.FooterVisible){
                    writer.Write(string.Format("<div id=\"{0}_footer\"" , editor.ClientID));
                    WebControlAdapter.WriteStyle(writer , editor.FooterStyle , runtime == false , "eo_align_left");
                
                    writer.Write(">");
                
                    this.RenderFooterArea(writer , runtime);
                
                    writer.Write("</div>");
                }
                writer.Write("</div>");
                this.RenderAttributes(writer);

                // write the final js.
                bool includesRendered =this.RenderScriptIncludes(writer);
                string scriptBuffer = GetScriptBuffer();

                // The emoticon array for the editor's set is written as its own script block only
                // when HasContent returns true.
                if( this.HasContent()){
                    EmoticonRegistry.RenderEmoticons(writer , EditorControl.EmoticonSet , true);
                }

                // "Editor" is the client type name handed to ClientScripts.RenderControl. The
                // explorer adapters pass "Explorer" and "ExplorerHolder".
                ClientScripts.RenderControl(this , includesRendered , true , writer , null , null , "Editor" , scriptBuffer );
            }

            // Runs in both modes, after the table or after the client script.
            writer.Write(this.GetCssText());      
        }

 
 

        /// <summary>
        /// Both layouts use this, and it renders whatever header control the host returns.
        /// </summary>
        private void RenderHeaderArea(HtmlTextWriter writer){	
            IControlHost host;
            host = EditorControl;
            Control control3 = host.GetHeader();
            control3.RenderControl(writer);		
        }


        /// <summary>
        /// Rebuilds the "ViewTabs" and "Breadcrumb" children of the footer as literal controls on
        /// every call, then renders the whole footer. A footer without either child is rendered
        /// unchanged.
        /// </summary>
        private void RenderFooterArea(HtmlTextWriter writer , bool runtime){

            string clientId = EditorControl.ClientID;
            IControlHost ctl = (IControlHost)EditorControl;
            Control control2 = ctl.GetFooter();
            /*
                * Render the Tab headers.
                * */
            Control control3 = control2.FindControl("ViewTabs");
            if(control3 != null){
                // Clearing first keeps repeated renders, such as GetTagName6 followed by Render,
                // from piling up duplicate tab literals.
                control3.Controls.Clear();
            
                // Writes three literals from one buffer: the table start with the design tab, the
                // html tab, and the preview tab with the table end. Together they form one table
                // row. The writer is fetched again after each Reset.
                HtmlBuffer tabBuffer= new HtmlBuffer();
                HtmlTextWriter textwriter2 = tabBuffer.HtmlWriter;
            
                textwriter2.Write("<table class=\"eo_td_no_padding\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
            
                // design tab.
                textwriter2.Write("<td>");
                textwriter2.Write(string.Format("<div id=\"{0}_designTab\"" , clientId));
                // Only the design tab takes selected styles. It uses the first non-empty of
                // design-selected, tab-selected, design-normal and tab-normal, in that order. The
                // other two tabs take only normal styles.
                WebControlAdapter.WriteStyle(textwriter2 , FirstNonEmptyStyle(new ElementStyle[]{EditorControl.DesignTabButtonStyles.SelectedStyle  , EditorControl.TabButtonStyles.SelectedStyle , EditorControl.DesignTabButtonStyles.NormalStyle ,EditorControl.TabButtonStyles.NormalStyle}) , runtime == false);
                textwriter2.Write(string.Format(">{0}</div>" , EditorControl.DesignTabButtonText));
                textwriter2.Write("</td>");	
                control3.Controls.Add(WebControlAdapter.CreateLiteral(tabBuffer.Reset()));
            

                // html tab.
                textwriter2 = tabBuffer.HtmlWriter;
                textwriter2.Write("<td>");
                textwriter2.Write(string.Format("<div id=\"{0}_htmlTab\"" , clientId));
                WebControlAdapter.WriteStyle(textwriter2 , FirstNonEmptyStyle(new ElementStyle[]{EditorControl.HtmlTabButtonStyles.NormalStyle , EditorControl.TabButtonStyles.NormalStyle}) , runtime == false);
                textwriter2.Write(string.Format(">{0}</div>" , EditorControl.HtmlTabButtonText));
                textwriter2.Write("</td>");
                control3.Controls.Add(WebControlAdapter.CreateLiteral(tabBuffer.Reset()));	
            
                // preview tab.
                textwriter2 = tabBuffer.HtmlWriter;
                textwriter2.Write("<td>");
                textwriter2.Write(string.Format("<div id=\"{0}_prevTab\"" , clientId));
            
                WebControlAdapter.WriteStyle(textwriter2 ,  FirstNonEmptyStyle(new ElementStyle[]{EditorControl.PreviewTabButtonStyles.NormalStyle , EditorControl.TabButtonStyles.NormalStyle}) , runtime == false);
            
                textwriter2.Write(string.Format(">{0}</div>" , EditorControl.PreviewTabButtonText));
                textwriter2.Write("</td>");
            
            
                // the end part.
                textwriter2.Write("</tr></table>");
                control3.Controls.Add(WebControlAdapter.CreateLiteral(tabBuffer.Reset()));	
            }

            /*
                * Render the breadcrumb.
                * */
            control3 = control2.FindControl("Breadcrumb");
            if(control3 !=null){
                control3.Controls.Clear();
                HtmlBuffer breadcrumbBuffer = new HtmlBuffer();
                HtmlTextWriter textwriter3 = breadcrumbBuffer.HtmlWriter;
            
                // The "_bc" wrapper is a one-row table with the label in the first cell and the
                // breadcrumb items in the second.
                textwriter3.Write("<div id=\"{0}_bc\">" , clientId);
                textwriter3.Write("<table class=\"eo_td_no_padding\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td>");
        
                textwriter3.Write("<div");
                WebControlAdapter.WriteStyle(textwriter3 ,  EditorControl.BreadcrumbLabelStyle , runtime == false );
                textwriter3.Write(">{0}</div></td><td>" , EditorControl.BreadcrumbLabelText);	
            
                // Runtime only: a hidden "_bcta" table with one separator cell and one item cell
                // showing the encoded "<BODY>".
                if(runtime){
                    textwriter3.Write("<div id=\"{0}_bcta\" style=\"visibility:hidden;\">" , clientId );
                    textwriter3.Write("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
                    textwriter3.Write("<td><div");
                    WebControlAdapter.WriteStyle(textwriter3 ,  EditorControl.BreadcrumbItemSeparatorStyle);
                    textwriter3.Write(">");
                    textwriter3.Write("</div></td>");
            
                    textwriter3.Write("<td><div");
                    WebControlAdapter.WriteStyle(textwriter3 ,  EditorControl.BreadcrumbItemStyle);
                    textwriter3.Write(">");
                    textwriter3.Write(HttpUtility.HtmlEncode("<BODY>"));
                    textwriter3.Write("</div></td></tr></table></div>");
                }


                textwriter3.Write("<div id=\"{0}_bcth\"", clientId );
                // At runtime the "_bcth" holder is absolutely positioned, 1px wide, and clips
                // horizontal overflow.
                if(runtime){
                    textwriter3.Write(" style=\"position:absolute;width:1px;overflow-x:hidden;\"");
                }
                textwriter3.Write(">");
            
                textwriter3.Write(string.Format("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" id=\"{0}_bct\">" , clientId));
            
                textwriter3.Write("<tr>");
                // At runtime the "_bct" row starts with a single empty cell. In static mode it
                // shows a sample path.
                if(runtime){
                    textwriter3.Write("<td></td>");
                }else{
                    string[] g = new string[]{"<BODY>" , "<P>"};
                    for(int i=0;i<g.Length;i++){
                        string s = g[i];
                
                        // A separator cell goes before every item except the first. With the two
                        // sample entries the row reads <BODY>, separator, <P>.
                        if(i>0){
                            textwriter3.Write("<td><div");
                            WebControlAdapter.WriteStyle(textwriter3 ,  EditorControl.BreadcrumbItemSeparatorStyle);
                            textwriter3.Write(">");
                            textwriter3.Write("</div></td>");
                        }    
                
                        textwriter3.Write("<td><div");
                        WebControlAdapter.WriteStyle(textwriter3 ,  EditorControl.BreadcrumbItemStyle);
                        textwriter3.Write(">");
                        // HtmlEncode makes the tag names show as text, for example "&lt;BODY&gt;",
                        // instead of being parsed as markup.
                        textwriter3.Write(HttpUtility.HtmlEncode(s));
                        textwriter3.Write("</div></td>");
                    }
                }
                textwriter3.Write("</tr></table>");

                textwriter3.Write("</div>");			
                textwriter3.Write("</td></tr></table>");
                textwriter3.Write("</div>");

                control3.Controls.Add(WebControlAdapter.CreateLiteral(breadcrumbBuffer.Reset()));	
            }
        
            // Renders the footer control together with the literals just rebuilt.
            control2.RenderControl(writer);
        }
    
        /// <summary>
        /// Wires the toolbars in both the header tree and the footer tree. It has to run before the
        /// drop-downs are rendered for their items and onchange handlers to appear.
        /// </summary>
        public void Open(){
        
            IControlHost host;
            host = (IControlHost)this.HostControl;
            Control control4 = host.GetHeader();
            this.BindToolBars(control4);
            host = (IControlHost)this.HostControl;

            Control control5 = host.GetFooter();
            this.BindToolBars(control5);	
        }
    
   
        /// <summary>
        /// js1 takes two placeholders: {0} becomes the container lookup for this element, and {1}
        /// becomes the selected option's value. For example, "{0}.setFontSize({1});" turns into a
        /// call of setFontSize on that container with the drop-down's selected value.
        /// </summary>
        private void BindDropDown(DropDownList  dd , string js1){
            dd.Attributes["onchange"] = string.Format(js1 , ScriptLibrary.GetFunctionSymbol("_fx_eo_GetContainer") + "(this, 'Editor')" , "document.getElementById('" + dd.ClientID + "').options[this.selectedIndex].value");
        }
    
        /// <summary>
        /// Walks the whole control tree recursively. Each ToolBar found gets the editor's client id
        /// as its owner, and its "Styles", "Fonts" and "FontSizes" items have their drop-downs set
        /// up when they exist.
        /// </summary>
        private void BindToolBars(Control control6)
        {
            if (control6 is ToolBar)
            {
                ToolBar menu= (ToolBar)control6;
                menu.OwnerClientId = this.HostControl.ClientID;

                ToolBarItem ctrl = menu.FindItem("Styles");
                if (ctrl != null)
                {
                    if (ctrl.CustomItemInstance != null)
                    {
                        DropDownList ddl = ctrl.CustomItemInstance.FindControl("StyleDropDown") as DropDownList;
                        if (ddl != null)
                        {
                            ((IControlHost)this.HostControl).SetTitle(ddl.ClientID);
                            // Items are filled only when the list is empty, so items declared in
                            // markup or added by an earlier call are kept. The onchange binding
                            // below happens either way.
                            if (ddl.Items.Count == 0)
                            {
                                // Uses the HTML-encoded names from the editor's Styles collection.
                                // When that collection is empty, it falls back to four fixed
                                // heading entries.
                                if (EditorControl.Styles.Count > 0)
                                {
                                    foreach (EditorStyle style in EditorControl.Styles)
                                    {
                                        ddl.Items.Add(HttpUtility.HtmlEncode(style.Name));
                                    }
                                }
                                else
                                {
                                    ddl.Items.Add("Heading 1");
                                    ddl.Items.Add("Heading 2");
                                    ddl.Items.Add("Heading 3");
                                    ddl.Items.Add("Heading 4");
                                }
                            }
                            this.BindDropDown(ddl, "{0}.setStyleName({1});");
                        }
                    }
                }

                ctrl = menu.FindItem("Fonts");
                if (ctrl != null)
                {
                    if (ctrl.CustomItemInstance != null)
                    {
                        DropDownList ddl = ctrl.CustomItemInstance.FindControl("FontDropDown") as DropDownList;
                        if (ddl != null)
                        {
                            if (ddl.Items.Count == 0)
                            {
                                // FontNames is '|'-separated. For example, "Arial|Verdana" gives
                                // two items. When it is empty, the list falls back to every font
                                // family installed on the server.
                                string s1 = EditorControl.FontNames;
                                if (StringHelpers.IsNonEmpty(s1))
                                {
                                    string[] sa = s1.Split('|');
                                    foreach (string s2 in sa)
                                    {
                                        ddl.Items.Add(HttpUtility.HtmlEncode(s2));
                                    }
                                }
                                else
                                {
                                    FontFamily[] families = FontFamily.Families;
                                    foreach (FontFamily ff in families)
                                    {
                                        ddl.Items.Add(HttpUtility.HtmlEncode(ff.Name));
                                    }
                                }
                            }

                            ((IControlHost)this.HostControl).SetStyle(ddl.ClientID);
                            this.BindDropDown(ddl, "{0}.setFontFamily({1});");
                        }
                    }
                }

                ctrl = menu.FindItem("FontSizes");
                if (ctrl != null)
                {
                    if (ctrl.CustomItemInstance != null)
                    {
                        DropDownList ddl = ctrl.CustomItemInstance.FindControl("FontSizeDropDown") as DropDownList;
                        if (ddl != null)
                        {
                            if (ddl.Items.Count == 0)
                            {
                                // FontSizes uses the same '|' format. When it is empty, the list
                                // falls back to the 14 DefaultFontSizes values, 6 through 48.
                                string s1 = EditorControl.FontSizes;
                                if (StringHelpers.IsNonEmpty(s1))
                                {
                                    string[] sa = s1.Split('|');
                                    foreach (string s2 in sa)
                                    {
                                        ddl.Items.Add(HttpUtility.HtmlEncode(s2));
                                    }
                                }
                                else
                                {
                                    foreach (int i in DefaultFontSizes)
                                    {
                                        ddl.Items.Add(i.ToString());
                                    }
                                }
                            }

                            ((IControlHost)this.HostControl).SetScript(ddl.ClientID);
                            this.BindDropDown(ddl, "{0}.setFontSize({1});");
                        }
                    }
                }
            }

            // Recurses into every child, including the children of a ToolBar already handled, so
            // nested toolbars are reached too.
            foreach (Control child in control6.Controls)
            {
                this.BindToolBars(child);
            }
        }

        /// <summary>The editor's HTML for its client state ('<' '>' escaped when encode is set, as ApplyPostback reads it).</summary>
        public override string GetDisplayText(bool encode){
            // A null Html becomes an empty string, so the escaper never receives null.
            string html = EditorControl.Html ?? string.Empty;
            return encode ? new CharEscaper(new char[]{'<', '>'}).Encode(html) : html;
        }

        /// <summary>
        /// Reads the posted hidden field and reverses the '&lt;'/'&gt;' escaping applied by
        /// GetDisplayText before storing the result as the editor's Html.
        /// </summary>
        protected override void ApplyPostback(StateEntry entry){
            string html = GetHiddenFieldValue();
            CharEscaper escaper = new CharEscaper(new char[]{'<', '>'});
            html = escaper.Decode(html);
            EditorControl.Html = html;
        }

        /// <summary>
        /// The callback is created once, added under the editor, set to no caching and hooked to
        /// OnFormatCallback. Later calls return the same ClientID.
        /// </summary>
        public string GetTemplateText(){
            if(formatCallback == null){
                formatCallback = new ActionCallback();
                EditorControl.Controls.Add(formatCallback);
                formatCallback.EnableCache = false;
                formatCallback.Execute += new CallbackEventHandler(this.OnFormatCallback);
            }
            return formatCallback.ClientID;
        }

        /// <summary>
        /// Parses the callback parameter into a StateEntry, passes its Value to the host's
        /// GetValue, and writes back a script that calls the client completion function with the
        /// serialized result.
        /// </summary>
        private void OnFormatCallback(object sender, CallbackEventArgs  e){
            string parameter = e.Parameter;
            StateEntry state = ObjectStateUtil.ParseState(parameter);
            IControlHost host = (IControlHost)HostControl;
            string result = host.GetValue(state.Value);
            e.Writer.Write("\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\n" + ClientScripts.GetFunctionName("_fx_Editor_FormatCallbackDone") + "(" + ClientScripts.Emitter.SerializeObject(result) + ");" + "\r\n//]]>\r\n</script>");
        }

        /// <summary>
        /// Fallback font sizes used when FontSizes is empty. There are 14 entries, added to the
        /// list in this order.
        /// </summary>
        private static int [] DefaultFontSizes ={ 6, 7 , 8, 9 ,10, 11, 12 , 14, 16 ,18 , 20, 24 , 36 , 48};
    }
}
