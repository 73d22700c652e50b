/*
 * Builds a fixed set of eight ready-configured rich-text editor controls once, when the class is
 * first used, and hands them out by name. The static constructor calls one builder per look. Each
 * builder starts from CreateEditor, which registers the new editor in the shared table under its
 * name, and then sets size, toolbar set and CSS for each part. Two looks supply their own header
 * through template callbacks, and one supplies its own footer; those callbacks put toolbars,
 * drop-down lists and placeholders into whatever container they are given. The readers list the
 * names, fetch all editors sorted, or fetch one by name, each while holding a lock on the table.
 */
#pragma warning disable 1591

namespace App.Internal
{
	/// <summary>
	/// Holds only static members; nothing here reads instance state. Callers reach the presets
	/// through the three public static readers at the end.
	/// </summary>
	public class EditorPresets
	{
		/// <summary>
		/// Maps each preset name (string key) to its configured editor. It is written only during
		/// the static constructor, and all three readers lock on this object while they read it.
		/// </summary>
		static private System.Collections.Hashtable presets;
		static EditorPresets()
		{
			// The table must exist before any builder runs, because CreateEditor writes into it. A
			// repeated name below would silently replace the earlier entry, because the Hashtable
			// indexer overwrites instead of throwing.
			presets = new System.Collections.Hashtable();

			// Each Office look is registered three times, once per built-in toolbar set (Basic,
			// Standard, Full); only the name, the description and the set differ.
			AddOffice2003Preset("Office2003_Basic","An editor with Office 2003 style visual scheme with only basic toolbar items.",VELTELIX.Web.EditorToolBarSet.Basic);
			AddOffice2003Preset("Office2003_Standard","An editor with Office 2003 style visual scheme with standard toolbar items.",VELTELIX.Web.EditorToolBarSet.Standard);
			AddOffice2003Preset("Office2003_Full","An editor with Office 2003 style visual scheme with all toolbar items.",VELTELIX.Web.EditorToolBarSet.Full);

			// The XP variants register the same three toolbar sets under names prefixed
			// Office2003_XPStyle_.
			AddOffice2003XPPreset("Office2003_XPStyle_Basic","An editor with Office 2003 XP style visual scheme with only basic toolbar items.",VELTELIX.Web.EditorToolBarSet.Basic);
			AddOffice2003XPPreset("Office2003_XPStyle_Standard","An editor with Office 2003 XP style visual scheme with standard toolbar items.",VELTELIX.Web.EditorToolBarSet.Standard);
			AddOffice2003XPPreset("Office2003_XPStyle_Full","An editor with Office 2003 XP style visual scheme with all toolbar items.",VELTELIX.Web.EditorToolBarSet.Full);

			// Style1 and Style2 take no toolbar set, because their toolbars come entirely from
			// their header templates.
			AddStyle1Preset("Style1","A compact style with custom tool bar items.");
			AddStyle2Preset("Style2","Another editor with custom tool bar items.");
		}

		/// <summary>
		/// First step shared by every builder: creates the editor, stores it in the table under
		/// name, and applies the settings all presets share. The entry is stored before the calling
		/// builder adds its own settings, so a builder must always go through this method to be
		/// listed by the readers.
		/// </summary>
		static private VELTELIX.Web.Editor CreateEditor(string name,string description)

		{
			VELTELIX.Web.Editor editor = new VELTELIX.Web.Editor();
			// Runs before any property is assigned here, so every value set below comes after
			// whatever it does to the editor.
			editor.ApplySkinOverride();
			presets[name] = editor;
			// The skin ID equals the table key, so each preset editor carries the name it is
			// registered under.
			editor.ControlSkinID = name;
			editor.DesignOptions.Description = description;
			// With three arguments FromArgb gives an opaque colour of red 255, green 255, blue
			// 192.
			editor.HighlightColor = System.Drawing.Color.FromArgb(255,255,192);
			// Default emoticon style for every preset; only the XP builder assigns it again, with
			// the same string.
			editor.EmoticonStyle.CssText = "background-color:white;border-bottom-color:#c5d3ed;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#c5d3ed;border-left-style:solid;border-left-width:1px;border-right-color:#c5d3ed;border-right-style:solid;border-right-width:1px;border-top-color:#c5d3ed;border-top-style:solid;border-top-width:1px;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			return editor;
		}


		/// <summary>
		/// Builds one Office 2003 look editor of 500 by 320 pixels whose toolbars come from the
		/// given built-in toolbar set.
		/// </summary>
		static private void AddOffice2003Preset(string name,string description,
			VELTELIX.Web.EditorToolBarSet toolBarSet)
		{
			VELTELIX.Web.Editor editor = CreateEditor(name,description);
			editor.Width = new System.Web.UI.WebControls.Unit("500px");
			editor.Height = new System.Web.UI.WebControls.Unit("320px");
			editor.ToolBarSet = toolBarSet;
			// Normal tab buttons give the border a colour and width but no style, so no border is
			// drawn and the 7px side and 3px vertical padding fill that room. Hover and selected
			// use 6px and 2px padding plus a solid 1px border, which again makes 7px and 3px. The
			// button therefore keeps one size in every state.
			editor.TabButtonStyles.NormalStyle.CssText="border-right: #335ea8 1px; padding-right: 7px; border-top: #335ea8 1px; padding-left: 7px; font-size: 12px; padding-bottom: 3px; border-left: #335ea8 1px; padding-top: 3px; border-bottom: #335ea8 1px; font-family: tahoma; background-color: white";
			editor.TabButtonStyles.HoverStyle.CssText="border-right: #335ea8 1px solid; padding-right: 6px; border-top: #335ea8 1px solid; padding-left: 6px; font-size: 12px; padding-bottom: 2px; border-left: #335ea8 1px solid; padding-top: 2px; border-bottom: #335ea8 1px solid; font-family: tahoma; background-color: #c2cfe5";
			editor.TabButtonStyles.SelectedStyle.CssText="border-right: #335ea8 1px solid; padding-right: 6px; border-top: #335ea8 1px solid; padding-left: 6px; font-size: 12px; padding-bottom: 2px; border-left: #335ea8 1px solid; padding-top: 2px; border-bottom: #335ea8 1px solid; font-family: tahoma; background-color: white";
			// The bottom border has no style, so only the top and sides of the header are drawn.
			// The footer likewise leaves its top border unstyled, and the edit area's own solid
			// border sits between them.
			editor.HeaderStyle.CssText="border-right: gray 1px solid; border-top: gray 1px solid; border-left: gray 1px solid; border-bottom: gray 1px";
			editor.FooterStyle.CssText="border-right: gray 1px solid; padding-right: 2px; border-top: gray 1px; padding-left: 2px; padding-bottom: 2px; border-left: gray 1px solid; padding-top: 2px; border-bottom: gray 1px solid; background-color: #fafafa";
			// Breadcrumb item and its hover style differ only in the hover background colour.
			editor.BreadcrumbItemStyle.CssText="border-right: darkgray 1px solid; padding-right: 3px; border-top: darkgray 1px solid; margin-top: 1px; padding-left: 3px; font-size: 12px; padding-bottom: 1px; border-left: darkgray 1px solid; padding-top: 1px; border-bottom: darkgray 1px solid; font-family: tahoma";
			editor.BreadcrumbItemHoverStyle.CssText="border-right: darkgray 1px solid; padding-right: 3px; border-top: darkgray 1px solid; margin-top: 1px; padding-left: 3px; font-size: 12px; padding-bottom: 1px; border-left: darkgray 1px solid; padding-top: 1px; border-bottom: darkgray 1px solid; font-family: tahoma; background-color:#e0e0e0;";
			editor.BreadcrumbLabelStyle.CssText="padding-right: 6px; padding-left: 6px; font-size: 12px; padding-top: 1px; font-family: tahoma";
			editor.BreadcrumbItemSeparatorStyle.CssText="width: 3px; height: 10px";
			editor.BreadcrumbDropDownStyle.CssText="border-top: gray 1px solid; border-right: gray 1px solid; padding-right: 2px; border-top: gray 1px; padding-left: 2px; padding-bottom: 2px; border-left: gray 1px solid; padding-top: 2px; border-bottom: gray 1px solid; background-color: #fafafa";
			editor.EditAreaStyle.CssText="border-right: gray 1px solid; padding-right: 0px; border-top: gray 1px solid; padding-left: 0px; padding-bottom: 0px; border-left: gray 1px solid; padding-top: 0px; border-bottom: gray 1px solid";
			editor.EmoticonDropDownStyle.CssText="border-top: gray 1px solid; border-right: gray 1px solid; padding-right: 2px; border-top: gray 1px; padding-left: 2px; padding-bottom: 2px; border-left: gray 1px solid; padding-top: 2px; border-bottom: gray 1px solid; background-color: #fafafa";
		}

		/// <summary>
		/// Compact look of 470 by 250 that never assigns ToolBarSet. All of its toolbar buttons
		/// come from BuildStyle1Header through the custom header template, and its footer is
		/// switched off.
		/// </summary>
		static private void AddStyle1Preset(string name,string description)
		{
			VELTELIX.Web.Editor editor = CreateEditor(name,description);
			editor.Width = new System.Web.UI.WebControls.Unit("470px");
			editor.Height = new System.Web.UI.WebControls.Unit("250px");
			editor.EditAreaStyle.CssText="border-bottom-color:black;border-bottom-style:solid;border-bottom-width:1px;border-left-color:black;border-left-style:solid;border-left-width:1px;border-right-color:black;border-right-style:solid;border-right-width:1px;border-top-color:black;border-top-style:solid;border-top-width:1px;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			editor.BreadcrumbItemStyle.CssText="border-right: darkgray 1px solid; padding-right: 3px; border-top: darkgray 1px solid; margin-top: 1px; padding-left: 3px; font-size: 12px; padding-bottom: 1px; border-left: darkgray 1px solid; padding-top: 1px; border-bottom: darkgray 1px solid; font-family: tahoma";
			editor.BreadcrumbItemHoverStyle.CssText="border-right: darkgray 1px solid; padding-right: 3px; border-top: darkgray 1px solid; margin-top: 1px; padding-left: 3px; font-size: 12px; padding-bottom: 1px; border-left: darkgray 1px solid; padding-top: 1px; border-bottom: darkgray 1px solid; font-family: tahoma; background-color:#e0e0e0;";
			editor.BreadcrumbLabelStyle.CssText="padding-right: 6px; padding-left: 6px; font-size: 12px; padding-top: 1px; font-family: tahoma";
			editor.BreadcrumbItemSeparatorStyle.CssText="width: 3px; height: 10px";
			editor.BreadcrumbDropDownStyle.CssText="border-top: gray 1px solid; border-right: gray 1px solid; padding-right: 2px; border-top: gray 1px; padding-left: 2px; padding-bottom: 2px; border-left: gray 1px solid; padding-top: 2px; border-bottom: gray 1px solid; background-color: #fafafa";
			editor.EmoticonDropDownStyle.CssText="background-color:#f8f8f8;border-bottom-color:#d6d5d9;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#d6d5d9;border-left-style:solid;border-left-width:1px;border-right-color:#d6d5d9;border-right-style:solid;border-right-width:1px;border-top-color:#d6d5d9;border-top-style:solid;border-top-width:1px;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			// Selected and hover tabs use 4px side and 2px vertical padding inside a solid 1px
			// border. Normal tabs use 5px and 3px with no border, so each state fills the same
			// space.
			editor.TabButtonStyles.SelectedStyle.CssText="border-bottom-color:#a7a6aa;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#a7a6aa;border-left-style:solid;border-left-width:1px;border-right-color:#a7a6aa;border-right-style:solid;border-right-width:1px;border-top-color:#a7a6aa;border-top-style:solid;border-top-width:1px;font-family:Verdana;font-size:12px;padding-bottom:2px;padding-left:4px;padding-right:4px;padding-top:2px;";
			editor.TabButtonStyles.NormalStyle.CssText="font-family:Verdana;font-size:12px;padding-bottom:3px;padding-left:5px;padding-right:5px;padding-top:3px;";
			editor.TabButtonStyles.HoverStyle.CssText="background-color:#e0e0e0;border-bottom-color:#a7a6aa;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#a7a6aa;border-left-style:solid;border-left-width:1px;border-right-color:#a7a6aa;border-right-style:solid;border-right-width:1px;border-top-color:#a7a6aa;border-top-style:solid;border-top-width:1px;font-family:Verdana;font-size:12px;padding-bottom:2px;padding-left:4px;padding-right:4px;padding-top:2px;";
			editor.FooterStyle.CssText="background-color:#f8f8f8;border-bottom-color:black;border-bottom-style:solid;border-bottom-width:1px;border-left-color:black;border-left-style:solid;border-left-width:1px;border-right-color:black;border-right-style:solid;border-right-width:1px;padding-bottom:3px;padding-left:3px;padding-right:3px;padding-top:3px;";
			editor.FooterVisible = false;
			// The header is produced by BuildStyle1Header, wrapped as a ControlAction inside a
			// DelegateTemplateBuilder. The container that method fills is the control the template
			// is built into.
			editor.CustomHeaderTemplate = new DelegateTemplateBuilder(new ControlAction(BuildStyle1Header),null);
		}


		/// <summary>
		/// Adds a font list with the fixed ID FontDropDown, 115px wide, with five font names. A
		/// ListItem built from one string uses it as both text and value. Because the ID is fixed,
		/// only one such list can sit in a single naming container, or ASP.NET reports a duplicate
		/// ID.
		/// </summary>
		static private void AddFontDropDown(System.Web.UI.Control container)
		{
			System.Web.UI.WebControls.DropDownList dropDown =
				new System.Web.UI.WebControls.DropDownList();
			dropDown.ID = "FontDropDown";
			// Width is set through the raw style attribute, not through the Width property.
			dropDown.Attributes["style"] = "width:115px";
			container.Controls.Add(dropDown);
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("Arial"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("Courier New"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("Tahoma"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("Times New Roman"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("Verdana"));
		}


		/// <summary>
		/// Wraps the font list in a nowrap div with a Verdana label, so the label and the list stay
		/// on one line. The opening and closing markup are separate literals with the list added
		/// between them, which is what puts the list inside the div; changing the order of the
		/// three Add calls would move it out.
		/// </summary>
		static private void AddLabeledFontDropDown(System.Web.UI.Control container)
		{
			container.Controls.Add(new System.Web.UI.LiteralControl(@"<div style=""white-space:nowrap"">
				<span style=""font-family:Verdana;font-size:10pt"">Font:</span>"));
			AddFontDropDown(container);
			container.Controls.Add(new System.Web.UI.LiteralControl("</div>"));
		}

		/// <summary>
		/// Adds a size list with the fixed ID FontSizeDropDown, 50px wide, with seven sizes from
		/// 8pt to 32pt in ascending order. The same one-per-naming-container rule applies as for
		/// the font list.
		/// </summary>
		static private void AddFontSizeDropDown(System.Web.UI.Control container)
		{
			System.Web.UI.WebControls.DropDownList dropDown =
				new System.Web.UI.WebControls.DropDownList();
			dropDown.ID = "FontSizeDropDown";
			dropDown.Attributes["style"] = "width:50px";
			container.Controls.Add(dropDown);
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("8pt"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("10pt"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("12pt"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("14pt"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("16pt"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("20pt"));
			dropDown.Items.Add(new System.Web.UI.WebControls.ListItem("32pt"));
		}

		/// <summary>
		/// Builds the single toolbar of the Style1 look: state styles, a template for custom items,
		/// then items and separators in call order. The order is bold, italic and underline; image
		/// and link; the three alignments; the font and size lists; then design and HTML mode.
		/// </summary>
		static private void BuildStyle1Header(System.Web.UI.Control container)
		{
			VELTELIX.Web.ToolBar tb1 = new VELTELIX.Web.ToolBar();
			// The toolbar joins the container first and is configured afterwards, on the same
			// object already in the control tree.
			container.Controls.Add(tb1);
			tb1.SeparatorImage = "00100304";
			// Normal buttons pad 4px at the sides and 3px at top and bottom with no border. Hover
			// pads 3px and 2px inside a 1px border, the same totals. Down pads 4 left, 2 right, 3
			// top, 1 bottom inside the border: 1+4+2+1 = 8 across and 1+3+1+1 = 6 down, matching
			// normal. So a pressed button keeps its size while its content moves 1px right and 1px
			// down.
			tb1.NormalStyle.CssText = "padding-right: 4px; padding-left: 4px; padding-bottom: 3px; border-top-style: none; padding-top: 3px; border-right-style: none; border-left-style: none; border-bottom-style: none; cursor:hand; FONT-SIZE: 12px; FONT-FAMILY: Tahoma;";
			tb1.HoverStyle.CssText = "border-right: #335ea8 1px solid; padding-right: 3px; border-top: #335ea8 1px solid; padding-left: 3px; padding-bottom: 2px; border-left: #335ea8 1px solid; padding-top: 2px; border-bottom: #335ea8 1px solid; background-color: #c2cfe5; cursor:hand; FONT-SIZE: 12px; FONT-FAMILY: Tahoma;";
			tb1.DownStyle.CssText = "border-right: #335ea8 1px solid; padding-right: 2px; border-top: #335ea8 1px solid; padding-left: 4px; padding-bottom: 1px; border-left: #335ea8 1px solid; padding-top: 3px; border-bottom: #335ea8 1px solid; background-color: #99afd4; cursor:hand; FONT-SIZE: 12px; FONT-FAMILY: Tahoma;";
			VELTELIX.Web.ToolBarItem tbi = new VELTELIX.Web.ToolBarItem();
			tbi.Type = VELTELIX.Web.ToolBarItemType.Custom;
			// The chained assignment runs right to left and gives normal, hover and down one
			// borderless transparent string, so this Custom-type template looks the same in every
			// state.
			tbi.NormalStyle.CssText = tbi.HoverStyle.CssText = tbi.DownStyle.CssText = "background-color:transparent;border-bottom-style:none;border-left-style:none;border-right-style:none;border-top-style:none;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			tb1.ItemTemplates.Add(tbi);

			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Bold","Bold","00101011");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Italic","Italic","00101012");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Underline","Underline","00101013");
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"InsertOrEditImage","Insert Image","00101033");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"InsertOrEditLink","Insert Link","00101021");
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"AlignLeft","Align Left","00101014");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"AlignCenter","Align Center","00101015");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"AlignRight","Align Right","00101016");
			// The font and size lists go in as Custom items; each is created by its callback
			// through DelegateTemplateBuilder, not here. Style1 uses the labelled font list, while
			// Style2 uses the bare one.
			VELTELIX.Web.Editor.CreateCustomToolBarItem(tb1,"Fonts","Fonts",
				new DelegateTemplateBuilder(new ControlAction(AddLabeledFontDropDown),null));
			VELTELIX.Web.Editor.CreateCustomToolBarItem(tb1,"FontSizes","FontSizes",
				new DelegateTemplateBuilder(new ControlAction(AddFontSizeDropDown),null));
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"DesignMode","Design Mode","00101051");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"HTMLMode","HTML Mode","00101052");
		}

		/// <summary>
		/// 500 by 250, footer switched off, header from BuildStyle2Header. Apart from size and the
		/// border colours of the edit area and footer, its styles repeat those of Style1.
		/// </summary>
		static private void AddStyle2Preset(string name,string description)
		{
			VELTELIX.Web.Editor editor = CreateEditor(name,description);
			editor.Width = new System.Web.UI.WebControls.Unit("500px");
			editor.Height = new System.Web.UI.WebControls.Unit("250px");
			editor.EditAreaStyle.CssText="border-right: #a7a6aa 1px solid; padding-right: 0px; border-top: #a7a6aa 1px solid; padding-left: 0px; padding-bottom: 0px; border-left: #a7a6aa 1px solid; padding-top: 0px; border-bottom: #a7a6aa 1px solid";
			editor.BreadcrumbItemStyle.CssText="border-right: darkgray 1px solid; padding-right: 3px; border-top: darkgray 1px solid; margin-top: 1px; padding-left: 3px; font-size: 12px; padding-bottom: 1px; border-left: darkgray 1px solid; padding-top: 1px; border-bottom: darkgray 1px solid; font-family: tahoma";
			editor.BreadcrumbItemHoverStyle.CssText="border-right: darkgray 1px solid; padding-right: 3px; border-top: darkgray 1px solid; margin-top: 1px; padding-left: 3px; font-size: 12px; padding-bottom: 1px; border-left: darkgray 1px solid; padding-top: 1px; border-bottom: darkgray 1px solid; font-family: tahoma; background-color:#e0e0e0;";
			editor.BreadcrumbLabelStyle.CssText="padding-right: 6px; padding-left: 6px; font-size: 12px; padding-top: 1px; font-family: tahoma";
			editor.BreadcrumbItemSeparatorStyle.CssText="width: 3px; height: 10px";
			editor.BreadcrumbDropDownStyle.CssText="border-top: gray 1px solid; border-right: gray 1px solid; padding-right: 2px; border-top: gray 1px; padding-left: 2px; padding-bottom: 2px; border-left: gray 1px solid; padding-top: 2px; border-bottom: gray 1px solid; background-color: #fafafa";
			editor.EmoticonDropDownStyle.CssText="background-color:#f8f8f8;border-bottom-color:#d6d5d9;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#d6d5d9;border-left-style:solid;border-left-width:1px;border-right-color:#d6d5d9;border-right-style:solid;border-right-width:1px;border-top-color:#d6d5d9;border-top-style:solid;border-top-width:1px;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			editor.TabButtonStyles.SelectedStyle.CssText="border-bottom-color:#a7a6aa;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#a7a6aa;border-left-style:solid;border-left-width:1px;border-right-color:#a7a6aa;border-right-style:solid;border-right-width:1px;border-top-color:#a7a6aa;border-top-style:solid;border-top-width:1px;font-family:Verdana;font-size:12px;padding-bottom:2px;padding-left:4px;padding-right:4px;padding-top:2px;";
			editor.TabButtonStyles.NormalStyle.CssText="font-family:Verdana;font-size:12px;padding-bottom:3px;padding-left:5px;padding-right:5px;padding-top:3px;";
			editor.TabButtonStyles.HoverStyle.CssText="background-color:#e0e0e0;border-bottom-color:#a7a6aa;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#a7a6aa;border-left-style:solid;border-left-width:1px;border-right-color:#a7a6aa;border-right-style:solid;border-right-width:1px;border-top-color:#a7a6aa;border-top-style:solid;border-top-width:1px;font-family:Verdana;font-size:12px;padding-bottom:2px;padding-left:4px;padding-right:4px;padding-top:2px;";
			editor.FooterStyle.CssText="background-color:#f8f8f8;border-bottom-color:gray;border-bottom-style:solid;border-bottom-width:1px;border-left-color:gray;border-left-style:solid;border-left-width:1px;border-right-color:gray;border-right-style:solid;border-right-width:1px;border-top-color:gray;border-top-width:1px;padding-bottom:3px;padding-left:3px;padding-right:3px;padding-top:3px;";
			editor.FooterVisible = false;
			editor.CustomHeaderTemplate = new DelegateTemplateBuilder(new ControlAction(BuildStyle2Header),null);
		}

		/// <summary>
		/// Builds two stacked toolbars, each inside its own div of fixed height (27px, then 28px)
		/// with vertical overflow hidden, so anything taller is clipped instead of making the
		/// header taller. Both start as copies of the ToolBarPresets entry named Style2, fetched
		/// once and used twice, and then each gets full width and its own items. The first holds
		/// fonts, sizes, text style and inserts; the second holds colours, alignment, lists,
		/// indent, view modes and spell check.
		/// </summary>
		static private void BuildStyle2Header(System.Web.UI.Control container)
		{
			// Opening div, toolbar and closing div are added in that order so the toolbar renders
			// between them.
			container.Controls.Add(new System.Web.UI.LiteralControl(@"<DIV style=""OVERFLOW-Y: hidden; HEIGHT: 27px"">"));
			VELTELIX.Web.ToolBar tb1 = new VELTELIX.Web.ToolBar();
			container.Controls.Add(tb1);
			container.Controls.Add(new System.Web.UI.LiteralControl("</div>"));
			VELTELIX.Web.ToolBar tbs = ToolBarPresets.FindToolBar("Style2");
			// CopyFrom runs before Width and before any item is added, so the 100% width and the
			// items below are applied on top of the copy.
			tb1.CopyFrom(tbs,false);
			tb1.Width = new System.Web.UI.WebControls.Unit("100%");
			VELTELIX.Web.Editor.CreateCustomToolBarItem(tb1,"Fonts","Fonts",
				new DelegateTemplateBuilder(new ControlAction(AddFontDropDown),null));
			VELTELIX.Web.Editor.CreateCustomToolBarItem(tb1,"FontSizes","FontSizes",
				new DelegateTemplateBuilder(new ControlAction(AddFontSizeDropDown),null));
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Bold","Bold","00101011");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Italic","Italic","00101012");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Underline","Underline","00101013");
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"InsertOrEditImage","Insert Image","00101033");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"InsertOrEditLink","Insert Link","00101021");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"InsertEmoticon","Insert Emoticon","00101050");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"InsertLine","Insert Line","00101049");

			// The variable is reused for the second toolbar. The first one is already in the
			// container, so reassigning only changes which toolbar the calls below configure.
			tb1 = new VELTELIX.Web.ToolBar();
			container.Controls.Add(new System.Web.UI.LiteralControl(@"<DIV style=""OVERFLOW-Y: hidden; HEIGHT: 28px"">"));
			container.Controls.Add(tb1);
			container.Controls.Add(new System.Web.UI.LiteralControl("</div>"));
			tb1.CopyFrom(tbs,false);
			tb1.Width = new System.Web.UI.WebControls.Unit("100%");
			// CreateButtonToolBarItem returns the new item, so its Type is changed in the same
			// statement; both colour buttons become drop-down menu items.
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"ForeColor","Fore Color","00101029").
				Type = VELTELIX.Web.ToolBarItemType.DropDownMenu;
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"BackColor","Back Color","00101030").
				Type = VELTELIX.Web.ToolBarItemType.DropDownMenu;
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"AlignLeft","Align Left","00101014");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"AlignCenter","Align Center","00101015");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"AlignRight","Align Right","00101016");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"AlignJustify","Align Justify","00101017");
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"BulletList","Bullet List","00101019");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Numbered List","Numbered List","00101020");
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Indent","Indent","00101027");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"Outdent","Outdent","00101028");
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"DesignMode","Design Mode","00101052");
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"HTMLMode","HTML Mode","00101051");
			VELTELIX.Web.Editor.AddSeparator(tb1);
			VELTELIX.Web.Editor.CreateButtonToolBarItem(tb1,"SpellCheck","Spell Check","00101018");
		}

		/// <summary>
		/// Same size and toolbar-set handling as AddOffice2003Preset, but with the
		/// Office2003_XPStyle toolbar skin, image-backed tab buttons and a custom footer. Each tab
		/// text is a div indented 18px from the left and 3px from the top.
		/// </summary>
		static private void AddOffice2003XPPreset(string name,string description,
			VELTELIX.Web.EditorToolBarSet toolBarSet)
		{
			VELTELIX.Web.Editor editor = CreateEditor(name,description);
			editor.Width = new System.Web.UI.WebControls.Unit("500px");
			editor.Height = new System.Web.UI.WebControls.Unit("320px");
			// ToolBarSkin is assigned only in this builder; the other presets leave it as
			// CreateEditor left it.
			editor.ToolBarSkin = "Office2003_XPStyle";
			editor.ToolBarSet = toolBarSet;
			editor.DesignTabButtonText = "<div style=\"padding-left:18px;padding-top:3px;\">Design</div>";
			editor.HtmlTabButtonText = "<div style=\"padding-left:18px;padding-top:3px;\">HTML</div>";
			editor.PreviewTabButtonText = "<div style=\"padding-left:18px;padding-top:3px;\">Preview</div>";
			// Header and footer share the background #9ebef5; the footer drops its top padding to
			// 0px.
			editor.HeaderStyle.CssText = "background-color:#9ebef5;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";
			editor.FooterStyle.CssText = "padding-right: 2px; padding-left: 2px; padding-bottom: 2px; padding-top: 0px; background-color:#9ebef5;";
			editor.BreadcrumbLabelStyle.CssText = "padding-right: 6px; padding-left: 6px; font-size: 12px; padding-top: 1px; font-family: tahoma";
			editor.BreadcrumbItemStyle.CssText = "background-color:#d7e4fa;border-bottom-color:#002d96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002d96;border-left-style:solid;border-left-width:1px;border-right-color:#002d96;border-right-style:solid;border-right-width:1px;border-top-color:#002d96;border-top-style:solid;border-top-width:1px;font-family:tahoma;font-size:12px;margin-top:1px;padding-bottom:1px;padding-left:3px;padding-right:3px;padding-top:1px;";
			editor.BreadcrumbItemHoverStyle.CssText = "background-color:#ffd69c;border-bottom-color:#002d96;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#002d96;border-left-style:solid;border-left-width:1px;border-right-color:#002d96;border-right-style:solid;border-right-width:1px;border-top-color:#002d96;border-top-style:solid;border-top-width:1px;font-family:tahoma;font-size:12px;margin-top:1px;padding-bottom:1px;padding-left:3px;padding-right:3px;padding-top:1px;";
			editor.BreadcrumbItemSeparatorStyle.CssText = "width: 3px; height: 10px";
			editor.BreadcrumbDropDownStyle.CssText = "border-right: #435f96 1px solid; border-top: #435f96 1px solid; border-left: #435f96 1px solid; border-bottom: #435f96 1px solid; background-color: #eef3fa";
			// Three tabs with three states each give nine styles. They differ only in their
			// background image reference, and the 63 by 21 size and the font stay fixed, so a
			// change of state swaps the image without resizing the button.
			editor.DesignTabButtonStyles.NormalStyle.CssText = "font-size: 12px; background-image: url(00102001); width: 63px; font-family: tahoma; height: 21px";
			editor.DesignTabButtonStyles.HoverStyle.CssText = "font-size: 12px; background-image: url(00102002); width: 63px; font-family: tahoma; height: 21px";
			editor.DesignTabButtonStyles.SelectedStyle.CssText = "font-size: 12px; background-image: url(00102003); width: 63px; font-family: tahoma; height: 21px";
			editor.HtmlTabButtonStyles.NormalStyle.CssText = "font-size: 12px; background-image: url(00102004); width: 63px; font-family: tahoma; height: 21px";
			editor.HtmlTabButtonStyles.HoverStyle.CssText = "font-size: 12px; background-image: url(00102005); width: 63px; font-family: tahoma; height: 21px";
			editor.HtmlTabButtonStyles.SelectedStyle.CssText = "font-size: 12px; background-image: url(00102006); width: 63px; font-family: tahoma; height: 21px";
			editor.PreviewTabButtonStyles.NormalStyle.CssText = "font-size: 12px; background-image: url(00102007); width: 63px; font-family: tahoma; height: 21px";
			editor.PreviewTabButtonStyles.HoverStyle.CssText = "font-size: 12px; background-image: url(00102008); width: 63px; font-family: tahoma; height: 21px";
			editor.PreviewTabButtonStyles.SelectedStyle.CssText = "font-size: 12px; background-image: url(00102009); width: 63px; font-family: tahoma; height: 21px";
			editor.EmoticonDropDownStyle.CssText = "border-right: #435f96 1px solid; border-top: #435f96 1px solid; border-left: #435f96 1px solid; border-bottom: #435f96 1px solid; background-color: #eef3fa";
			editor.EmoticonStyle.CssText = "background-color:white;border-bottom-color:#c5d3ed;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#c5d3ed;border-left-style:solid;border-left-width:1px;border-right-color:#c5d3ed;border-right-style:solid;border-right-width:1px;border-top-color:#c5d3ed;border-top-style:solid;border-top-width:1px;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			editor.EditAreaStyle.CssText = "border-bottom-color:gray;border-bottom-style:solid;border-bottom-width:1px;border-left-color:gray;border-left-style:solid;border-left-width:1px;border-right-color:gray;border-right-style:solid;border-right-width:1px;border-top-color:gray;border-top-style:solid;border-top-width:1px;";

			// The footer layout comes from BuildXPFooter, which places the tab and breadcrumb
			// slots side by side.
			editor.CustomFooterTemplate = new DelegateTemplateBuilder(new ControlAction(BuildXPFooter),null);
		}

		/// <summary>
		/// Lays out the footer as a left-floated 200px div holding an empty placeholder with ID
		/// ViewTabs, followed by a div holding an empty placeholder with ID Breadcrumb that flows
		/// beside the float. The placeholders add no content of their own, and only these IDs tell
		/// them apart. The close of the first div and the opening of the second share one literal.
		/// </summary>
		static private void BuildXPFooter(System.Web.UI.Control container)
		{
			container.Controls.Add(new System.Web.UI.LiteralControl(
				@"<DIV style=""FLOAT: left; WIDTH: 200px;"">"));
			System.Web.UI.WebControls.PlaceHolder ph = new System.Web.UI.WebControls.PlaceHolder();
			ph.ID = "ViewTabs";
			container.Controls.Add(ph);
			container.Controls.Add(new System.Web.UI.LiteralControl("</DIV>"+
				@"<DIV style=""padding-top:1px"">"));
			ph = new System.Web.UI.WebControls.PlaceHolder();
			ph.ID = "Breadcrumb";
			container.Controls.Add(ph);
			container.Controls.Add(new System.Web.UI.LiteralControl("</DIV>"));
		}

		/// <summary>
		/// Returns a new array of every registered name. Hashtable key order is unspecified, so
		/// unlike GetPresets these names are not sorted, and a caller that needs a stable order
		/// must sort them. Count and copy happen under one lock, so the array is sized for exactly
		/// the entries copied.
		/// </summary>
		static public string[] GetPresetNames()
		{
			lock(presets)
			{
				string[] names = new string[presets.Count];
				presets.Keys.CopyTo(names,0);
				return names;
			}
		}

		/// <summary>
		/// Copies every editor into a new array and sorts it with
		/// SkinNavigatorCollection.SkinNameComparer before returning; the sort also runs inside the
		/// lock. With the eight presets registered above, the array has eight entries.
		/// </summary>
		static public VELTELIX.Web.Editor[] GetPresets()
		{
			lock(presets)
			{
				VELTELIX.Web.Editor[] editors = new VELTELIX.Web.Editor[presets.Count];
				presets.Values.CopyTo(editors,0);
				System.Array.Sort(editors,new SkinNavigatorCollection.SkinNameComparer());
				return editors;
			}
		}

		/// <summary>
		/// Looks up one editor by its exact name. The default Hashtable comparison is
		/// case-sensitive, so "style1" does not find Style1. An unknown name gives null, which the
		/// cast passes through unchanged, while a null name makes the Hashtable indexer throw
		/// ArgumentNullException.
		/// </summary>
		static public VELTELIX.Web.Editor GetPreset(string name)
		{
			lock(presets)
			{
				return (VELTELIX.Web.Editor)presets[name];
			}
		}

	}
}

#pragma warning restore 1591
