using System;
using System.Data.OleDb;
using VELTELIX.Web;
using System.Drawing;
using VELTELIX;
using System.Web.UI;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Web;
using System.Globalization;
using System.Runtime.CompilerServices;

#pragma warning disable 0618 // MemberNonCLS
#pragma warning disable 1591 // XML Comments

namespace App.Internal
{
	internal class SkinCatalog
	{
		public SkinCatalog() { }

		static SkinNavigatorCollection sxoo;
		static SkinNavigatorCollection sxop;
		static SkinNavigatorCollection sxoq;
		static SkinNavigatorCollection sxor;
		static SkinNavigatorCollection sxos;

		
		static SkinCatalog()
		{
			sxoo = new SkinNavigatorCollection(NavigatorType.Menu);
			sxop = new SkinNavigatorCollection(NavigatorType.SlideMenu);
			sxoq = new SkinNavigatorCollection(NavigatorType.TabStrip);
			sxor = new SkinNavigatorCollection(NavigatorType.TreeView);
			sxos = new SkinNavigatorCollection(NavigatorType.ToolBar);
			aadf();
			aadr();
			aadz();
			aaek();
		}

		
		static void aadf()
		{
			VELTELIX.Web.Menu sem;
			
			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadg(sem);
			sxoo["MSDN"] = sem;
			sem.DesignOptions.Description = "<b>MSDN</b> skin creates menu that looks like that of <a href='http://msdn.microsoft.com'>msdn.microsoft.com</a>.";
			
			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadh(sem, false);
			sxoo["Office2003"] = sem;
			sem.DesignOptions.Description = "<b>Office2003</b> skin replicates Office 2003 menu style with side image and glide effects.";
			
			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadi(sem, false);
			sxoo["Office2003_XPStyle"] = sem;
			sem.DesignOptions.Description = "<b>Office2003_XPStyle</b> skin replicates Microsoft Office 2003 XP Theme mode menu style with side image and glide effects.";
			
			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadi(sem, true);
			sxoo["Office2003_XPStyle_RTL"] = sem;
			sem.RightToLeft = true;
			sem.DesignOptions.Left = 150;
			sem.DesignOptions.Description = "<b>Office2003_XPStyle_RTL</b> skin renders from right to left. Start from this skin if you work with Hebrew or Arabic languages.";

			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadj(sem);
			sxoo["OfficeXP"] = sem;
			sem.DesignOptions.Description = "<b>OfficeXP</b> skin replicates Microsoft Office XP menu style with side image and fade effects.";

			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aado(sem);
			sxoo["Windows_Vista"] = sem;
			sem.DesignOptions.Description = "<b>Windows_Vista</b>: Windows Vista style menu. Please maximize Menu Builder for better viewing this menu.";

			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadk(sem);
			sxoo["RoundCorners"] = sem;
			sem.DesignOptions.Description = "<b>RoundCorners</b>: RoundCorners uses images and CSS style to implement a menu with round corners.";
			
			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadl(sem);
			sxoo["Simple3D"] = sem;
			sem.DesignOptions.Description = "<b>Simple3D</b> uses CSS border attributes to implement a 3D looking menu.";

			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadm(sem);
			sxoo["RedTabs"] = sem;
			sem.DesignOptions.Description = "<b>RedTabs</b> uses horizontal sub menu to achieve a tab style menu.";
			
			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadn(sem);
			sxoo["Style1"] = sem;
			sem.DesignOptions.Description = "<b>Style1</b>: simple and clean. This skin features normal style, hover style and selected style.";

			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadp(sem);
			sxoo["Style2"] = sem;
			sem.DesignOptions.Description = "<b>Style2</b>: another simple style.";

			sem = new VELTELIX.Web.Menu();
			sem.ApplySkinOverride();
			aadq(sem);
			sxoo["Style3"] = sem;
			sem.DesignOptions.Description = "<b>Style3</b>: another simple style.";

		}

		
		static void aadg(VELTELIX.Web.Menu bar)
		{
			VELTELIX.Web.MenuItem sen;
			
			bar.Width =new  System.Web.UI.WebControls.Unit("360px");
			sen = bar.LookItems.Default;
			sen.NormalStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 5px; padding-left: 5px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: black";
			sen.HoverStyle.CssText="background-color: #cccccc; border-right: #999999 1px solid; padding-right: 4px; border-top: #999999 1px solid; padding-top: 1px; border-left: #999999 1px solid; padding-left: 4px; border-bottom: #999999 1px solid; padding-bottom: 1px; ";
			sen.DisabledStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 5px; padding-left: 5px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: gray";
			sen.SelectedStyle.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 4px; BORDER-TOP: #999999 1px solid; PADDING-LEFT: 4px; PADDING-BOTTOM: 1px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 1px; BORDER-BOTTOM: #999999 1px solid; BACKGROUND-COLOR: white; ";
			sen.SubMenu.Style.CssText="font-size: 9pt; font-family: Verdana; color: black; cursor: hand; background-color: #f1f1f1; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px";
			sen.SubMenu.ItemSpacing=3;
			sen.SubMenu.LeftIconCellWidth=12;
			
			VELTELIX.Web.MenuItem seo;
			seo = bar.LookItems.Separator;
			seo.NormalStyle.CssText="width: 1px; height: 1px; background-color: gray; margin: 2px";
			
			VELTELIX.Web.MenuItem  sep = bar.Items.Add("MSDN Home");
			sep = bar.Items.Add("Library");
			sep = bar.Items.Add("Download");
			sep.SubItems.Add("Developer Downloads");
			sep.SubItems.Add("Subscriber Downloads");
			sep.SubItems.Add("Microsoft Download Center");
			bar.Items.Add("My MSDN");
		
		}

		
		static void aadh(VELTELIX.Web.Menu bas, bool bat)
		{
			bas.CheckIconUrl = "OfficeCheckIcon";
			bas.Width = System.Web.UI.WebControls.Unit.Parse("200px");
			VELTELIX.Web.MenuItem sfj;
			sfj = bas.LookItems.TopLevelItem;
			sfj.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;";
			sfj.HoverStyle.CssText = "background-color:#c1d2ee;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			sfj.SelectedStyle.CssText = "background-color:white;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			sfj.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;color:lightgrey";
			sfj.SubMenu.Style.CssText = "background-color:#fcfcf9;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			sfj.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			sfj.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			sfj.SubMenu.SideImage="Office2003SideBar";
			sfj.SubMenu.ItemSpacing=3;
			sfj.SubMenu.LeftIconCellWidth = 25;
			sfj.Height = 24;
			
			VELTELIX.Web.MenuItem sfk;
			sfk = bas.LookItems.Separator;
			if ( bat == true )	
			sfk.Styles.Normal.CssText = "background-color:#c5c2b8;height:1px;margin-right:30px;width:1px;";
			else 
			sfk.Styles.Normal.CssText = "background-color:#c5c2b8;height:1px;margin-left:30px;width:1px;";
						
			VELTELIX.Web.MenuItem sfl;
			sfl = bas.LookItems.Default;
			sfl.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;";
			sfl.HoverStyle.CssText = "background-color:#c1d2ee;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
			sfl.SelectedStyle.CssText = "background-color:white;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
			sfl.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;color:lightgrey";
			sfl.SubMenu.Style.CssText = "background-color:#fcfcf9;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			sfl.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			sfl.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			sfl.SubMenu.SideImage="Office2003SideBar";
			sfl.SubMenu.ItemSpacing=3;
			sfl.SubMenu.LeftIconCellWidth = 25;
			if ( bat == true )	
			sfl.Text.Padding.Left = 30;
			else 
			sfl.Text.Padding.Right = 30;
			sfl.Height = 24;


			VELTELIX.Web.MenuItem  sev = bas.Items.Add("Format");
			sev.SubItems.Add("Styles...");
			sev.SubItems.AddSeparator();
			sev.SubItems.Add(null,"Foreground Color...","00000101");
			sev.SubItems.Add(null,"Background Color...","00000100");
			sev.SubItems.AddSeparator();
			VELTELIX.Web.MenuItem sew;
			sew = sev.SubItems.Add("Font");
			sew.SubItems.Add(null,"Bold");
			sew.SubItems.Add("Italic");
			sew.SubItems.Add("Underline");
			sew.SubItems[0].Checked = true;
			sew.SubMenu.ItemSpacing=3;
			sev.SubItems.AddSeparator();
			sev.SubItems.Add("Horizontal Spacing");
			sev.SubItems.Add("Vertical Spacing");
			sev.SubItems.AddSeparator();
			sev.SubItems.Add("Order");
			
			VELTELIX.Web.MenuItem  sex = bas.Items.Add("Layout");
			sex.SubItems.Add(null,"More Items");
		}

		
		static void aadi(VELTELIX.Web.Menu bau, bool bav)
		{
			aadh(bau, bav);
			bau.BackColor = VELTELIX.Web.InlineStyle.ParseColor("#ABC7F6");		
			//TopLevelItem
			VELTELIX.Web.MenuItem sfm;
			sfm = bau.LookItems.TopLevelItem;
			sfm.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;";
			sfm.HoverStyle.CssText = "background-color:#C0D6F4;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			sfm.SelectedStyle.CssText = "background-color:white;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			sfm.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;color:gray";
			sfm.SubMenu.Style.CssText = "background-color:#F6F6F6;border-bottom-color:#002D96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002D96;border-left-style:solid;border-left-width:1px;border-right-color:#002D96;border-right-style:solid;border-right-width:1px;border-top-color:#002D96;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			sfm.SubMenu.SideImage = bav == true? "Office2003SideBar3":"Office2003SideBar2";
			sfm.Height = 24;
			
			//Default
			VELTELIX.Web.MenuItem sfn;
			sfn = bau.LookItems.Default;
			if ( bav == true )
		    {
				sfn.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:2px;padding-top:1px;";
				sfn.HoverStyle.CssText = "background-color:#FFEEC2;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:1px;padding-top:0px;";
				sfn.SelectedStyle.CssText = "background-color:white;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:1px;padding-top:0px;";
				sfn.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:2px;padding-top:1px;color:gray";
				sfn.SubMenu.Style.CssText = "background-color:#F6F6F6;border-bottom-color:#002D96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002D96;border-left-style:solid;border-left-width:1px;border-right-color:#002D96;border-right-style:solid;border-right-width:1px;border-top-color:#002D96;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
				sfn.SubMenu.SideImage = "Office2003SideBar3";
			}
			else 
			{
				sfn.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;";
				sfn.HoverStyle.CssText = "background-color:#FFEEC2;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
				sfn.SelectedStyle.CssText = "background-color:white;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
				sfn.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;color:gray";
				sfn.SubMenu.Style.CssText = "background-color:#F6F6F6;border-bottom-color:#002D96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002D96;border-left-style:solid;border-left-width:1px;border-right-color:#002D96;border-right-style:solid;border-right-width:1px;border-top-color:#002D96;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
				sfn.SubMenu.SideImage = "Office2003SideBar2";
			}
			sfn.Height = 24;

			
			//Separator
			VELTELIX.Web.MenuItem sfo;
			sfo = bau.LookItems.Separator;
			sfo.NormalStyle.BackColor = VELTELIX.Web.InlineStyle.ParseColor("#6A8CCB");

			bau.CheckIconUrl = "OfficeCheckIcon2";
			
		}

		
		static void aadj(VELTELIX.Web.Menu baw)
		{
			aadh(baw, false);
			VELTELIX.Web.MenuItem sfp;
			sfp = baw.LookItems.TopLevelItem;
			sfp.SubMenu.SideImage = "OfficeXPSideBar";
			sfp.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.Fade;
			sfp.SubMenu.ExpandEffect.Duration = 150;
			sfp.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.Fade;
			sfp.SubMenu.CollapseEffect.Duration = 150;
			VELTELIX.Web.MenuItem  sfq = baw.LookItems.Default;
			sfq.SubMenu.SideImage = "OfficeXPSideBar";
			sfq.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.Fade;
			sfq.SubMenu.ExpandEffect.Duration = 150;
			sfq.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.Fade;
			sfq.SubMenu.CollapseEffect.Duration = 150;
		}

		
		static void aadk(VELTELIX.Web.Menu bax)
		{
			VELTELIX.Web.MenuItem sfr;
			bax.Width = new System.Web.UI.WebControls.Unit("200px");
			bax.SubMenuPositionConfine = VELTELIX.Web.SubMenuPositionConfine.None;

			bax.TopGroup.Style.CssText = "border-left-width: 1px; font-size: 12px; border-left-color: #e0e0e0; background-image: url(00000300); padding-bottom: 0px; cursor: hand; color: #555555; padding-top: 0px; font-family: arial";
			bax.TopGroup.ItemSpacing=1;
			
			//Top level item
			sfr = bax.LookItems.TopLevelItem;
			sfr.LeftIcon.Url = "00000300";
			sfr.LeftIcon.HoverUrl = "00000304";
			sfr.Image.Url = "00000300";
			sfr.Image.HoverUrl = "00000306";
			sfr.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sfr.RightIcon.Url = "00000300";
			sfr.RightIcon.HoverUrl = "00000305";
			sfr.SubMenu.Style.CssText = "font-size: 12px; cursor: hand; font-family: arial; background-color: #f7f7f7;";
			sfr.SubMenu.OffsetX=0;
			sfr.SubMenu.ShadowDepth=0;
			sfr.SubMenu.OffsetY=-6;
		
			//Default
			sfr = bax.LookItems.Default;
			sfr.HoverStyle.CssText = "background-color:#dddddd;border-left-color:#dfdfdf;border-left-style:solid;border-left-width:1px;border-right-color:#dfdfdf;border-right-style:solid;border-right-width:1px;color:#C00000;";
			sfr.NormalStyle.CssText = "border-right: #dfdfdf 1px solid; border-left: #dfdfdf 1px solid; color: #333333";
			sfr.Height=23;
			sfr.Text.Padding.Left = 7;
			sfr.Text.Padding.Right = 20;

			//Separator
			sfr = new VELTELIX.Web.MenuItem();
			sfr.ItemID = "separator";
			sfr.LeftIcon.Url = "00000313";
			sfr.Image.Url = "00000314";
			sfr.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sfr.RightIcon.Url =  "00000315";
			bax.LookItems.Add(sfr);
			
			//Submenu bottom
			sfr = new VELTELIX.Web.MenuItem();
			sfr.ItemID = "submenu_bottom";
			sfr.LeftIcon.Url = "00000310";
			sfr.Image.Url = "00000312";
			sfr.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sfr.RightIcon.Url =  "00000311";
			bax.LookItems.Add(sfr);

			//Submenu top
			sfr = new VELTELIX.Web.MenuItem();
			sfr.ItemID = "submenu_top";
			sfr.LeftIcon.Url = "00000308";
			sfr.Image.Url = "00000307";
			sfr.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sfr.RightIcon.Url = "00000309";
			bax.LookItems.Add(sfr);


			// ********** Items *************
			VELTELIX.Web.MenuItem  sep;
			sep = bax.Items.Add("(");
			sep.LookID = "None";
			sep.Image.Url = "00000301";
			
			sep = bax.Items.Add("HOME");
			sep.LookID = "None";
			sep.Text.Padding.Right = 6;

			sep = bax.Items.Add("|");
			sep.LookID = "None";
			sep.Image.Url = "00000303";

			sep = bax.Items.Add("SOLUTIONS");
			VELTELIX.Web.MenuItem seq,seo,  sp;
			seq = sep.SubItems.Add(string.Empty);
			seq.LookID = "submenu_top";
			seq.ItemID = "top_border";
			
			sep.SubItems.Add("Education");
			sep.SubItems.Add("Financial Services");
			sep.SubItems.Add("Government");
			sep.SubItems.Add("Manufacturing");
			sep.SubItems.Add("Telecommunications");

            
			seo = sep.SubItems.Add(string.Empty);
			seo.LookID = "separator";
			seo.ItemID = "separator";
			
			sep.SubItems.Add("Training and eLearning");
			sep.SubItems.Add("Video and Audio");
			sep.SubItems.Add("Web Conferencing");
			sep.SubItems.Add("Web Publishing");

			sp = sep.SubItems.Add(string.Empty);
			sp.LookID = "submenu_bottom";
			sp.ItemID = "bottom_border";
	
			sep = bax.Items.Add("|");
			sep.LookID = "None";
			sep.Image.Url = "00000303";

			sep = bax.Items.Add("DOWNLOADS");
			seq = sep.SubItems.Add(string.Empty);
			seq.LookID = "submenu_top";
			seq.ItemID = "top_border";
			
			sep.SubItems.Add("Download Home");
			sep.SubItems.Add("Trial Downloads");
			sep.SubItems.Add("Upgrades");
			sep.SubItems.Add("Platinum Package");

			sp = sep.SubItems.Add(string.Empty);
			sp.LookID = "submenu_bottom";
			sp.ItemID = "bottom_border";
	
			sep = bax.Items.Add("|");
			sep.LookID = "None";
			sep.Image.Url = "00000303";

			sep = bax.Items.Add("SUPPORT");
			seq = sep.SubItems.Add(string.Empty);
			seq.LookID = "submenu_top";
			seq.ItemID = "top_border";
			
			sep.SubItems.Add("Support Home");
			sep.SubItems.Add("Customer Service");
			sep.SubItems.Add("Documentations");
			sep.SubItems.Add("Training");

			sp = sep.SubItems.Add(string.Empty);
			sp.LookID = "submenu_bottom";
			sp.ItemID = "bottom_border";
			
			sep = bax.Items.Add("|");
			sep.LookID = "None";
			sep.Image.Url = "00000303";
			
			sep = bax.Items.Add("COMPANY");
			seq = sep.SubItems.Add(string.Empty);
			seq.LookID = "submenu_top";
			seq.ItemID = "top_border";
			
			sep.SubItems.Add("Support Home");
			sep.SubItems.Add("Training");
			sep.SubItems.Add("Documentation");
			sep.SubItems.Add("Forums");

			sp = sep.SubItems.Add(string.Empty);
			sp.LookID = "submenu_bottom";
			sp.ItemID = "bottom_border";
			
			sep = bax.Items.Add("-");
			sep.Image.Url = "Blank";
			sep.LookID = "None";
			sep.Width=50;

			sep = bax.Items.Add(")");
			sep.LookID = "None";
			sep.Image.Url = "00000302";
		}

		
		static void aadl(VELTELIX.Web.Menu bay)
		{
			VELTELIX.Web.MenuItem  sfs;
			bay.Width =new  System.Web.UI.WebControls.Unit("500px");
	
	        sfs = bay.LookItems.Separator;
            sfs.NormalStyle.CssText = "border-right: #6e7d8d 1px solid; border-top: #abc3dc 1px solid; margin: 2px; border-left: #abc3dc 1px solid; width: 1px; border-bottom: #6e7d8d 1px solid; height: 1px";
            
            sfs = bay.LookItems.Default;
	        sfs.HoverStyle.CssText = "border-right: #000f28 1px solid; padding-right: 4px; border-top: #587ea6 1px solid; padding-left: 4px; padding-bottom: 1px; border-left: #587ea6 1px solid; padding-top: 1px; border-bottom: #000f28 1px solid; background-color: #4f6276";
	        sfs.NormalStyle.CssText = "padding-right: 5px; padding-left: 5px; padding-bottom: 2px; color: white; border-top-style: none; padding-top: 2px; border-right-style: none; border-left-style: none; background-color: transparent; border-bottom-style: none";
	        sfs.LeftIcon.Url = "00020004";
	        sfs.SubMenu.Style.CssText = "background-color:#899cb0;border-bottom-color:#6e7d8d;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#abc3dc;border-left-style:solid;border-left-width:1px;border-right-color:#6e7d8d;border-right-style:solid;border-right-width:1px;border-top-color:#abc3dc;border-top-style:solid;border-top-width:1px;color:White;cursor:hand;font-family:Arial;font-size:9pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
	        sfs.SubMenu.ItemSpacing=3;
	        
	        sfs = new VELTELIX.Web.MenuItem();
	        sfs.IsSeparator = true;
	        sfs.ItemID = "h_separator";
	        sfs.NormalStyle.CssText = "border-top: #6e7d8d 1px solid; border-bottom: #abc3dc 1px; background-color: #abc3dc";
	        bay.LookItems.Add (sfs);

			bay.Items.Add("MSDN Home");
			bay.Items.AddSeparator();
			bay.Items.Add("Library");
			bay.Items.AddSeparator();
			
			
			VELTELIX.Web.MenuItem seq  = bay.Items.Add("Download");
			seq.SubItems.Add ("Developer Download");
			seq.SubItems.Add ("Subscriber Downloads");
			seq.SubItems.Add ("Microsoft Download Center");

			seq.SubItems.AddSeparator ().LookID = "h_separator";
			seq.SubItems.Add ("Security Updates");
			bay.Items.AddSeparator ();

			bay.Items.Add ("My MSDN");

		}

		
		static void aadm(VELTELIX.Web.Menu baz)
		{
			VELTELIX.Web.MenuItem  sfq;
			baz.Width = new  System.Web.UI.WebControls.Unit("300px");
			baz.SubMenuPositionConfine = VELTELIX.Web.SubMenuPositionConfine.None;
			baz.TopGroup.Style.CssText = "font-weight: bold; font-size: 12px; cursor: hand; color: white; font-family: arial; background-color: white";
			baz.TopGroup.ItemSpacing = 2;

			//Top level item
			sfq = baz.LookItems.TopLevelItem;
			sfq.NormalStyle.CssText = "background-color:#CC0000;";
			sfq.HoverStyle.CssText = "background-color:#313131;";
			sfq.LeftIcon.Url = "00000400";
			sfq.LeftIcon.HoverUrl = "00000402";
			sfq.RightIcon.Url = "00000401";
			sfq.RightIcon.HoverUrl = "00000403";
			sfq.SubMenu.Style.CssText =  "padding-right: 6px; padding-left: 6px; font-size: 12px; padding-bottom: 6px; cursor: hand; color: white; padding-top: 6px; font-family: arial; background-color: #313131";
			sfq.SubMenu.ShadowDepth=0;
			sfq.SubMenu.ItemSpacing=6;
			
			//Separator
			baz.LookItems.Separator .NormalStyle.CssText = "margin-top: 3px; margin-bottom: 3px; width: 1px; height: 1px; background-color: white";


			//Default item
			sfq = baz.LookItems.Default;
			sfq.NormalStyle.CssText = "border-top: #727272 1px solid; color: white; text-decoration: none";
			sfq.HoverStyle.CssText = "border-top: #313131 1px solid; color: #ffff00; background-color: #727272";
			sfq.Text.Padding.Left = 10;
			sfq.Text.Padding.Right = 20;
			sfq.Height =22;
			
			//Second level item
			sfq = new VELTELIX.Web.MenuItem();
			sfq.IsSeparator=true;
			sfq.ItemID="second_level";
			sfq.NormalStyle.CssText = "color: white; text-decoration: none";
			sfq.HoverStyle.CssText = "color: #ffff00; text-decoration: underline";
			sfq.SubMenu.Style.CssText = "font-size: 12px; cursor: hand; color: white; font-family: arial; background-color: #313131";
			sfq.SubMenu.ShadowDepth=0;
			sfq.SubMenu.OffsetY=5;
			sfq.SubMenu.ItemSpacing=0;
			baz.LookItems.Add(sfq);


			// ********** Items *************
			VELTELIX.Web.MenuItem  sgv = baz.Items.Add("Consumer");
			sgv.Expanded = true;
			sgv.Width = 82;
			sgv.SubMenu.Width = 500;
			sgv.SubMenu.Orientation = VELTELIX.Web.Orientation.Horizontal;

			VELTELIX.Web.MenuItem sel;
			sel = sgv.SubItems.Add("Computers & Peripherals");
			sel.LookID = "second_level";
			sel.SubItems.Add("Desktop Systems");
			sel.SubItems.Add("Notebooks and Tablet PCs");
			sel.SubItems.Add("Monitors");
			sel.SubItems.Add("Printers");
			sel.SubItems.Add("Projectors");
			sel.SubItems.Add("Networking");

			sgv.SubItems.AddSeparator();
			
			sel = sgv.SubItems.Add("Upgrades");
			sel.LookID = "second_level";
			sel.SubItems.Add("Memory");
			sel.SubItems.Add("Motherboards");
			sel.SubItems.Add("Processors");
			sel.SubItems.Add("Sound Cards");
			sel.SubItems.Add("Video Cards");
			sel.SubItems.Add("Hard Drives");
			
			sgv.SubItems.AddSeparator();

			sel = sgv.SubItems.Add("Software");
			sel.LookID = "second_level";
			sel.SubItems.Add("AntiVirus/Internet Security");
			sel.SubItems.Add("Word Processors");
			sel.SubItems.Add("Programming");
			sel.SubItems.Add("Accounting");
			
			sgv.SubItems.AddSeparator();
			
			sel = sgv.SubItems.Add("Accessories");
			sel.LookID = "second_level";
			sel.SubItems.Add("Batteries");
			sel.SubItems.Add("Cables");
			sel.SubItems.Add("Media Storage");
			


			sgv = baz.Items.Add("Business");
			sgv.Width=76;
			sgv.SubMenu.Width = 500;
			sgv.SubMenu.Orientation = VELTELIX.Web.Orientation.Horizontal;
			sgv.SubMenu.OffsetX=-84;

			sgv.SubItems.Add("Electronics").LookID = "second_level";
			sgv.SubItems.AddSeparator();
			sgv.SubItems.Add("Office Supplies").LookID = "second_level";
			sgv.SubItems.AddSeparator();
			sgv.SubItems.Add("Other").LookID = "second_level";


			sgv = baz.Items.Add("Services");
			sgv.Width=74;
			sgv.SubMenu.Width = 500;
			sgv.SubMenu.Orientation = VELTELIX.Web.Orientation.Horizontal;
			sgv.SubMenu.OffsetX=-162;

			sgv.SubItems.Add("Services Plans").LookID = "second_level";
			sgv.SubItems.AddSeparator();
			sgv.SubItems.Add("Training").LookID = "second_level";
			sgv.SubItems.AddSeparator();
			sgv.SubItems.Add("Customer Service").LookID = "second_level";
		}

		
		static void aadn(VELTELIX.Web.Menu bba)
		{
			VELTELIX.Web.MenuItem  sfr;
			bba.Orientation = VELTELIX.Web.Orientation.Vertical;
			bba.Width = System.Web.UI.WebControls.Unit.Parse("120px");
			bba.SubMenuIconUrl="Blank";

			//Default item
			sfr = bba.LookItems.Default;
			sfr.NormalStyle.CssText = "BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 5px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #003000; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			sfr.HoverStyle.CssText = "BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 5px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #9c6500; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			sfr.SelectedStyle.CssText = "BORDER-RIGHT: #003000 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #003000 1px solid; PADDING-LEFT: 5px; PADDING-BOTTOM: 2px; BORDER-LEFT: #003000 1px solid; COLOR: white; PADDING-TOP: 2px; BORDER-BOTTOM: #003000 1px solid; BACKGROUND-COLOR: #316531";
			sfr.SubMenu.Style.CssText = "PADDING-RIGHT: 2px; PADDING-LEFT: 2px; FONT-SIZE: 8pt; PADDING-BOTTOM: 2px; CURSOR: hand; COLOR: #003000; BORDER-TOP-STYLE: none; PADDING-TOP: 2px; FONT-FAMILY: Verdana; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BACKGROUND-COLOR: transparent; BORDER-BOTTOM-STYLE: none";
			sfr.SubMenu.ItemSpacing=1;
			sfr.SubMenu.LeftIconCellWidth = 7;
			sfr.SubMenu.ShadowDepth=0;
			sfr.LeftIcon.Url = "Blank";
			sfr.LeftIcon.HoverUrl = "Triangle1";
			sfr.LeftIcon.SelectedUrl = "Blank";
			
			bba.Items.Add("My Account");
			VELTELIX.Web.MenuItem  sep = bba.Items.Add("Our Products");
			bba.Items.Add("Contact Us");
			bba.Items.Add("Frequently Asked<br />Questions");
			sep.SubItems.Add("Product 1");
			sep.SubItems.Add("Product 2");
			sep.SubItems.Add("Product 3");
		}

		
		static void aado(VELTELIX.Web.Menu bbb)
		{
			bbb.Width = new  System.Web.UI.WebControls.Unit("300px");
			bbb.SubMenuPositionConfine = VELTELIX.Web.SubMenuPositionConfine.None;

			//Top group
			bbb.TopGroup.Style.CssText = "background-image:url(00000200);color:white;font-family:Verdana;font-size:12px;padding-bottom:5px;padding-left:5px;padding-right:5px;padding-top:5px;";
			bbb.TopGroup.ItemSpacing = 6;
			
			//Top level item
			VELTELIX.Web.MenuItem sfr;
			sfr = bbb.LookItems.TopLevelItem;
			sfr.NormalStyle.CssText="padding-bottom:4px;padding-left:5px;padding-right:5px;padding-top:4px;";
			sfr.HoverStyle.CssText="border-bottom-color:#255068;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#255068;border-left-style:solid;border-left-width:1px;border-right-color:#255068;border-right-style:solid;border-right-width:1px;border-top-color:#255068;border-top-style:solid;border-top-width:1px;padding-bottom:3px;padding-left:4px;padding-right:4px;padding-top:3px;";
			sfr.Image.Url="Blank";
			sfr.Image.HoverUrl="00000210";
			sfr.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			sfr.SubMenu.Style.CssText="background-color:#f1f1f1;border-bottom-color:#979797;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#979797;border-left-style:solid;border-left-width:1px;border-right-color:#979797;border-right-style:solid;border-right-width:1px;border-top-color:#979797;border-top-style:solid;border-top-width:1px;cursor:hand;font-family:Verdana;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			sfr.SubMenu.SideImage="00000209";
			sfr.SubMenu.LeftIconCellWidth=28;
			sfr.SubMenu.ItemSpacing=2;
			
			//Separator
			sfr = bbb.LookItems.Separator;
			sfr.NormalStyle.CssText="margin-left: 28px; width: 1px; height: 1px; background-color: #e0e0e0;";
			
			//Default
			sfr = bbb.LookItems.Default;
			sfr.NormalStyle.CssText="padding-right: 5px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px;";
			sfr.HoverStyle.CssText = "border-right: #a8d8eb 1px solid; padding-right: 4px; border-top: #a8d8eb 1px solid; padding-left: 1px; padding-bottom: 1px; border-left: #a8d8eb 1px solid; padding-top: 1px; border-bottom: #a8d8eb 1px solid";
			sfr.Image.Url="Blank";
			sfr.Image.HoverUrl="00000204";
			sfr.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			sfr.Text.Padding.Right=30;
			sfr.SubMenu.Style.CssText="background-color:#f1f1f1;border-bottom-color:#979797;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#979797;border-left-style:solid;border-left-width:1px;border-right-color:#979797;border-right-style:solid;border-right-width:1px;border-top-color:#979797;border-top-style:solid;border-top-width:1px;cursor:hand;font-family:Verdana;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			sfr.SubMenu.SideImage="00000209";
			sfr.SubMenu.LeftIconCellWidth=28;
			sfr.SubMenu.ItemSpacing=2;
			sfr.Height = 24;

			VELTELIX.Web.MenuItem  sgj;
			sgj = bbb.Items.Add("Organize");
			sgj.LeftIcon.Url = "00000201";
			sgj.SubItems.Add("New Folder");
			sgj.SubItems.AddSeparator();
			sgj.SubItems.Add("Cut").LeftIcon.Url = "00000206";
			sgj.SubItems.Add("Copy").LeftIcon.Url = "00000205";
			sgj.SubItems.Add("Paste").LeftIcon.Url = "00000207";
			sgj.SubItems.AddSeparator();
			VELTELIX.Web.MenuItem  sgk;
			sgk = sgj.SubItems.Add("Layout");
			sgk.SubItems.Add("Search Pane").LeftIcon.Url = "00000211";
			sgk.SubItems.Add("Details Pane").LeftIcon.Url = "00000212";
			sgk.SubItems.Add("Preview Pane").LeftIcon.Url = "00000213";
			sgk.SubItems.Add("Navigation Pane").LeftIcon.Url = "00000214";
			sgj.SubItems.AddSeparator();
			sgj.SubItems.Add("Folder and Search Options");
			sgj.SubItems.Add("Delete").LeftIcon.Url = "00000208";
			sgj.SubItems.Add("Remove Properties");
			sgj.SubItems.Add("Properties");
			sgj.SubItems.AddSeparator();
			sgj.SubItems.Add("Close");
			
			bbb.Items.Add("Explore").LeftIcon.Url = "00000202";
			bbb.Items.Add("Share").LeftIcon.Url = "00000203";
		}

		
		static void aadp(VELTELIX.Web.Menu bbc)
		{
			//Menu
			bbc.Width = new  System.Web.UI.WebControls.Unit("150px");
			bbc.Orientation = VELTELIX.Web.Orientation.Vertical;
			bbc.TopGroup.Style.CssText = "cursor: hand; border-bottom: black 1px solid;font-weight: bold; font-size: 11px; font-family: verdana;";

			VELTELIX.Web.MenuItem sfr;
			sfr = bbc.LookItems.TopLevelItem;
			sfr.NormalStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: white; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #758b5c";
			sfr.HoverStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: black; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #967d67";
			sfr.SubMenu.Style.CssText = "cursor: hand; border-bottom: black 1px solid;font-weight: bold; font-size: 11px; font-family: verdana;";
			sfr.SubMenu.OffsetX=-1;
			sfr.LeftIcon.Url = "00020004";

			sfr = bbc.LookItems.Default;
			sfr.NormalStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: white; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #758b5c";
			sfr.HoverStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: black; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #967d67";
			sfr.SubMenu.Style.CssText = "cursor: hand; border-bottom: black 1px solid;font-weight: bold; font-size: 11px; font-family: verdana;";
			sfr.SubMenu.OffsetX=-1;
			sfr.LeftIcon.Url = "00020004";

			VELTELIX.Web.MenuItem  sfs;
			VELTELIX.Web.MenuItem  sep;

			sfs = bbc.Items.Add("FOR RESIDENTS");
			sfs.SubItems.Add("Community Services");
			sfs.SubItems.Add("Education");
			sfs.SubItems.Add("History");
			sfs.SubItems.Add("Points of Interest");
			sfs.SubItems.Add("Special Events");
			sfs.SubItems.Add("Demographics");

			sep = bbc.Items.Add("FOR BUSINESS");
			sep = bbc.Items.Add("SPECIAL EVENTS");
			sep = bbc.Items.Add("RESOURCES");
		}

		
		static void aadq(VELTELIX.Web.Menu bbd)
		{
			bbd.Width = new  System.Web.UI.WebControls.Unit("300px");
			
			//Top group
			bbd.TopGroup.Style.CssText="border-right: #e0e0e0 1px solid; padding-right: 10px; border-top: #cb3e00 2px solid; padding-left: 10px; font-size: 12px; background-image: url(00020005); padding-bottom: 3px; border-left: #e0e0e0 1px solid; cursor: hand; color: #5f7786; padding-top: 3px; font-family: arial";
			bbd.LookItems.Separator.NormalStyle.CssText="width: 1px; height: 1px; background-color:#e0e0e0;";
			
			//Top level item
			VELTELIX.Web.MenuItem sfr;
			sfr = bbd.LookItems.TopLevelItem;
			sfr.NormalStyle.CssText="padding-left:5px;padding-right:5px;";
			sfr.HoverStyle.CssText="color:#F7B00A;padding-left:5px;padding-right:5px;";
			sfr.SubMenu.Style.CssText="border-right: #e0e0e0 1px solid; padding-right: 3px; border-top: #e0e0e0 1px solid; padding-left: 3px; font-size: 12px; padding-bottom: 3px; border-left: #e0e0e0 1px solid; cursor: hand; color: #5f7786; padding-top: 3px; border-bottom: #e0e0e0 1px solid; font-family: arial; background-color: #f7f8f9";
			sfr.SubMenu.OffsetX = -3;
			sfr.SubMenu.ShadowDepth = 0;
			sfr.SubMenu.OffsetY=3;
			sfr.SubMenu.ItemSpacing=5;
			

			//Default item
			sfr = bbd.LookItems.Default;
			sfr.NormalStyle.CssText="padding-left:5px;padding-right:5px;";
			sfr.HoverStyle.CssText="color:#F7B00A;padding-left:5px;padding-right:5px;";
			sfr.SubMenu.Style.CssText="border-right: #e0e0e0 1px solid; padding-right: 3px; border-top: #e0e0e0 1px solid; padding-left: 3px; font-size: 12px; padding-bottom: 3px; border-left: #e0e0e0 1px solid; cursor: hand; color: #5f7786; padding-top: 3px; border-bottom: #e0e0e0 1px solid; font-family: arial; background-color: #f7f8f9";
			sfr.SubMenu.OffsetX = 3;
			sfr.SubMenu.ShadowDepth = 0;
			sfr.SubMenu.OffsetY=-4;
			sfr.SubMenu.ItemSpacing=5;
		
			bbd.Items.Add("Home");
			bbd.Items.AddSeparator();
			VELTELIX.Web.MenuItem  sep = bbd.Items.Add("Services");
			sep.SubItems.Add("Website Design");
			sep.SubItems.Add("Logo Design");
			sep.SubItems.Add("Stationary Design");
			bbd.Items.AddSeparator();
			sep = bbd.Items.Add("Packages");
			sep.SubItems.Add("Bronze Package");
			sep.SubItems.Add("Silver Package");
			sep.SubItems.Add("Gold Package");
			sep.SubItems.Add("Platinum Package");
			bbd.Items.AddSeparator();
			bbd.Items.Add("Company");
			bbd.Items.AddSeparator();
			bbd.Items.Add("Support");
		}

		
		static void aadr()
		{
			VELTELIX.Web.SlideMenu sfs;
			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();
			aads(sfs);
			sxop["Phthalo_Green"] = sfs;
			sfs.DesignOptions.Description = "<b>Phthalo_Green</b> demonstrates the basic feature of VELTELIX.Web Slide Menu.";
			
			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();
			aadt(sfs);
			sxop["WindowsXP_Blue"] = sfs;
			sfs.DesignOptions.Description = "<b>WindowsXP_Blue</b> implements Windows XP style slide menu. <font color='#215DC6'>SingleExpand</font> is set to <font color='#215DC6'>false</font> so that each pane can expand/collapse independently.";

			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();
			aadu(sfs);
			sxop["WindowsXP_Blue_SingleExpand"] = sfs;
			sfs.DesignOptions.Description = "<b>WindowsXP_Blue</b> implements Windows XP style slide menu. <font color='#215DC6'>SingleExpand</font> is set to <font color='#215DC6'>true</font> so that only one pane can be expanded at any time.";

			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();
			aadv(sfs);
			sxop["NewsSlide"] = sfs;
			sfs.DesignOptions.Description = "<b>NewsSlide</b> is a simple sliding menu with any arbitrary HTML code in the sliding pane.";
			
			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();
			aadw(sfs);
			sxop["Outlook2003"] = sfs;
			sfs.DesignOptions.Description = "<b>Outlook2003</b> duplicates outlook 2003's navigation pane.";
			
			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();			
			aadx(sfs,true);
			sxop["Style1"] = sfs;
			sfs.DesignOptions.Description = "<b>Style1</b>: A simple slide menu with <b>SingleExpand</b> set to false.";
			
			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();									
			aadx(sfs,false);
			sxop["Style2"] = sfs;
			sfs.DesignOptions.Description = "<b>Style2</b>: Another simple slide menu with <b>SingleExpand</b> set to false.";
			
			sfs = new VELTELIX.Web.SlideMenu();
			sfs.ApplySkinOverride();						
			aady(sfs);
			sxop["Style3"] = sfs;									
			sfs.DesignOptions.Description = "<b>Style3</b>: A simple style usings CSS and background images.";
		}

		
		static void aads(VELTELIX.Web.SlideMenu bbe)
		{
			bbe.SlidePaneHeight = 120;
			
			bbe.Width = new System.Web.UI.WebControls.Unit(120,System.Web.UI.WebControls.UnitType.Pixel);
			
			VELTELIX.Web.MenuItem sfl,sgc;
			sfl = bbe.LookItems.TopGroup;
			sfl.SubMenu.Style.CssText = "FONT-SIZE: 8pt; CURSOR: hand; COLOR: #003000; BORDER-TOP-STYLE: none; FONT-FAMILY: Verdana; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BORDER-BOTTOM-STYLE: none";
			sfl.SubMenu.ItemSpacing= 1;

			sgc = bbe.LookItems.TopLevelItem;
			sgc.NormalStyle.CssText="BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 3px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #003000; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			sgc.HoverStyle.CssText="BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 3px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #9c6500; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			sgc.SelectedStyle.CssText="background-color:#316531;border-bottom-color:#003000;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#003000;border-left-style:solid;border-left-width:1px;border-right-color:#003000;border-right-style:solid;border-right-width:1px;border-top-color:#003000;border-top-style:solid;border-top-width:1px;color:white;padding-bottom:2px;padding-left:3px;padding-right:5px;padding-top:2px;";
			sgc.SubMenu.Style.CssText="background-color:transparent;border-bottom-color:#9C9A9C;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#9C9A9C;border-left-style:solid;border-left-width:1px;border-right-color:#9C9A9C;border-right-style:solid;border-right-width:1px;border-top-color:#9C9A9C;border-top-style:solid;border-top-width:1px;color:#003000;cursor:hand;font-family:Verdana;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			sgc.SubMenu.LeftIconCellWidth=2;
			sgc.SubMenu.ItemSpacing= 1;
			
			VELTELIX.Web.MenuItem sgd;
			sgd = bbe.LookItems.Default;
			sgd.NormalStyle.CssText="color:#003000;";
			sgd.HoverStyle.CssText="color:#9C6500;";
			sgd.SelectedStyle.CssText="background-color:Silver;";
			sgd.DisabledStyle.CssText="color:lightgrey";
			sgd.SubMenu.Style.CssText="BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 2px; FONT-SIZE: 8pt; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; CURSOR: hand; COLOR: #003000; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; FONT-FAMILY: Verdana; BACKGROUND-COLOR: transparent";
			sgd.SubMenu.ShadowDepth= 0;
			sgd.SubMenu.ItemSpacing= 1;
			sgd.SubMenu.OffsetX=2;
			sgd.Height=15;
			
			VELTELIX.Web.MenuItem sep;
			sep = bbe.Items.Add("Home");
			sep.SubItems.Add("Bedding");
			sep.SubItems.Add("Kitchen");
			sep.SubItems.Add("Patio");
			sep.SubItems.Add("See All");
			
			sep = bbe.Items.Add("Furniture");
			sep.SubItems.Add("Bed Room");
			sep.SubItems.Add("Living Room");
			sep.SubItems.Add("Home Office");
			sep.SubItems.Add("See All");
			
			sep = bbe.Items.Add("Electronics");			
			sep.SubItems.Add("Digital Cameras");
			sep.SubItems.Add("Audio");
			sep.SubItems.Add("Televisions");
			sep.SubItems.Add("See All");
		}

		
		static void aadt(VELTELIX.Web.SlideMenu bbf)
		{
			bbf.SingleExpand = false;
			bbf.Width = new System.Web.UI.WebControls.Unit(195,System.Web.UI.WebControls.UnitType.Pixel);
			bbf.SlidePaneHeight=130;
			
			VELTELIX.Web.MenuItem sge,sfq;
			sge = bbf.LookItems.TopGroup;
			sge.SubMenu.Style.CssText ="PADDING-RIGHT: 5px; PADDING-LEFT: 5px; FONT-WEIGHT: bold; FONT-SIZE: 11px; PADDING-BOTTOM: 5px; CURSOR: hand; PADDING-TOP: 5px; FONT-FAMILY: tahoma; BACKGROUND-COLOR: #6b7dde";
			sge.SubMenu.LeftIconCellWidth = 13;
			sge.SubMenu.ItemSpacing=15;

			sfq = bbf.LookItems.TopLevelItem;
			sfq.NormalStyle.CssText = "background-image:url(\"00000001\");color:#215DC6;background-position-x: right; background-repeat: no-repeat;background-color:white;";
			sfq.HoverStyle.CssText = "background-image:url(\"00000002\");color:#428EFF;background-position-x: right; background-repeat: no-repeat;background-color:white;";
			sfq.SelectedStyle.CssText = "background-image:url(\"00000003\");color:#215DC6;background-position-x: right; background-repeat: no-repeat;background-color:white;";
			sfq.SubMenu.Style.CssText = "BORDER-TOP-WIDTH: 1px; BORDER-RIGHT: white 1px solid; PADDING-RIGHT: 2px; PADDING-LEFT: 13px; FONT-SIZE: 11px; FONT-WEIGHT: normal; PADDING-BOTTOM: 9px; BORDER-LEFT: white 1px solid; CURSOR: hand; COLOR: #215dc6; BORDER-TOP-COLOR: white; PADDING-TOP: 9px; BORDER-BOTTOM: white 1px solid; FONT-FAMILY: tahoma; BACKGROUND-COLOR: #d6dff7";
			sfq.LeftIcon.Url="00000012";
			sfq.Height = 25;
			sfq.SubMenu.LeftIconCellWidth = 19;
			sfq.SubMenu.ItemSpacing= 5;
			
			sfq = bbf.LookItems.Default;
			sfq.NormalStyle.CssText = "color:#215DC6;";
			sfq.HoverStyle.CssText="COLOR: #428eff; TEXT-DECORATION: underline";
			
			VELTELIX.Web.MenuItem  sep;
			sep = bbf.Items.Add("CD Writing Tasks");
			sep.SubItems.Add(null,"Write these files to CD","00000011");
			
			sep = bbf.Items.Add("File and Folder Tasks");
			sep.SubItems.Add(null,"Make a new folder","00000007");
			sep.SubItems.Add(null,"Publish this folder to the <br> Web","00000008");
			sep.SubItems.Add(null,"Share this folder","00000009");
			
			sep = bbf.Items.Add("Other Places");
			sep.SubItems.Add(null,"My Computer","00000005");
			sep.SubItems.Add(null,"My Documents","00000004");
			sep.SubItems.Add(null,"Shared Documents","00000010");
			sep.SubItems.Add(null,"My Network Places","00000006");
		}

		
		static void aadu(VELTELIX.Web.SlideMenu bbg)
		{
			aadt(bbg);
			bbg.SingleExpand = true;
		}

		
		static void aadv(VELTELIX.Web.SlideMenu bbh)
		{
			bbh.Width = new System.Web.UI.WebControls.Unit("160px");
			bbh.SlidePaneHeight = 80;
			bbh.TopGroup.Style.CssText = "font-size: 12px; cursor: hand; font-family: arial";
			
			VELTELIX.Web.MenuItem sfq;
			sfq = bbh.LookItems.TopLevelItem;
			sfq.NormalStyle.CssText = "background-color:White;border-bottom-color:#dddddd;border-bottom-style:solid;border-bottom-width:1px;color:#000099;";
			sfq.Height = 22;
			sfq.SelectedStyle.CssText = "background-color:#CDE6F7;color:#000099;";
			sfq.LeftIcon.Url ="00020007";
			sfq.LeftIcon.ExpandedUrl = "00020006";
			
			sfq = bbh.LookItems.Default;
			sfq.Text.NoWrap = false;
			sfq.Text.Padding.Left = 20;

			bbh.Items.Add("News Headline 1").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
			bbh.Items.Add("News Headline 2").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
			bbh.Items.Add("News Headline 3").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
			bbh.Items.Add("News Headline 4").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
		}

		
		static void aadw(VELTELIX.Web.SlideMenu bbi)
		{
			bbi.Width = new System.Web.UI.WebControls.Unit("200px");
			bbi.SlidePaneHeight = 170;
			
			VELTELIX.Web.MenuItem sfj;
			string sep;
			sfj = bbi.LookItems.TopGroup;
			sfj.SubMenu.Style.CssText = "border-right: #002d96 1px solid; border-top: #002d96 1px solid; font-weight: bold; font-size: 11px; border-left: #002d96 1px solid; cursor: hand; font-family: tahoma";

			//Top level item
			sfj = bbi.LookItems.TopLevelItem;
			sfj.Height = 31;
			sfj.HoverStyle.CssText = "border-bottom: #002d96 1px solid";
			sfj.NormalStyle.CssText = "border-bottom: #002d96 1px solid";
			sfj.LeftIcon.Padding.Left = 6;
			sfj.Image.Url = "00000500";
			sfj.Image.HoverUrl = "00000501";
			sfj.Image.ExpandedUrl = "00000502";
			sfj.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			sfj.SubMenu.Style.CssText = "padding-right: 10px; padding-left: 10px; font-size: 11px; padding-bottom: 2px; padding-top: 2px; border-bottom: #002d96 1px solid; font-family: tahoma";
			
			//Default level item
			sfj = bbi.LookItems.Default;
			sfj.Height = 20;
			sfj.LeftIcon.Padding.Right= 5;
			sfj.HoverStyle.CssText = "font-weight: normal; text-decoration: underline";
			sfj.NormalStyle.CssText = "font-weight: normal; text-decoration: none";

			//Plain text item
			sfj = new VELTELIX.Web.MenuItem();
			sfj.ItemID = "plain_text";
			sfj.NormalStyle.CssText = "font-weight: normal;";
			sfj.Height = 20;
			sfj.LeftIcon.Padding.Right= 5;
			sfj.Text.NoWrap = false;
			bbi.LookItems.Add(sfj);

			
			sep = "Place an VELTELIX.Web {0} at here. See the full demo at <a href=\"http://www.vendor-demos.example/Demo/Default.aspx?id=SlideMenu_Outlook2003\" target=\"_blank\">here</a>.";
			
			//Top Items
			VELTELIX.Web.MenuItem sfk;
			sfk = bbi.Items.Add("Mail");
			sfk.LeftIcon.Url = "00000506";
			sfk.SubItems.Add("Drafts").LeftIcon.Url = "00030404";
			sfk.SubItems.Add("Inbox").LeftIcon.Url = "00030408";
			sfk.SubItems.Add("Journal").LeftIcon.Url = "00030409";
			sfk.SubItems.Add("Junk E-mail").LeftIcon.Url = "00030410";
			sfk.SubItems.Add("Notes").LeftIcon.Url = "00030414";
			sfk.SubItems.Add("Outbox").LeftIcon.Url = "00030415";
			sfk.SubItems.Add("Sent Items").LeftIcon.Url = "00030416";
			sfk.SubItems.Add("Tasks").LeftIcon.Url = "00030418";

			sfk = bbi.Items.Add("Calendar");
			sfk.LeftIcon.Url = "00000503";
			sfk.SubItems.Add(string.Format(sep,"Calendar")).LookID = "plain_text";

			sfk = bbi.Items.Add("Contacts");
			sfk.LeftIcon.Url = "00000504";
			sfk.SubItems.Add("Address Cards").LeftIcon.Url = "00030402";
			sfk.SubItems.Add("Detailed Address Cards").LeftIcon.Url = "00030402";
			sfk.SubItems.Add("Phone List").LeftIcon.Url = "00030402";
			sfk.SubItems.Add("By Category").LeftIcon.Url = "00030402";
			sfk.SubItems.Add("By Company").LeftIcon.Url = "00030402";
			sfk.SubItems.Add("By Location").LeftIcon.Url = "00030402";
			sfk.SubItems.Add("By Follow-up Flag").LeftIcon.Url = "00030402";

			sfk = bbi.Items.Add("Tasks");
			sfk.LeftIcon.Url = "00000508";
			sfk.SubItems.Add("Simple List").LeftIcon.Url = "00030418";
			sfk.SubItems.Add("Detailed List").LeftIcon.Url = "00030418";
			sfk.SubItems.Add("Active Tasks").LeftIcon.Url = "00030418";
			sfk.SubItems.Add("Next Seven Days").LeftIcon.Url = "00030418";
			sfk.SubItems.Add("Overdue Tasks").LeftIcon.Url = "00030418";

			sfk = bbi.Items.Add("Folders");
			sfk.LeftIcon.Url = "00000505";
			sfk.SubItems.Add(string.Format(sep,"TreeView")).LookID = "plain_text";
		}

		
		static void aadx(VELTELIX.Web.SlideMenu bbj, bool bbk)
		{
			//Menu
			bbj.Width = new System.Web.UI.WebControls.Unit("160px");
			bbj.SingleExpand = false;
			bbj.TopGroup.Style.CssText = "font-weight: bold; font-size: 12px; cursor: hand; color: #cccccc; font-family: verdana";
			bbj.TopGroup.ItemSpacing=1;

			//Top Level Items
			VELTELIX.Web.MenuItem sfk;
			sfk = bbj.LookItems.TopLevelItem;
			sfk.Height = 22;
			if ( bbk == true)
		    {
			   sfk.NormalStyle.CssText = "padding-left: 5px; color:Lavender; background-color: #3b3b3b";
			   sfk.HoverStyle.CssText = "padding-left: 5px; color: white; background-color: #0066ff";
  			   sfk.SubMenu.Style.CssText = "font-family:Arial;font-size:12px;font-weight:bold;";
		    }
		    else 
		    {
				sfk.NormalStyle.CssText = "padding-left: 5px; color: black; background-color: #cccccc";
				sfk.HoverStyle.CssText = "padding-left: 5px; color: white; background-color: #cccccc";
				sfk.SubMenu.Style.CssText = "font-family:Arial;font-size:12px;font-weight:bold;";
		    }

		    sfk.SubMenu.ItemSpacing=1;
			sfk.LeftIcon.Url = "00020009";
			sfk.LeftIcon.ExpandedUrl = "00020008";
			
			//Default
			sfk = bbj.LookItems.Default;
			sfk.Height = 22;
			if ( bbk == true)
			{
			   sfk.HoverStyle.CssText = "padding-left: 15px; color: #0066ff; background-color: #cccccc";
				sfk.NormalStyle.CssText = "padding-left: 15px; color: white; background-color: #bbbbbb";
			}
			else 
			{
				sfk.HoverStyle.CssText = "padding-left: 15px; color: white; background-color: #cccccc";
				sfk.NormalStyle.CssText = "padding-left: 15px; color: black; background-color: #f0f0f0";
			}

			//Items
			VELTELIX.Web.MenuItem sep;
			sep = bbj.Items.Add("Category 1");
			sep.SubItems.Add("Child Item 1");
			sep.SubItems.Add("Child Item 2");
			sep.SubItems.Add("Child Item 3");
			
			sep = bbj.Items.Add("Category 2");
			sep.SubItems.Add("Child Item 1");
			sep.SubItems.Add("Child Item 2");
			sep.SubItems.Add("Child Item 3");
			
			sep = bbj.Items.Add("Category 3");
			sep.SubItems.Add("Child Item 1");
			sep.SubItems.Add("Child Item 2");
			sep.SubItems.Add("Child Item 3");
		}

		
		static void aady(VELTELIX.Web.SlideMenu bbl)
		{
			//Menu
			bbl.Width = new System.Web.UI.WebControls.Unit("220px");
			bbl.SingleExpand = false;
			
			//Items
			VELTELIX.Web.MenuItem  sep;
			sep = bbl.Items.Add("My Account");
			sep.SubItems.Add("email and password");
			sep.SubItems.Add("my address book");
			sep.SubItems.Add("Shipping preferences");
			sep.SubItems.Add("subscriptions");
			sep = bbl.Items.Add("My Orders");
			sep.SubItems.Add("order status");
			sep.SubItems.Add("most recent orders");
			sep.SubItems.Add("orders in past 6 months");
			sep.SubItems.Add("all orders");
			sep.SubItems.Add("returns");
			sep = bbl.Items.Add("My Support");
			sep.SubItems.Add("customer support");
			sep.SubItems.Add("community forum");
			sep.SubItems.Add("service contract");

			//Top group
			VELTELIX.Web.MenuItem  sfk;
			sfk= bbl.LookItems.TopGroup;
			sfk.SubMenu.Style.CssText = "border-right: #beb6a4 1px solid; font-weight: bold; font-size: 12px; border-left: #beb6a4 1px solid; cursor: hand; color: #4a4a44; font-family: verdana";
			sfk.SubMenu.LeftIconCellWidth = 10;

			//Top level items
			sfk = bbl.LookItems.TopLevelItem;
			sfk.Height = 30;
			sfk.Image.Url = "00000600";
			sfk.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			sfk.SubMenu.Style.CssText = "color:#555544;font-family:Verdana;font-size:12px;font-weight:normal;";
			sfk.SubMenu.LeftIconCellWidth = 10;

			//Default
			sfk= bbl.LookItems.Default;
			sfk.Height = 34;
			sfk.Image.Url = "00000601";
			sfk.Image.HoverUrl = "00000602";
			sfk.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
		}

		
		static void aadz()
		{
			VELTELIX.Web.TabStrip sft;
		
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaea(sft);
			sxoq["Simple_Gray"] = sft;
			sft.DesignOptions.Description = "<b>Simple_Gray</b> achieves a simple tab strip only using CSS styles.";
			
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaeb(sft,false);
			sxoq["WindowsXP"] = sft;
			sft.DesignOptions.Description = "<b>WindowsXP</b> replicates Windows XP style tab strip.";

			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaeb(sft,true);
			sxoq["WindowsXP_MultiRow"] = sft;
			sft.DesignOptions.Description = "<b>WindowsXP_MultiRow</b> replicates Windows XP multi-row style tab strip.";
			
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaec(sft,false);
			sxoq["WindowsMCE"] = sft;
			sft.DesignOptions.Description = "<b>WindowsMCE</b> replicates Windows Media Center Edition style tab strip.";

			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaec(sft,true);
			sxoq["WindowsMCE_MultiRow"] = sft;
			sft.DesignOptions.Description = "<b>WindowsMCE_MultiRow</b> replicates Windows Media Center Edition multi-row style tab strip.";
			
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaed(sft,false);
			sxoq["WindowsVista"] = sft;
			sft.DesignOptions.Description = "<b>WindowsMCE</b> replicates Windows Vista style tab strip.";

			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaed(sft,true);
			sxoq["WindowsVista_MultiRow"] = sft;
			sft.DesignOptions.Description = "<b>WindowsMCE_MultiRow</b> replicates Windows Vista style multi-row tab strip.";
			
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaee(sft);
			sxoq["VS2005"] = sft;
			sft.DesignOptions.Description = "<b>VS2005</b> replicates Visual Studio 2005 code editor tab strip with overlapping corners.";
			sft.DesignOptions.BackColor= System.Drawing.Color.FromArgb(239,235,222);

			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaej(sft,true);
			sxoq["VS2005_2"] = sft;
			sft.DesignOptions.Description = "<b>VS2005_2</b> replicates Visual Studio 2005 style tab strip with two rows.";
			sft.DesignOptions.BackColor= System.Drawing.Color.FromArgb(239,235,222);

			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaej(sft,false);
			sxoq["VS2005_3"] = sft;
			sft.DesignOptions.Description = "<b>VS2005_3</b> is similar to <b>VS2005_2</b> but aligns to the right.";
			sft.DesignOptions.BackColor= System.Drawing.Color.FromArgb(239,235,222);

			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaei(sft);
			sxoq["Windows2K"] = sft;
			sft.DesignOptions.Description = "<b>Windows2K</b> replicates Windows 2000 style tab strip.";
			sft.DesignOptions.BackColor= System.Drawing.Color.FromArgb(212,208,200);
			
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaef(sft);
			sxoq["Style1"] = sft;
			sft.DesignOptions.Description = "Similar to <b>VS2005</b> but with different color scheme.";
			
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaeg(sft);
			sxoq["Style2"] = sft;
			sft.DesignOptions.Description = "Similar to <b>Style1</b> but with two rows.";
			
			sft = new VELTELIX.Web.TabStrip();
			sft.ApplySkinOverride();
			aaeh(sft);
			sxoq["Style3"] = sft;
			sft.DesignOptions.Description = "A simple and clean tab strip.";
			
		}

		
		static void aaea(VELTELIX.Web.TabStrip bbm)
		{
			bbm.Width=new System.Web.UI.WebControls.Unit(350);

			VELTELIX.Web.TabItem sft,sgk;
			sft = bbm.LookItems.TopGroup;
			sft.SubGroup.Style.CssText="background-color:white;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;color:black;cursor:hand;font-family:verdana;font-size:9pt;padding-left:2px;padding-right:2px;padding-top:2px;";
			
			sgk = bbm.LookItems.Default;
			sgk.NormalStyle.CssText="PADDING-RIGHT: 2px; PADDING-LEFT: 2px; PADDING-BOTTOM: 4px; PADDING-TOP: 4px";
			sgk.HoverStyle.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 1px; BORDER-TOP: #999999 1px solid; PADDING-LEFT: 1px; PADDING-BOTTOM: 5px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 2px; POSITION: relative; TOP: 1px; BACKGROUND-COLOR: #f1f1f1; BORDER-BOTTOM-STYLE: none";
			sgk.SelectedStyle.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 1px; BORDER-TOP: #999999 1px solid; PADDING-LEFT: 1px; PADDING-BOTTOM: 5px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 2px; POSITION: relative; TOP: 1px; BACKGROUND-COLOR: white; BORDER-BOTTOM-STYLE: none";
			sgk.DisabledStyle.CssText="background-color:transparent;color:gray;padding-bottom:4px;padding-left:2px;padding-right:2px;padding-top:4px;";
			sgk.SubGroup.Style.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 2px; PADDING-LEFT: 2px; FONT-SIZE: 9pt; BORDER-LEFT: #999999 1px solid; CURSOR: hand; COLOR: black; PADDING-TOP: 2px; BORDER-BOTTOM: #999999 1px solid; FONT-FAMILY: verdana; BACKGROUND-COLOR: white";
			sgk.SubGroup.ItemSpacing=3;
			
			VELTELIX.Web.TabItem sep;
			sep = bbm.Items.Add("Furniture");
			sep = bbm.Items.Add("Appliance");
			sep = bbm.Items.Add("Electronics");
			sep = bbm.Items.Add("Services");
		}

		
		static void aaeb(VELTELIX.Web.TabStrip bbn, bool bbo)
		{
			
			if ( bbo == true )
			{
				bbn.MultiRow = true;
				bbn.Width = new System.Web.UI.WebControls.Unit("400px");
			    bbn.RowSpacing = -3;
			}
			
			VELTELIX.Web.TabItem sft;
			
			sft = bbn.LookItems.Default;
			sft.Height = 21;
			sft.NormalStyle.CssText="position: relative; top: 2px; background-image: url(00010001); background-repeat: repeat-x";
			sft.HoverStyle.CssText="position: relative; top: 2px; background-image: url(00010002); background-repeat: repeat-x";
			sft.SelectedStyle.CssText="background-image: url(00010003); background-repeat: repeat-x";
			sft.LeftIcon.Url="00010004";
			sft.LeftIcon.HoverUrl="00010006";
			sft.LeftIcon.SelectedUrl="00010008";
			sft.RightIcon.Url="00010005";
			sft.RightIcon.HoverUrl="00010007";
			sft.RightIcon.SelectedUrl="00010009";
			sft.Text.Padding.Top= 1;
			sft.Text.Padding.Bottom= 2;
			sft.SubGroup.Style.CssText="background-image:url(00010000);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:'Microsoft Sans Serif', Verdana;font-size:8.25pt;";
			sft.SubGroup.ItemSpacing=1;
		
			
			if ( bbo == true )
			{
			    bbn.Items.Add("General").Width = 120;
			    bbn.Items.Add("Computer Name").Width = 153;
			    bbn.Items.Add("Hardware").Width = 124;
			    bbn.Items.Add("Advanced").Width = 124;
			    bbn.Items.Add("Automatic Updates").Width = 163;
			    bbn.Items.Add("Remote").Width = 110;
			}
			else 
			{
				bbn.Items.Add("Themes");
				bbn.Items.Add("Desktop");
				bbn.Items.Add("Screen Saver");
				bbn.Items.Add("Appearance");
				bbn.Items.Add("Settings");
			}

		}

		
		static void aaec(VELTELIX.Web.TabStrip bbp, bool bbq)
		{

			if ( bbq == true )
			{
				bbp.MultiRow = true;
				bbp.Width = new System.Web.UI.WebControls.Unit("400px");
			    bbp.RowSpacing = -3;
			}
			
			VELTELIX.Web.TabItem sft;
			
			sft = bbp.LookItems.Default;
			sft.Height = 21;
			sft.NormalStyle.CssText="position: relative; top: 2px; background-image: url(00010401); background-repeat: repeat-x";
			sft.HoverStyle.CssText="position: relative; top: 2px; background-image: url(00010402); background-repeat: repeat-x";
			sft.SelectedStyle.CssText="background-image: url(00010403); background-repeat: repeat-x";
			sft.LeftIcon.Url="00010404";
			sft.LeftIcon.HoverUrl="00010406";
			sft.LeftIcon.SelectedUrl="00010408";
			sft.RightIcon.Url="00010405";
			sft.RightIcon.HoverUrl="00010407";
			sft.RightIcon.SelectedUrl="00010409";
			sft.Text.Padding.Top= 1;
			sft.Text.Padding.Bottom= 2;
			sft.SubGroup.Style.CssText="background-image:url(00010410);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:'Microsoft Sans Serif',Verdana;font-size:8.25pt;";
			sft.SubGroup.ItemSpacing=1;
			
			
			if ( bbq == true )
			{
			    bbp.Items.Add("General").Width = 120;
			    bbp.Items.Add("Computer Name").Width = 153;
			    bbp.Items.Add("Hardware").Width = 124;
			    bbp.Items.Add("Advanced").Width = 124;
			    bbp.Items.Add("Automatic Updates").Width = 163;
			    bbp.Items.Add("Remote").Width = 110;
			}
			else 
			{
				bbp.Items.Add("Themes");
				bbp.Items.Add("Desktop");
				bbp.Items.Add("Screen Saver");
				bbp.Items.Add("Appearance");
				bbp.Items.Add("Settings");
			}

		}

		
		static void aaed(VELTELIX.Web.TabStrip bbr, bool bbs)
		{

			if ( bbs == true )
			{
				bbr.MultiRow = true;
				bbr.Width = new System.Web.UI.WebControls.Unit("400px");
			    bbr.RowSpacing = -3;
			}
			
			VELTELIX.Web.TabItem sft;
			
			sft = bbr.LookItems.Default;
			sft.Height = 21;
			sft.NormalStyle.CssText="position: relative; top: 2px; background-image: url(00010501); background-repeat: repeat-x";
			sft.HoverStyle.CssText="position: relative; top: 2px; background-image: url(00010502); background-repeat: repeat-x";
			sft.SelectedStyle.CssText="background-image: url(00010503); background-repeat: repeat-x";
			sft.LeftIcon.Url="00010504";
			sft.LeftIcon.HoverUrl="00010506";
			sft.LeftIcon.SelectedUrl="00010508";
			sft.RightIcon.Url="00010505";
			sft.RightIcon.HoverUrl="00010507";
			sft.RightIcon.SelectedUrl="00010509";
			sft.Text.Padding.Top= 1;
			sft.Text.Padding.Bottom= 2;
			sft.SubGroup.Style.CssText="background-image:url(00010510);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:'Microsoft Sans Serif',Verdana;font-size:8.25pt;";
			sft.SubGroup.ItemSpacing=1;

			if ( bbs == true )
			{
			    bbr.Items.Add("General").Width = 120;
			    bbr.Items.Add("Computer Name").Width = 153;
			    bbr.Items.Add("Hardware").Width = 124;
			    bbr.Items.Add("Advanced").Width = 124;
			    bbr.Items.Add("Automatic Updates").Width = 163;
			    bbr.Items.Add("Remote").Width = 110;
			}
			else 
			{
				bbr.Items.Add("Themes");
				bbr.Items.Add("Desktop");
				bbr.Items.Add("Screen Saver");
				bbr.Items.Add("Appearance");
				bbr.Items.Add("Settings");
			}

		}

		
		static void aaee(VELTELIX.Web.TabStrip bbt)
		{
			VELTELIX.Web.TabItem sft;
			sft = bbt.LookItems.Default;
			sft.LeftIcon.Url="00010201";
			sft.LeftIcon.SelectedUrl="00010204";
			sft.RightIcon.Url="00010203";
			sft.RightIcon.SelectedUrl="00010206";
			sft.Image.Url="00010202";
			sft.Image.SelectedUrl="00010205";
			sft.Image.Mode=VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sft.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			sft.SubGroup.Style.CssText = "font-family: tahoma; font-size: 8pt; background-image: url(00010200); background-repeat: repeat-x; cursor: hand;";
			sft.SubGroup.OverlapDepth=8;
			
			bbt.Items.Add("Themes");
            bbt.Items.Add("Desktop");
            bbt.Items.Add("Screen Saver"); 
		}

		
		static void aaef(VELTELIX.Web.TabStrip bbu)
		{
			VELTELIX.Web.TabItem sft;
			sft = bbu.LookItems.Default;
			sft.LeftIcon.Url="00010221";
			sft.LeftIcon.SelectedUrl="00010224";
			sft.RightIcon.Url="00010223";
			sft.RightIcon.SelectedUrl="00010226";
			sft.Image.Url="00010222";
			sft.Image.SelectedUrl="00010225";
			sft.Image.Mode=VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sft.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			sft.SubGroup.Style.CssText = "font-family: tahoma; font-size: 8pt; background-image: url(00010220); background-repeat: repeat-x; cursor: hand;";
			sft.SubGroup.OverlapDepth=8;
			sft.NormalStyle.CssText="color: #606060";
			sft.SelectedStyle.CssText="color: #2f4761; font-weight: bold;";
			
			bbu.Items.Add("Themes");
            bbu.Items.Add("Desktop");
            bbu.Items.Add("Screen Saver"); 
		}

		
		static void aaeg(VELTELIX.Web.TabStrip bbv)
		{
			VELTELIX.Web.TabItem sft;
			sft = bbv.LookItems.TopGroup;
			sft.SubGroup.OverlapDepth = 8;
			sft.SubGroup.Style.CssText="background-image:url(00010220);background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;";
			
			VELTELIX.Web.TabItem sgk, sgl;
			sgk = bbv.LookItems.TopLevelItem;
			sgk.Image.BackgroundRepeat=VELTELIX.Web.BackgroundRepeat.RepeatX;
			sgk.Image.Mode=VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sgk.Image.Url="00010222";
			sgk.Image.SelectedUrl="00010225";
			sgk.LeftIcon.Url="00010221";
			sgk.LeftIcon.SelectedUrl="00010224";
			sgk.RightIcon.Url="00010223";
			sgk.RightIcon.SelectedUrl="00010226";
			sgk.NormalStyle.CssText="color: #606060";
			sgk.SelectedStyle.CssText="color:#2f4761;font-weight:bold;";
			sgk.SubGroup.ItemSpacing=5;
			sgk.SubGroup.Style.CssText="background-image:url(00010220);background-position-y:bottom;background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;padding-bottom:4px;padding-left:5px;padding-right:5px;padding-top:4px;";
			
			sgl = bbv.LookItems.Default;
			sgl.NormalStyle.CssText="color: #606060; text-decoration: none";
			sgl.HoverStyle.CssText="color:#2f4761;text-decoration:underline;";
			sgl.SelectedStyle.CssText="color:#2f4761;font-weight:bold;";
			sgl.SubGroup.ItemSpacing=5;
			sgl.SubGroup.Style.CssText="background-image:url(00010220);background-position-y:bottom;background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;padding-bottom:4px;padding-left:5px;padding-right:5px;padding-top:4px;";
			
			VELTELIX.Web.TabItem seq;
			seq = bbv.Items.Add("Themes");
			seq.SubItems.Add("Winows XP");
			seq.SubItems.Add("Windows Classic");
			seq = bbv.Items.Add("Desktop");
			seq.SubItems.Add("Background");
			seq.SubItems.Add("Customize");
			seq = bbv.Items.Add("Screen Saver");
			seq.SubItems.Add("None");
			seq.SubItems.Add("3D Text");
		}

		
		static void aaeh(VELTELIX.Web.TabStrip bbw)
		{
			VELTELIX.Web.TabItem sft;
			sft = bbw.LookItems.Default;
			sft.Height = 21;
			sft.NormalStyle.CssText="background-image: url(00010602); background-repeat: repeat-x; font-weight: normal; color: black;";
			sft.SelectedStyle.CssText="background-image: url(00010603); background-repeat: repeat-x; font-weight: bold; color: #ff7e00;";
			sft.LeftIcon.Url="00010604";
			sft.LeftIcon.SelectedUrl="00010605";
			sft.RightIcon.Url="00010606";
			sft.RightIcon.SelectedUrl="00010607";
			sft.Text.Padding.Top= 1;
			sft.Text.Padding.Bottom= 2;
			sft.SubGroup.Style.CssText="background-image:url(00010601);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:Verdana;font-size:12px;";
			sft.SubGroup.ItemSpacing=1;
			
			bbw.Items.Add("Themes");
            bbw.Items.Add("Desktop");
            bbw.Items.Add("Screen Saver");
            bbw.Items.Add("Appearance");
            bbw.Items.Add("Settings");

		}

		
		static void aaei(VELTELIX.Web.TabStrip bbx)
		{
			VELTELIX.Web.TabItem sft;
            sft = bbx.LookItems.Default;
            sft.LeftIcon.Url = "00010301";
			sft.LeftIcon.SelectedUrl="00010304";
			sft.RightIcon.Url="00010303";
			sft.RightIcon.SelectedUrl="00010306";
			sft.Image.Url="00010302";
			sft.Image.SelectedUrl="00010305";
			sft.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sft.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			sft.Text.Padding.Top = 3;
			sft.Height=21;
			sft.NormalStyle.CssText="position: relative; top: 2px;";
			sft.SelectedStyle.CssText="position: relative; top: 0px";
			sft.SubGroup.Style.CssText="font-family: tahoma; font-size: 8pt; background-image: url(00010300); background-repeat: repeat-x; cursor: hand;";
			
			bbx.Items.Add("Themes");
            bbx.Items.Add("Desktop");
            bbx.Items.Add("Screen Saver"); 	
          }

		
		static void aaej(VELTELIX.Web.TabStrip bby, bool bbz)
		{
		
		    VELTELIX.Web.TabItem sft, sgm;
			sft = bby.LookItems.TopGroup;
            sft.SubGroup.Style.CssText = "background-image:url(00010200);background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;padding-left:2px;padding-right:2px;";
			sft.SubGroup.OverlapDepth = 8;
            
            sgm = bby.LookItems.TopLevelItem;
            sgm.LeftIcon.Url="00010201";
			sgm.LeftIcon.SelectedUrl="00010204";
			sgm.RightIcon.Url="00010203";
			sgm.RightIcon.SelectedUrl="00010206";
			sgm.Image.Url="00010202";
			sgm.Image.SelectedUrl="00010205";
			sgm.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			sgm.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			sgm.SubGroup.Style.CssText="padding-right: 3px; padding-left: 3px; font-size: 8pt; background-position-y: bottom; background-image: url(00010200); padding-bottom: 1px; cursor: hand; background-repeat: repeat-x; font-family: tahoma; background-color: white";
			sgm.SubGroup.OverlapDepth=8;
			
			VELTELIX.Web.TabItem sgn = bby.LookItems.Default;
			sgn.NormalStyle.CssText = "text-decoration: none";
			sgn.HoverStyle.CssText = "text-decoration: underline";
			sgn.SelectedStyle.CssText = "text-decoration: none";
			sgn.Text.Padding.Top = 2;
			sgn.Text.Padding.Bottom = 3;
			
			VELTELIX.Web.TabItem  seq;

			seq = bby.Items.Add("Themes");
			seq.SubItems.Add("Winows XP");
			seq.SubItems.Add("Windows Classic");
			
			seq = bby.Items.Add("Desktop");
			seq.SubItems.Add("Background");
			seq.SubItems.Add("Customize");
			
			seq = bby.Items.Add("Screen Saver");
			seq.SubItems.Add("None");
			seq.SubItems.Add("3D Text");

			if ( bbz == false )
			  bby.TopLevelItemAlign = VELTELIX.Web.TopLevelItemAlign.Right;
		}

		
		static void aaek()
		{
			VELTELIX.Web.TreeView sfq;	
			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aael(sfq);
			sxor["MSDN"] = sfq;
			sfq.DesignOptions.Description = "<b>MSDN</b> creates tree view that looks like that of <a href='http://msdn.microsoft.com'>msdn.microsoft.com</a>.";
			
			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aaem(sfq, true);
			sxor["MSHelp"] = sfq;
			sfq.DesignOptions.Description = "<b>MSHelp</b> creates tree view that looks like that of Microsoft Document Explorer.";

			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aaem(sfq, false);
			sxor["MSHelp2"] = sfq;
			sfq.DesignOptions.Description = "<b>MSHelp2</b> is similar to MSHelp but with no node images.";

			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aaeo(sfq,false, false);
			sxor["Explorer"] = sfq;
			sfq.DesignOptions.Description = "<b>Explorer</b> replicates Windows Explorer.";

			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aaeo(sfq,true, false);
			sxor["Explorer_WithCheckBox"] = sfq;
			sfq.DesignOptions.Description = "<b>Explorer</b> skin replicates Windows Explorer but with a check box on each node.";

			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aaeo(sfq,false,true);
			sxor["Explorer_FilesOnly"] = sfq;
			sfq.DesignOptions.Description = "<b>Explorer</b> replicates Windows file explorer.";

			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aaep(sfq);
			sxor["Outlook"] = sfq;
			sfq.DesignOptions.Description = "<b>Outlook</b> skin replicates Microsoft Outlook 2003 style folder list with a margin (Margin.Visible is true).";

			sfq = new VELTELIX.Web.TreeView();
			sfq.ApplySkinOverride();
			aaeq(sfq);
			sxor["MSN_Messenger"] = sfq;
			sfq.DesignOptions.Description = "<b>MSN</b> skin replicates MSN Messenger's contact list.";

		}

		
		static void aael(VELTELIX.Web.TreeView bca)
		{
			bca.Width = new System.Web.UI.WebControls.Unit("200px");
			bca.Height = new System.Web.UI.WebControls.Unit("250px");
			VELTELIX.Web.TreeNode sfq = bca.LookNodes.Default;
			sfq.DisabledStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: gray";
			sfq.HoverStyle.CssText="background-color: #cccccc; border-right: #999999 1px solid; padding-right: 1px; border-top: #999999 1px solid; padding-top: 1px; border-left: #999999 1px solid; padding-left: 1px; border-bottom: #999999 1px solid; padding-bottom: 1px;";
			sfq.NormalStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: black";
			sfq.SelectedStyle.CssText="border-right: #999999 1px solid; padding-right: 1px; border-top: #999999 1px solid; padding-left: 1px; padding-bottom: 1px; border-left: #999999 1px solid; padding-top: 1px; border-bottom: #999999 1px solid; background-color: white;";
            sfq.SubGroup.ItemSpacing=2;
            sfq.TextMargin=0;
			
			bca.TopGroup.Style.CssText="font-size: 9pt; font-family: Verdana; color: black; cursor: hand; background-color: #f1f1f1; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px";
			bca.LineImages.PlusMinusOnly = true;

			aaen(bca);
		}

		
		static void aaem(VELTELIX.Web.TreeView bcb, bool bcc)
		{
			bcb.Width = new System.Web.UI.WebControls.Unit("200px");
			bcb.Height = new System.Web.UI.WebControls.Unit("250px");
			bcb.AutoSelectSource = VELTELIX.Web.NavigatorAutoSelectSource.ItemClick;

			VELTELIX.Web.TreeNode sfq = bcb.LookNodes.Default;
			sfq.DisabledStyle.CssText="background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;color:Gray;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			sfq.NormalStyle.CssText="PADDING-RIGHT: 1px; PADDING-LEFT: 1px; PADDING-BOTTOM: 1px; COLOR: black; BORDER-TOP-STYLE: none; PADDING-TOP: 1px; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BACKGROUND-COLOR: transparent; BORDER-BOTTOM-STYLE: none";
			sfq.SelectedStyle.CssText="background-color:#316ac5;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:White;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			bcb.TopGroup.Style.CssText="border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";

			if ( bcc == true )
			{
			   sfq.ImageUrl = "00030203";
			   sfq.ExpandedImageUrl = "00030202";
			   sfq.CollapsedImageUrl = "00030201";
			}

			bcb.LineImages.PlusMinusOnly = false;

			aaen(bcb);

		}

		
		static void aaen(VELTELIX.Web.TreeView bcd)
		{
			VELTELIX.Web.TreeNode sep;
			sep = bcd.Nodes.Add("Welcome to MSDN Library");
			sep.ChildNodes.Add("How to Use the MSDN Library Table of Contents");
			sep = bcd.Nodes.Add("Development Tools and Languages");
			sep.ChildNodes.Add("Visual Studio 2005");
			sep.ChildNodes.Add("Visual Studio.NET");
			sep.ChildNodes.Add(".NET Framework SDK");
			sep = bcd.Nodes.Add(".NET Development");
			sep.ChildNodes.Add(".NET Framework Class Library");
			sep.ChildNodes.Add(".NET Framework SDK");
			sep.ChildNodes.Add("Articles and Overviews");
			bcd.Nodes.Add("Web Development");
			bcd.Nodes.Add("Win32 and COM Development");
			bcd.Nodes.Add("MSDN Library Archive");
		}

		
		static void aaeo(VELTELIX.Web.TreeView bce, bool bcf, bool bcg)
		{
			bce.Width =new  System.Web.UI.WebControls.Unit("200px");
			bce.Height =new  System.Web.UI.WebControls.Unit("250px");
			
			if ( bcf == true)
			{
			    bce.CheckBoxImages.Visible = true;
			    bce.CheckBoxImages.Margin=3;
			}

            VELTELIX.Web.TreeNode sgi = bce.LookNodes.Default;
            
            sgi.ImageUrl="00030301";
            sgi.CollapsedImageUrl = "00030301";
            sgi.ExpandedImageUrl = "00030302";
			sgi.DisabledStyle.CssText="background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;color:Gray;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			sgi.NormalStyle.CssText="PADDING-RIGHT: 1px; PADDING-LEFT: 1px; PADDING-BOTTOM: 1px; COLOR: black; BORDER-TOP-STYLE: none; PADDING-TOP: 1px; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BACKGROUND-COLOR: transparent; BORDER-BOTTOM-STYLE: none";
			sgi.SelectedStyle.CssText="background-color:#316ac5;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:White;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			bce.TopGroup.Style.CssText="border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			
			VELTELIX.Web.TreeNodeCollection sep=null;
			if  ( bcg == true)
				sep = bce.Nodes;
			else  
			{
				VELTELIX.Web.TreeNode se = bce.Nodes.Add("Desktop");
			    se.ImageUrl = "00030303";
			    se.ChildNodes.Add ("My Documents").ImageUrl = "00030304";
			    VELTELIX.Web.TreeNode sek = se.ChildNodes.Add ("My Computer");
			    sek.ImageUrl = "00030305";
			    se.ChildNodes.Add ("My Network Places").ImageUrl = "00030306";
			    se.ChildNodes.Add ("Recycle Bin").ImageUrl = "00030307";
			    VELTELIX.Web.TreeNode sel = sek.ChildNodes.Add ("Local Disk (C:)");
			    sel.ImageUrl = "00030308";
			    sek.ChildNodes.Add ("CD Drive (D:)").ImageUrl = "00030309";
			    sek.ChildNodes.Add ("Control Panel").ImageUrl = "00030310";
			    sep = sel.ChildNodes;
			}

			VELTELIX.Web.TreeNode seq;
			seq = sep.Add ("Documents and Settings");
			seq.ChildNodes.Add ("Administrator");
			seq.ChildNodes.Add ("All Users");
			seq.ChildNodes.Add ("Default User");
            seq = sep.Add ("Program Files");
			seq.ChildNodes.Add ("Common Files");
			seq.ChildNodes.Add ("ComPlus Applications");
			seq.ChildNodes.Add ("Internet Explorer");
			seq.ChildNodes.Add ("MSDN");
            seq = sep.Add ("Windows");
			seq.ChildNodes.Add ("Fonts");
			seq.ChildNodes.Add ("Help");
			seq.ChildNodes.Add ("System32");
		}

		
		static void aaep(VELTELIX.Web.TreeView bch)
		{
			bch.Width = new System.Web.UI.WebControls.Unit("230px");
			bch.Height = new System.Web.UI.WebControls.Unit("260px");
			bch.Margin.Visible = true;
			bch.Margin .Width= 24;
			
			VELTELIX.Web.TreeNode sgi = bch.LookNodes.Default;
			sgi.ImageUrl = "00030407";
			
			sgi.DisabledStyle.CssText="background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;color:Gray;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
            sgi.NormalStyle.CssText="padding-right: 1px; padding-left: 1px; padding-bottom: 1px; color: black; border-top-style: none; padding-top: 1px; border-right-style: none; border-left-style: none; background-color: transparent; border-bottom-style: none";
			sgi.SelectedStyle.CssText="background-color:Silver;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:white;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			bch.TopGroup.Style.CssText="background-image:url('00030417');background-repeat:repeat-y;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:11px;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			
			VELTELIX.Web.TreeNode sep;
			sep = bch.Nodes.Add("Personal Folders");
			sep.ImageUrl = "00030406";
			sep.ChildNodes.Add ("Calendar").ImageUrl = "00030401";
			sep.ChildNodes.Add ("Contacts").ImageUrl = "00030402";
			VELTELIX.Web.TreeNode se;
			se = sep.ChildNodes.Add ("<b>Deleted Items</b>&nbsp;<font color=\"blue\">(25)</font>");
			se.ImageUrl = "00030403";
			se.MarginImageUrl ="00030411";
			se.ChildNodes.Add ("Today");
			se.ChildNodes.Add ("Yesterday");
			se.ChildNodes.Add ("Last Week");
			sep.ChildNodes.Add ("<b>Drafts</b>&nbsp;<font color=\"green\">(1)</font>").ImageUrl = "00030404";
			se = sep.ChildNodes.Add ("<b>Inbox</b>&nbsp;<font color=\"blue\">(3)</font>");
			se.ImageUrl = "00030408";
			se.MarginImageUrl = "00030412";
			se.ChildNodes.Add ("Important");
			se.ChildNodes.Add ("Personal");
			se.ChildNodes.Add ("Support");
			sep.ChildNodes.Add ("Journal").ImageUrl = "00030409";
			sep.ChildNodes.Add ("Junk E-Mail").ImageUrl = "00030410";
			se = sep.ChildNodes.Add ("Notes");
			se.ImageUrl = "00030414";
			se.MarginImageUrl = "00030413";
			sep.ChildNodes.Add ("Outbox").ImageUrl = "00030415";
			sep.ChildNodes.Add ("Sent Items").ImageUrl = "00030416";
			sep.ChildNodes.Add ("Tasks").ImageUrl = "00030418";
			
			sep = bch.Nodes.Add ("Archive Folders");
			sep.ImageUrl = "00030407";
			sep.ChildNodes.Add ("Inbox").ImageUrl = "00030408";
			
		}

		
		static void aaeq(VELTELIX.Web.TreeView bci)
		{
			bci.Width = new System.Web.UI.WebControls.Unit("230px");
			bci.Height = new System.Web.UI.WebControls.Unit("260px");
			bci.LineImages.Visible = false;
			
			bci.TopGroup.Style.CssText="cursor:hand;font-family:Tahoma;font-size:9pt;";

			VELTELIX.Web.TreeNode sgi = bci.LookNodes.Default;
			sgi.ImageUrl = "00030503";
			sgi.CollapsedImageUrl = "00030501";
			sgi.ExpandedImageUrl = "00030502";
			sgi.NormalStyle.CssText = "padding-right: 3px; padding-left: 3px; padding-bottom: 1px; padding-top: 1px";
			sgi.SelectedStyle.CssText = "border-right: #8396c3 1px solid; padding-right: 2px; border-top: #8396c3 1px solid; padding-left: 2px; padding-bottom: 0px; border-left: #8396c3 1px solid; padding-top: 0px; border-bottom: #8396c3 1px solid; background-color: #f2f5fb";
			sgi.SubGroup.ItemSpacing = 4;
			
			VELTELIX.Web.TreeNode sep = bci.Nodes.Add("<b>Online (3)</b>");
			sep.ChildNodes.Add("Contact 1").ImageUrl = "00030503";
			sep.ChildNodes.Add("Contact 2").ImageUrl = "00030503";
			sep.ChildNodes.Add("Contact 3").ImageUrl = "00030503";

			sep = bci.Nodes.Add("<b>Mobile (2)</b>");
			sep.ChildNodes.Add("Contact 4").ImageUrl = "00030504";
			sep.ChildNodes.Add("Contact 5").ImageUrl = "00030504";
	
			sep = bci.Nodes.Add("<b>Offline (4)</b>");
			sep.ChildNodes.Add("Contact 6").ImageUrl = "00030505";
			sep.ChildNodes.Add("Contact 7").ImageUrl = "00030505";
			sep.ChildNodes.Add("Contact 8").ImageUrl = "00030505";
			sep.ChildNodes.Add("Contact 9").ImageUrl = "00030505";
			
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection Menus
		{
			get { return sxoo; }
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection SlideMenus
		{
			get { return sxop; }
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection TabStrips
		{
			get { return sxoq; }
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection GetSkins(NavigatorType bcj)
		{
			switch ( bcj )
			{
				case NavigatorType.TabStrip:
					return sxoq;
				case NavigatorType.SlideMenu:
					return sxop;
				case NavigatorType.TreeView:
					return sxor;
			    case NavigatorType.ToolBar:
					return sxos;
			}
			return sxoo;
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection GetSkins(VELTELIX.Web.BaseNavigator bck)
		{
			return GetSkins(ControlKindResolver.GetNavigatorType(bck));
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string[] GetSkinNames(NavigatorType bcl)
		{
			return GetSkins(bcl).GetDefaultSkinIds();
		}

		
		internal static void ApplyNamedSkin ( NavigatorType bcm, string bcn,VELTELIX.Web.BaseNavigator bco)
		{
			SkinNavigatorCollection sfq = GetSkins(bcm);
			VELTELIX.Web.BaseNavigator sfu = sfq[bcn];
			if ( sfu != null )
			((INavigationBuilder)(bco)).Attach(sfu,null);
		}

		
		public static void RegisterSkin(string bcp, string bcq, NavigatorType bcr)
		{
			if ( bcq == null || bcq == string.Empty)
              throw new System.ArgumentException("A skin ID must be provided.");

			VELTELIX.Web.BaseNavigator sfk = VELTELIX.Web.BaseNavigator.LoadFromFile(bcp,bcr);
			switch ( bcr )
			{
				case NavigatorType.TabStrip:
					sxoq[bcq] = sfk; break;
				case NavigatorType.SlideMenu:
					sxop[bcq] = sfk; break;
				case NavigatorType.TreeView:
					sxor[bcq] = sfk; break;
				case NavigatorType.ToolBar:
					sxos[bcq] = sfk; break;
				default:
					sxoo[bcq] = sfk;  break;
			}
		}
	}
}
