/*
 * Builds a fixed catalogue of preset Grid controls, each filed under its skin name in one static
 * Hashtable, and hands them out to callers. The static constructor fills the table once, before
 * any public member runs. Each Register method asks CreateGrid for a grid that is already stored
 * under its key and already has demo columns. It then sets borders, fonts, header images and CSS
 * on that same instance, and finally passes it to __AddColumnTemplates1 for editor column
 * templates. The three public getters read the table under a lock on it and return either one
 * entry or arrays copied from its keys or values.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELTELIX.Web;
using System.Drawing;

namespace App.Internal {
	/// <summary>
	/// This class contains method for registring skins defined for 
	/// VELTELIX.Web.Grid control. Exact skin based on skin's name.
	/// </summary>
	public class GridPresets{
		
		/// <summary>
		/// Maps a skin name to its configured Grid instance; it is written only from the static
		/// constructor and read by the getters under lock(s_Skins).
		/// </summary>
		static readonly System.Collections.Hashtable s_Skins;
	
		/// <summary>
		/// Static constructor.
		/// </summary>
		static GridPresets(){
			// The table must exist before the Register calls, because CreateGrid writes into it.
			// Registration order has no effect on lookups, and GetAllGrids sorts its own result,
			// but a later registration with the same name would replace the earlier entry.
			s_Skins = new System.Collections.Hashtable();     
			Register_WindowsXP();			
			Register_WindowsVista();
			Register_Style01();
			Register_Style02();
		}     
 	
		/// <summary>
		/// Creates a grid.
		/// </summary>
		private static Grid CreateGrid (string name,string description)
		{
			// The grid is stored in s_Skins before its columns and size are set. Because the table
			// holds the same object reference, every later change made here and in the Register
			// method shows up in the registered entry.
			Grid grid = new Grid ();
			grid.ApplySkinOverride();
			s_Skins[name] = grid;
			// ControlSkinID gets the same string that is used as the table key, so the key and the
			// grid's own skin id stay equal.
			grid.ControlSkinID = name;
			grid.DesignOptions.Description = description;
			// Create Columns.
			RowNumberColumn rnc = new RowNumberColumn();
			// Three demo columns are added in this order: a row-number column, then two static
			// columns that are both headed "Header".
			grid.Columns.Add(rnc);
			StaticColumn sc = new StaticColumn();
			sc.HeaderText = "Header";      
			grid.Columns.Add(sc);      
			sc = new StaticColumn();
			sc.HeaderText = "Header";      
			grid.Columns.Add(sc);      
			grid.Width = new Unit("380px");
			grid.Height = new Unit ("200px");
			// Every preset gets FixedColumnCount 1, but only the first registered skin gives
			// FixedColumnCellStyle its own CSS.
			grid.FixedColumnCount = 1;
      
			return grid;
		}


		/// <summary>
		/// 注册 XP Style Grid
		/// </summary>
		private static void Register_WindowsXP()
		{
			Grid grid = CreateGrid("WindowsXP","Windows XP style grid.");
			grid.BorderWidth = new Unit(1);
			grid.BorderColor = Color.FromArgb(127,157,185);
			grid.Font.Name = "Tahoma";
			// Parsing with InvariantCulture reads "8.75pt" with a dot as the decimal separator, so
			// the result does not depend on the server's current culture.
			grid.Font.Size = FontUnit.Parse("8.75pt", CultureInfo.InvariantCulture);
			grid.ColumnHeaderDescImage = "00050105";
			grid.ColumnHeaderAscImage = "00050104";
			// Only this skin turns GoToBoxVisible on and sets GoToBoxStyle; the other three leave
			// both as CreateGrid left them.
			grid.GoToBoxVisible = true;
			grid.ColumnHeaderDividerImage = "00050103";
			grid.FooterStyle.CssText = "padding-bottom:4px;padding-left:4px;padding-right:4px;padding-top:4px;";
			grid.GoToBoxStyle.CssText = "BORDER-RIGHT: #7f9db9 1px solid; BORDER-TOP: #7f9db9 1px solid; BORDER-LEFT: #7f9db9 1px solid; WIDTH: 40px; BORDER-BOTTOM: #7f9db9 1px solid";
			grid.ContentPaneStyle.CssText = "border-bottom-color:#7f9db9;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#7f9db9;border-left-style:solid;border-left-width:1px;border-right-color:#7f9db9;border-right-style:solid;border-right-width:1px;border-top-color:#7f9db9;border-top-style:solid;border-top-width:1px;";
			grid.ColumnHeaderStyle.CssText = "background-image:url('00050101');padding-left:8px;padding-top:3px;";
			grid.ItemHeight = 20;
			grid.GridLines = GridLines.Both;
			grid.GridLineColor = Color.FromArgb(220,223,228);
			grid.ItemStyles.Default.CellStyle.CssText = "padding-left:8px;padding-top:2px;white-space:nowrap;";
			grid.ItemStyles.Default.FixedColumnCellStyle.CssText =
      
				"border-right: #d6d2c2 1px solid; padding-right: 10px; border-top: #faf9f4 1px solid; border-left: #faf9f4 1px solid; border-bottom: #d6d2c2 1px solid; background-color: #ebeadb; text-align: right; color: black;";      
			grid.ItemStyles.Default.ItemStyle.CssText = "background-color: white";
			grid.ItemStyles.Default.ItemHoverStyle.CssText ="background-color: whitesmoke";
			grid.ItemStyles.Default.SelectedStyle.CssText = "background-color: #316ac5; color: white";
			// All four presets end with this same call, so every skin gets the same three editor
			// templates, each time as new instances.
			__AddColumnTemplates1(grid);
		}     

		/// <summary>
		/// 注册 Vista Style Grid
		/// </summary>
		private static void Register_WindowsVista()
		{
			// Windows Vista
			Grid grid = CreateGrid("WindowsVista","Windows Vista style grid.");
			grid.BorderWidth = new Unit(1);
			grid.BorderColor = Color.FromArgb( 130,135,144);
			grid.Font.Name = "Tahoma";
			grid.Font.Size = FontUnit.Parse("8.75pt", CultureInfo.InvariantCulture);
			// Unlike the first skin, this one sets ColumnHeaderHeight and
			// ColumnHeaderDividerOffset, and it is the only preset that defines a
			// ColumnHeaderHoverStyle.
			grid.ColumnHeaderHeight = 24;
			grid.ColumnHeaderDescImage = "00050205";
			grid.ColumnHeaderAscImage = "00050204";
			grid.ColumnHeaderDividerImage = "00050203";
			grid.ColumnHeaderDividerOffset = 4;
			grid.ColumnHeaderStyle.CssText = "background-image:url('00050201');padding-left:8px;padding-top:4px;";
			grid.ColumnHeaderHoverStyle.CssText = "background-image:url('00050202');padding-left:8px;padding-top:4px;";
			grid.ItemHeight = 19;
			grid.GridLines = GridLines.Both;
			grid.GridLineColor = Color.FromArgb(240,240,240);
			grid.FooterStyle.CssText = "padding-bottom:4px;padding-left:4px;padding-right:4px;padding-top:4px;";
			grid.ItemStyles.Default.CellStyle.CssText = "padding-left:8px;padding-top:2px;white-space:nowrap;";
			grid.ItemStyles.Default.ItemStyle.CssText = "background-color: white";
			// Hover and selected rows use background images repeated horizontally instead of a
			// background color; Register_Style01 reuses these same two image values.
			grid.ItemStyles.Default.ItemHoverStyle.CssText = "background-image: url(00050206); background-repeat: repeat-x";
			grid.ItemStyles.Default.SelectedStyle.CssText = "background-image: url(00050207); background-repeat: repeat-x";
			__AddColumnTemplates1(grid);
		}

		/// <summary>
		/// 注册 Style1 Style Grid
		/// </summary>
		private static void Register_Style01()
		{
			// Style 1
			Grid grid = CreateGrid("Style1","A simple grid.");
			grid.BorderWidth = new Unit(1);
			grid.BorderColor = Color.FromArgb(199,209,223);
			grid.Font.Name = "Verdana";
			grid.Font.Size = FontUnit.Parse("9pt", CultureInfo.InvariantCulture);
			// Here the header CSS also makes header text bold and white, and CellStyle gives cell
			// text its own color.
			grid.ColumnHeaderHeight = 20;
			grid.ColumnHeaderDescImage = "00050304";
			grid.ColumnHeaderAscImage = "00050303";
			grid.ColumnHeaderDividerImage = "00050302";
			grid.ColumnHeaderDividerOffset = 4;
			grid.FooterStyle.CssText = "padding-bottom:4px;padding-left:4px;padding-right:4px;padding-top:4px;";
			grid.ColumnHeaderStyle.CssText = "background-image:url('00050301');padding-left:8px;padding-top:2px;font-weight: bold;color:white;";
			grid.ItemHeight = 19;
			grid.GridLines = GridLines.Both;
			grid.GridLineColor = Color.FromArgb(199,209,223);
			grid.ItemStyles.Default.CellStyle.CssText = "padding-left:8px;padding-top:2px; color:#336699;white-space:nowrap;";
			grid.ItemStyles.Default.ItemStyle.CssText = "background-color: white";
			grid.ItemStyles.Default.ItemHoverStyle.CssText = "background-image: url(00050206); background-repeat: repeat-x" ;
			grid.ItemStyles.Default.SelectedStyle.CssText = "background-image: url(00050207); background-repeat: repeat-x";
			__AddColumnTemplates1(grid);
		}

		/// <summary>
		/// 注册 Style2 Style Grid
		/// </summary>
		private static void Register_Style02()
		{
			// Style 2
			Grid grid = CreateGrid("Style2","Another simple grid.");
			grid.BorderWidth = new Unit(1);
			grid.BorderColor = Color.Black;
			grid.Font.Name = "Verdana";
			grid.Font.Size = FontUnit.Parse("9pt", CultureInfo.InvariantCulture);
			// This skin sets no ItemHoverStyle or SelectedStyle, so rows keep whatever those
			// styles hold after CreateGrid.
			grid.ColumnHeaderHeight = 18;
			grid.ColumnHeaderDescImage = "00050404";
			grid.ColumnHeaderAscImage = "00050403";
			grid.ColumnHeaderDividerImage = "00050402";
			grid.ColumnHeaderDividerOffset = 6;
			grid.ColumnHeaderStyle.CssText = "background-image:url('00050401');padding-left:8px;padding-top:2px;";
			grid.ItemHeight = 18;
			grid.GridLines = GridLines.Both;
			grid.GridLineColor = Color.FromArgb(240,240,240);
			grid.FooterStyle.CssText = "padding-bottom:4px;padding-left:4px;padding-right:4px;padding-top:4px;";
			grid.ItemStyles.Default.CellStyle.CssText = "padding-left:8px;padding-top:2px; color:#black;white-space:nowrap;";
			grid.ItemStyles.Default.ItemStyle.CssText = "background-color: white";
			__AddColumnTemplates1(grid);
		}

		/// <summary>
		/// 添加 TextBoxColumn，DateTimeColumn，MaskedEditColumn
		/// </summary>
		private static void __AddColumnTemplates1(Grid grid)
		{
			// Templates are built fresh on each call, so no two grids share a template object. The
			// text box and masked edit borders use the same color as the first skin's content pane
			// border.
			TextBoxColumn tbc = new TextBoxColumn();
			tbc.TextBoxStyle.CssText = "BORDER-RIGHT: #7f9db9 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #7f9db9 1px solid; PADDING-LEFT: 2px; FONT-SIZE: 8.75pt; PADDING-BOTTOM: 1px; MARGIN: 0px; BORDER-LEFT: #7f9db9 1px solid; PADDING-TOP: 2px; BORDER-BOTTOM: #7f9db9 1px solid; FONT-FAMILY: Tahoma";
			DateTimeColumn dtc = new DateTimeColumn();
			// EnsureDatePicker is called before DatePicker is read; the picker obtained from it is
			// then configured in place.
			dtc.EnsureDatePicker();
			DatePicker p = dtc.DatePicker;
			p.TitleRightArrowImageUrl = "DefaultSubMenuIcon";
			p.OtherMonthDayVisible = true;
			p.DayCellWidth = 19;
			p.DayCellHeight = 16;
			// The picker's own ControlSkinID is set to "None", and its look is set by the explicit
			// CssText values that follow.
			p.ControlSkinID = "None";
			p.DayHeaderFormat = DayNameFormat.FirstLetter;
			p.TitleLeftArrowImageUrl = "DefaultSubMenuIconRTL";
			p.SelectedDayStyle.CssText = "font-family: tahoma; font-size: 12px; background-color: #fbe694; border-right: white 1px solid; border-top: white 1px solid; border-left: white 1px solid; border-bottom: white 1px solid";
			p.DayStyle.CssText = "font-family: tahoma; font-size: 12px; border-right: white 1px solid; border-top: white 1px solid; border-left: white 1px solid; border-bottom: white 1px solid";
			p.DayHoverStyle.CssText = "font-family: tahoma; font-size: 12px; border-right: #fbe694 1px solid; border-top: #fbe694 1px solid; border-left: #fbe694 1px solid; border-bottom: #fbe694 1px solid";
			p.MonthStyle.CssText = "font-family: tahoma; font-size: 12px; margin-left: 14px; cursor: hand; margin-right: 14px";
			p.TitleArrowStyle.CssText = "cursor:hand";
			p.TodayStyle.CssText = "font-family: tahoma; font-size: 12px; border-right: #bb5503 1px solid; border-top: #bb5503 1px solid; border-left: #bb5503 1px solid; border-bottom: #bb5503 1px solid";
			p.DisabledDayStyle.CssText = "font-family: tahoma; font-size: 12px; color: gray; border-right: white 1px solid; border-top: white 1px solid; border-left: white 1px solid; border-bottom: white 1px solid";
			p.DayHeaderStyle.CssText = "font-family: tahoma; font-size: 12px; border-bottom: #aca899 1px solid"; 
			p.OtherMonthDayStyle.CssText = "font-family: tahoma; font-size: 12px; color: gray; " +
				"border-right: white 1px solid; " +
				"border-top: white 1px solid; " +
				"border-left: white 1px solid; " +
				"border-bottom: white 1px solid";
			p.PickerStyle.CssText = "border-bottom-color:#7f9db9;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#7f9db9;border-left-style:solid;border-left-width:1px;border-right-color:#7f9db9;border-right-style:solid;border-right-width:1px;border-top-color:#7f9db9;border-top-style:solid;border-top-width:1px;font-family:Courier New;font-size:8pt;margin-bottom:0px;margin-left:0px;margin-right:0px;margin-top:0px;padding-bottom:1px;padding-left:2px;padding-right:2px;padding-top:2px;";

			p.CalendarStyle.CssText = "background-color: white; " +  
				"border-right: #7f9db9 1px solid; " +  
				"padding-right: 4px; " +  
				"border-top: #7f9db9 1px solid; " +  
				"padding-left: 4px; " +  
				"font-size: 9px; " +  
				"padding-bottom: 4px; " +  
				"border-left: #7f9db9 1px solid; " +  
				"padding-top: 4px; " +  
				"border-bottom: #7f9db9 1px solid; " +  
				"font-family: tahoma";

			p.TitleStyle.CssText = "background-color:#9ebef5;font-family:Tahoma;font-size:12px;padding-bottom:2px;padding-left:6px;padding-right:6px;padding-top:2px;";
			MaskedEditColumn mec = new MaskedEditColumn();
			// As with the date picker, EnsureMaskedEdit runs before MaskedEdit is accessed.
			mec.EnsureMaskedEdit();
			mec.MaskedEdit.TextBoxStyle.CssText = "BORDER-RIGHT: #7f9db9 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #7f9db9 1px solid; PADDING-LEFT: 2px; PADDING-BOTTOM: 1px; MARGIN: 0px; BORDER-LEFT: #7f9db9 1px solid; PADDING-TOP: 2px; BORDER-BOTTOM: #7f9db9 1px solid; font-family:Courier New;font-size:8pt;";
			CheckBoxColumn cbc = new CheckBoxColumn();
			cbc.CellStyle.CssText = "padding-left:8px;padding-top:1px;";
			// Templates are added in this order: text box, date-time, masked edit.
			grid.ColumnTemplates.Add(tbc);
			grid.ColumnTemplates.Add(dtc);
			grid.ColumnTemplates.Add(mec);
		}
		/// <summary>
		/// Get all registered skin names.
		/// </summary>
		public static string[] GetNames()
		{
			// Keys are copied in the Hashtable's own enumeration order, which is not sorted and
			// need not match registration order. The caller gets a new array, so changing it
			// leaves the table untouched.
			lock(s_Skins){
				string[] names = new string[s_Skins.Count];
				s_Skins.Keys.CopyTo(names,0);
				return names;
			}
		}
		/// <summary>
		/// Get all registered skins.
		/// </summary>
		public static Grid[] GetAllGrids()
		{
			lock(s_Skins){
				Grid[] skins = new Grid[s_Skins.Count];
				s_Skins.Values.CopyTo(skins,0);
				// Values are copied and then sorted with SkinNavigatorCollection.SkinNameComparer,
				// so the order comes from that comparer and not from the table. The array is new,
				// but its elements are the registered Grid instances themselves.
				System.Array.Sort(skins, (System.Collections.IComparer)new SkinNavigatorCollection.SkinNameComparer());
				return skins;
			}
		}
		/// <summary>
		/// Gets a registered skins.
		/// </summary>
		public static Grid GetGrid(string skinName)
		{
			// Returns null for an unknown name, and the Hashtable indexer throws
			// ArgumentNullException for a null name. The grid returned is the shared registered
			// instance, not a copy, so changes to it affect later callers.
			lock(s_Skins)
				return  (Grid)s_Skins[skinName];
		}
	}
}
