/*
 * Turns a ToolBar host control into nested HTML tables, one cell per item, and restores each
 * item's pushed flag from posted state. ConfigureScripts registers the stylesheet and client
 * script features before output. Render and GetTagName11 both go through RenderContents, which
 * lays out the bar and hands each item to RenderToolBarItem and RenderImg. The includeScript flag
 * separates live output, which ends with the client script call, from script-free markup that
 * shows a placeholder when there are no items. An item's position in Items is both the suffix of
 * its element ids and the name read back in ApplyPostback.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VELTELIX.Web;
using App.Internal;

namespace App.Internal
{
    /// <summary>
    /// Adapter for a ToolBar; every member reaches the control through the ToolBar property, so the
    /// host must be a ToolBar.
    /// </summary>
    class ToolBarRenderer : WebControlAdapter, ITabRenderer, IStyledRenderer
    {
        protected override void ConfigureScripts()
        {
            base.ConfigureScripts();

            // Resources are registered outside design mode, or in design mode only when the active
            // render host has an output to write them to.
            if(!IsDesignMode() || DesignerServices.ActiveRenderHost.Output != null)
            {
                RenderCssFile(this.ToolBar, false);
                AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");//TOOLBAR_SCRIPT
				AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");//PUSH_BUTTON_SCRIPT
                AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212"); //MENU_BASE_SCRIPT
                AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8"); //POPUP_LAYER_SCRIPT
                AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E"); //POPUP_MENU_SCRIPT
                AddScriptFeature("4289668E-038C-4339-84B4-948C8EC5AD4D"); //POPUP_CALENDAR_SCRIPT
            }
        }
    
        private ToolBar ToolBar
        {
            get
            {
                // Direct cast: a host of any other type throws InvalidCastException on first use.
                return (ToolBar)HostControl;
            }
        }
        protected override void ApplyPostback(StateEntry state)
        {
            base.ApplyPostback(state);

            // Each child entry names an item by its index in Items and carries "1" when that item
            // is pushed; any other value clears Pushed. A name that is not an integer makes
            // int.Parse throw.
            if (state != null && state.Children != null)
            {
                StateEntry[] itemStates=state.Children;
                for (int i = 0; i < itemStates.Length;i++ )
                {
                    StateEntry itemState = itemStates[i];
                    int index=int.Parse(itemState.Name);
                    this.ToolBar.Items[index].Pushed=itemState.Value=="1";
                }
            }
        }
        /// <summary>
        /// Produces the toolbar markup as a string, without the client script, after calling Finish
        /// on the control; with no items this output carries the edit hint text.
        /// </summary>
        public string GetTagName11()
        {
            StringBuilder sb=new StringBuilder();
            StringWriter sw=new StringWriter(sb);
            HtmlTextWriter tw=new HtmlTextWriter(sw);
            ((IFinishable)this.ToolBar).Finish();
            this.RenderContents(tw,false);
            tw.Flush();
            sw.Flush();

            string result=sb.ToString();
            return result;
        }
        public void Render(HtmlTextWriter tw)
        {
            // Full output path: the same markup as GetTagName11 plus the client script call.
            RenderContents(tw,true);
        }
        public void RenderContents(HtmlTextWriter tw,bool includeScript)
        {
            ToolBar toolbar=this.ToolBar;
            tw.Write(GetId());

            bool renderFullWidth=false;
            // For StepKind.Step1 a 100% width is removed from the control and reported to the
            // client script as "1" instead; any other width or unit is left as set.
            if(Browser==StepKind.Step1)
            {
                Unit width=this.ToolBar.Width;
                if(width.Type==UnitType.Percentage && width.Value==100)
                {
                    this.ToolBar.Width=Unit.Empty;
                    renderFullWidth=true;
                }
            }
			((IPanelControl)toolbar).Render2(tw);

            tw.AddAttribute("border","0");
            tw.AddAttribute("cellspacing","0");
            tw.AddAttribute("cellpadding","0");
            tw.RenderBeginTag(HtmlTextWriterTag.Table);
            tw.Write("<tr><td>");

            string id=HostControl.ClientID;
            string backgroundImage=this.ToolBar.BackgroundImage;
            string backgroundImageLeft=this.ToolBar.BackgroundImageLeft;
            string backgroundImageRight=this.ToolBar.BackgroundImageRight;
            // built-in image names become their URLs (the client script does not resolve them)
            backgroundImage = GetClientScript(backgroundImage);
            backgroundImageLeft = GetClientScript(backgroundImageLeft);
            backgroundImageRight = GetClientScript(backgroundImageRight);
            // The background becomes an inline CSS declaration repeated horizontally; with no
            // image the string stays empty and the style attributes below are written empty.
            if (StringHelpers.IsNonEmpty(backgroundImage))
            {
                backgroundImage = string.Format("background-image:url('{0}');background-repeat:repeat-x;", HttpUtility.HtmlEncode(backgroundImage));
            }

            // The inner layout is one row: an optional left cap image, the items cell, a 99%
            // filler cell sharing the items background so it stretches across the bar, then an
            // optional right cap image.
            tw.Write("<table style=\"width:100%\" class=\"eo_td_no_padding\"");
            tw.Write(" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
            if (StringHelpers.IsNonEmpty(backgroundImageLeft))
            {
                tw.Write(string.Format("<td vAlign=\"top\"><img src=\"{0}\" style=\"display:block\"/></td>", backgroundImageLeft));
            }
            tw.Write(string.Format("<td align=\"left\" style=\"{0}\">", backgroundImage));

            //Now, let's iterate through items to render.
            tw.Write("<table class=\"eo_td_no_padding\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
            // Items are rendered in order, and the loop index becomes the id suffix; for example,
            // the third item of control "tb1" gets "tb1_i2".
            if (toolbar.Items.Count > 0)
            {
                for (int i = 0; i < toolbar.Items.Count; i++)
                {
                    ToolBarItem item = toolbar.Items[i];
                    RenderToolBarItem(tw, item, i, includeScript);
                }
            }
            else if (!includeScript)
            {
                tw.Write("<td nowrap style=\"font-size:12px; font-family:Tahoma\">"
                    + "Edit Items property to add one or more ToolBarItems."
                    +"</td>");
            }
            tw.Write("</tr></table>");
            tw.Write("</td>");
            tw.Write(string.Format("<td width=\"99%\" style=\"{0}\"></td>", backgroundImage));
            if (StringHelpers.IsNonEmpty(backgroundImageRight))
            {
                tw.Write(string.Format("<td vAlign=\"top\" align=\"right\"><img src=\"{0}\" style=\"display:block\"/></td>", backgroundImageRight));
            }
            tw.Write("</tr></table>");

            tw.Write("</td></tr>");
            ((IPanelControl)toolbar).RenderFooter(tw);
            tw.Write(GetCssText());
            if (includeScript)
            {
                // IsDesignerMode is asked of the writer at this point, separately from the
                // design-mode check in ConfigureScripts.
                bool inEditorMode = IsDesignerMode(tw);
                string scriptId = GetScriptBuffer();
                ClientScripts.RenderControl(this, inEditorMode, true, tw, null, renderFullWidth?"1":null, "ToolBar", scriptId);
            }
        }
        private void RenderToolBarItem(HtmlTextWriter tw,ToolBarItem item,int index, bool includeScript)
        {
            // Each item is a cell holding a div whose id ends in _i plus the index, wrapping a
            // table whose id ends in _t plus the index.
            tw.Write("<td>");

            tw.Write("<div id=\"{0}_i{1}\" ", this.ToolBar.ClientID,index);

            // Separators get no style, tooltip or disabled attribute. Other items use their own
            // NormalStyle, fall back to the toolbar's, and write none when both are empty.
            if(item.Type!=ToolBarItemType.Separator)
            {
                if (!item.NormalStyle.IsEmpty)
                {
                    RenderINPUTTag(tw, item.NormalStyle, includeScript == false);
                }
                else if (!this.ToolBar.NormalStyle.IsEmpty)
                {
                    RenderINPUTTag(tw, this.ToolBar.NormalStyle, includeScript == false);
                }

                if(StringHelpers.IsNonEmpty(item.ToolTip))
                    tw.Write(string.Format(" title=\"{0}\"",HttpUtility.HtmlEncode(item.ToolTip)));
                if(item.Disabled)
                    tw.Write(" data-eo-disabled=\"1\"");
            }
			tw.Write('>');

			int dropDownButtonWidth=0;
			// An unset DropDownButtonWidth (int.MinValue) becomes 12, so the wrapper gets
			// padding-right:12px. Non-menu items, and menus set to 0, get no wrapper div.
			if(item.Type==ToolBarItemType.DropDownMenu)
			{
				dropDownButtonWidth=item.DropDownButtonWidth;
				if(dropDownButtonWidth==int.MinValue)
					dropDownButtonWidth=12;
			}
			if(dropDownButtonWidth!=0)
				tw.Write("<div style=\"padding-right:{0}px;\">",dropDownButtonWidth);

            tw.Write(string.Format("<table id=\"{0}_t{1}\" class=\"eo_td_no_padding\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" ",this.ToolBar.ClientID,index));
            tw.Write(">");
            string text=item.Text;
            // With Underneath, the text cell moves to a second row below the image; otherwise it
            // sits to the right in the same row.
            bool textUnderneath=this.ToolBar.TextAlign==ToolBarItemTextAlign.Underneath;
            tw.Write("<tr><td align=\"center\" valign=\"middle\">");
            switch(item.Type)
            {
                case ToolBarItemType.Separator:
                    if(StringHelpers.IsNonEmpty(this.ToolBar.SeparatorImage))
                    {
                        RenderImg(tw,index,this.ToolBar.SeparatorImage,includeScript);
                    }
                    else
                    {
                        tw.Write("&nbsp;|&nbsp;");
                    }
                    // Separators and custom items show no text, so the text cell stays empty
                    // because a null format argument writes nothing.
                    text=null;
                    break;
                case ToolBarItemType.Button:
                case ToolBarItemType.DropDownMenu:
                    if(StringHelpers.IsNonEmpty(item.ImageUrl))
                    {
                        RenderImg(tw,index,item.ImageUrl,includeScript);
                    }
                    else
                    {
                        tw.Write("??");                        
                    }
                    break;
                case ToolBarItemType.Custom:
                    if(item.CustomItemInstance!=null)
                    {
                        item.CustomItemInstance.RenderControl(tw);
                    }
                    text=null;
                    break;
            }

            tw.Write("</td>");

            //If text underneath, we need to insert a new row.
            if(textUnderneath)
                tw.Write("</tr><tr>");

            // Non-empty text gets a leading non-breaking space; for example, "Save" becomes
            // "&nbsp;Save".
            if(StringHelpers.IsNonEmpty(text))
                text="&nbsp;" + text;

            tw.Write("<td nowrap=\"nowrap\" align=\"center\" valign=\"middle\">{0}</td>", text);
            tw.Write("</tr>");
            tw.Write("</table></div>");

            // Closes the padding wrapper opened above, under the same condition.
            if (dropDownButtonWidth != 0)
                tw.Write("</div>");

            tw.Write("</td>");


        }
        private void RenderImg(HtmlTextWriter tw,int index,string url,bool includeScript)
        {
            // The URL goes through the same GetClientScript conversion as the background images.
            // The display:block style is added only in script output, and the id ends in _img plus
            // the item index.
            url=GetClientScript(url);
            string s=includeScript ? "style=\"display:block\"":string.Empty;
            tw.Write(
                string.Format("<img id=\"{0}_img{1}\" src=\"{2}\" {3}/>",
                    new object[]{this.ToolBar.ClientID,index,url,s}
                )
            );
        }
    }
}
