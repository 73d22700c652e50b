/*
 * Builds a fixed set of toolbar presets once, in the static constructor, and serves them from a
 * shared Hashtable keyed by skin ID. Each preset is created and registered by CreateToolBar,
 * styled by one Init* method and filled with buttons by AddStandardItems, so these calls run in
 * that order on the same object. Callers read the table through GetToolBarNames, GetToolBars and
 * FindToolBar, each holding a Monitor lock on the table. After the static constructor finishes,
 * nothing in this class adds or removes entries.
 */
using System;
using System.Collections;

namespace App.Internal
{
	public class ToolBarPresets
	{
		/// <summary>
		/// Runs once per application domain before any static member is used; the table must exist
		/// before the first CreateToolBar call because that call stores into it. Five presets are
		/// registered, under Office2003, Office2003_XPStyle, Style1, Style2 and Style3.
		/// </summary>
		static ToolBarPresets()
		{
			skin_table_ = new System.Collections.Hashtable();

			VELTELIX.Web.ToolBar v;

			//Office2003 
			v = CreateToolBar(
				"Office2003",
				"Office 2003 style tool bar."
				);
			InitOffice2003(v);

			//Office2003XP 
			v = CreateToolBar(
				"Office2003_XPStyle",
				"Office 2003 XP style tool bar."
				);
			InitOffice2003XP(v);

			//Style 1
			v = CreateToolBar(
				"Style1",
				"Style1 uses a set of images and CSS to customize the appearance of the toolbar."
				);
			InitStyle1(v); 

			//Style 2
			v = CreateToolBar(
				"Style2",
				"Style2 uses a set of images and CSS to customize the appearance of the toolbar."
				);
			InitStyle2(v);

			//Style 3
			v = CreateToolBar(
				"Style3",
				"A simple toolbar uses only CSS settings."
				);
			InitStyle3(v);


		}

		/// <summary>
		/// Creates a toolbar, marks it as a skin and stores it under skin_id before the rest of its
		/// setup, so the later assignments and the caller's Init* method all work on the stored
		/// object. The Hashtable indexer replaces an existing entry instead of throwing, so a
		/// repeated ID would keep only the last preset. Every preset starts 400px wide.
		/// </summary>
		private static VELTELIX.Web.ToolBar CreateToolBar(string skin_id, string description)
		{
			VELTELIX.Web.ToolBar v = new VELTELIX.Web.ToolBar();
			v.MarkAsSkin();
			skin_table_[skin_id] = v;
			v.ControlSkinID = skin_id;
			v.DesignOptions.Description = description;
			v.Width = new System.Web.UI.WebControls.Unit("400px");
			return v;
		}

		#region Office 2003

		/// <summary>
		/// Office 2003 look: four toolbar images, three state styles and two item templates, one
		/// for Custom items and one for DropDownMenu items. Padding trades against the 1px borders
		/// so a button keeps its size: horizontally normal is 4+4=8px, hover 1+3+3+1=8px and down
		/// 1+2+4+1=8px, and vertically all three come to 6px, so pressing shifts the content 1px
		/// right and down without moving its neighbours.
		/// </summary>
		static private void InitOffice2003(VELTELIX.Web.ToolBar b)
		{
			b.BackgroundImageLeft = "00100101";
			b.BackgroundImageRight = "00100102";
			b.BackgroundImage = "00100103";
			b.SeparatorImage = "00100104"; 
			b.NormalStyle.CssText = "padding-right: 4px; padding-left: 4px; padding-bottom: 3px; border-top-style: none; padding-top: 3px; border-right-style: none; border-left-style: none; border-bottom-style: none; cursor:hand; FONT-SIZE: 12px; FONT-FAMILY: Tahoma;";
			b.HoverStyle.CssText = "border-right: #335ea8 1px solid; padding-right: 3px; border-top: #335ea8 1px solid; padding-left: 3px; padding-bottom: 2px; border-left: #335ea8 1px solid; padding-top: 2px; border-bottom: #335ea8 1px solid; background-color: #c2cfe5; cursor:hand; FONT-SIZE: 12px; FONT-FAMILY: Tahoma;";
			b.DownStyle.CssText = "border-right: #335ea8 1px solid; padding-right: 2px; border-top: #335ea8 1px solid; padding-left: 4px; padding-bottom: 1px; border-left: #335ea8 1px solid; padding-top: 3px; border-bottom: #335ea8 1px solid; background-color: #99afd4; cursor:hand; FONT-SIZE: 12px; FONT-FAMILY: Tahoma;";

			// The Custom template uses one transparent, borderless style for all three states, so
			// hovering or pressing does not change its look.
			VELTELIX.Web.ToolBarItem v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.Custom;
			v.HoverStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			v.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			v.DownStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			b.ItemTemplates.Add(v);

			// The drop-down template keeps the same padding scheme but draws an image at the right
			// edge; its down state drops the bottom border and uses 2px bottom padding, which
			// keeps the vertical total at 3+1+2=6px.
			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.DropDownMenu;
			v.NormalStyle.CssText = "padding-right: 4px; padding-left: 4px; padding-bottom: 3px; border-top-style: none; padding-top: 3px; border-right-style: none; border-left-style: none; border-bottom-style: none; cursor:hand; background-image: url(00100105); background-position-x: right;";
			v.HoverStyle.CssText = "border-right: #335ea8 1px solid; padding-right: 3px; border-top: #335ea8 1px solid; padding-left: 3px; padding-bottom: 2px; border-left: #335ea8 1px solid; padding-top: 2px; border-bottom: #335ea8 1px solid; background-color: #c2cfe5; cursor:hand; background-image: url(00100106); background-position-x: right;";
			v.DownStyle.CssText = "border-right: #335ea8 1px solid; padding-right: 2px; border-top: #335ea8 1px solid; padding-left: 4px; padding-bottom: 2px; border-left: #335ea8 1px solid; padding-top: 3px; border-bottom: none; background-color:transparent; cursor:hand; background-image: url(00100105); background-position-x: right;";
			b.ItemTemplates.Add(v);

			// false yields the full icon-only set of nine buttons and two separators.
			AddStandardItems(b, false);		
		}

		#endregion

		#region Office 2003 XP
		/// <summary>
		/// Same structure and padding arithmetic as the Office 2003 preset, with its own toolbar
		/// images and #ffe1ac as the background for both hover and down; its drop-down template
		/// uses one image when normal and another when hovered or pressed.
		/// </summary>
		static private void InitOffice2003XP(VELTELIX.Web.ToolBar toolBar)
		{
			toolBar.SeparatorImage = "00100204";
			toolBar.BackgroundImageRight = "00100202";
			toolBar.BackgroundImage = "00100203";
			toolBar.BackgroundImageLeft = "00100201";

			toolBar.DownStyle.CssText = "BORDER-RIGHT: #335ea8 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #335ea8 1px solid; PADDING-LEFT: 4px; FONT-SIZE: 12px; PADDING-BOTTOM: 1px; BORDER-LEFT: #335ea8 1px solid; CURSOR: hand; PADDING-TOP: 3px; BORDER-BOTTOM: #335ea8 1px solid; FONT-FAMILY: Tahoma; BACKGROUND-COLOR: #ffe1ac"; 

			toolBar.HoverStyle.CssText = "BORDER-RIGHT: #335ea8 1px solid; PADDING-RIGHT: 3px; BORDER-TOP: #335ea8 1px solid; PADDING-LEFT: 3px; FONT-SIZE: 12px; PADDING-BOTTOM: 2px; BORDER-LEFT: #335ea8 1px solid; CURSOR: hand; PADDING-TOP: 2px; BORDER-BOTTOM: #335ea8 1px solid; FONT-FAMILY: Tahoma; BACKGROUND-COLOR: #ffe1ac"; 

			toolBar.NormalStyle.CssText = "PADDING-RIGHT: 4px; PADDING-LEFT: 4px; FONT-SIZE: 12px; PADDING-BOTTOM: 3px; CURSOR: hand; BORDER-TOP-STYLE: none; PADDING-TOP: 3px; FONT-FAMILY: Tahoma; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BORDER-BOTTOM-STYLE: none"; 

			// Identical to the Office 2003 Custom template: transparent and borderless in every
			// state.
			VELTELIX.Web.ToolBarItem v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.Custom;
			v.HoverStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			v.DownStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			v.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";

			toolBar.ItemTemplates.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.DropDownMenu;
			v.HoverStyle.CssText = "background-color:#ffe1ac;background-image:url('00100206');background-position-x:right;border-bottom-color:#335ea8;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#335ea8;border-left-style:solid;border-left-width:1px;border-right-color:#335ea8;border-right-style:solid;border-right-width:1px;border-top-color:#335ea8;border-top-style:solid;border-top-width:1px;cursor:hand;padding-bottom:2px;padding-left:3px;padding-right:3px;padding-top:2px;";
			v.DownStyle.CssText = "BORDER-RIGHT: #335ea8 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #335ea8 1px solid; PADDING-LEFT: 4px; BACKGROUND-POSITION-X: right; BACKGROUND-IMAGE: url(00100206); PADDING-BOTTOM: 1px; BORDER-LEFT: #335ea8 1px solid; CURSOR: hand; PADDING-TOP: 3px; BORDER-BOTTOM: #335ea8 1px solid; BACKGROUND-COLOR: #ffe1ac";			
			v.NormalStyle.CssText = "background-image:url('00100205');background-position-x:right;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;cursor:hand;padding-bottom:3px;padding-left:4px;padding-right:4px;padding-top:3px;";

			toolBar.ItemTemplates.Add(v);

			AddStandardItems(toolBar, false);
		}
		#endregion

		#region Style 1
		/// <summary>
		/// Border-based preset like the XP one, with gainsboro as the down background and
		/// ghostwhite as the hover background; its drop-down template sets no background colour, so
		/// its states differ only by borders, padding and image.
		/// </summary>
		static private void InitStyle1(VELTELIX.Web.ToolBar toolBar)
		{
			toolBar.SeparatorImage = "00100304";
			toolBar.BackgroundImageRight = "00100302";
			toolBar.BackgroundImage = "00100303";
			toolBar.BackgroundImageLeft = "00100301";

			toolBar.DownStyle.CssText = "BORDER-RIGHT: #335ea8 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #335ea8 1px solid; PADDING-LEFT: 4px; FONT-SIZE: 12px; PADDING-BOTTOM: 1px; BORDER-LEFT: #335ea8 1px solid; CURSOR: hand; PADDING-TOP: 3px; BORDER-BOTTOM: #335ea8 1px solid; FONT-FAMILY: Tahoma; BACKGROUND-COLOR: gainsboro";

			toolBar.HoverStyle.CssText = "BORDER-RIGHT: #335ea8 1px solid; PADDING-RIGHT: 3px; BORDER-TOP: #335ea8 1px solid; PADDING-LEFT: 3px; FONT-SIZE: 12px; PADDING-BOTTOM: 2px; BORDER-LEFT: #335ea8 1px solid; CURSOR: hand; PADDING-TOP: 2px; BORDER-BOTTOM: #335ea8 1px solid; FONT-FAMILY: Tahoma; BACKGROUND-COLOR: ghostwhite";

			toolBar.NormalStyle.CssText = "PADDING-RIGHT: 4px; PADDING-LEFT: 4px; FONT-SIZE: 12px; PADDING-BOTTOM: 3px; CURSOR: hand; BORDER-TOP-STYLE: none; PADDING-TOP: 3px; FONT-FAMILY: Tahoma; BORDER-RIGHT-STYLE: none; BORDER-LEFT-STYLE: none; BORDER-BOTTOM-STYLE: none";

			VELTELIX.Web.ToolBarItem v;

			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.Custom;
			v.HoverStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			v.DownStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			v.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";

			toolBar.ItemTemplates.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.DropDownMenu;
			v.HoverStyle.CssText = "background-image:url('00100305');background-position-x:right;border-bottom-color:#335ea8;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#335ea8;border-left-style:solid;border-left-width:1px;border-right-color:#335ea8;border-right-style:solid;border-right-width:1px;border-top-color:#335ea8;border-top-style:solid;border-top-width:1px;cursor:hand;padding-bottom:2px;padding-left:3px;padding-right:3px;padding-top:2px;";
			v.DownStyle.CssText = "BORDER-RIGHT: #335ea8 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #335ea8 1px solid; PADDING-LEFT: 4px; BACKGROUND-POSITION-X: right; BACKGROUND-IMAGE: url(00100305); PADDING-BOTTOM: 1px; BORDER-LEFT: #335ea8 1px solid; CURSOR: hand; PADDING-TOP: 3px; BORDER-BOTTOM: #335ea8 1px solid;";
			v.NormalStyle.CssText = "background-image:url('00100205');background-position-x:right;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;cursor:hand;padding-bottom:3px;padding-left:4px;padding-right:4px;padding-top:3px;";

			toolBar.ItemTemplates.Add(v);

			AddStandardItems(toolBar, false);
		}

		#endregion

		#region Style 2
		/// <summary>
		/// Image-based preset: state changes swap background images instead of drawing borders, so
		/// padding stays 7px left and right and 4px top and bottom in every state and no size
		/// balancing is needed.
		/// </summary>
		static private void InitStyle2(VELTELIX.Web.ToolBar toolBar)
		{
			toolBar.SeparatorImage = "00100404";
			toolBar.BackgroundImageRight = "00100402";
			toolBar.BackgroundImage = "00100403";
			toolBar.BackgroundImageLeft = "00100401";

			toolBar.DownStyle.CssText = "background-image:url('00100406');cursor:hand;font-family:Tahoma;font-size:12px;padding-bottom:4px;padding-left:7px;padding-right:7px;padding-top:4px;";

			toolBar.HoverStyle.CssText = "background-image:url('00100405');cursor:hand;font-family:Tahoma;font-size:12px;padding-bottom:4px;padding-left:7px;padding-right:7px;padding-top:4px;";
			toolBar.NormalStyle.CssText = "PADDING-RIGHT: 7px; PADDING-LEFT: 7px; FONT-SIZE: 12px; PADDING-BOTTOM: 4px; CURSOR: hand; PADDING-TOP: 4px; FONT-FAMILY: Tahoma"; 

			VELTELIX.Web.ToolBarItem v;

			// Unlike the Custom templates of the other presets, each state here also sets
			// background-image, to the literal 'Blank'.
			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.Custom;
			v.HoverStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;background-image:url('Blank');";
			v.DownStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;background-image:url('Blank');";
			v.NormalStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;background-image:url('Blank');";

			toolBar.ItemTemplates.Add(v);

			// The drop-down template uses a separate image for each of its three states.
			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.DropDownMenu;

			v.HoverStyle.CssText = "background-image:url('00100407');cursor:hand;font-family:Tahoma;font-size:12px;padding-bottom:4px;padding-left:7px;padding-right:7px;padding-top:4px;";
			v.DownStyle.CssText = "background-image:url('00100408');cursor:hand;font-family:Tahoma;font-size:12px;padding-bottom:4px;padding-left:7px;padding-right:7px;padding-top:4px;";
			v.NormalStyle.CssText = "background-image:url('00100409');PADDING-RIGHT: 7px; PADDING-LEFT: 7px; FONT-SIZE: 12px; PADDING-BOTTOM: 4px; CURSOR: hand; PADDING-TOP: 4px; FONT-FAMILY: Tahoma";

			toolBar.ItemTemplates.Add(v);

			AddStandardItems(toolBar, false);
		}

		#endregion

		#region Style 3
		/// <summary>
		/// CSS-only preset: no images or item templates, a 1px light-gray solid border around the
		/// toolbar, and text placed underneath each icon. Sizes balance again: horizontally normal
		/// is 7px padding while hover and down are 6px plus a 1px border, vertically normal is 4px
		/// and the others 3px plus 1px, and all states share a 3px 4px margin.
		/// </summary>
		static private void InitStyle3(VELTELIX.Web.ToolBar b)
		{
			b.TextAlign = VELTELIX.Web.ToolBarItemTextAlign.Underneath;
			b.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
			b.BorderWidth = new System.Web.UI.WebControls.Unit(1);
			b.BorderColor = System.Drawing.Color.LightGray;

			b.DownStyle.CssText = "background-color:#e0e0e0;border-bottom-color:gray;border-bottom-style:solid;border-bottom-width:1px;border-left-color:gray;border-left-style:solid;border-left-width:1px;border-right-color:gray;border-right-style:solid;border-right-width:1px;border-top-color:gray;border-top-style:solid;border-top-width:1px;cursor:hand;font-family:Tahoma;font-size:12px;margin-bottom:3px;margin-left:4px;margin-right:4px;margin-top:3px;padding-bottom:3px;padding-left:6px;padding-right:6px;padding-top:3px;";
			b.HoverStyle.CssText = "BORDER-RIGHT: gray 1px solid; PADDING-RIGHT: 6px; BORDER-TOP: gray 1px solid; PADDING-LEFT: 6px; FONT-SIZE: 12px; PADDING-BOTTOM: 3px; MARGIN: 3px 4px; BORDER-LEFT: gray 1px solid; CURSOR: hand; PADDING-TOP: 3px; BORDER-BOTTOM: gray 1px solid; FONT-FAMILY: Tahoma";

			b.NormalStyle.CssText = "PADDING-RIGHT: 7px; PADDING-LEFT: 7px; FONT-SIZE: 12px; PADDING-BOTTOM: 4px; MARGIN: 3px 4px; CURSOR: hand; PADDING-TOP: 4px; FONT-FAMILY: Tahoma"; 

			// true yields only the four file buttons, each with a caption equal to its tooltip.
			AddStandardItems(b, true);
		}
		#endregion

		/// <summary>
		/// Appends the standard buttons to toolBar.Items as regular items, not templates. New,
		/// Open, Save and SaveAll always come first. With hasText true each also gets a caption and
		/// the method stops there, giving 4 items; with hasText false they stay icon-only and are
		/// followed by a separator, Print and PrintPreview, another separator, then Copy, Cut and
		/// Paste, giving 11 items. Buttons get no Type, so they keep the ToolBarItem default.
		/// </summary>
		static private void AddStandardItems(VELTELIX.Web.ToolBar toolBar, bool hasText)
		{
			VELTELIX.Web.ToolBarItem v;

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101001";
			if (hasText)
			{
				v.Text = "New";
			}
			v.CommandName = "New";
			v.ToolTip = "New";
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101002";
			if (hasText)
			{
				v.Text = "Open";
			}
			v.CommandName = "Open";
			v.ToolTip = "Open";
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101003";
			if (hasText)
			{
				v.Text = "Save";
			}
			v.CommandName = "Save";
			v.ToolTip = "Save";
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101004";
			if (hasText)
			{
				v.Text = "Save All";
			}
			// The command name has no space although the tooltip and caption do, so command
			// handlers must match 'SaveAll'.
			v.CommandName = "SaveAll";
			v.ToolTip = "Save All";
			toolBar.Items.Add(v);

			// The text variant ends here; print and clipboard buttons exist only in the icon-only
			// presets.
			if (hasText)
			{
				return;
			}

			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.Separator;
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101005";
			v.CommandName = "Print";
			v.ToolTip = "Print";
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101006";
			v.CommandName = "PrintPreview";
			v.ToolTip = "Print Preview";
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.Type = VELTELIX.Web.ToolBarItemType.Separator;
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101007";
			v.CommandName = "Copy";
			v.ToolTip = "Copy";
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101008";
			v.CommandName = "Cut";
			v.ToolTip = "Cut";
			toolBar.Items.Add(v);

			v = new VELTELIX.Web.ToolBarItem();
			v.ImageUrl = "00101009";
			v.CommandName = "Paste";
			v.ToolTip = "Paste";
			toolBar.Items.Add(v);
		}

		/// <summary>
		/// Copies the keys into a new array under the table's lock; the order is whatever the
		/// Hashtable enumerates, neither registration nor alphabetical order, and each caller gets
		/// its own array.
		/// </summary>
		static public string[] GetToolBarNames()
		{
			System.Collections.Hashtable tbl = skin_table_;
			// Enter and Exit in try/finally act like a lock statement: the lock is released even
			// if copying throws.
			System.Threading.Monitor.Enter(tbl);
			try
			{
                string[] v = new string[skin_table_.Count];
				skin_table_.Keys.CopyTo(v, 0);
				return v;
			}
			finally
			{
				System.Threading.Monitor.Exit(tbl);
			}
		}

		/// <summary>
		/// Same locked copy as GetToolBarNames but of the values, then sorted with
		/// SkinNavigatorCollection.SkinNameComparer. The array is new, but its elements are the
		/// stored preset objects themselves, so changing one changes what every later caller sees.
		/// </summary>
		static public VELTELIX.Web.ToolBar[] GetToolBars()
		{
			System.Collections.Hashtable tbl = skin_table_;
			System.Threading.Monitor.Enter(tbl);
			try
			{
				VELTELIX.Web.ToolBar[] v = new VELTELIX.Web.ToolBar[skin_table_.Count];
				skin_table_.Values.CopyTo(v, 0);
				Array.Sort(v, new SkinNavigatorCollection.SkinNameComparer());
				return v;
			}
			finally
			{
				System.Threading.Monitor.Exit(tbl);
			}
		}

		/// <summary>
		/// Returns the preset registered under id, or null when there is none, since the Hashtable
		/// indexer returns null for a missing key; a null id makes the indexer throw
		/// ArgumentNullException. Matching is case-sensitive because the table uses the default
		/// string equality.
		/// </summary>
		static public VELTELIX.Web.ToolBar FindToolBar(string id)
		{
			System.Collections.Hashtable tbl = skin_table_;
			System.Threading.Monitor.Enter(tbl);
			try
			{
                return (VELTELIX.Web.ToolBar)skin_table_[id];
			}
			finally
			{
				System.Threading.Monitor.Exit(tbl);
			}
		}

		/// <summary>
		/// Maps skin ID to preset toolbar; readonly fixes only the reference, while the static
		/// constructor fills the contents and every reader locks on this object.
		/// </summary>
		static readonly private System.Collections.Hashtable skin_table_;
	}
}
