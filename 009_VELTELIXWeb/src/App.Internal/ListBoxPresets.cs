/*
 * Builds a fixed set of preset ListBox controls, each stored under its skin name in one static
 * Hashtable, and lets callers fetch one by name or all of them sorted by name. The static
 * constructor runs seven Register methods once. Each gets from CreateListBox a list box that is
 * already in the table, already has eight demo items, a 200-pixel width and its skin id. It then
 * sets CSS on that box's item, body, header and footer styles and sets its final size. Only Style
 * 1 and Style 3 ask CreateListBox for the literal header and footer; the VS_2008 preset assigns
 * its own templates directly. The two getters read the table under a lock on it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELTELIX.Web;
using ListBox = VELTELIX.Web.ListBox;

namespace App.Internal{
	/// <summary>
	/// This class contains method for registring skins defined for 
	/// VELTELIX.Web.ListBox control. Exact skin based on skin's name.
	/// </summary>
	public class ListBoxPresets{

		/// <summary>
		/// Maps a skin name to its configured ListBox; it is filled only by the static constructor
		/// and read under lock(s_Skins).
		/// </summary>
		static readonly System.Collections.Hashtable s_Skins;

		/// <summary>
		/// Static constructor.
		/// </summary>
		static ListBoxPresets(){
			// The table is created first because CreateListBox writes into it. A repeated name
			// would overwrite the earlier entry, and lookups do not depend on this order.
			s_Skins = new System.Collections.Hashtable();
			Register_Office2003();    
			Register_Office2007();    
			Register_Windows7();    
			Register_VS_2008();     
			Register_Style01();        
			Register_Style02();   
			Register_Style03();
		}
		/// <summary>
		/// Adds eight items with the texts "Item 1" through "Item 8", in that order. It is
		/// internal, so other code in the assembly can fill a list box the same way.
		/// </summary>
		internal static void AddDemoItems(ListBox lb){
			lb.Items.Add(new ListBoxItem("Item 1"));
			lb.Items.Add(new ListBoxItem("Item 2"));
			lb.Items.Add(new ListBoxItem("Item 3"));
			lb.Items.Add(new ListBoxItem("Item 4"));
			lb.Items.Add(new ListBoxItem("Item 5"));
			lb.Items.Add(new ListBoxItem("Item 6"));
			lb.Items.Add(new ListBoxItem("Item 7"));
			lb.Items.Add(new ListBoxItem("Item 8"));
		}
		private static ListBox CreateListBox(string name,string description,bool addHeaderAndFooter)
		{
			ListBox tb =  new ListBox ();
			tb.ApplySkinOverride();
			// The 200 width is a default that every Register method sets again; two presets change
			// it, VS_2008 to 232 and Style 3 to 300.
			tb.Width = new Unit(200);     
			// When addHeaderAndFooter is true, the header and footer become literal templates
			// reading "Header" and "Footer"; when it is false, nothing is set here.
			if(addHeaderAndFooter){
				tb.HeaderTemplate = new LiteralTemplate("Header");
				tb.FooterTemplate = new LiteralTemplate("Footer");
			}
			// The box is stored before its demo items are added. Because the table holds the same
			// reference, the items and any later style changes still show up in the registered
			// entry.
			s_Skins[name] = tb;
			tb.ControlSkinID = name;
			tb.DesignOptions.Description = description;
			// Every preset therefore carries the same eight demo items. Description is null for
			// all seven presets, since each caller passes null.
			AddDemoItems(tb);
			return tb;
		}
		private static void Register_Office2003()
		{
			ListBox Office2003 = CreateListBox("Office 2003",null,false);      
			Office2003.ItemStyle.CssText="padding: 1px; background-color:white; color: black;";
			Office2003.DisabledItemStyle.CssText="background-color:white; color: #c0c0c0; padding: 1px;";
			Office2003.SelectedItemStyle.CssText="padding: 1px; background-color:#0a246a; color:white;";
			Office2003.ListBoxStyle.CssText="font-family:Tahoma; font-size:11px;background-color:white;";
			// This preset puts its border on BodyStyle; Style 2 puts its border on ItemListStyle
			// instead.
			Office2003.BodyStyle.CssText="border: solid 1px #666666;";        
			Office2003.ItemListStyle.CssText="padding: 1px;";
			Office2003.MoreItemsMessageStyle.CssText ="padding:2px;";     
			Office2003.Width = new Unit(200);
			Office2003.Height = new Unit(100);
		}
		private static void Register_Office2007()
		{
			ListBox Office2007 = CreateListBox("Office 2007",null,false);      
			Office2007.ItemStyle.CssText = "color:black;padding-bottom:1px;padding-left:6px;padding-right:6px;padding-top:3px;height:20px;";
			Office2007.DisabledItemStyle.CssText = "color:#c0c0c0;padding-bottom:1px;padding-left:6px;padding-right:6px;padding-top:3px;height:20px;";
			// Hover and selected share identical CSS that trades 1px of side padding for a 1px
			// side border. The item keeps its width: normal 6+6 = 12px, hover 1+5+5+1 = 12px.
			Office2007.ItemHoverStyle.CssText = "background-image:url(00106003);background-repeat:repeat;border-left-color:#c0a776;border-left-style:solid;border-left-width:1px;border-right-color:#c3aa79;border-right-style:solid;border-right-width:1px;color:black;height:20px;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:3px;";
			Office2007.SelectedItemStyle.CssText = "background-image:url(00106003);background-repeat:repeat;border-left-color:#c0a776;border-left-style:solid;border-left-width:1px;border-right-color:#c3aa79;border-right-style:solid;border-right-width:1px;color:black;height:20px;padding-bottom:1px;padding-left:5px;padding-right:5px;padding-top:3px;";
			Office2007.ListBoxStyle.CssText="font-family:Tahoma; font-size:13px;background-color:white;";
			Office2007.BodyStyle.CssText="border: solid 1px #868686;";
			Office2007.ItemListStyle.CssText="padding: 1px;";
			Office2007.MoreItemsMessageStyle.CssText ="padding:2px;";
			Office2007.Width = new Unit(200);
			Office2007.Height = new Unit(150);
		}
		private static void Register_VS_2008()
		{
			// The box is created with addHeaderAndFooter false, yet this preset assigns its own
			// templates below: a literal "Header", and a footer holding an empty div 10px high and
			// 1px wide, placed under the footer's bottom-aligned, non-repeating background image.
			ListBox VS2008 = CreateListBox("VS_2008",null,false);
			VS2008.ItemStyle.CssText="background-color:white; padding: 2px; color: black;";
			VS2008.DisabledItemStyle.CssText ="background-color:white; color: #c0c0c0; padding: 2px;";
			VS2008.SelectedItemStyle.CssText="padding: 2px; background-color:#d4d0c8; color:black;";
			VS2008.ListBoxStyle.CssText = "font-family:Tahoma; font-size:11px;";
			VS2008.BodyStyle.CssText="background-image:url(00106005); background-repeat: repeat; padding-left: 12px; padding-right:10px; padding-top: 5px; padding-bottom: 5px; ";
			VS2008.HeaderStyle.CssText="background-image:url(00106004);color:white;font-weight:bold;padding-bottom:3px;padding-left:13px;padding-top:3px;";
			VS2008.FooterStyle.CssText="background-image:url(00106006);background-position:left bottom;background-repeat:no-repeat;";
			VS2008.MoreItemsMessageStyle.CssText ="padding:2px;";
			VS2008.HeaderTemplate = new LiteralTemplate("Header");                         
			VS2008.FooterTemplate = new LiteralTemplate("<div style='height:10px;width:1px;'></div>");          
 			VS2008.Width = new Unit(232);
			VS2008.Height = new Unit(150);
		}
     
		private static void Register_Windows7()
		{
			ListBox tb = CreateListBox("Windows 7",null,false);
			tb.ItemStyle.CssText="padding: 2px; background-color:white; color: black;";
			tb.DisabledItemStyle.CssText="background-color:white; color: #c0c0c0; padding: 2px;";
			tb.SelectedItemStyle.CssText="padding: 2px; background-color:#3399ff; color:white;";
			tb.ListBoxStyle.CssText="font-family:Tahoma; font-size:11px;";
			tb.BodyStyle.CssText="border: solid 1px #c6c7d2;background-color:white;";
			tb.MoreItemsMessageStyle.CssText ="padding:2px;";         
			tb.Width = new Unit(200);
			tb.Height = new Unit(100);
		}      
		private static void Register_Style01()
		{
			// The local named Vista holds the "Style 1" preset, which is created with its header
			// and footer turned on.
			ListBox Vista = CreateListBox("Style 1",null,true);
			Vista.ListBoxStyle.CssText = "font-size: 9pt; font-family: Verdana; color: black; cursor: hand; border-right: #999999 1px solid; border-top: #999999 1px solid; border-left: #999999 1px solid; border-bottom: #999999 1px solid;background-color:white;";
			Vista.HeaderStyle.CssText = "background-image:url('00020013'); background-position: left top; background-repeat: repeat; height:16px;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;";
			// The footer CSS fixes the width at 196px; adding its 2px left and right padding gives
			// 196+2+2 = 200, the box's width.
			Vista.FooterStyle.CssText = "background-image:url('00020013'); background-position: left top; background-repeat: repeat; height:16px;padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;width:196px;";
			Vista.ItemStyle.CssText = "background-color: white;padding:2px;";
			Vista.SelectedItemStyle.CssText = "background-color: #08246b; color:white; padding:2px;";
			Vista.ItemHoverStyle.CssText = "background-color: #f1f1f1;padding:2px;";
			Vista.DisabledItemStyle.CssText = "background-color: white; color: #c0c0c0; padding:2px;";
			Vista.Width = new Unit(200);
			Vista.Height = new Unit(150);
		}
		private static void Register_Style02()
		{
			ListBox Style2 = CreateListBox("Style 2",null,false);
			Style2.ItemListStyle.CssText="border-bottom-color:#828790;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#828790;border-left-style:solid;border-left-width:1px;border-right-color:#828790;border-right-style:solid;border-right-width:1px;border-top-color:#828790;border-top-style:solid;border-top-width:1px;padding-bottom:0px;padding-left:0px;padding-right:0px;padding-top:0px;";
			Style2.ItemStyle.CssText="padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;height:16px;";
			Style2.ListBoxStyle.CssText="font-family:Verdana;font-size:12px;color:#3c3c3c;background-color:white;";
			// Hover and selected share one CSS that swaps 2px of padding for a 1px border plus 1px
			// of padding. The item keeps its size, since 1+1 equals the normal 2px on each side.
			Style2.ItemHoverStyle.CssText="background-image:url(00106007); background-repeat:repeat; border-bottom-color:#7da2ce;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#7da2ce;border-left-style:solid;border-left-width:1px;border-right-color:#7da2ce;border-right-style:solid;border-right-width:1px;border-top-color:#7da2ce;border-top-style:solid;border-top-width:1px;padding:1px;height:16px;";
			Style2.SelectedItemStyle.CssText="background-image:url(00106007); background-repeat:repeat; border-bottom-color:#7da2ce;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#7da2ce;border-left-style:solid;border-left-width:1px;border-right-color:#7da2ce;border-right-style:solid;border-right-width:1px;border-top-color:#7da2ce;border-top-style:solid;border-top-width:1px;padding:1px;height:16px;";
			Style2.DisabledItemStyle.CssText="padding-bottom:2px;padding-left:2px;padding-right:2px;padding-top:2px;height:16px;color:#c0c0c0;";
			Style2.Width = new Unit(200);
			Style2.Height = new Unit(150);
		}
		private static void Register_Style03()
		{
			// This preset turns on the header and footer and is the largest, at 300 by 200.
			ListBox Style3 = CreateListBox("Style 3",null,true);
 			Style3.ListBoxStyle.CssText="font-family: Tahoma; font-size:12px;background-color:white;";
			Style3.ItemStyle.CssText = "border-bottom: solid 1px #dedede; padding-left: 2px; padding-right:2px; padding-top:4px; padding-bottom: 3px; background-color:white;";
			Style3.ItemHoverStyle.CssText = "border-bottom: solid 1px #dedede; padding-left: 2px; padding-right:2px; padding-top:4px; padding-bottom: 3px; background-color:#f3f7fc;";
			Style3.SelectedItemStyle.CssText="background-color: #08246b; color:white; padding-left:2px; padding-top:4px;padding-right:2px;padding-bottom:4px;";
			Style3.DisabledItemStyle.CssText="border-bottom: solid 1px #dedede; color: #c0c0c0; padding: 2px; padding-left:2px; padding-top:4px;padding-right:2px;padding-bottom:4px;";
			Style3.BodyStyle.CssText="border: solid 1px #dedede;";        
			Style3.ItemListStyle.CssText="padding: 4px;";
			Style3.MoreItemsMessageStyle.CssText ="padding:2px;";
			Style3.HeaderStyle.CssText = "background-image:url('00106001');background-position-x:left;background-position-y:top;background-repeat:repeat;height:16px;padding-bottom:2px;padding-left:7px;padding-right:2px;padding-top:6px;height:19px;margin-bottom:3px;";
			Style3.FooterStyle.CssText="background-image:url('00106002'); background-position: left top; background-repeat: repeat; height:16px;padding-bottom:2px;padding-left:7px;padding-right:2px;padding-top:2px; margin-top:3px; height: 18px;";
			Style3.Width = new Unit(300);
			Style3.Height = new Unit(200);
		}
	
		/// <summary>
		/// Gets a registered skins.
		/// </summary>
		public static ListBox GetListBox(string skinName)
		{
			// Returns null for an unknown name; a null name makes the Hashtable indexer throw
			// ArgumentNullException. The object returned is the registered instance itself, not a
			// copy.
			lock(s_Skins)
				return  (ListBox)s_Skins[skinName];
		}
		/// <summary>
		/// Get all registered skins, sorted by name.
		/// </summary>
		public static ListBox[] GetAllListBoxes()
		{
			lock(s_Skins){
				string[] names = new string[s_Skins.Count];
				s_Skins.Keys.CopyTo(names,0);
				// Names are sorted with Array.Sort's default string comparison, which is
				// culture-aware, and each box is then looked up by its name. For example, "Style
				// 1", "Style 2" and "Style 3" come out in that order wherever they sit in the
				// table.
				System.Array.Sort(names);
				ListBox[] skins = new ListBox[s_Skins.Count];
				for(int i=0; i<names.Length;i++){
					skins[i] = (ListBox)s_Skins[names[i]];
				}
				return skins;
			}
		}
	}
}
