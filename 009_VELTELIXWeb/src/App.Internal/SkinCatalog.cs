/*
 * Builds, when the type is first used, a catalog of preconfigured navigator controls keyed by skin
 * name, with one SkinNavigatorCollection each for menus, slide menus, tab strips, tree views and
 * toolbars. The static constructor creates the five collections and then calls one Add method per
 * control kind. Each Add method creates a fresh control, calls ApplySkinOverride on it and passes
 * it to an Apply helper. The helper sets sizes, look items, CSS text, image values and sample
 * items, and the Add method then stores the control under its key and gives it an HTML
 * description. GetSkins maps a NavigatorType to its collection, ApplyNamedSkin attaches a stored
 * skin to a live navigator through INavigationBuilder, and RegisterSkin loads another skin from a
 * file into the collection for its type. All five collections are static state shared by every
 * caller.
 */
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
	/// <summary>
	/// Every member that holds data is static, so the catalog is one set of collections shared by
	/// all callers. The static constructor fills it once, and RegisterSkin adds to those same
	/// collections afterwards, so a registered skin is visible to every later GetSkins or
	/// ApplyNamedSkin call.
	/// </summary>
	internal class SkinCatalog
	{
		/// <summary>
		/// An instance carries no state of its own. By language rule, creating the first instance
		/// runs the static constructor if no static member was touched before, but every useful
		/// member is reached through the type itself.
		/// </summary>
		public SkinCatalog() { }

		/// <summary>
		/// Menu skins by id. Besides serving NavigatorType.Menu, this is the collection GetSkins
		/// returns for any type its switch does not list, and the one RegisterSkin's default case
		/// writes to, so an unlisted NavigatorType value lands here.
		/// </summary>
		static SkinNavigatorCollection menuSkins;
		/// <summary>
		/// Slide menu skins by id. AddSlideMenuSkins fills it with eight entries, and it is exposed
		/// through SlideMenus as well as GetSkins.
		/// </summary>
		static SkinNavigatorCollection slideMenuSkins;
		/// <summary>
		/// Tab strip skins by id. AddTabStripSkins fills it with fourteen entries, and it is
		/// exposed through TabStrips as well as GetSkins.
		/// </summary>
		static SkinNavigatorCollection tabStripSkins;
		/// <summary>
		/// Tree view skins by id, filled by AddTreeViewSkins. Unlike the menu, slide menu and tab
		/// strip collections, no property returns it, so in this class it is read only through
		/// GetSkins.
		/// </summary>
		static SkinNavigatorCollection treeViewSkins;
		/// <summary>
		/// Toolbar skins by id. The static constructor creates this collection but calls no Add
		/// method for it, so within this class entries reach it only through RegisterSkin with
		/// NavigatorType.ToolBar.
		/// </summary>
		static SkinNavigatorCollection toolBarSkins;

		
		/// <summary>
		/// The runtime runs this once, before the first use of any static member. The five
		/// collections must be created before the Add calls, because each Add method writes into
		/// its field through the indexer and would hit a null reference otherwise. Each collection
		/// is built with the NavigatorType it serves, which is the same value GetSkins and
		/// RegisterSkin switch on.
		/// </summary>
		static SkinCatalog()
		{
			menuSkins = new SkinNavigatorCollection(NavigatorType.Menu);
			slideMenuSkins = new SkinNavigatorCollection(NavigatorType.SlideMenu);
			tabStripSkins = new SkinNavigatorCollection(NavigatorType.TabStrip);
			treeViewSkins = new SkinNavigatorCollection(NavigatorType.TreeView);
			toolBarSkins = new SkinNavigatorCollection(NavigatorType.ToolBar);
			// The four Add calls are independent: each one writes only to its own collection, so
			// their order does not change the resulting catalog.
			AddMenuSkins();
			AddSlideMenuSkins();
			AddTabStripSkins();
			AddTreeViewSkins();
		}

		
		/// <summary>
		/// Builds the twelve built-in menu skins. Every entry follows the same steps: create a new
		/// Menu, call ApplySkinOverride, run one Apply helper, store the menu under its key, then
		/// set its description. Some keys share a helper: "Office2003_XPStyle" and
		/// "Office2003_XPStyle_RTL" both use ApplyMenuOffice2003XPStyle and differ in the
		/// rightToLeft argument and in two properties set afterwards.
		/// </summary>
		static void AddMenuSkins()
		{
			VELTELIX.Web.Menu skin;
			
			// A fresh Menu is created for each skin, so no look or item from one skin carries into
			// the next. ApplySkinOverride runs before the helper, so every property the helper
			// sets is applied after whatever that call changes.
			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuMsdn(skin);
			menuSkins["MSDN"] = skin;
			// Descriptions are HTML fragments with bold, anchor or font tags rather than plain
			// text. Each one is assigned after the control has been stored under its key.
			skin.DesignOptions.Description = "<b>MSDN</b> skin creates menu that looks like that of <a href='http://msdn.microsoft.com'>msdn.microsoft.com</a>.";
			
			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuOffice2003(skin, false);
			menuSkins["Office2003"] = skin;
			skin.DesignOptions.Description = "<b>Office2003</b> skin replicates Office 2003 menu style with side image and glide effects.";
			
			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuOffice2003XPStyle(skin, false);
			menuSkins["Office2003_XPStyle"] = skin;
			skin.DesignOptions.Description = "<b>Office2003_XPStyle</b> skin replicates Microsoft Office 2003 XP Theme mode menu style with side image and glide effects.";
			
			// This uses the same helper as the entry above, but with rightToLeft true. Inside the
			// helpers that flag switches the separator margin side, the text padding side, the
			// side image and the padding of the Default look. RightToLeft and DesignOptions.Left =
			// 150 are then set on the control itself, after the helper has run.
			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuOffice2003XPStyle(skin, true);
			menuSkins["Office2003_XPStyle_RTL"] = skin;
			skin.RightToLeft = true;
			skin.DesignOptions.Left = 150;
			skin.DesignOptions.Description = "<b>Office2003_XPStyle_RTL</b> skin renders from right to left. Start from this skin if you work with Hebrew or Arabic languages.";

			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuOfficeXP(skin);
			menuSkins["OfficeXP"] = skin;
			skin.DesignOptions.Description = "<b>OfficeXP</b> skin replicates Microsoft Office XP menu style with side image and fade effects.";

			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuWindowsVista(skin);
			menuSkins["Windows_Vista"] = skin;
			skin.DesignOptions.Description = "<b>Windows_Vista</b>: Windows Vista style menu. Please maximize Menu Builder for better viewing this menu.";

			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuRoundCorners(skin);
			menuSkins["RoundCorners"] = skin;
			skin.DesignOptions.Description = "<b>RoundCorners</b>: RoundCorners uses images and CSS style to implement a menu with round corners.";
			
			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuSimple3D(skin);
			menuSkins["Simple3D"] = skin;
			skin.DesignOptions.Description = "<b>Simple3D</b> uses CSS border attributes to implement a 3D looking menu.";

			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuRedTabs(skin);
			menuSkins["RedTabs"] = skin;
			skin.DesignOptions.Description = "<b>RedTabs</b> uses horizontal sub menu to achieve a tab style menu.";
			
			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuStyle1(skin);
			menuSkins["Style1"] = skin;
			skin.DesignOptions.Description = "<b>Style1</b>: simple and clean. This skin features normal style, hover style and selected style.";

			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuStyle2(skin);
			menuSkins["Style2"] = skin;
			skin.DesignOptions.Description = "<b>Style2</b>: another simple style.";

			skin = new VELTELIX.Web.Menu();
			skin.ApplySkinOverride();
			ApplyMenuStyle3(skin);
			menuSkins["Style3"] = skin;
			skin.DesignOptions.Description = "<b>Style3</b>: another simple style.";

		}

		
		/// <summary>
		/// Sets up the "MSDN" menu: 360px wide, with a Default look that carries all four state
		/// styles and the submenu box, a thin gray separator look, and four sample top-level items.
		/// Only "Download" has children. This helper styles Default and Separator only and assigns
		/// nothing to TopLevelItem.
		/// </summary>
		static void ApplyMenuMsdn(VELTELIX.Web.Menu menu)
		{
			VELTELIX.Web.MenuItem defaultLook;
			
			menu.Width =new  System.Web.UI.WebControls.Unit("360px");
			defaultLook = menu.LookItems.Default;
			defaultLook.NormalStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 5px; padding-left: 5px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: black";
			// Hover trades one pixel of padding for a one-pixel border on each side. Normal has
			// 5px left/right and 2px top/bottom with no border; hover has 4px and 1px plus a 1px
			// #999999 border. Since 4+1 = 5 and 1+1 = 2, the item box keeps its size when the
			// border appears. Keep these pairs in step if either value changes.
			defaultLook.HoverStyle.CssText="background-color: #cccccc; border-right: #999999 1px solid; padding-right: 4px; border-top: #999999 1px solid; padding-top: 1px; border-left: #999999 1px solid; padding-left: 4px; border-bottom: #999999 1px solid; padding-bottom: 1px; ";
			defaultLook.DisabledStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 5px; padding-left: 5px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: gray";
			// Selected uses the same 4px/1px padding and 1px border as hover, so moving between
			// hover and selected does not shift the text. Only the background changes, from
			// #cccccc to white.
			defaultLook.SelectedStyle.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 4px; BORDER-TOP: #999999 1px solid; PADDING-LEFT: 4px; PADDING-BOTTOM: 1px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 1px; BORDER-BOTTOM: #999999 1px solid; BACKGROUND-COLOR: white; ";
			// The submenu box style sets font, colour, cursor, border and padding for the whole
			// dropdown. ItemSpacing 3 and LeftIconCellWidth 12 below set the gap between entries
			// and the width of the icon column.
			defaultLook.SubMenu.Style.CssText="font-size: 9pt; font-family: Verdana; color: black; cursor: hand; background-color: #f1f1f1; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px";
			defaultLook.SubMenu.ItemSpacing=3;
			defaultLook.SubMenu.LeftIconCellWidth=12;
			
			VELTELIX.Web.MenuItem separatorLook;
			separatorLook = menu.LookItems.Separator;
			// The separator look is a 1px by 1px gray box with a 2px margin on every side.
			separatorLook.NormalStyle.CssText="width: 1px; height: 1px; background-color: gray; margin: 2px";
			
			// item is reassigned on each Add, so only its last value, "Download", receives
			// children. "My MSDN" is added without keeping the returned item.
			VELTELIX.Web.MenuItem  item = menu.Items.Add("MSDN Home");
			item = menu.Items.Add("Library");
			item = menu.Items.Add("Download");
			item.SubItems.Add("Developer Downloads");
			item.SubItems.Add("Subscriber Downloads");
			item.SubItems.Add("Microsoft Download Center");
			menu.Items.Add("My MSDN");
		
		}

		
		/// <summary>
		/// Builds the "Office2003" look on the given menu, and is also the base that
		/// ApplyMenuOffice2003XPStyle and ApplyMenuOfficeXP call first and then partly overwrite.
		/// rightToLeft mirrors only two spacing values: which side gets the separator margin and
		/// which side gets the text padding. The top-level and Default looks get parallel settings:
		/// top-to-bottom glide effects, side image "Office2003SideBar", a 25-wide icon column and
		/// height 24. The menu receives two sample items, "Format" with a nested "Font" submenu,
		/// and "Layout".
		/// </summary>
		static void ApplyMenuOffice2003(VELTELIX.Web.Menu menu, bool rightToLeft)
		{
			// CheckIconUrl is set here. ApplyMenuOffice2003XPStyle replaces it at its end, while
			// ApplyMenuOfficeXP keeps it.
			menu.CheckIconUrl = "OfficeCheckIcon";
			menu.Width = System.Web.UI.WebControls.Unit.Parse("200px");
			VELTELIX.Web.MenuItem topLevelLook;
			topLevelLook = menu.LookItems.TopLevelItem;
			topLevelLook.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;";
			// Top-level hover swaps 1px of padding for a 1px #316ac5 border. Normal has 5px
			// left/right and 1px top/bottom; hover has 4px and 0px plus the border, so 4+1 = 5 and
			// 0+1 = 1 and the item keeps its size. Selected repeats the hover geometry with a
			// white background.
			topLevelLook.HoverStyle.CssText = "background-color:#c1d2ee;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			topLevelLook.SelectedStyle.CssText = "background-color:white;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			topLevelLook.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;color:lightgrey";
			topLevelLook.SubMenu.Style.CssText = "background-color:#fcfcf9;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			// Expand and collapse both use GlideTopToBottom on the top-level dropdown. The Default
			// look below gets the same pair, and ApplyMenuOfficeXP later replaces both types with
			// Fade.
			topLevelLook.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			topLevelLook.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			topLevelLook.SubMenu.SideImage="Office2003SideBar";
			topLevelLook.SubMenu.ItemSpacing=3;
			// LeftIconCellWidth 25 sets the icon column of the dropdown. The 30px separator margin
			// and the 30px text padding further down are separate values, so changing this width
			// does not move them.
			topLevelLook.SubMenu.LeftIconCellWidth = 25;
			topLevelLook.Height = 24;
			
			VELTELIX.Web.MenuItem separatorLook;
			separatorLook = menu.LookItems.Separator;
			// The separator is indented 30px from one side: margin-right when rightToLeft is true,
			// margin-left otherwise. Both branches assign the same property, so exactly one CSS
			// string is in effect.
			if ( rightToLeft == true )	
			separatorLook.Styles.Normal.CssText = "background-color:#c5c2b8;height:1px;margin-right:30px;width:1px;";
			else 
			separatorLook.Styles.Normal.CssText = "background-color:#c5c2b8;height:1px;margin-left:30px;width:1px;";
						
			VELTELIX.Web.MenuItem defaultLook;
			defaultLook = menu.LookItems.Default;
			defaultLook.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;";
			// Default items pair padding with border the same way. Normal is 2px left, 5px right
			// and 1px top; hover is 1px left, 4px right and 0px top plus a 1px border, giving 1+1
			// = 2 and 4+1 = 5. The left padding is smaller than on top-level items, where normal
			// left padding is 5px.
			defaultLook.HoverStyle.CssText = "background-color:#c1d2ee;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
			defaultLook.SelectedStyle.CssText = "background-color:white;border-bottom-color:#316ac5;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#316ac5;border-left-style:solid;border-left-width:1px;border-right-color:#316ac5;border-right-style:solid;border-right-width:1px;border-top-color:#316ac5;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
			defaultLook.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;color:lightgrey";
			defaultLook.SubMenu.Style.CssText = "background-color:#fcfcf9;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			defaultLook.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			defaultLook.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.GlideTopToBottom;
			defaultLook.SubMenu.SideImage="Office2003SideBar";
			defaultLook.SubMenu.ItemSpacing=3;
			defaultLook.SubMenu.LeftIconCellWidth = 25;
			// The 30px text padding goes on Left when reading right to left and on Right
			// otherwise. The other side is not assigned here.
			if ( rightToLeft == true )	
			defaultLook.Text.Padding.Left = 30;
			else 
			defaultLook.Text.Padding.Right = 30;
			defaultLook.Height = 24;


			// Sample content. "Format" gets a flat list of children split into groups by
			// AddSeparator calls, and its "Font" child nests three more entries.
			VELTELIX.Web.MenuItem  formatItem = menu.Items.Add("Format");
			formatItem.SubItems.Add("Styles...");
			formatItem.SubItems.AddSeparator();
			// This Add overload receives null, the display text and an eight-digit string. "Bold"
			// and "More Items" use a two-argument form that passes only null and the text.
			formatItem.SubItems.Add(null,"Foreground Color...","00000101");
			formatItem.SubItems.Add(null,"Background Color...","00000100");
			formatItem.SubItems.AddSeparator();
			VELTELIX.Web.MenuItem subItem;
			subItem = formatItem.SubItems.Add("Font");
			subItem.SubItems.Add(null,"Bold");
			subItem.SubItems.Add("Italic");
			subItem.SubItems.Add("Underline");
			// Index 0 is the first entry added to this collection, "Bold", so it is the one marked
			// Checked. Inserting an entry before it would move the mark to that entry.
			subItem.SubItems[0].Checked = true;
			// ItemSpacing is set on this item's own SubMenu rather than on a look, so it affects
			// only the Font submenu.
			subItem.SubMenu.ItemSpacing=3;
			formatItem.SubItems.AddSeparator();
			formatItem.SubItems.Add("Horizontal Spacing");
			formatItem.SubItems.Add("Vertical Spacing");
			formatItem.SubItems.AddSeparator();
			formatItem.SubItems.Add("Order");
			
			VELTELIX.Web.MenuItem  layoutItem = menu.Items.Add("Layout");
			layoutItem.SubItems.Add(null,"More Items");
		}

		
		/// <summary>
		/// Produces the "Office2003_XPStyle" variant by running ApplyMenuOffice2003 and then
		/// replacing colours. It changes the menu background, every CSS string on the top-level and
		/// Default looks, the side images, the separator colour and the check icon. Everything it
		/// leaves alone carries over unchanged from the base call: the glide effects, item spacing,
		/// icon column width, 30px text padding, the separator's CSS text and all sample items.
		/// </summary>
		static void ApplyMenuOffice2003XPStyle(VELTELIX.Web.Menu menu, bool rightToLeft)
		{
			// This call must come first. The base writes the same CssText properties this method
			// overwrites below, so calling it afterwards would undo the colour changes. It also
			// receives rightToLeft, which decides the separator margin side and the text padding
			// side.
			ApplyMenuOffice2003(menu, rightToLeft);
			// ParseColor turns the hex string into the menu's background colour, while the
			// top-level look keeps a transparent background in normal state.
			menu.BackColor = VELTELIX.Web.InlineStyle.ParseColor("#ABC7F6");		
			//TopLevelItem
			VELTELIX.Web.MenuItem topLevelLook;
			topLevelLook = menu.LookItems.TopLevelItem;
			topLevelLook.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;";
			topLevelLook.HoverStyle.CssText = "background-color:#C0D6F4;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			topLevelLook.SelectedStyle.CssText = "background-color:white;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:4px;padding-top:0px;padding-bottom:0px;";
			topLevelLook.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:1px;color:gray";
			topLevelLook.SubMenu.Style.CssText = "background-color:#F6F6F6;border-bottom-color:#002D96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002D96;border-left-style:solid;border-left-width:1px;border-right-color:#002D96;border-right-style:solid;border-right-width:1px;border-top-color:#002D96;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			// The side image depends on direction: "Office2003SideBar3" when rightToLeft is true,
			// "Office2003SideBar2" otherwise. The Default look below picks the same pair in its
			// own branch.
			topLevelLook.SubMenu.SideImage = rightToLeft == true? "Office2003SideBar3":"Office2003SideBar2";
			topLevelLook.Height = 24;
			
			//Default
			VELTELIX.Web.MenuItem defaultLook;
			defaultLook = menu.LookItems.Default;
			// The two branches hold the same colours and mirror the horizontal padding. Left to
			// right: normal is 2px left and 5px right, hover is 1px and 4px plus a 1px #000080
			// border. Right to left swaps the sides: normal is 5px left and 2px right, hover is
			// 4px and 1px. In both directions the hover border plus padding equals the normal
			// padding.
			if ( rightToLeft == true )
		    {
				defaultLook.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:2px;padding-top:1px;";
				defaultLook.HoverStyle.CssText = "background-color:#FFEEC2;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:1px;padding-top:0px;";
				defaultLook.SelectedStyle.CssText = "background-color:white;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:4px;padding-right:1px;padding-top:0px;";
				defaultLook.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:5px;padding-right:2px;padding-top:1px;color:gray";
				defaultLook.SubMenu.Style.CssText = "background-color:#F6F6F6;border-bottom-color:#002D96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002D96;border-left-style:solid;border-left-width:1px;border-right-color:#002D96;border-right-style:solid;border-right-width:1px;border-top-color:#002D96;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
				defaultLook.SubMenu.SideImage = "Office2003SideBar3";
			}
			else 
			{
				defaultLook.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;";
				defaultLook.HoverStyle.CssText = "background-color:#FFEEC2;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
				defaultLook.SelectedStyle.CssText = "background-color:white;border-bottom-color:#000080;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#000080;border-left-style:solid;border-left-width:1px;border-right-color:#000080;border-right-style:solid;border-right-width:1px;border-top-color:#000080;border-top-style:solid;border-top-width:1px;padding-left:1px;padding-right:4px;padding-top:0px;";
				defaultLook.DisabledStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:5px;padding-top:1px;color:gray";
				defaultLook.SubMenu.Style.CssText = "background-color:#F6F6F6;border-bottom-color:#002D96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002D96;border-left-style:solid;border-left-width:1px;border-right-color:#002D96;border-right-style:solid;border-right-width:1px;border-top-color:#002D96;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
				defaultLook.SubMenu.SideImage = "Office2003SideBar2";
			}
			defaultLook.Height = 24;

			
			//Separator
			VELTELIX.Web.MenuItem separatorLook;
			separatorLook = menu.LookItems.Separator;
			// The separator gets only a new background colour through BackColor. This method
			// assigns no CssText to it.
			separatorLook.NormalStyle.BackColor = VELTELIX.Web.InlineStyle.ParseColor("#6A8CCB");

			// Replaces the "OfficeCheckIcon" value the base call assigned at its start.
			menu.CheckIconUrl = "OfficeCheckIcon2";
			
		}

		
		/// <summary>
		/// Builds "OfficeXP" from the left-to-right Office2003 setup. It changes only the dropdown
		/// side image to "OfficeXPSideBar" and swaps both glide effects for Fade with Duration 150,
		/// on the top-level and Default looks alike. Colours, spacing and sample items come from
		/// the base call.
		/// </summary>
		static void ApplyMenuOfficeXP(VELTELIX.Web.Menu menu)
		{
			ApplyMenuOffice2003(menu, false);
			VELTELIX.Web.MenuItem topLevelLook;
			topLevelLook = menu.LookItems.TopLevelItem;
			topLevelLook.SubMenu.SideImage = "OfficeXPSideBar";
			// Both the expand and the collapse effect get a new type and duration. Leaving one of
			// them out would keep the base's GlideTopToBottom for that direction.
			topLevelLook.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.Fade;
			topLevelLook.SubMenu.ExpandEffect.Duration = 150;
			topLevelLook.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.Fade;
			topLevelLook.SubMenu.CollapseEffect.Duration = 150;
			VELTELIX.Web.MenuItem  defaultLook = menu.LookItems.Default;
			defaultLook.SubMenu.SideImage = "OfficeXPSideBar";
			defaultLook.SubMenu.ExpandEffect.Type = VELTELIX.Web.EffectType.Fade;
			defaultLook.SubMenu.ExpandEffect.Duration = 150;
			defaultLook.SubMenu.CollapseEffect.Type = VELTELIX.Web.EffectType.Fade;
			defaultLook.SubMenu.CollapseEffect.Duration = 150;
		}

		
		/// <summary>
		/// Builds "RoundCorners", where the edges come from images rather than CSS. The top-level
		/// look has left, middle and right images, each with a hover version. Three extra looks,
		/// "separator", "submenu_top" and "submenu_bottom", supply a dropdown's divider, top edge
		/// and bottom edge, so each submenu starts and ends with an empty item that uses the top
		/// and bottom looks. Top-level entries are bracketed by "(" and ")" items and divided by
		/// "|" items, all with LookID "None" and their own image value.
		/// </summary>
		static void ApplyMenuRoundCorners(VELTELIX.Web.Menu menu)
		{
			VELTELIX.Web.MenuItem look;
			menu.Width = new System.Web.UI.WebControls.Unit("200px");
			menu.SubMenuPositionConfine = VELTELIX.Web.SubMenuPositionConfine.None;

			// The top group's background-image uses url(00000300), the same value the top-level
			// look gives its left icon, middle image and right icon in normal state. The hover
			// state switches each of those three to its own value.
			menu.TopGroup.Style.CssText = "border-left-width: 1px; font-size: 12px; border-left-color: #e0e0e0; background-image: url(00000300); padding-bottom: 0px; cursor: hand; color: #555555; padding-top: 0px; font-family: arial";
			menu.TopGroup.ItemSpacing=1;
			
			//Top level item
			look = menu.LookItems.TopLevelItem;
			look.LeftIcon.Url = "00000300";
			look.LeftIcon.HoverUrl = "00000304";
			look.Image.Url = "00000300";
			look.Image.HoverUrl = "00000306";
			// TextBackground mode is used for the middle image here and on the three custom looks
			// below, while the left and right pieces are set as icons.
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			look.RightIcon.Url = "00000300";
			look.RightIcon.HoverUrl = "00000305";
			look.SubMenu.Style.CssText = "font-size: 12px; cursor: hand; font-family: arial; background-color: #f7f7f7;";
			look.SubMenu.OffsetX=0;
			look.SubMenu.ShadowDepth=0;
			// The dropdown has ShadowDepth 0, OffsetX 0 and OffsetY -6, so it moves six units up
			// with no horizontal shift.
			look.SubMenu.OffsetY=-6;
		
			//Default
			look = menu.LookItems.Default;
			// Default items get a #dfdfdf border on the left and right only, and their text turns
			// #C00000 on hover. Height 23 and text padding of 7 left and 20 right are set through
			// properties rather than CSS.
			look.HoverStyle.CssText = "background-color:#dddddd;border-left-color:#dfdfdf;border-left-style:solid;border-left-width:1px;border-right-color:#dfdfdf;border-right-style:solid;border-right-width:1px;color:#C00000;";
			look.NormalStyle.CssText = "border-right: #dfdfdf 1px solid; border-left: #dfdfdf 1px solid; color: #333333";
			look.Height=23;
			look.Text.Padding.Left = 7;
			look.Text.Padding.Right = 20;

			//Separator
			look = new VELTELIX.Web.MenuItem();
			// Custom looks are new MenuItem objects added to LookItems under an ItemID. Items pick
			// one by assigning the same string to LookID, so the three ids set here must match,
			// character for character, the LookID strings used on the items below.
			look.ItemID = "separator";
			look.LeftIcon.Url = "00000313";
			look.Image.Url = "00000314";
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			look.RightIcon.Url =  "00000315";
			menu.LookItems.Add(look);
			
			//Submenu bottom
			look = new VELTELIX.Web.MenuItem();
			look.ItemID = "submenu_bottom";
			look.LeftIcon.Url = "00000310";
			look.Image.Url = "00000312";
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			look.RightIcon.Url =  "00000311";
			menu.LookItems.Add(look);

			//Submenu top
			look = new VELTELIX.Web.MenuItem();
			look.ItemID = "submenu_top";
			look.LeftIcon.Url = "00000308";
			look.Image.Url = "00000307";
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			look.RightIcon.Url = "00000309";
			menu.LookItems.Add(look);


			// ********** Items *************
			VELTELIX.Web.MenuItem  item;
			// The top row is assembled in order: "(", "HOME", then for each section a "|" divider
			// followed by the section entry, then a 50-wide "-" spacer and ")". A new section
			// needs both its "|" and its entry inserted before the spacer.
			item = menu.Items.Add("(");
			item.LookID = "None";
			item.Image.Url = "00000301";
			
			item = menu.Items.Add("HOME");
			item.LookID = "None";
			item.Text.Padding.Right = 6;

			item = menu.Items.Add("|");
			item.LookID = "None";
			item.Image.Url = "00000303";

			item = menu.Items.Add("SOLUTIONS");
			VELTELIX.Web.MenuItem topBorderItem,separatorItem,  bottomBorderItem;
			// The empty first child with LookID "submenu_top" is the dropdown's top edge, and the
			// empty child with "submenu_bottom" is its bottom edge. They must stay first and last,
			// or content entries would sit outside the edges. Every section repeats this pair with
			// ItemIDs "top_border" and "bottom_border".
			topBorderItem = item.SubItems.Add(string.Empty);
			topBorderItem.LookID = "submenu_top";
			topBorderItem.ItemID = "top_border";
			
			item.SubItems.Add("Education");
			item.SubItems.Add("Financial Services");
			item.SubItems.Add("Government");
			item.SubItems.Add("Manufacturing");
			item.SubItems.Add("Telecommunications");

            
			// An empty child whose LookID and ItemID are both "separator" splits the SOLUTIONS
			// list into two groups. The other sections have no divider.
			separatorItem = item.SubItems.Add(string.Empty);
			separatorItem.LookID = "separator";
			separatorItem.ItemID = "separator";
			
			item.SubItems.Add("Training and eLearning");
			item.SubItems.Add("Video and Audio");
			item.SubItems.Add("Web Conferencing");
			item.SubItems.Add("Web Publishing");

			// This is the bottom edge for SOLUTIONS. DOWNLOADS, SUPPORT and COMPANY below repeat
			// the same top, content, bottom pattern.
			bottomBorderItem = item.SubItems.Add(string.Empty);
			bottomBorderItem.LookID = "submenu_bottom";
			bottomBorderItem.ItemID = "bottom_border";
	
			item = menu.Items.Add("|");
			item.LookID = "None";
			item.Image.Url = "00000303";

			item = menu.Items.Add("DOWNLOADS");
			topBorderItem = item.SubItems.Add(string.Empty);
			topBorderItem.LookID = "submenu_top";
			topBorderItem.ItemID = "top_border";
			
			item.SubItems.Add("Download Home");
			item.SubItems.Add("Trial Downloads");
			item.SubItems.Add("Upgrades");
			item.SubItems.Add("Platinum Package");

			bottomBorderItem = item.SubItems.Add(string.Empty);
			bottomBorderItem.LookID = "submenu_bottom";
			bottomBorderItem.ItemID = "bottom_border";
	
			item = menu.Items.Add("|");
			item.LookID = "None";
			item.Image.Url = "00000303";

			item = menu.Items.Add("SUPPORT");
			topBorderItem = item.SubItems.Add(string.Empty);
			topBorderItem.LookID = "submenu_top";
			topBorderItem.ItemID = "top_border";
			
			item.SubItems.Add("Support Home");
			item.SubItems.Add("Customer Service");
			item.SubItems.Add("Documentations");
			item.SubItems.Add("Training");

			bottomBorderItem = item.SubItems.Add(string.Empty);
			bottomBorderItem.LookID = "submenu_bottom";
			bottomBorderItem.ItemID = "bottom_border";
			
			item = menu.Items.Add("|");
			item.LookID = "None";
			item.Image.Url = "00000303";
			
			item = menu.Items.Add("COMPANY");
			topBorderItem = item.SubItems.Add(string.Empty);
			topBorderItem.LookID = "submenu_top";
			topBorderItem.ItemID = "top_border";
			
			item.SubItems.Add("Support Home");
			item.SubItems.Add("Training");
			item.SubItems.Add("Documentation");
			item.SubItems.Add("Forums");

			bottomBorderItem = item.SubItems.Add(string.Empty);
			bottomBorderItem.LookID = "submenu_bottom";
			bottomBorderItem.ItemID = "bottom_border";
			
			// A spacer entry: image "Blank", LookID "None" and Width 50 place a fixed-width piece
			// before the closing ")".
			item = menu.Items.Add("-");
			item.Image.Url = "Blank";
			item.LookID = "None";
			item.Width=50;

			item = menu.Items.Add(")");
			item.LookID = "None";
			item.Image.Url = "00000302";
		}

		
		/// <summary>
		/// Builds "Simple3D", a 500px menu whose relief comes only from border colours. Lighter
		/// #abc3dc or #587ea6 edges are on the top and left, darker #6e7d8d or #000f28 edges on the
		/// bottom and right. Top-level entries are divided by the standard Separator look, while
		/// the dropdown under "Download" uses a separator look added here as "h_separator".
		/// </summary>
		static void ApplyMenuSimple3D(VELTELIX.Web.Menu menu)
		{
			VELTELIX.Web.MenuItem  look;
			menu.Width =new  System.Web.UI.WebControls.Unit("500px");
	
	        look = menu.LookItems.Separator;
            // The standard separator is a 1px box with #abc3dc top and left borders, #6e7d8d right
            // and bottom borders, and a 2px margin.
            look.NormalStyle.CssText = "border-right: #6e7d8d 1px solid; border-top: #abc3dc 1px solid; margin: 2px; border-left: #abc3dc 1px solid; width: 1px; border-bottom: #6e7d8d 1px solid; height: 1px";
            
            look = menu.LookItems.Default;
	        // Hover draws a 1px border and trims 1px of padding on each side. Normal padding is
	        // 5px left/right and 2px top/bottom; hover is 4px and 1px, so 4+1 = 5 and 1+1 = 2 and
	        // the text does not shift when the border appears.
	        look.HoverStyle.CssText = "border-right: #000f28 1px solid; padding-right: 4px; border-top: #587ea6 1px solid; padding-left: 4px; padding-bottom: 1px; border-left: #587ea6 1px solid; padding-top: 1px; border-bottom: #000f28 1px solid; background-color: #4f6276";
	        look.NormalStyle.CssText = "padding-right: 5px; padding-left: 5px; padding-bottom: 2px; color: white; border-top-style: none; padding-top: 2px; border-right-style: none; border-left-style: none; background-color: transparent; border-bottom-style: none";
	        // The left icon value "00020004" is also used by both looks in ApplyMenuStyle2.
	        look.LeftIcon.Url = "00020004";
	        look.SubMenu.Style.CssText = "background-color:#899cb0;border-bottom-color:#6e7d8d;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#abc3dc;border-left-style:solid;border-left-width:1px;border-right-color:#6e7d8d;border-right-style:solid;border-right-width:1px;border-top-color:#abc3dc;border-top-style:solid;border-top-width:1px;color:White;cursor:hand;font-family:Arial;font-size:9pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
	        look.SubMenu.ItemSpacing=3;
	        
	        // A custom separator look, marked IsSeparator and registered as "h_separator". Its top
	        // border is #6e7d8d and its background is #abc3dc.
	        look = new VELTELIX.Web.MenuItem();
	        look.IsSeparator = true;
	        look.ItemID = "h_separator";
	        look.NormalStyle.CssText = "border-top: #6e7d8d 1px solid; border-bottom: #abc3dc 1px; background-color: #abc3dc";
	        menu.LookItems.Add (look);

			menu.Items.Add("MSDN Home");
			menu.Items.AddSeparator();
			menu.Items.Add("Library");
			menu.Items.AddSeparator();
			
			
			VELTELIX.Web.MenuItem item  = menu.Items.Add("Download");
			item.SubItems.Add ("Developer Download");
			item.SubItems.Add ("Subscriber Downloads");
			item.SubItems.Add ("Microsoft Download Center");

			// AddSeparator returns the new separator item, so its LookID can be set in the same
			// statement. Without this assignment the dropdown separator would take the standard
			// Separator look used on the top row.
			item.SubItems.AddSeparator ().LookID = "h_separator";
			item.SubItems.Add ("Security Updates");
			menu.Items.AddSeparator ();

			menu.Items.Add ("My MSDN");

		}

		
		/// <summary>
		/// Builds "RedTabs": three red top-level tabs, each opening a horizontal dark dropdown 500
		/// wide. Each dropdown lists entries using the "second_level" look, separated by white 1px
		/// separators, and the "Consumer" entries hold their own nested lists of product names.
		/// "Consumer" is marked Expanded, and the Business and Services dropdowns are shifted left
		/// by the width of the tabs before them.
		/// </summary>
		static void ApplyMenuRedTabs(VELTELIX.Web.Menu menu)
		{
			VELTELIX.Web.MenuItem  look;
			menu.Width = new  System.Web.UI.WebControls.Unit("300px");
			menu.SubMenuPositionConfine = VELTELIX.Web.SubMenuPositionConfine.None;
			// The top group has a white background and ItemSpacing 2. That spacing is part of the
			// OffsetX values for the Business and Services dropdowns below.
			menu.TopGroup.Style.CssText = "font-weight: bold; font-size: 12px; cursor: hand; color: white; font-family: arial; background-color: white";
			menu.TopGroup.ItemSpacing = 2;

			//Top level item
			look = menu.LookItems.TopLevelItem;
			look.NormalStyle.CssText = "background-color:#CC0000;";
			look.HoverStyle.CssText = "background-color:#313131;";
			look.LeftIcon.Url = "00000400";
			look.LeftIcon.HoverUrl = "00000402";
			look.RightIcon.Url = "00000401";
			look.RightIcon.HoverUrl = "00000403";
			look.SubMenu.Style.CssText =  "padding-right: 6px; padding-left: 6px; font-size: 12px; padding-bottom: 6px; cursor: hand; color: white; padding-top: 6px; font-family: arial; background-color: #313131";
			look.SubMenu.ShadowDepth=0;
			look.SubMenu.ItemSpacing=6;
			
			//Separator
			menu.LookItems.Separator .NormalStyle.CssText = "margin-top: 3px; margin-bottom: 3px; width: 1px; height: 1px; background-color: white";


			//Default item
			look = menu.LookItems.Default;
			// Dropdown entries get a #727272 top border that turns #313131 on hover, with yellow
			// text and a gray background on hover.
			look.NormalStyle.CssText = "border-top: #727272 1px solid; color: white; text-decoration: none";
			look.HoverStyle.CssText = "border-top: #313131 1px solid; color: #ffff00; background-color: #727272";
			look.Text.Padding.Left = 10;
			look.Text.Padding.Right = 20;
			look.Height =22;
			
			//Second level item
			look = new VELTELIX.Web.MenuItem();
			// The "second_level" look is added with IsSeparator set to true and styles the
			// category entries inside each horizontal dropdown. Their text is white and turns
			// yellow and underlined on hover, and they own a dark nested submenu shifted 5 down
			// with no item spacing.
			look.IsSeparator=true;
			look.ItemID="second_level";
			look.NormalStyle.CssText = "color: white; text-decoration: none";
			look.HoverStyle.CssText = "color: #ffff00; text-decoration: underline";
			look.SubMenu.Style.CssText = "font-size: 12px; cursor: hand; color: white; font-family: arial; background-color: #313131";
			look.SubMenu.ShadowDepth=0;
			look.SubMenu.OffsetY=5;
			look.SubMenu.ItemSpacing=0;
			menu.LookItems.Add(look);


			// ********** Items *************
			VELTELIX.Web.MenuItem  item = menu.Items.Add("Consumer");
			// Only "Consumer" is set Expanded; the other two tabs leave that property unset.
			item.Expanded = true;
			item.Width = 82;
			item.SubMenu.Width = 500;
			// Width, orientation and offset belong to each tab's own SubMenu rather than to a
			// look, so every tab sets them separately.
			item.SubMenu.Orientation = VELTELIX.Web.Orientation.Horizontal;

			VELTELIX.Web.MenuItem subItem;
			subItem = item.SubItems.Add("Computers & Peripherals");
			subItem.LookID = "second_level";
			subItem.SubItems.Add("Desktop Systems");
			subItem.SubItems.Add("Notebooks and Tablet PCs");
			subItem.SubItems.Add("Monitors");
			subItem.SubItems.Add("Printers");
			subItem.SubItems.Add("Projectors");
			subItem.SubItems.Add("Networking");

			item.SubItems.AddSeparator();
			
			subItem = item.SubItems.Add("Upgrades");
			subItem.LookID = "second_level";
			subItem.SubItems.Add("Memory");
			subItem.SubItems.Add("Motherboards");
			subItem.SubItems.Add("Processors");
			subItem.SubItems.Add("Sound Cards");
			subItem.SubItems.Add("Video Cards");
			subItem.SubItems.Add("Hard Drives");
			
			item.SubItems.AddSeparator();

			subItem = item.SubItems.Add("Software");
			subItem.LookID = "second_level";
			subItem.SubItems.Add("AntiVirus/Internet Security");
			subItem.SubItems.Add("Word Processors");
			subItem.SubItems.Add("Programming");
			subItem.SubItems.Add("Accounting");
			
			item.SubItems.AddSeparator();
			
			subItem = item.SubItems.Add("Accessories");
			subItem.LookID = "second_level";
			subItem.SubItems.Add("Batteries");
			subItem.SubItems.Add("Cables");
			subItem.SubItems.Add("Media Storage");
			


			item = menu.Items.Add("Business");
			item.Width=76;
			item.SubMenu.Width = 500;
			item.SubMenu.Orientation = VELTELIX.Web.Orientation.Horizontal;
			// OffsetX equals the width plus group spacing of the tabs to the left. Consumer is 82
			// wide and the top group spacing is 2, so 82+2 = 84 and Business's dropdown moves left
			// by that amount.
			item.SubMenu.OffsetX=-84;

			item.SubItems.Add("Electronics").LookID = "second_level";
			item.SubItems.AddSeparator();
			item.SubItems.Add("Office Supplies").LookID = "second_level";
			item.SubItems.AddSeparator();
			item.SubItems.Add("Other").LookID = "second_level";


			item = menu.Items.Add("Services");
			item.Width=74;
			item.SubMenu.Width = 500;
			item.SubMenu.Orientation = VELTELIX.Web.Orientation.Horizontal;
			// The same rule one tab further on: 82+2 for Consumer plus 76+2 for Business gives
			// 162. Changing any tab width or TopGroup.ItemSpacing means recomputing both offsets.
			item.SubMenu.OffsetX=-162;

			item.SubItems.Add("Services Plans").LookID = "second_level";
			item.SubItems.AddSeparator();
			item.SubItems.Add("Training").LookID = "second_level";
			item.SubItems.AddSeparator();
			item.SubItems.Add("Customer Service").LookID = "second_level";
		}

		
		/// <summary>
		/// Builds "Style1": a vertical 120px menu of boxed items with normal, hover and selected
		/// states. Its left icon is "Blank" normally, "Triangle1" on hover and "Blank" again when
		/// selected. Only "Our Products" has children.
		/// </summary>
		static void ApplyMenuStyle1(VELTELIX.Web.Menu menu)
		{
			VELTELIX.Web.MenuItem  defaultLook;
			menu.Orientation = VELTELIX.Web.Orientation.Vertical;
			menu.Width = System.Web.UI.WebControls.Unit.Parse("120px");
			// SubMenuIconUrl gets the "Blank" value, the same value the left icon uses outside
			// hover.
			menu.SubMenuIconUrl="Blank";

			//Default item
			defaultLook = menu.LookItems.Default;
			defaultLook.NormalStyle.CssText = "BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 5px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #003000; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			defaultLook.HoverStyle.CssText = "BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 5px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #9c6500; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			defaultLook.SelectedStyle.CssText = "BORDER-RIGHT: #003000 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #003000 1px solid; PADDING-LEFT: 5px; PADDING-BOTTOM: 2px; BORDER-LEFT: #003000 1px solid; COLOR: white; PADDING-TOP: 2px; BORDER-BOTTOM: #003000 1px solid; BACKGROUND-COLOR: #316531";
			defaultLook.SubMenu.Style.CssText = "PADDING-RIGHT: 2px; PADDING-LEFT: 2px; FONT-SIZE: 8pt; PADDING-BOTTOM: 2px; CURSOR: hand; COLOR: #003000; BORDER-TOP-STYLE: none; PADDING-TOP: 2px; FONT-FAMILY: Verdana; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BACKGROUND-COLOR: transparent; BORDER-BOTTOM-STYLE: none";
			defaultLook.SubMenu.ItemSpacing=1;
			// A 7-wide icon column holds that left icon. The dropdown has no shadow, a transparent
			// background and spacing 1.
			defaultLook.SubMenu.LeftIconCellWidth = 7;
			defaultLook.SubMenu.ShadowDepth=0;
			defaultLook.LeftIcon.Url = "Blank";
			defaultLook.LeftIcon.HoverUrl = "Triangle1";
			defaultLook.LeftIcon.SelectedUrl = "Blank";
			
			menu.Items.Add("My Account");
			VELTELIX.Web.MenuItem  item = menu.Items.Add("Our Products");
			menu.Items.Add("Contact Us");
			// Item text is HTML, so the <br /> splits this label over two lines. The children of
			// "Our Products" are added after its siblings through the kept item reference, and
			// they still go under that item.
			menu.Items.Add("Frequently Asked<br />Questions");
			item.SubItems.Add("Product 1");
			item.SubItems.Add("Product 2");
			item.SubItems.Add("Product 3");
		}

		
		/// <summary>
		/// Builds "Windows_Vista": a 300px top bar with a background image and spacing 6, and
		/// top-level items that show an image behind the whole item on hover. Dropdowns have a side
		/// image and a 28-wide icon column. "Organize" holds a submenu with icons, separators and a
		/// nested "Layout" submenu.
		/// </summary>
		static void ApplyMenuWindowsVista(VELTELIX.Web.Menu menu)
		{
			menu.Width = new  System.Web.UI.WebControls.Unit("300px");
			menu.SubMenuPositionConfine = VELTELIX.Web.SubMenuPositionConfine.None;

			//Top group
			menu.TopGroup.Style.CssText = "background-image:url(00000200);color:white;font-family:Verdana;font-size:12px;padding-bottom:5px;padding-left:5px;padding-right:5px;padding-top:5px;";
			menu.TopGroup.ItemSpacing = 6;
			
			//Top level item
			VELTELIX.Web.MenuItem look;
			look = menu.LookItems.TopLevelItem;
			look.NormalStyle.CssText="padding-bottom:4px;padding-left:5px;padding-right:5px;padding-top:4px;";
			// Top-level hover swaps 1px of padding for a 1px #255068 border. Normal is 5px
			// left/right and 4px top/bottom; hover is 4px and 3px, so 4+1 = 5 and 3+1 = 4 and the
			// item keeps its size.
			look.HoverStyle.CssText="border-bottom-color:#255068;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#255068;border-left-style:solid;border-left-width:1px;border-right-color:#255068;border-right-style:solid;border-right-width:1px;border-top-color:#255068;border-top-style:solid;border-top-width:1px;padding-bottom:3px;padding-left:4px;padding-right:4px;padding-top:3px;";
			look.Image.Url="Blank";
			look.Image.HoverUrl="00000210";
			// ItemBackground mode places the image behind the whole item. "Blank" is the normal
			// value and "00000210" the hover value.
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			look.SubMenu.Style.CssText="background-color:#f1f1f1;border-bottom-color:#979797;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#979797;border-left-style:solid;border-left-width:1px;border-right-color:#979797;border-right-style:solid;border-right-width:1px;border-top-color:#979797;border-top-style:solid;border-top-width:1px;cursor:hand;font-family:Verdana;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			look.SubMenu.SideImage="00000209";
			look.SubMenu.LeftIconCellWidth=28;
			look.SubMenu.ItemSpacing=2;
			
			//Separator
			look = menu.LookItems.Separator;
			// The separator starts 28px in, the same number as LeftIconCellWidth 28 on both
			// dropdown looks. If that width changes, this margin no longer matches it.
			look.NormalStyle.CssText="margin-left: 28px; width: 1px; height: 1px; background-color: #e0e0e0;";
			
			//Default
			look = menu.LookItems.Default;
			look.NormalStyle.CssText="padding-right: 5px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px;";
			// Default normal padding is 2px left, 5px right and 2px top/bottom. Hover is 1px, 4px
			// and 1px plus a 1px #a8d8eb border, so every side adds up to the normal padding. Text
			// padding 30 on the right and height 24 are set separately.
			look.HoverStyle.CssText = "border-right: #a8d8eb 1px solid; padding-right: 4px; border-top: #a8d8eb 1px solid; padding-left: 1px; padding-bottom: 1px; border-left: #a8d8eb 1px solid; padding-top: 1px; border-bottom: #a8d8eb 1px solid";
			look.Image.Url="Blank";
			look.Image.HoverUrl="00000204";
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			look.Text.Padding.Right=30;
			look.SubMenu.Style.CssText="background-color:#f1f1f1;border-bottom-color:#979797;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#979797;border-left-style:solid;border-left-width:1px;border-right-color:#979797;border-right-style:solid;border-right-width:1px;border-top-color:#979797;border-top-style:solid;border-top-width:1px;cursor:hand;font-family:Verdana;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			look.SubMenu.SideImage="00000209";
			look.SubMenu.LeftIconCellWidth=28;
			look.SubMenu.ItemSpacing=2;
			look.Height = 24;

			VELTELIX.Web.MenuItem  item;
			item = menu.Items.Add("Organize");
			item.LeftIcon.Url = "00000201";
			item.SubItems.Add("New Folder");
			item.SubItems.AddSeparator();
			// Add returns the new item, so its LeftIcon can be set in the same statement. Entries
			// such as "New Folder" and "Close" get no left icon here.
			item.SubItems.Add("Cut").LeftIcon.Url = "00000206";
			item.SubItems.Add("Copy").LeftIcon.Url = "00000205";
			item.SubItems.Add("Paste").LeftIcon.Url = "00000207";
			item.SubItems.AddSeparator();
			VELTELIX.Web.MenuItem  subItem;
			subItem = item.SubItems.Add("Layout");
			subItem.SubItems.Add("Search Pane").LeftIcon.Url = "00000211";
			subItem.SubItems.Add("Details Pane").LeftIcon.Url = "00000212";
			subItem.SubItems.Add("Preview Pane").LeftIcon.Url = "00000213";
			subItem.SubItems.Add("Navigation Pane").LeftIcon.Url = "00000214";
			item.SubItems.AddSeparator();
			item.SubItems.Add("Folder and Search Options");
			item.SubItems.Add("Delete").LeftIcon.Url = "00000208";
			item.SubItems.Add("Remove Properties");
			item.SubItems.Add("Properties");
			item.SubItems.AddSeparator();
			item.SubItems.Add("Close");
			
			menu.Items.Add("Explore").LeftIcon.Url = "00000202";
			menu.Items.Add("Share").LeftIcon.Url = "00000203";
		}

		
		/// <summary>
		/// Builds "Style2": a vertical 150px menu where TopLevelItem and Default receive identical
		/// CSS, left icon and submenu offset, so top-level and nested items look the same. Only
		/// "FOR RESIDENTS" has children; the other three entries are plain.
		/// </summary>
		static void ApplyMenuStyle2(VELTELIX.Web.Menu menu)
		{
			//Menu
			menu.Width = new  System.Web.UI.WebControls.Unit("150px");
			menu.Orientation = VELTELIX.Web.Orientation.Vertical;
			menu.TopGroup.Style.CssText = "cursor: hand; border-bottom: black 1px solid;font-weight: bold; font-size: 11px; font-family: verdana;";

			VELTELIX.Web.MenuItem look;
			look = menu.LookItems.TopLevelItem;
			look.NormalStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: white; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #758b5c";
			look.HoverStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: black; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #967d67";
			look.SubMenu.Style.CssText = "cursor: hand; border-bottom: black 1px solid;font-weight: bold; font-size: 11px; font-family: verdana;";
			// Both looks shift their submenu by -1 horizontally. Nothing copies one block to the
			// other, so an edit to one look must be repeated in the other.
			look.SubMenu.OffsetX=-1;
			look.LeftIcon.Url = "00020004";

			look = menu.LookItems.Default;
			look.NormalStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: white; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #758b5c";
			look.HoverStyle.CssText = "border-right: black 1px solid; padding-right: 3px; border-top: black 1px solid; padding-left: 3px; padding-bottom: 3px; border-left: black 1px solid; color: black; padding-top: 3px; border-bottom: #758b5c 1px; background-color: #967d67";
			look.SubMenu.Style.CssText = "cursor: hand; border-bottom: black 1px solid;font-weight: bold; font-size: 11px; font-family: verdana;";
			look.SubMenu.OffsetX=-1;
			look.LeftIcon.Url = "00020004";

			VELTELIX.Web.MenuItem  residentsItem;
			VELTELIX.Web.MenuItem  item;

			residentsItem = menu.Items.Add("FOR RESIDENTS");
			residentsItem.SubItems.Add("Community Services");
			residentsItem.SubItems.Add("Education");
			residentsItem.SubItems.Add("History");
			residentsItem.SubItems.Add("Points of Interest");
			residentsItem.SubItems.Add("Special Events");
			residentsItem.SubItems.Add("Demographics");

			item = menu.Items.Add("FOR BUSINESS");
			item = menu.Items.Add("SPECIAL EVENTS");
			item = menu.Items.Add("RESOURCES");
		}

		
		/// <summary>
		/// Builds "Style3": a 300px horizontal bar with a 2px #cb3e00 top border and a background
		/// image. Items are separated by 1px light separators, and "Services" and "Packages" have
		/// dropdowns. The top-level and Default looks share their CSS, shadow and spacing and
		/// differ only in submenu offsets.
		/// </summary>
		static void ApplyMenuStyle3(VELTELIX.Web.Menu menu)
		{
			menu.Width = new  System.Web.UI.WebControls.Unit("300px");
			
			//Top group
			menu.TopGroup.Style.CssText="border-right: #e0e0e0 1px solid; padding-right: 10px; border-top: #cb3e00 2px solid; padding-left: 10px; font-size: 12px; background-image: url(00020005); padding-bottom: 3px; border-left: #e0e0e0 1px solid; cursor: hand; color: #5f7786; padding-top: 3px; font-family: arial";
			menu.LookItems.Separator.NormalStyle.CssText="width: 1px; height: 1px; background-color:#e0e0e0;";
			
			//Top level item
			VELTELIX.Web.MenuItem look;
			look = menu.LookItems.TopLevelItem;
			look.NormalStyle.CssText="padding-left:5px;padding-right:5px;";
			look.HoverStyle.CssText="color:#F7B00A;padding-left:5px;padding-right:5px;";
			look.SubMenu.Style.CssText="border-right: #e0e0e0 1px solid; padding-right: 3px; border-top: #e0e0e0 1px solid; padding-left: 3px; font-size: 12px; padding-bottom: 3px; border-left: #e0e0e0 1px solid; cursor: hand; color: #5f7786; padding-top: 3px; border-bottom: #e0e0e0 1px solid; font-family: arial; background-color: #f7f8f9";
			// Dropdowns opened from top-level items shift -3 horizontally and 3 vertically.
			// Dropdowns opened from Default items shift 3 and -4.
			look.SubMenu.OffsetX = -3;
			look.SubMenu.ShadowDepth = 0;
			look.SubMenu.OffsetY=3;
			look.SubMenu.ItemSpacing=5;
			

			//Default item
			look = menu.LookItems.Default;
			look.NormalStyle.CssText="padding-left:5px;padding-right:5px;";
			look.HoverStyle.CssText="color:#F7B00A;padding-left:5px;padding-right:5px;";
			look.SubMenu.Style.CssText="border-right: #e0e0e0 1px solid; padding-right: 3px; border-top: #e0e0e0 1px solid; padding-left: 3px; font-size: 12px; padding-bottom: 3px; border-left: #e0e0e0 1px solid; cursor: hand; color: #5f7786; padding-top: 3px; border-bottom: #e0e0e0 1px solid; font-family: arial; background-color: #f7f8f9";
			look.SubMenu.OffsetX = 3;
			look.SubMenu.ShadowDepth = 0;
			look.SubMenu.OffsetY=-4;
			look.SubMenu.ItemSpacing=5;
		
			// An AddSeparator call sits between each pair of top-level entries: four separators
			// for five entries, all using the Separator look set above.
			menu.Items.Add("Home");
			menu.Items.AddSeparator();
			VELTELIX.Web.MenuItem  item = menu.Items.Add("Services");
			item.SubItems.Add("Website Design");
			item.SubItems.Add("Logo Design");
			item.SubItems.Add("Stationary Design");
			menu.Items.AddSeparator();
			item = menu.Items.Add("Packages");
			item.SubItems.Add("Bronze Package");
			item.SubItems.Add("Silver Package");
			item.SubItems.Add("Gold Package");
			item.SubItems.Add("Platinum Package");
			menu.Items.AddSeparator();
			menu.Items.Add("Company");
			menu.Items.AddSeparator();
			menu.Items.Add("Support");
		}

		
		/// <summary>
		/// Builds the eight built-in slide menu skins with the same create, ApplySkinOverride,
		/// apply, store and describe sequence as the menus. ApplySlideMenuStyle1Or2 serves both
		/// "Style1" and "Style2" through its flag, and ApplySlideMenuWindowsXPBlueSingleExpand
		/// wraps the WindowsXP_Blue helper.
		/// </summary>
		static void AddSlideMenuSkins()
		{
			VELTELIX.Web.SlideMenu skin;
			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();
			ApplySlideMenuPhthaloGreen(skin);
			slideMenuSkins["Phthalo_Green"] = skin;
			skin.DesignOptions.Description = "<b>Phthalo_Green</b> demonstrates the basic feature of VELTELIX.Web Slide Menu.";
			
			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();
			ApplySlideMenuWindowsXPBlue(skin);
			slideMenuSkins["WindowsXP_Blue"] = skin;
			skin.DesignOptions.Description = "<b>WindowsXP_Blue</b> implements Windows XP style slide menu. <font color='#215DC6'>SingleExpand</font> is set to <font color='#215DC6'>false</font> so that each pane can expand/collapse independently.";

			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();
			ApplySlideMenuWindowsXPBlueSingleExpand(skin);
			slideMenuSkins["WindowsXP_Blue_SingleExpand"] = skin;
			skin.DesignOptions.Description = "<b>WindowsXP_Blue</b> implements Windows XP style slide menu. <font color='#215DC6'>SingleExpand</font> is set to <font color='#215DC6'>true</font> so that only one pane can be expanded at any time.";

			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();
			ApplySlideMenuNewsSlide(skin);
			slideMenuSkins["NewsSlide"] = skin;
			skin.DesignOptions.Description = "<b>NewsSlide</b> is a simple sliding menu with any arbitrary HTML code in the sliding pane.";
			
			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();
			ApplySlideMenuOutlook2003(skin);
			slideMenuSkins["Outlook2003"] = skin;
			skin.DesignOptions.Description = "<b>Outlook2003</b> duplicates outlook 2003's navigation pane.";
			
			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();			
			// true selects the darker Style1 colours, and false below selects the lighter Style2
			// colours. The helper sets SingleExpand to false in both cases.
			ApplySlideMenuStyle1Or2(skin,true);
			slideMenuSkins["Style1"] = skin;
			skin.DesignOptions.Description = "<b>Style1</b>: A simple slide menu with <b>SingleExpand</b> set to false.";
			
			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();									
			ApplySlideMenuStyle1Or2(skin,false);
			slideMenuSkins["Style2"] = skin;
			skin.DesignOptions.Description = "<b>Style2</b>: Another simple slide menu with <b>SingleExpand</b> set to false.";
			
			skin = new VELTELIX.Web.SlideMenu();
			skin.ApplySkinOverride();						
			ApplySlideMenuStyle3(skin);
			slideMenuSkins["Style3"] = skin;									
			skin.DesignOptions.Description = "<b>Style3</b>: A simple style usings CSS and background images.";
		}

		
		/// <summary>
		/// Builds "Phthalo_Green": a 120px slide menu with three sample panes of four links each.
		/// Three looks are styled: TopGroup for the overall font and spacing, TopLevelItem for the
		/// pane headers with bordered normal, hover and selected states, and Default for the links
		/// inside a pane.
		/// </summary>
		static void ApplySlideMenuPhthaloGreen(VELTELIX.Web.SlideMenu slideMenu)
		{
			// Each slide menu helper sets its own SlidePaneHeight: 120 here, 130 for
			// WindowsXP_Blue, 80 for NewsSlide and 170 for Outlook2003. Style1, Style2 and Style3
			// leave it unset.
			slideMenu.SlidePaneHeight = 120;
			
			// Unit(120, UnitType.Pixel) is equivalent to "120px"; the other helpers build their
			// units from strings.
			slideMenu.Width = new System.Web.UI.WebControls.Unit(120,System.Web.UI.WebControls.UnitType.Pixel);
			
			VELTELIX.Web.MenuItem topGroupLook,topLevelLook;
			topGroupLook = slideMenu.LookItems.TopGroup;
			topGroupLook.SubMenu.Style.CssText = "FONT-SIZE: 8pt; CURSOR: hand; COLOR: #003000; BORDER-TOP-STYLE: none; FONT-FAMILY: Verdana; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BORDER-BOTTOM-STYLE: none";
			topGroupLook.SubMenu.ItemSpacing= 1;

			topLevelLook = slideMenu.LookItems.TopLevelItem;
			topLevelLook.NormalStyle.CssText="BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 3px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #003000; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			topLevelLook.HoverStyle.CssText="BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 5px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 3px; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; COLOR: #9c6500; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; BACKGROUND-COLOR: #efefef";
			// The selected header keeps the normal padding of 2px top/bottom, 3px left and 5px
			// right and the same 1px border width, so selecting a header changes only its colours,
			// not its size.
			topLevelLook.SelectedStyle.CssText="background-color:#316531;border-bottom-color:#003000;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#003000;border-left-style:solid;border-left-width:1px;border-right-color:#003000;border-right-style:solid;border-right-width:1px;border-top-color:#003000;border-top-style:solid;border-top-width:1px;color:white;padding-bottom:2px;padding-left:3px;padding-right:5px;padding-top:2px;";
			topLevelLook.SubMenu.Style.CssText="background-color:transparent;border-bottom-color:#9C9A9C;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#9C9A9C;border-left-style:solid;border-left-width:1px;border-right-color:#9C9A9C;border-right-style:solid;border-right-width:1px;border-top-color:#9C9A9C;border-top-style:solid;border-top-width:1px;color:#003000;cursor:hand;font-family:Verdana;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			topLevelLook.SubMenu.LeftIconCellWidth=2;
			topLevelLook.SubMenu.ItemSpacing= 1;
			
			VELTELIX.Web.MenuItem defaultLook;
			defaultLook = slideMenu.LookItems.Default;
			defaultLook.NormalStyle.CssText="color:#003000;";
			defaultLook.HoverStyle.CssText="color:#9C6500;";
			defaultLook.SelectedStyle.CssText="background-color:Silver;";
			defaultLook.DisabledStyle.CssText="color:lightgrey";
			defaultLook.SubMenu.Style.CssText="BORDER-RIGHT: #9c9a9c 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #9c9a9c 1px solid; PADDING-LEFT: 2px; FONT-SIZE: 8pt; PADDING-BOTTOM: 2px; BORDER-LEFT: #9c9a9c 1px solid; CURSOR: hand; COLOR: #003000; PADDING-TOP: 2px; BORDER-BOTTOM: #9c9a9c 1px solid; FONT-FAMILY: Verdana; BACKGROUND-COLOR: transparent";
			defaultLook.SubMenu.ShadowDepth= 0;
			defaultLook.SubMenu.ItemSpacing= 1;
			defaultLook.SubMenu.OffsetX=2;
			// Links are 15 high, and their dropdowns have no shadow, spacing 1 and a horizontal
			// offset of 2.
			defaultLook.Height=15;
			
			VELTELIX.Web.MenuItem item;
			item = slideMenu.Items.Add("Home");
			item.SubItems.Add("Bedding");
			item.SubItems.Add("Kitchen");
			item.SubItems.Add("Patio");
			item.SubItems.Add("See All");
			
			item = slideMenu.Items.Add("Furniture");
			item.SubItems.Add("Bed Room");
			item.SubItems.Add("Living Room");
			item.SubItems.Add("Home Office");
			item.SubItems.Add("See All");
			
			item = slideMenu.Items.Add("Electronics");			
			item.SubItems.Add("Digital Cameras");
			item.SubItems.Add("Audio");
			item.SubItems.Add("Televisions");
			item.SubItems.Add("See All");
		}

		
		/// <summary>
		/// Builds "WindowsXP_Blue": a 195px slide menu with SingleExpand false. Each header shows a
		/// right-anchored image on a white background, with a different image for each state. Pane
		/// contents use the three-argument Add with an eight-digit string.
		/// </summary>
		static void ApplySlideMenuWindowsXPBlue(VELTELIX.Web.SlideMenu slideMenu)
		{
			slideMenu.SingleExpand = false;
			slideMenu.Width = new System.Web.UI.WebControls.Unit(195,System.Web.UI.WebControls.UnitType.Pixel);
			slideMenu.SlidePaneHeight=130;
			
			VELTELIX.Web.MenuItem topGroupLook,look;
			topGroupLook = slideMenu.LookItems.TopGroup;
			topGroupLook.SubMenu.Style.CssText ="PADDING-RIGHT: 5px; PADDING-LEFT: 5px; FONT-WEIGHT: bold; FONT-SIZE: 11px; PADDING-BOTTOM: 5px; CURSOR: hand; PADDING-TOP: 5px; FONT-FAMILY: tahoma; BACKGROUND-COLOR: #6b7dde";
			topGroupLook.SubMenu.LeftIconCellWidth = 13;
			topGroupLook.SubMenu.ItemSpacing=15;

			look = slideMenu.LookItems.TopLevelItem;
			// Each state sets its own background-image with background-position-x right and
			// no-repeat, so the image stays at the right edge while the text colour changes
			// between #215DC6 and #428EFF.
			look.NormalStyle.CssText = "background-image:url(\"00000001\");color:#215DC6;background-position-x: right; background-repeat: no-repeat;background-color:white;";
			look.HoverStyle.CssText = "background-image:url(\"00000002\");color:#428EFF;background-position-x: right; background-repeat: no-repeat;background-color:white;";
			look.SelectedStyle.CssText = "background-image:url(\"00000003\");color:#215DC6;background-position-x: right; background-repeat: no-repeat;background-color:white;";
			look.SubMenu.Style.CssText = "BORDER-TOP-WIDTH: 1px; BORDER-RIGHT: white 1px solid; PADDING-RIGHT: 2px; PADDING-LEFT: 13px; FONT-SIZE: 11px; FONT-WEIGHT: normal; PADDING-BOTTOM: 9px; BORDER-LEFT: white 1px solid; CURSOR: hand; COLOR: #215dc6; BORDER-TOP-COLOR: white; PADDING-TOP: 9px; BORDER-BOTTOM: white 1px solid; FONT-FAMILY: tahoma; BACKGROUND-COLOR: #d6dff7";
			look.LeftIcon.Url="00000012";
			// Headers are 25 high, with a 19-wide icon column and spacing 5 between pane entries.
			// The top group above spaces the panes 15 apart and uses a 13-wide icon column.
			look.Height = 25;
			look.SubMenu.LeftIconCellWidth = 19;
			look.SubMenu.ItemSpacing= 5;
			
			look = slideMenu.LookItems.Default;
			look.NormalStyle.CssText = "color:#215DC6;";
			look.HoverStyle.CssText="COLOR: #428eff; TEXT-DECORATION: underline";
			
			VELTELIX.Web.MenuItem  item;
			item = slideMenu.Items.Add("CD Writing Tasks");
			item.SubItems.Add(null,"Write these files to CD","00000011");
			
			item = slideMenu.Items.Add("File and Folder Tasks");
			item.SubItems.Add(null,"Make a new folder","00000007");
			item.SubItems.Add(null,"Publish this folder to the <br> Web","00000008");
			item.SubItems.Add(null,"Share this folder","00000009");
			
			item = slideMenu.Items.Add("Other Places");
			item.SubItems.Add(null,"My Computer","00000005");
			item.SubItems.Add(null,"My Documents","00000004");
			item.SubItems.Add(null,"Shared Documents","00000010");
			item.SubItems.Add(null,"My Network Places","00000006");
		}

		
		/// <summary>
		/// Runs the full WindowsXP_Blue setup and then turns SingleExpand on. The order matters:
		/// the inner call sets SingleExpand to false, so setting it to true before the call would
		/// be undone.
		/// </summary>
		static void ApplySlideMenuWindowsXPBlueSingleExpand(VELTELIX.Web.SlideMenu slideMenu)
		{
			ApplySlideMenuWindowsXPBlue(slideMenu);
			slideMenu.SingleExpand = true;
		}

		
		/// <summary>
		/// Builds "NewsSlide": four headline panes, each holding one HTML child, with text wrapping
		/// enabled so the HTML can run over several lines.
		/// </summary>
		static void ApplySlideMenuNewsSlide(VELTELIX.Web.SlideMenu slideMenu)
		{
			slideMenu.Width = new System.Web.UI.WebControls.Unit("160px");
			slideMenu.SlidePaneHeight = 80;
			slideMenu.TopGroup.Style.CssText = "font-size: 12px; cursor: hand; font-family: arial";
			
			VELTELIX.Web.MenuItem look;
			look = slideMenu.LookItems.TopLevelItem;
			look.NormalStyle.CssText = "background-color:White;border-bottom-color:#dddddd;border-bottom-style:solid;border-bottom-width:1px;color:#000099;";
			look.Height = 22;
			look.SelectedStyle.CssText = "background-color:#CDE6F7;color:#000099;";
			// The header's left icon has a separate ExpandedUrl, so it shows "00020007" in normal
			// state and "00020006" when expanded.
			look.LeftIcon.Url ="00020007";
			look.LeftIcon.ExpandedUrl = "00020006";
			
			look = slideMenu.LookItems.Default;
			// NoWrap false lets child text wrap inside the 160px width, and Padding.Left 20
			// indents it.
			look.Text.NoWrap = false;
			look.Text.Padding.Left = 20;

			slideMenu.Items.Add("News Headline 1").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
			slideMenu.Items.Add("News Headline 2").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
			slideMenu.Items.Add("News Headline 3").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
			slideMenu.Items.Add("News Headline 4").SubItems.Add("<b>Breaking News</b>: any <font color=\"red\">HTML</font> code here.");
		}

		
		/// <summary>
		/// Builds "Outlook2003": five panes with tall header images. Mail, Contacts and Tasks hold
		/// lists of icon items, while Calendar and Folders each hold a single "plain_text" item
		/// built from a format string. Headers use ItemBackground images with separate hover and
		/// expanded values.
		/// </summary>
		static void ApplySlideMenuOutlook2003(VELTELIX.Web.SlideMenu slideMenu)
		{
			slideMenu.Width = new System.Web.UI.WebControls.Unit("200px");
			slideMenu.SlidePaneHeight = 170;
			
			VELTELIX.Web.MenuItem look;
			string contentFormat;
			look = slideMenu.LookItems.TopGroup;
			look.SubMenu.Style.CssText = "border-right: #002d96 1px solid; border-top: #002d96 1px solid; font-weight: bold; font-size: 11px; border-left: #002d96 1px solid; cursor: hand; font-family: tahoma";

			//Top level item
			look = slideMenu.LookItems.TopLevelItem;
			look.Height = 31;
			look.HoverStyle.CssText = "border-bottom: #002d96 1px solid";
			look.NormalStyle.CssText = "border-bottom: #002d96 1px solid";
			look.LeftIcon.Padding.Left = 6;
			look.Image.Url = "00000500";
			look.Image.HoverUrl = "00000501";
			look.Image.ExpandedUrl = "00000502";
			// Url, HoverUrl and ExpandedUrl give each header three background values, and
			// ItemBackground mode places them behind the whole header.
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			look.SubMenu.Style.CssText = "padding-right: 10px; padding-left: 10px; font-size: 11px; padding-bottom: 2px; padding-top: 2px; border-bottom: #002d96 1px solid; font-family: tahoma";
			
			//Default level item
			look = slideMenu.LookItems.Default;
			look.Height = 20;
			look.LeftIcon.Padding.Right= 5;
			look.HoverStyle.CssText = "font-weight: normal; text-decoration: underline";
			look.NormalStyle.CssText = "font-weight: normal; text-decoration: none";

			//Plain text item
			look = new VELTELIX.Web.MenuItem();
			// "plain_text" is a custom look registered under that ItemID, and the Calendar and
			// Folders children select it by LookID. It repeats the Default look's height 20 and
			// right icon padding 5, and turns wrapping on for the long text.
			look.ItemID = "plain_text";
			look.NormalStyle.CssText = "font-weight: normal;";
			look.Height = 20;
			look.LeftIcon.Padding.Right= 5;
			look.Text.NoWrap = false;
			slideMenu.LookItems.Add(look);

			
			// A composite format string with one {0} placeholder, which string.Format replaces
			// with "Calendar" or "TreeView". It also carries an HTML anchor with target _blank.
			// Any literal brace added to this text must be doubled, or string.Format throws a
			// FormatException.
			contentFormat = "Place an VELTELIX.Web {0} at here. See the full demo at <a href=\"http://www.vendor-demos.example/Demo/Default.aspx?id=SlideMenu_Outlook2003\" target=\"_blank\">here</a>.";
			
			//Top Items
			VELTELIX.Web.MenuItem item;
			item = slideMenu.Items.Add("Mail");
			item.LeftIcon.Url = "00000506";
			item.SubItems.Add("Drafts").LeftIcon.Url = "00030404";
			item.SubItems.Add("Inbox").LeftIcon.Url = "00030408";
			item.SubItems.Add("Journal").LeftIcon.Url = "00030409";
			item.SubItems.Add("Junk E-mail").LeftIcon.Url = "00030410";
			item.SubItems.Add("Notes").LeftIcon.Url = "00030414";
			item.SubItems.Add("Outbox").LeftIcon.Url = "00030415";
			item.SubItems.Add("Sent Items").LeftIcon.Url = "00030416";
			item.SubItems.Add("Tasks").LeftIcon.Url = "00030418";

			item = slideMenu.Items.Add("Calendar");
			item.LeftIcon.Url = "00000503";
			item.SubItems.Add(string.Format(contentFormat,"Calendar")).LookID = "plain_text";

			item = slideMenu.Items.Add("Contacts");
			item.LeftIcon.Url = "00000504";
			item.SubItems.Add("Address Cards").LeftIcon.Url = "00030402";
			item.SubItems.Add("Detailed Address Cards").LeftIcon.Url = "00030402";
			item.SubItems.Add("Phone List").LeftIcon.Url = "00030402";
			item.SubItems.Add("By Category").LeftIcon.Url = "00030402";
			item.SubItems.Add("By Company").LeftIcon.Url = "00030402";
			item.SubItems.Add("By Location").LeftIcon.Url = "00030402";
			item.SubItems.Add("By Follow-up Flag").LeftIcon.Url = "00030402";

			item = slideMenu.Items.Add("Tasks");
			item.LeftIcon.Url = "00000508";
			item.SubItems.Add("Simple List").LeftIcon.Url = "00030418";
			item.SubItems.Add("Detailed List").LeftIcon.Url = "00030418";
			item.SubItems.Add("Active Tasks").LeftIcon.Url = "00030418";
			item.SubItems.Add("Next Seven Days").LeftIcon.Url = "00030418";
			item.SubItems.Add("Overdue Tasks").LeftIcon.Url = "00030418";

			item = slideMenu.Items.Add("Folders");
			item.LeftIcon.Url = "00000505";
			item.SubItems.Add(string.Format(contentFormat,"TreeView")).LookID = "plain_text";
		}

		
		/// <summary>
		/// Builds "Style1" when style1 is true and "Style2" when it is false. Both share width 160,
		/// SingleExpand false, the top group font, header height 22, the collapsed and expanded
		/// header icons and three sample categories; the flag only picks colours. Style1 uses a
		/// #3b3b3b header with lavender text, and Style2 a #cccccc header with black text.
		/// </summary>
		static void ApplySlideMenuStyle1Or2(VELTELIX.Web.SlideMenu slideMenu, bool style1)
		{
			//Menu
			slideMenu.Width = new System.Web.UI.WebControls.Unit("160px");
			slideMenu.SingleExpand = false;
			slideMenu.TopGroup.Style.CssText = "font-weight: bold; font-size: 12px; cursor: hand; color: #cccccc; font-family: verdana";
			slideMenu.TopGroup.ItemSpacing=1;

			//Top Level Items
			VELTELIX.Web.MenuItem look;
			look = slideMenu.LookItems.TopLevelItem;
			look.Height = 22;
			if ( style1 == true)
		    {
			   look.NormalStyle.CssText = "padding-left: 5px; color:Lavender; background-color: #3b3b3b";
			   look.HoverStyle.CssText = "padding-left: 5px; color: white; background-color: #0066ff";
  			   look.SubMenu.Style.CssText = "font-family:Arial;font-size:12px;font-weight:bold;";
		    }
		    else 
		    {
				look.NormalStyle.CssText = "padding-left: 5px; color: black; background-color: #cccccc";
				look.HoverStyle.CssText = "padding-left: 5px; color: white; background-color: #cccccc";
				look.SubMenu.Style.CssText = "font-family:Arial;font-size:12px;font-weight:bold;";
		    }

		    look.SubMenu.ItemSpacing=1;
			look.LeftIcon.Url = "00020009";
			look.LeftIcon.ExpandedUrl = "00020008";
			
			//Default
			look = slideMenu.LookItems.Default;
			look.Height = 22;
			if ( style1 == true)
			{
			   // Default items use 15px left padding against 5px on the headers, so children sit
			   // 10px further in than their category.
			   look.HoverStyle.CssText = "padding-left: 15px; color: #0066ff; background-color: #cccccc";
				look.NormalStyle.CssText = "padding-left: 15px; color: white; background-color: #bbbbbb";
			}
			else 
			{
				look.HoverStyle.CssText = "padding-left: 15px; color: white; background-color: #cccccc";
				look.NormalStyle.CssText = "padding-left: 15px; color: black; background-color: #f0f0f0";
			}

			//Items
			VELTELIX.Web.MenuItem item;
			item = slideMenu.Items.Add("Category 1");
			item.SubItems.Add("Child Item 1");
			item.SubItems.Add("Child Item 2");
			item.SubItems.Add("Child Item 3");
			
			item = slideMenu.Items.Add("Category 2");
			item.SubItems.Add("Child Item 1");
			item.SubItems.Add("Child Item 2");
			item.SubItems.Add("Child Item 3");
			
			item = slideMenu.Items.Add("Category 3");
			item.SubItems.Add("Child Item 1");
			item.SubItems.Add("Child Item 2");
			item.SubItems.Add("Child Item 3");
		}

		
		/// <summary>
		/// Builds "Style3": a 220px slide menu whose headers and links are drawn with
		/// ItemBackground images, 30 high for headers and 34 for links, with a hover image on the
		/// links only. Unlike the other helpers, it adds the items before styling the looks.
		/// </summary>
		static void ApplySlideMenuStyle3(VELTELIX.Web.SlideMenu slideMenu)
		{
			//Menu
			slideMenu.Width = new System.Web.UI.WebControls.Unit("220px");
			slideMenu.SingleExpand = false;
			
			//Items
			VELTELIX.Web.MenuItem  item;
			item = slideMenu.Items.Add("My Account");
			item.SubItems.Add("email and password");
			item.SubItems.Add("my address book");
			item.SubItems.Add("Shipping preferences");
			item.SubItems.Add("subscriptions");
			item = slideMenu.Items.Add("My Orders");
			item.SubItems.Add("order status");
			item.SubItems.Add("most recent orders");
			item.SubItems.Add("orders in past 6 months");
			item.SubItems.Add("all orders");
			item.SubItems.Add("returns");
			item = slideMenu.Items.Add("My Support");
			item.SubItems.Add("customer support");
			item.SubItems.Add("community forum");
			item.SubItems.Add("service contract");

			//Top group
			VELTELIX.Web.MenuItem  look;
			look= slideMenu.LookItems.TopGroup;
			look.SubMenu.Style.CssText = "border-right: #beb6a4 1px solid; font-weight: bold; font-size: 12px; border-left: #beb6a4 1px solid; cursor: hand; color: #4a4a44; font-family: verdana";
			look.SubMenu.LeftIconCellWidth = 10;

			//Top level items
			look = slideMenu.LookItems.TopLevelItem;
			look.Height = 30;
			look.Image.Url = "00000600";
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
			look.SubMenu.Style.CssText = "color:#555544;font-family:Verdana;font-size:12px;font-weight:normal;";
			look.SubMenu.LeftIconCellWidth = 10;

			//Default
			look= slideMenu.LookItems.Default;
			look.Height = 34;
			look.Image.Url = "00000601";
			look.Image.HoverUrl = "00000602";
			look.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.ItemBackground;
		}

		
		/// <summary>
		/// Builds the fourteen built-in tab strip skins with the same sequence as the other Add
		/// methods. ApplyTabStripWindowsXP, ApplyTabStripWindowsMCE and ApplyTabStripWindowsVista
		/// each produce a single-row and a multi-row skin through their flag.
		/// ApplyTabStripVS2005_2Or3 produces a left-aligned and a right-aligned skin. Four skins
		/// also get a DesignOptions.BackColor.
		/// </summary>
		static void AddTabStripSkins()
		{
			VELTELIX.Web.TabStrip skin;
		
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripSimpleGray(skin);
			tabStripSkins["Simple_Gray"] = skin;
			skin.DesignOptions.Description = "<b>Simple_Gray</b> achieves a simple tab strip only using CSS styles.";
			
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripWindowsXP(skin,false);
			tabStripSkins["WindowsXP"] = skin;
			skin.DesignOptions.Description = "<b>WindowsXP</b> replicates Windows XP style tab strip.";

			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripWindowsXP(skin,true);
			tabStripSkins["WindowsXP_MultiRow"] = skin;
			skin.DesignOptions.Description = "<b>WindowsXP_MultiRow</b> replicates Windows XP multi-row style tab strip.";
			
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripWindowsMCE(skin,false);
			tabStripSkins["WindowsMCE"] = skin;
			skin.DesignOptions.Description = "<b>WindowsMCE</b> replicates Windows Media Center Edition style tab strip.";

			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripWindowsMCE(skin,true);
			tabStripSkins["WindowsMCE_MultiRow"] = skin;
			skin.DesignOptions.Description = "<b>WindowsMCE_MultiRow</b> replicates Windows Media Center Edition multi-row style tab strip.";
			
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripWindowsVista(skin,false);
			tabStripSkins["WindowsVista"] = skin;
			skin.DesignOptions.Description = "<b>WindowsMCE</b> replicates Windows Vista style tab strip.";

			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripWindowsVista(skin,true);
			tabStripSkins["WindowsVista_MultiRow"] = skin;
			skin.DesignOptions.Description = "<b>WindowsMCE_MultiRow</b> replicates Windows Vista style multi-row tab strip.";
			
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripVS2005(skin);
			tabStripSkins["VS2005"] = skin;
			skin.DesignOptions.Description = "<b>VS2005</b> replicates Visual Studio 2005 code editor tab strip with overlapping corners.";
			// Color.FromArgb with three arguments builds an opaque colour from red, green and
			// blue, here 239, 235 and 222. VS2005_2 and VS2005_3 use the same value, and Windows2K
			// uses 212, 208 and 200.
			skin.DesignOptions.BackColor= System.Drawing.Color.FromArgb(239,235,222);

			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripVS2005_2Or3(skin,true);
			tabStripSkins["VS2005_2"] = skin;
			skin.DesignOptions.Description = "<b>VS2005_2</b> replicates Visual Studio 2005 style tab strip with two rows.";
			skin.DesignOptions.BackColor= System.Drawing.Color.FromArgb(239,235,222);

			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripVS2005_2Or3(skin,false);
			tabStripSkins["VS2005_3"] = skin;
			skin.DesignOptions.Description = "<b>VS2005_3</b> is similar to <b>VS2005_2</b> but aligns to the right.";
			skin.DesignOptions.BackColor= System.Drawing.Color.FromArgb(239,235,222);

			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripWindows2K(skin);
			tabStripSkins["Windows2K"] = skin;
			skin.DesignOptions.Description = "<b>Windows2K</b> replicates Windows 2000 style tab strip.";
			skin.DesignOptions.BackColor= System.Drawing.Color.FromArgb(212,208,200);
			
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripStyle1(skin);
			tabStripSkins["Style1"] = skin;
			skin.DesignOptions.Description = "Similar to <b>VS2005</b> but with different color scheme.";
			
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripStyle2(skin);
			tabStripSkins["Style2"] = skin;
			skin.DesignOptions.Description = "Similar to <b>Style1</b> but with two rows.";
			
			skin = new VELTELIX.Web.TabStrip();
			skin.ApplySkinOverride();
			ApplyTabStripStyle3(skin);
			tabStripSkins["Style3"] = skin;
			skin.DesignOptions.Description = "A simple and clean tab strip.";
			
		}

		
		/// <summary>
		/// Builds "Simple_Gray", a 350px strip drawn with CSS only. The hovered and the selected
		/// tab get a border on three sides and none at the bottom, and shift down with position
		/// relative. There are four sample tabs and no sub tabs.
		/// </summary>
		static void ApplyTabStripSimpleGray(VELTELIX.Web.TabStrip tabStrip)
		{
			// new Unit(350) with an integer creates a pixel unit, so this equals "350px".
			tabStrip.Width=new System.Web.UI.WebControls.Unit(350);

			VELTELIX.Web.TabItem topGroupLook,defaultLook;
			topGroupLook = tabStrip.LookItems.TopGroup;
			topGroupLook.SubGroup.Style.CssText="background-color:white;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;color:black;cursor:hand;font-family:verdana;font-size:9pt;padding-left:2px;padding-right:2px;padding-top:2px;";
			
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.NormalStyle.CssText="PADDING-RIGHT: 2px; PADDING-LEFT: 2px; PADDING-BOTTOM: 4px; PADDING-TOP: 4px";
			// Hover and selected keep the tab the same size as normal. Horizontally, 1px padding
			// plus a 1px border equals the normal 2px padding. Vertically, a 1px top border plus
			// 2px top padding plus 5px bottom padding gives 8, the same as the normal 4 + 4. top:
			// 1px then moves the tab down by one pixel.
			defaultLook.HoverStyle.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 1px; BORDER-TOP: #999999 1px solid; PADDING-LEFT: 1px; PADDING-BOTTOM: 5px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 2px; POSITION: relative; TOP: 1px; BACKGROUND-COLOR: #f1f1f1; BORDER-BOTTOM-STYLE: none";
			defaultLook.SelectedStyle.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 1px; BORDER-TOP: #999999 1px solid; PADDING-LEFT: 1px; PADDING-BOTTOM: 5px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 2px; POSITION: relative; TOP: 1px; BACKGROUND-COLOR: white; BORDER-BOTTOM-STYLE: none";
			defaultLook.DisabledStyle.CssText="background-color:transparent;color:gray;padding-bottom:4px;padding-left:2px;padding-right:2px;padding-top:4px;";
			defaultLook.SubGroup.Style.CssText="BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 2px; PADDING-LEFT: 2px; FONT-SIZE: 9pt; BORDER-LEFT: #999999 1px solid; CURSOR: hand; COLOR: black; PADDING-TOP: 2px; BORDER-BOTTOM: #999999 1px solid; FONT-FAMILY: verdana; BACKGROUND-COLOR: white";
			defaultLook.SubGroup.ItemSpacing=3;
			
			VELTELIX.Web.TabItem item;
			item = tabStrip.Items.Add("Furniture");
			item = tabStrip.Items.Add("Appliance");
			item = tabStrip.Items.Add("Electronics");
			item = tabStrip.Items.Add("Services");
		}

		
		/// <summary>
		/// Sets up the "WindowsXP" tab strip, or "WindowsXP_MultiRow" when multiRow is true. Each
		/// tab is built from a left icon, a repeated background and a right icon, each with normal,
		/// hover and selected values. ApplyTabStripWindowsMCE and ApplyTabStripWindowsVista follow
		/// exactly this structure with other image values.
		/// </summary>
		static void ApplyTabStripWindowsXP(VELTELIX.Web.TabStrip tabStrip, bool multiRow)
		{
			
			// Only the multi-row variant gets a fixed 400px width, MultiRow on and a negative
			// RowSpacing of -3. The single-row variant leaves all three unset.
			if ( multiRow == true )
			{
				tabStrip.MultiRow = true;
				tabStrip.Width = new System.Web.UI.WebControls.Unit("400px");
			    tabStrip.RowSpacing = -3;
			}
			
			VELTELIX.Web.TabItem defaultLook;
			
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.Height = 21;
			// Normal and hover tabs sit 2px lower through position relative; selected has no
			// offset, so the selected tab stands 2px above the others.
			defaultLook.NormalStyle.CssText="position: relative; top: 2px; background-image: url(00010001); background-repeat: repeat-x";
			defaultLook.HoverStyle.CssText="position: relative; top: 2px; background-image: url(00010002); background-repeat: repeat-x";
			defaultLook.SelectedStyle.CssText="background-image: url(00010003); background-repeat: repeat-x";
			// The left and right icons each have separate hover and selected values, which change
			// in step with the background-image of the three state styles above.
			defaultLook.LeftIcon.Url="00010004";
			defaultLook.LeftIcon.HoverUrl="00010006";
			defaultLook.LeftIcon.SelectedUrl="00010008";
			defaultLook.RightIcon.Url="00010005";
			defaultLook.RightIcon.HoverUrl="00010007";
			defaultLook.RightIcon.SelectedUrl="00010009";
			defaultLook.Text.Padding.Top= 1;
			defaultLook.Text.Padding.Bottom= 2;
			defaultLook.SubGroup.Style.CssText="background-image:url(00010000);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:'Microsoft Sans Serif', Verdana;font-size:8.25pt;";
			defaultLook.SubGroup.ItemSpacing=1;
		
			
			// Multi-row tabs get fixed widths: 120+153+124+124+163+110 = 794, about twice the
			// 400px strip width, so they cannot all fit in one row. The single-row branch adds
			// five tabs without widths.
			if ( multiRow == true )
			{
			    tabStrip.Items.Add("General").Width = 120;
			    tabStrip.Items.Add("Computer Name").Width = 153;
			    tabStrip.Items.Add("Hardware").Width = 124;
			    tabStrip.Items.Add("Advanced").Width = 124;
			    tabStrip.Items.Add("Automatic Updates").Width = 163;
			    tabStrip.Items.Add("Remote").Width = 110;
			}
			else 
			{
				tabStrip.Items.Add("Themes");
				tabStrip.Items.Add("Desktop");
				tabStrip.Items.Add("Screen Saver");
				tabStrip.Items.Add("Appearance");
				tabStrip.Items.Add("Settings");
			}

		}

		
		/// <summary>
		/// Same structure as ApplyTabStripWindowsXP, for "WindowsMCE" and "WindowsMCE_MultiRow".
		/// Only the image values in the CSS and icon URLs differ, so a layout change in one of
		/// these three helpers has to be repeated in the other two.
		/// </summary>
		static void ApplyTabStripWindowsMCE(VELTELIX.Web.TabStrip tabStrip, bool multiRow)
		{

			if ( multiRow == true )
			{
				tabStrip.MultiRow = true;
				tabStrip.Width = new System.Web.UI.WebControls.Unit("400px");
			    tabStrip.RowSpacing = -3;
			}
			
			VELTELIX.Web.TabItem defaultLook;
			
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.Height = 21;
			defaultLook.NormalStyle.CssText="position: relative; top: 2px; background-image: url(00010401); background-repeat: repeat-x";
			defaultLook.HoverStyle.CssText="position: relative; top: 2px; background-image: url(00010402); background-repeat: repeat-x";
			defaultLook.SelectedStyle.CssText="background-image: url(00010403); background-repeat: repeat-x";
			defaultLook.LeftIcon.Url="00010404";
			defaultLook.LeftIcon.HoverUrl="00010406";
			defaultLook.LeftIcon.SelectedUrl="00010408";
			defaultLook.RightIcon.Url="00010405";
			defaultLook.RightIcon.HoverUrl="00010407";
			defaultLook.RightIcon.SelectedUrl="00010409";
			defaultLook.Text.Padding.Top= 1;
			defaultLook.Text.Padding.Bottom= 2;
			defaultLook.SubGroup.Style.CssText="background-image:url(00010410);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:'Microsoft Sans Serif',Verdana;font-size:8.25pt;";
			defaultLook.SubGroup.ItemSpacing=1;
			
			
			if ( multiRow == true )
			{
			    tabStrip.Items.Add("General").Width = 120;
			    tabStrip.Items.Add("Computer Name").Width = 153;
			    tabStrip.Items.Add("Hardware").Width = 124;
			    tabStrip.Items.Add("Advanced").Width = 124;
			    tabStrip.Items.Add("Automatic Updates").Width = 163;
			    tabStrip.Items.Add("Remote").Width = 110;
			}
			else 
			{
				tabStrip.Items.Add("Themes");
				tabStrip.Items.Add("Desktop");
				tabStrip.Items.Add("Screen Saver");
				tabStrip.Items.Add("Appearance");
				tabStrip.Items.Add("Settings");
			}

		}

		
		/// <summary>
		/// A third copy of the same structure, for "WindowsVista" and "WindowsVista_MultiRow", with
		/// its own image values. Its multi-row width, row spacing and tab widths match the other
		/// two helpers.
		/// </summary>
		static void ApplyTabStripWindowsVista(VELTELIX.Web.TabStrip tabStrip, bool multiRow)
		{

			if ( multiRow == true )
			{
				tabStrip.MultiRow = true;
				tabStrip.Width = new System.Web.UI.WebControls.Unit("400px");
			    tabStrip.RowSpacing = -3;
			}
			
			VELTELIX.Web.TabItem defaultLook;
			
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.Height = 21;
			defaultLook.NormalStyle.CssText="position: relative; top: 2px; background-image: url(00010501); background-repeat: repeat-x";
			defaultLook.HoverStyle.CssText="position: relative; top: 2px; background-image: url(00010502); background-repeat: repeat-x";
			defaultLook.SelectedStyle.CssText="background-image: url(00010503); background-repeat: repeat-x";
			defaultLook.LeftIcon.Url="00010504";
			defaultLook.LeftIcon.HoverUrl="00010506";
			defaultLook.LeftIcon.SelectedUrl="00010508";
			defaultLook.RightIcon.Url="00010505";
			defaultLook.RightIcon.HoverUrl="00010507";
			defaultLook.RightIcon.SelectedUrl="00010509";
			defaultLook.Text.Padding.Top= 1;
			defaultLook.Text.Padding.Bottom= 2;
			defaultLook.SubGroup.Style.CssText="background-image:url(00010510);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:'Microsoft Sans Serif',Verdana;font-size:8.25pt;";
			defaultLook.SubGroup.ItemSpacing=1;

			if ( multiRow == true )
			{
			    tabStrip.Items.Add("General").Width = 120;
			    tabStrip.Items.Add("Computer Name").Width = 153;
			    tabStrip.Items.Add("Hardware").Width = 124;
			    tabStrip.Items.Add("Advanced").Width = 124;
			    tabStrip.Items.Add("Automatic Updates").Width = 163;
			    tabStrip.Items.Add("Remote").Width = 110;
			}
			else 
			{
				tabStrip.Items.Add("Themes");
				tabStrip.Items.Add("Desktop");
				tabStrip.Items.Add("Screen Saver");
				tabStrip.Items.Add("Appearance");
				tabStrip.Items.Add("Settings");
			}

		}

		
		/// <summary>
		/// Builds "VS2005": three tabs whose left, middle and right images change on selection,
		/// with the middle image repeated horizontally behind the text. No width and no CSS state
		/// styles are assigned on the tab look.
		/// </summary>
		static void ApplyTabStripVS2005(VELTELIX.Web.TabStrip tabStrip)
		{
			VELTELIX.Web.TabItem defaultLook;
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.LeftIcon.Url="00010201";
			defaultLook.LeftIcon.SelectedUrl="00010204";
			defaultLook.RightIcon.Url="00010203";
			defaultLook.RightIcon.SelectedUrl="00010206";
			defaultLook.Image.Url="00010202";
			defaultLook.Image.SelectedUrl="00010205";
			defaultLook.Image.Mode=VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			defaultLook.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			defaultLook.SubGroup.Style.CssText = "font-family: tahoma; font-size: 8pt; background-image: url(00010200); background-repeat: repeat-x; cursor: hand;";
			// OverlapDepth 8 is set on the strip's SubGroup, the same value ApplyTabStripStyle1,
			// ApplyTabStripStyle2 and ApplyTabStripVS2005_2Or3 use.
			defaultLook.SubGroup.OverlapDepth=8;
			
			tabStrip.Items.Add("Themes");
            tabStrip.Items.Add("Desktop");
            tabStrip.Items.Add("Screen Saver"); 
		}

		
		/// <summary>
		/// Builds tab strip "Style1": the VS2005 structure with its own image set plus text
		/// colours, #606060 for normal tabs and bold #2f4761 when selected.
		/// </summary>
		static void ApplyTabStripStyle1(VELTELIX.Web.TabStrip tabStrip)
		{
			VELTELIX.Web.TabItem defaultLook;
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.LeftIcon.Url="00010221";
			defaultLook.LeftIcon.SelectedUrl="00010224";
			defaultLook.RightIcon.Url="00010223";
			defaultLook.RightIcon.SelectedUrl="00010226";
			defaultLook.Image.Url="00010222";
			defaultLook.Image.SelectedUrl="00010225";
			defaultLook.Image.Mode=VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			defaultLook.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			defaultLook.SubGroup.Style.CssText = "font-family: tahoma; font-size: 8pt; background-image: url(00010220); background-repeat: repeat-x; cursor: hand;";
			defaultLook.SubGroup.OverlapDepth=8;
			defaultLook.NormalStyle.CssText="color: #606060";
			defaultLook.SelectedStyle.CssText="color: #2f4761; font-weight: bold;";
			
			tabStrip.Items.Add("Themes");
            tabStrip.Items.Add("Desktop");
            tabStrip.Items.Add("Screen Saver"); 
		}

		
		/// <summary>
		/// Builds tab strip "Style2", a two-level form of Style1. TopGroup carries the top row's
		/// background and overlap, TopLevelItem the image-based tabs, and Default the text-only
		/// second row, which underlines on hover. Each top tab holds two sub tabs.
		/// </summary>
		static void ApplyTabStripStyle2(VELTELIX.Web.TabStrip tabStrip)
		{
			VELTELIX.Web.TabItem topGroupLook;
			topGroupLook = tabStrip.LookItems.TopGroup;
			topGroupLook.SubGroup.OverlapDepth = 8;
			topGroupLook.SubGroup.Style.CssText="background-image:url(00010220);background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;";
			
			VELTELIX.Web.TabItem topLevelLook, defaultLook;
			topLevelLook = tabStrip.LookItems.TopLevelItem;
			topLevelLook.Image.BackgroundRepeat=VELTELIX.Web.BackgroundRepeat.RepeatX;
			topLevelLook.Image.Mode=VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			topLevelLook.Image.Url="00010222";
			topLevelLook.Image.SelectedUrl="00010225";
			topLevelLook.LeftIcon.Url="00010221";
			topLevelLook.LeftIcon.SelectedUrl="00010224";
			topLevelLook.RightIcon.Url="00010223";
			topLevelLook.RightIcon.SelectedUrl="00010226";
			topLevelLook.NormalStyle.CssText="color: #606060";
			topLevelLook.SelectedStyle.CssText="color:#2f4761;font-weight:bold;";
			topLevelLook.SubGroup.ItemSpacing=5;
			// TopLevelItem and Default both give their SubGroup the same CSS and ItemSpacing 5.
			topLevelLook.SubGroup.Style.CssText="background-image:url(00010220);background-position-y:bottom;background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;padding-bottom:4px;padding-left:5px;padding-right:5px;padding-top:4px;";
			
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.NormalStyle.CssText="color: #606060; text-decoration: none";
			defaultLook.HoverStyle.CssText="color:#2f4761;text-decoration:underline;";
			defaultLook.SelectedStyle.CssText="color:#2f4761;font-weight:bold;";
			defaultLook.SubGroup.ItemSpacing=5;
			defaultLook.SubGroup.Style.CssText="background-image:url(00010220);background-position-y:bottom;background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;padding-bottom:4px;padding-left:5px;padding-right:5px;padding-top:4px;";
			
			VELTELIX.Web.TabItem item;
			item = tabStrip.Items.Add("Themes");
			item.SubItems.Add("Winows XP");
			item.SubItems.Add("Windows Classic");
			item = tabStrip.Items.Add("Desktop");
			item.SubItems.Add("Background");
			item.SubItems.Add("Customize");
			item = tabStrip.Items.Add("Screen Saver");
			item.SubItems.Add("None");
			item.SubItems.Add("3D Text");
		}

		
		/// <summary>
		/// Builds tab strip "Style3": five tabs whose background, left icon and right icon change
		/// only when selected, with selected text bold and #ff7e00. No hover style or hover images
		/// are set.
		/// </summary>
		static void ApplyTabStripStyle3(VELTELIX.Web.TabStrip tabStrip)
		{
			VELTELIX.Web.TabItem defaultLook;
			defaultLook = tabStrip.LookItems.Default;
			defaultLook.Height = 21;
			defaultLook.NormalStyle.CssText="background-image: url(00010602); background-repeat: repeat-x; font-weight: normal; color: black;";
			defaultLook.SelectedStyle.CssText="background-image: url(00010603); background-repeat: repeat-x; font-weight: bold; color: #ff7e00;";
			defaultLook.LeftIcon.Url="00010604";
			defaultLook.LeftIcon.SelectedUrl="00010605";
			defaultLook.RightIcon.Url="00010606";
			defaultLook.RightIcon.SelectedUrl="00010607";
			defaultLook.Text.Padding.Top= 1;
			defaultLook.Text.Padding.Bottom= 2;
			defaultLook.SubGroup.Style.CssText="background-image:url(00010601);background-position-y:bottom;background-repeat:repeat-x;color:black;cursor:hand;font-family:Verdana;font-size:12px;";
			defaultLook.SubGroup.ItemSpacing=1;
			
			tabStrip.Items.Add("Themes");
            tabStrip.Items.Add("Desktop");
            tabStrip.Items.Add("Screen Saver");
            tabStrip.Items.Add("Appearance");
            tabStrip.Items.Add("Settings");

		}

		
		/// <summary>
		/// Builds "Windows2K": three image-based tabs like VS2005 but with no overlap depth. Normal
		/// tabs sit 2px lower than the selected one through position relative, and the text is
		/// padded 3 from the top inside a 21-high tab.
		/// </summary>
		static void ApplyTabStripWindows2K(VELTELIX.Web.TabStrip tabStrip)
		{
			VELTELIX.Web.TabItem defaultLook;
            defaultLook = tabStrip.LookItems.Default;
            defaultLook.LeftIcon.Url = "00010301";
			defaultLook.LeftIcon.SelectedUrl="00010304";
			defaultLook.RightIcon.Url="00010303";
			defaultLook.RightIcon.SelectedUrl="00010306";
			defaultLook.Image.Url="00010302";
			defaultLook.Image.SelectedUrl="00010305";
			defaultLook.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			defaultLook.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			defaultLook.Text.Padding.Top = 3;
			defaultLook.Height=21;
			defaultLook.NormalStyle.CssText="position: relative; top: 2px;";
			defaultLook.SelectedStyle.CssText="position: relative; top: 0px";
			defaultLook.SubGroup.Style.CssText="font-family: tahoma; font-size: 8pt; background-image: url(00010300); background-repeat: repeat-x; cursor: hand;";
			
			tabStrip.Items.Add("Themes");
            tabStrip.Items.Add("Desktop");
            tabStrip.Items.Add("Screen Saver"); 	
          }

		
		/// <summary>
		/// Builds "VS2005_2" when style2 is true and "VS2005_3" when it is false. Both have the
		/// VS2005 image tabs on the top row and a second row of plain text tabs that underline on
		/// hover; the flag only changes alignment.
		/// </summary>
		static void ApplyTabStripVS2005_2Or3(VELTELIX.Web.TabStrip tabStrip, bool style2)
		{
		
		    VELTELIX.Web.TabItem topGroupLook, topLevelLook;
			topGroupLook = tabStrip.LookItems.TopGroup;
            topGroupLook.SubGroup.Style.CssText = "background-image:url(00010200);background-repeat:repeat-x;cursor:hand;font-family:tahoma;font-size:8pt;padding-left:2px;padding-right:2px;";
			topGroupLook.SubGroup.OverlapDepth = 8;
            
            topLevelLook = tabStrip.LookItems.TopLevelItem;
            topLevelLook.LeftIcon.Url="00010201";
			topLevelLook.LeftIcon.SelectedUrl="00010204";
			topLevelLook.RightIcon.Url="00010203";
			topLevelLook.RightIcon.SelectedUrl="00010206";
			topLevelLook.Image.Url="00010202";
			topLevelLook.Image.SelectedUrl="00010205";
			topLevelLook.Image.Mode = VELTELIX.Web.MenuItemImages.ImageMode.TextBackground;
			topLevelLook.Image.BackgroundRepeat = VELTELIX.Web.BackgroundRepeat.RepeatX;
			topLevelLook.SubGroup.Style.CssText="padding-right: 3px; padding-left: 3px; font-size: 8pt; background-position-y: bottom; background-image: url(00010200); padding-bottom: 1px; cursor: hand; background-repeat: repeat-x; font-family: tahoma; background-color: white";
			topLevelLook.SubGroup.OverlapDepth=8;
			
			VELTELIX.Web.TabItem defaultLook = tabStrip.LookItems.Default;
			defaultLook.NormalStyle.CssText = "text-decoration: none";
			defaultLook.HoverStyle.CssText = "text-decoration: underline";
			defaultLook.SelectedStyle.CssText = "text-decoration: none";
			defaultLook.Text.Padding.Top = 2;
			defaultLook.Text.Padding.Bottom = 3;
			
			VELTELIX.Web.TabItem  item;

			item = tabStrip.Items.Add("Themes");
			item.SubItems.Add("Winows XP");
			item.SubItems.Add("Windows Classic");
			
			item = tabStrip.Items.Add("Desktop");
			item.SubItems.Add("Background");
			item.SubItems.Add("Customize");
			
			item = tabStrip.Items.Add("Screen Saver");
			item.SubItems.Add("None");
			item.SubItems.Add("3D Text");

			// Set after the items are added. With style2 false the top-level items align right;
			// with true this method leaves the alignment unset.
			if ( style2 == false )
			  tabStrip.TopLevelItemAlign = VELTELIX.Web.TopLevelItemAlign.Right;
		}

		
		/// <summary>
		/// Builds the eight built-in tree view skins. ApplyTreeViewMSHelp serves two keys through
		/// its flag. ApplyTreeViewExplorer serves three through its two flags: (false, false) for
		/// "Explorer", (true, false) for "Explorer_WithCheckBox" and (false, true) for
		/// "Explorer_FilesOnly".
		/// </summary>
		static void AddTreeViewSkins()
		{
			VELTELIX.Web.TreeView skin;	
			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewMsdn(skin);
			treeViewSkins["MSDN"] = skin;
			skin.DesignOptions.Description = "<b>MSDN</b> creates tree view that looks like that of <a href='http://msdn.microsoft.com'>msdn.microsoft.com</a>.";
			
			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewMSHelp(skin, true);
			treeViewSkins["MSHelp"] = skin;
			skin.DesignOptions.Description = "<b>MSHelp</b> creates tree view that looks like that of Microsoft Document Explorer.";

			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewMSHelp(skin, false);
			treeViewSkins["MSHelp2"] = skin;
			skin.DesignOptions.Description = "<b>MSHelp2</b> is similar to MSHelp but with no node images.";

			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewExplorer(skin,false, false);
			treeViewSkins["Explorer"] = skin;
			skin.DesignOptions.Description = "<b>Explorer</b> replicates Windows Explorer.";

			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewExplorer(skin,true, false);
			treeViewSkins["Explorer_WithCheckBox"] = skin;
			skin.DesignOptions.Description = "<b>Explorer</b> skin replicates Windows Explorer but with a check box on each node.";

			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewExplorer(skin,false,true);
			treeViewSkins["Explorer_FilesOnly"] = skin;
			skin.DesignOptions.Description = "<b>Explorer</b> replicates Windows file explorer.";

			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewOutlook(skin);
			treeViewSkins["Outlook"] = skin;
			skin.DesignOptions.Description = "<b>Outlook</b> skin replicates Microsoft Outlook 2003 style folder list with a margin (Margin.Visible is true).";

			skin = new VELTELIX.Web.TreeView();
			skin.ApplySkinOverride();
			ApplyTreeViewMsnMessenger(skin);
			treeViewSkins["MSN_Messenger"] = skin;
			skin.DesignOptions.Description = "<b>MSN</b> skin replicates MSN Messenger's contact list.";

		}

		
		/// <summary>
		/// Builds the "MSDN" tree view: 200 by 250, Default node states whose CSS follows the MSDN
		/// menu skin with 2px padding, plus-minus line images only, and the shared sample nodes.
		/// </summary>
		static void ApplyTreeViewMsdn(VELTELIX.Web.TreeView treeView)
		{
			treeView.Width = new System.Web.UI.WebControls.Unit("200px");
			treeView.Height = new System.Web.UI.WebControls.Unit("250px");
			VELTELIX.Web.TreeNode defaultLook = treeView.LookNodes.Default;
			defaultLook.DisabledStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: gray";
			// Hover and selected trade 1px of padding for a 1px border on every side. Normal has
			// 2px all round, so 1+1 = 2 keeps the node box the same size.
			defaultLook.HoverStyle.CssText="background-color: #cccccc; border-right: #999999 1px solid; padding-right: 1px; border-top: #999999 1px solid; padding-top: 1px; border-left: #999999 1px solid; padding-left: 1px; border-bottom: #999999 1px solid; padding-bottom: 1px;";
			defaultLook.NormalStyle.CssText="background-color: transparent; border-right-style: none; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px; border-top-style: none; border-left-style: none; border-bottom-style: none; color: black";
			defaultLook.SelectedStyle.CssText="border-right: #999999 1px solid; padding-right: 1px; border-top: #999999 1px solid; padding-left: 1px; padding-bottom: 1px; border-left: #999999 1px solid; padding-top: 1px; border-bottom: #999999 1px solid; background-color: white;";
            defaultLook.SubGroup.ItemSpacing=2;
            defaultLook.TextMargin=0;
			
			treeView.TopGroup.Style.CssText="font-size: 9pt; font-family: Verdana; color: black; cursor: hand; background-color: #f1f1f1; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid; padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 2px";
			treeView.LineImages.PlusMinusOnly = true;

			AddMsdnSampleNodes(treeView);
		}

		
		/// <summary>
		/// Builds "MSHelp" when style1 is true, with node images, or "MSHelp2" when it is false,
		/// without them. Both get the same CSS, full line images, AutoSelectSource set to ItemClick
		/// and the shared sample nodes.
		/// </summary>
		static void ApplyTreeViewMSHelp(VELTELIX.Web.TreeView treeView, bool style1)
		{
			treeView.Width = new System.Web.UI.WebControls.Unit("200px");
			treeView.Height = new System.Web.UI.WebControls.Unit("250px");
			treeView.AutoSelectSource = VELTELIX.Web.NavigatorAutoSelectSource.ItemClick;

			VELTELIX.Web.TreeNode defaultLook = treeView.LookNodes.Default;
			defaultLook.DisabledStyle.CssText="background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;color:Gray;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			defaultLook.NormalStyle.CssText="PADDING-RIGHT: 1px; PADDING-LEFT: 1px; PADDING-BOTTOM: 1px; COLOR: black; BORDER-TOP-STYLE: none; PADDING-TOP: 1px; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BACKGROUND-COLOR: transparent; BORDER-BOTTOM-STYLE: none";
			// Selected nodes draw a 1px border and drop padding to 0, while normal padding is 1px,
			// so 0+1 = 1 keeps the size. No hover style is set here.
			defaultLook.SelectedStyle.CssText="background-color:#316ac5;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:White;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			treeView.TopGroup.Style.CssText="border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";

			// ImageUrl, ExpandedImageUrl and CollapsedImageUrl are assigned only in this branch;
			// with style1 false the method assigns no node image.
			if ( style1 == true )
			{
			   defaultLook.ImageUrl = "00030203";
			   defaultLook.ExpandedImageUrl = "00030202";
			   defaultLook.CollapsedImageUrl = "00030201";
			}

			// PlusMinusOnly is false here and true in the MSDN skin; each helper sets it
			// explicitly.
			treeView.LineImages.PlusMinusOnly = false;

			AddMsdnSampleNodes(treeView);

		}

		
		/// <summary>
		/// Shared by the MSDN, MSHelp and MSHelp2 skins: six root nodes, the first three with one,
		/// three and three children. node is reused, so each ChildNodes.Add goes under the root
		/// added just before it.
		/// </summary>
		static void AddMsdnSampleNodes(VELTELIX.Web.TreeView treeView)
		{
			VELTELIX.Web.TreeNode node;
			node = treeView.Nodes.Add("Welcome to MSDN Library");
			node.ChildNodes.Add("How to Use the MSDN Library Table of Contents");
			node = treeView.Nodes.Add("Development Tools and Languages");
			node.ChildNodes.Add("Visual Studio 2005");
			node.ChildNodes.Add("Visual Studio.NET");
			node.ChildNodes.Add(".NET Framework SDK");
			node = treeView.Nodes.Add(".NET Development");
			node.ChildNodes.Add(".NET Framework Class Library");
			node.ChildNodes.Add(".NET Framework SDK");
			node.ChildNodes.Add("Articles and Overviews");
			treeView.Nodes.Add("Web Development");
			treeView.Nodes.Add("Win32 and COM Development");
			treeView.Nodes.Add("MSDN Library Archive");
		}

		
		/// <summary>
		/// Builds the three Explorer skins. withCheckBoxes shows check box images with margin 3,
		/// and filesOnly decides where the folder nodes go. With filesOnly false the method first
		/// builds Desktop &gt; My Computer &gt; Local Disk (C:) and puts the folders under the
		/// disk; with true the folders become root nodes.
		/// </summary>
		static void ApplyTreeViewExplorer(VELTELIX.Web.TreeView treeView, bool withCheckBoxes, bool filesOnly)
		{
			treeView.Width =new  System.Web.UI.WebControls.Unit("200px");
			treeView.Height =new  System.Web.UI.WebControls.Unit("250px");
			
			if ( withCheckBoxes == true)
			{
			    treeView.CheckBoxImages.Visible = true;
			    treeView.CheckBoxImages.Margin=3;
			}

            VELTELIX.Web.TreeNode defaultLook = treeView.LookNodes.Default;
            
            // The Default node image and its collapsed image share one value and the expanded
            // image has another. The nodes in the Desktop tree override ImageUrl with their own
            // values.
            defaultLook.ImageUrl="00030301";
            defaultLook.CollapsedImageUrl = "00030301";
            defaultLook.ExpandedImageUrl = "00030302";
			defaultLook.DisabledStyle.CssText="background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;color:Gray;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
			defaultLook.NormalStyle.CssText="PADDING-RIGHT: 1px; PADDING-LEFT: 1px; PADDING-BOTTOM: 1px; COLOR: black; BORDER-TOP-STYLE: none; PADDING-TOP: 1px; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BACKGROUND-COLOR: transparent; BORDER-BOTTOM-STYLE: none";
			defaultLook.SelectedStyle.CssText="background-color:#316ac5;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:White;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			treeView.TopGroup.Style.CssText="border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:8pt;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			
			// Starts as null, but both branches below assign it before the Add calls that use it.
			VELTELIX.Web.TreeNodeCollection nodes=null;
			if  ( filesOnly == true)
				nodes = treeView.Nodes;
			else  
			{
				VELTELIX.Web.TreeNode desktopNode = treeView.Nodes.Add("Desktop");
			    desktopNode.ImageUrl = "00030303";
			    desktopNode.ChildNodes.Add ("My Documents").ImageUrl = "00030304";
			    VELTELIX.Web.TreeNode computerNode = desktopNode.ChildNodes.Add ("My Computer");
			    computerNode.ImageUrl = "00030305";
			    desktopNode.ChildNodes.Add ("My Network Places").ImageUrl = "00030306";
			    desktopNode.ChildNodes.Add ("Recycle Bin").ImageUrl = "00030307";
			    VELTELIX.Web.TreeNode diskNode = computerNode.ChildNodes.Add ("Local Disk (C:)");
			    diskNode.ImageUrl = "00030308";
			    computerNode.ChildNodes.Add ("CD Drive (D:)").ImageUrl = "00030309";
			    computerNode.ChildNodes.Add ("Control Panel").ImageUrl = "00030310";
			    // Points the folder Adds at the disk's children, which places the folders three
			    // levels below Desktop.
			    nodes = diskNode.ChildNodes;
			}

			VELTELIX.Web.TreeNode folderNode;
			// Three folders, with three, four and three children, go into whichever collection
			// nodes points to.
			folderNode = nodes.Add ("Documents and Settings");
			folderNode.ChildNodes.Add ("Administrator");
			folderNode.ChildNodes.Add ("All Users");
			folderNode.ChildNodes.Add ("Default User");
            folderNode = nodes.Add ("Program Files");
			folderNode.ChildNodes.Add ("Common Files");
			folderNode.ChildNodes.Add ("ComPlus Applications");
			folderNode.ChildNodes.Add ("Internet Explorer");
			folderNode.ChildNodes.Add ("MSDN");
            folderNode = nodes.Add ("Windows");
			folderNode.ChildNodes.Add ("Fonts");
			folderNode.ChildNodes.Add ("Help");
			folderNode.ChildNodes.Add ("System32");
		}

		
		/// <summary>
		/// Builds "Outlook": a 230 by 260 tree with a visible margin 24 wide and folder nodes that
		/// carry their own images. Three of those nodes also set MarginImageUrl. Several node
		/// labels are HTML with a bold name and a coloured count.
		/// </summary>
		static void ApplyTreeViewOutlook(VELTELIX.Web.TreeView treeView)
		{
			treeView.Width = new System.Web.UI.WebControls.Unit("230px");
			treeView.Height = new System.Web.UI.WebControls.Unit("260px");
			// Margin.Visible turns the margin column on. Only "Deleted Items", "Inbox" and "Notes"
			// set a MarginImageUrl for it.
			treeView.Margin.Visible = true;
			treeView.Margin .Width= 24;
			
			VELTELIX.Web.TreeNode defaultLook = treeView.LookNodes.Default;
			defaultLook.ImageUrl = "00030407";
			
			defaultLook.DisabledStyle.CssText="background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;color:Gray;padding-bottom:1px;padding-left:1px;padding-right:1px;padding-top:1px;";
            defaultLook.NormalStyle.CssText="padding-right: 1px; padding-left: 1px; padding-bottom: 1px; color: black; border-top-style: none; padding-top: 1px; border-right-style: none; border-left-style: none; background-color: transparent; border-bottom-style: none";
			defaultLook.SelectedStyle.CssText="background-color:Silver;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:white;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			// The top group's background image repeats vertically, down the height of the tree.
			treeView.TopGroup.Style.CssText="background-image:url('00030417');background-repeat:repeat-y;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;color:black;cursor:hand;font-family:Tahoma;font-size:11px;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			
			VELTELIX.Web.TreeNode node;
			node = treeView.Nodes.Add("Personal Folders");
			node.ImageUrl = "00030406";
			node.ChildNodes.Add ("Calendar").ImageUrl = "00030401";
			node.ChildNodes.Add ("Contacts").ImageUrl = "00030402";
			VELTELIX.Web.TreeNode se;
			// The node text is HTML: a bold name, &nbsp; and a coloured count in parentheses. se
			// keeps the node so its image, margin image and children can be set after the Add.
			se = node.ChildNodes.Add ("<b>Deleted Items</b>&nbsp;<font color=\"blue\">(25)</font>");
			se.ImageUrl = "00030403";
			se.MarginImageUrl ="00030411";
			se.ChildNodes.Add ("Today");
			se.ChildNodes.Add ("Yesterday");
			se.ChildNodes.Add ("Last Week");
			node.ChildNodes.Add ("<b>Drafts</b>&nbsp;<font color=\"green\">(1)</font>").ImageUrl = "00030404";
			se = node.ChildNodes.Add ("<b>Inbox</b>&nbsp;<font color=\"blue\">(3)</font>");
			se.ImageUrl = "00030408";
			se.MarginImageUrl = "00030412";
			se.ChildNodes.Add ("Important");
			se.ChildNodes.Add ("Personal");
			se.ChildNodes.Add ("Support");
			node.ChildNodes.Add ("Journal").ImageUrl = "00030409";
			node.ChildNodes.Add ("Junk E-Mail").ImageUrl = "00030410";
			se = node.ChildNodes.Add ("Notes");
			se.ImageUrl = "00030414";
			se.MarginImageUrl = "00030413";
			node.ChildNodes.Add ("Outbox").ImageUrl = "00030415";
			node.ChildNodes.Add ("Sent Items").ImageUrl = "00030416";
			node.ChildNodes.Add ("Tasks").ImageUrl = "00030418";
			
			node = treeView.Nodes.Add ("Archive Folders");
			node.ImageUrl = "00030407";
			node.ChildNodes.Add ("Inbox").ImageUrl = "00030408";
			
		}

		
		/// <summary>
		/// Builds "MSN_Messenger": no line images, three group nodes with bold HTML labels, and
		/// contact nodes whose ImageUrl takes one of three values depending on the group.
		/// </summary>
		static void ApplyTreeViewMsnMessenger(VELTELIX.Web.TreeView treeView)
		{
			treeView.Width = new System.Web.UI.WebControls.Unit("230px");
			treeView.Height = new System.Web.UI.WebControls.Unit("260px");
			treeView.LineImages.Visible = false;
			
			treeView.TopGroup.Style.CssText="cursor:hand;font-family:Tahoma;font-size:9pt;";

			VELTELIX.Web.TreeNode defaultLook = treeView.LookNodes.Default;
			defaultLook.ImageUrl = "00030503";
			defaultLook.CollapsedImageUrl = "00030501";
			defaultLook.ExpandedImageUrl = "00030502";
			defaultLook.NormalStyle.CssText = "padding-right: 3px; padding-left: 3px; padding-bottom: 1px; padding-top: 1px";
			defaultLook.SelectedStyle.CssText = "border-right: #8396c3 1px solid; padding-right: 2px; border-top: #8396c3 1px solid; padding-left: 2px; padding-bottom: 0px; border-left: #8396c3 1px solid; padding-top: 0px; border-bottom: #8396c3 1px solid; background-color: #f2f5fb";
			defaultLook.SubGroup.ItemSpacing = 4;
			
			// The counts in the labels are literal text, written to match the children added below
			// each group (3, 2 and 4). They are not computed, so adding a contact does not update
			// them.
			VELTELIX.Web.TreeNode node = treeView.Nodes.Add("<b>Online (3)</b>");
			node.ChildNodes.Add("Contact 1").ImageUrl = "00030503";
			node.ChildNodes.Add("Contact 2").ImageUrl = "00030503";
			node.ChildNodes.Add("Contact 3").ImageUrl = "00030503";

			node = treeView.Nodes.Add("<b>Mobile (2)</b>");
			node.ChildNodes.Add("Contact 4").ImageUrl = "00030504";
			node.ChildNodes.Add("Contact 5").ImageUrl = "00030504";
	
			node = treeView.Nodes.Add("<b>Offline (4)</b>");
			node.ChildNodes.Add("Contact 6").ImageUrl = "00030505";
			node.ChildNodes.Add("Contact 7").ImageUrl = "00030505";
			node.ChildNodes.Add("Contact 8").ImageUrl = "00030505";
			node.ChildNodes.Add("Contact 9").ImageUrl = "00030505";
			
		}

		
		/// <summary>
		/// Returns menuSkins, the same collection GetSkins returns for NavigatorType.Menu.
		/// EditorBrowsableState.Never hides the member from editor completion lists without
		/// changing what callers can do with it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection Menus
		{
			get { return menuSkins; }
		}

		
		/// <summary>
		/// Returns slideMenuSkins, the same collection GetSkins(NavigatorType.SlideMenu) gives.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection SlideMenus
		{
			get { return slideMenuSkins; }
		}

		
		/// <summary>
		/// Returns tabStripSkins, the same collection GetSkins(NavigatorType.TabStrip) gives.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection TabStrips
		{
			get { return tabStripSkins; }
		}


		/// <summary>
		/// Maps a NavigatorType to its collection. TabStrip, SlideMenu, TreeView and ToolBar have
		/// cases, and every other value, including NavigatorType.Menu, leaves the switch and gets
		/// menuSkins. For example, GetSkins(NavigatorType.TreeView) returns treeViewSkins, while a
		/// value with no case returns the menu skins rather than null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection GetSkins(NavigatorType type)
		{
			switch ( type )
			{
				case NavigatorType.TabStrip:
					return tabStripSkins;
				case NavigatorType.SlideMenu:
					return slideMenuSkins;
				case NavigatorType.TreeView:
					return treeViewSkins;
			    case NavigatorType.ToolBar:
					return toolBarSkins;
			}
			return menuSkins;
		}

		
		/// <summary>
		/// Resolves the control's NavigatorType through ControlKindResolver.GetNavigatorType and
		/// then uses the switch above, so the fallback to menu skins for unmatched types applies
		/// here too.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SkinNavigatorCollection GetSkins(VELTELIX.Web.BaseNavigator navigator)
		{
			return GetSkins(ControlKindResolver.GetNavigatorType(navigator));
		}

		
		/// <summary>
		/// Returns whatever GetDefaultSkinIds reports for the collection of the given type. For a
		/// type with no case, those are the menu collection's ids.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string[] GetSkinNames(NavigatorType type)
		{
			return GetSkins(type).GetDefaultSkinIds();
		}

		
		/// <summary>
		/// Looks up skinId in the collection for type and, when the indexer returns a skin,
		/// attaches it to navigator through INavigationBuilder, passing null as the second
		/// argument. When the indexer returns null, nothing happens and nothing is reported. type
		/// is used as given and is not derived from navigator the way GetSkins(BaseNavigator)
		/// derives it. A navigator that does not implement INavigationBuilder makes the cast throw
		/// InvalidCastException, and a null navigator passes the cast but fails at the Attach call.
		/// </summary>
		internal static void ApplyNamedSkin ( NavigatorType type, string skinId,VELTELIX.Web.BaseNavigator navigator)
		{
			SkinNavigatorCollection skins = GetSkins(type);
			VELTELIX.Web.BaseNavigator skin = skins[skinId];
			if ( skin != null )
			((INavigationBuilder)(navigator)).Attach(skin,null);
		}

		
		/// <summary>
		/// Loads a skin from fileName and stores it under skinId in the collection for type. The id
		/// is checked first, so a null or empty id throws ArgumentException before the file is
		/// opened. LoadFromFile runs before any collection is touched, so if it throws, nothing is
		/// stored.
		/// </summary>
		public static void RegisterSkin(string fileName, string skinId, NavigatorType type)
		{
			if ( skinId == null || skinId == string.Empty)
              throw new System.ArgumentException("A skin ID must be provided.");

			VELTELIX.Web.BaseNavigator skin = VELTELIX.Web.BaseNavigator.LoadFromFile(fileName,type);
			// Mirrors the switch in GetSkins, with Menu and any unlisted type going to menuSkins,
			// so a registered skin is found later under the same type. A skinId equal to a
			// built-in key such as "Style1" is written through the same indexer as that built-in
			// skin; what happens to an existing key is up to the collection's indexer.
			switch ( type )
			{
				case NavigatorType.TabStrip:
					tabStripSkins[skinId] = skin; break;
				case NavigatorType.SlideMenu:
					slideMenuSkins[skinId] = skin; break;
				case NavigatorType.TreeView:
					treeViewSkins[skinId] = skin; break;
				case NavigatorType.ToolBar:
					toolBarSkins[skinId] = skin; break;
				default:
					menuSkins[skinId] = skin;  break;
			}
		}
	}
}
