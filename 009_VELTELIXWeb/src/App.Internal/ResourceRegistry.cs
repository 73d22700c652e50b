/*
 * Builds an in-memory catalogue of embedded image and cursor resources and answers lookups against
 * it. The constructor registers each resource under a key and a GUID, and stores one resolver
 * object in two hashtables. A key is either a literal name or an integer id padded to eight
 * digits. The constructor then appends display groups that pair those keys with captions, and
 * finally fills a table that maps file extensions to keys. The static Instance property returns
 * the most recently constructed registry, and the lookup methods only read the tables. RenderIcon
 * feeds the extension table into RenderResource, OpenStream uses GetUrl to choose an assembly and
 * stream, and ReleaseAll walks every resolver once under a static flag.
 */
using System;
using System.Collections;
namespace App.Internal
{
	/// <summary>
	/// Holds four collections, all filled by the constructor and never changed by the other members
	/// shown: resolvers by key, the same resolvers by lowercased GUID, the display groups, and
	/// extension-to-key strings. A numeric registration passes through FormatId, so id 100 is
	/// stored under "00000100". Keys and GUIDs go in through Hashtable.Add, which throws
	/// ArgumentException on a repeat. A new entry therefore needs an id and a GUID that no other
	/// Register call in the constructor uses.
	/// </summary>
	internal class ResourceRegistry
	{
		/// <summary>
		/// Static flag shared by every instance. The first ReleaseAll call that finishes its loop
		/// sets it to true, and later calls then return at once without touching any resolver.
		/// Nothing shown resets it, so a registry constructed after that call is not walked by
		/// ReleaseAll.
		/// </summary>
		static bool released;
		/// <summary>
		/// Backing field for Instance and the object ReleaseAll locks on. Each construction
		/// overwrites it, so after several constructions it refers to the last one. Until a
		/// registry has been constructed it is null.
		/// </summary>
		static App.Internal.ResourceRegistry instance;

		/// <summary>
		/// Maps each key string to its ResourceUrlResolver. Numeric registrations are keyed by the
		/// FormatId string and literal ones by the literal itself. RenderResource, GetUrl,
		/// OpenStream and ReleaseAll all read this table. Lookups compare strings exactly and
		/// case-sensitively, so "blank" does not find the entry "Blank".
		/// </summary>
		System.Collections.Hashtable itemsByName = new System.Collections.Hashtable();

		/// <summary>
		/// Maps each GUID, lowercased at registration, to the same resolver object that itemsByName
		/// holds, so both tables reach one shared instance per resource. GetUrlByGuid lowercases
		/// its argument the same way, which makes GUID lookups ignore case.
		/// </summary>
		System.Collections.Hashtable itemsByGuid = new System.Collections.Hashtable();

		/// <summary>
		/// Ordered list of NameValueGroup objects. GetCategoryTitles reports them in the order the
		/// constructor adds them, and GetItemNames concatenates them in that order when it is
		/// passed null. The groups hold only keys and captions, so adding or editing a group
		/// registers nothing by itself.
		/// </summary>
		System.Collections.ArrayList categories = new System.Collections.ArrayList();

		/// <summary>
		/// Maps a lowercased extension, without its leading dot, to the eight-digit key of a
		/// file-icon resource. With it RenderIcon turns "pdf" into "00104022" and then into a
		/// resolver. The key "." holds the fallback for extensions that are not listed. Several
		/// extensions can share one key, as "htm" and "html" do.
		/// </summary>
		System.Collections.Hashtable fileIcons = new System.Collections.Hashtable();

		/// <summary>
		/// Fills everything in a fixed order: resolvers first, then display groups, then the
		/// extension table. Ids do not have to be contiguous or ascending, only unique, because
		/// Hashtable.Add rejects a repeat. If a duplicate is hit, construction throws at that
		/// Register call, and the object is left with only the entries added before it. Instance
		/// already refers to that partly filled object.
		/// </summary>
		public ResourceRegistry()
		{
			// Publishes this object through Instance before any entry is added. Code that reads
			// Instance while the constructor is still running therefore sees the tables only
			// partly filled.
			instance = this;

			// Misc.
			this.Register("Loading","VELTELIX.Web.Images.Loading.gif","1BA79EA6-D9F9-48f8-B82F-B94D07425D3E");
			// Literal-name entries are stored under the name exactly as written, without FormatId,
			// in the same table as the padded numeric keys. A literal could collide with a numeric
			// entry only if it had the same form as a FormatId result.
			this.Register("Blank","VELTELIX.Web.Images.Blank.gif","DEF6B367-A60D-4f60-BE29-99C8A5D3FD0D");
			// The right-to-left variant on the next line is a separate entry under its own name.
			// The registry keeps no link between the two names; each is looked up independently.
			this.Register("DefaultSubMenuIcon","VELTELIX.Web.Images.Menu.PopupImage.gif","9CC2706E-16D5-4bcf-A16B-179ADDB58C8E");
			this.Register("DefaultSubMenuIconRTL","VELTELIX.Web.Images.Menu.PopupImageRTL.gif","ED1FC418-4C07-45fb-8503-4CC9FF5F2D26");
			this.Register("DefaultCheckIcon","VELTELIX.Web.Images.Menu.DefaultCheckIcon.gif","110208D1-888D-4c81-B0B2-BDF60CCCC655");
			// These literal names are the same strings the first display group lists later.
			// Renaming one here means changing the matching NameValuePair too, so that the two
			// keep the same key text.
			this.Register("OfficeXPSideBar","VELTELIX.Web.Images.Menu.OfficeXPSideBar.gif","448226EF-B968-4ea5-98FE-4DB9C7D90F72");
			this.Register("OfficeCheckIcon","VELTELIX.Web.Images.Menu.OfficeXPCheckIcon.gif","2EB94047-545E-46e5-884F-4E81CF0AF71D");
			this.Register("OfficeCheckIcon2","VELTELIX.Web.Images.Menu.OfficeCheckIcon2.gif","C2FBDDDC-A177-46e7-9683-D86449247F95");
			this.Register("Office2003SideBar","VELTELIX.Web.Images.Menu.Office2003SideBar.gif","3C4C9858-5F6D-4f62-B203-C92F17621ABA");
			this.Register("Office2003SideBar2","VELTELIX.Web.Images.Menu.Office2003SideBar2.gif","E41E6223-3F2A-42dd-8FB3-A093837DB5AB");
			this.Register("Office2003SideBar3","VELTELIX.Web.Images.Menu.Office2003SideBar3.gif","35D30337-71A0-41ca-9B71-8F97C3742C9B");
			this.Register("YellowStar","VELTELIX.Web.Images.Menu.YellowStar.gif","F9B59B0B-54A3-48DD-A2C5-66ACDBFB5680");
			this.Register("Triangle1","VELTELIX.Web.Images.Menu.Triangle1.gif","F2125726-3A47-4949-8FD7-9543917533A0");
			// First numeric registration. The int overload passes 100 through FormatId, so the
			// stored key is "00000100". RenderResource, GetUrl and OpenStream must be given
			// "00000100", not "100". Ids 100 and 101 are listed as integers in the first display
			// group.
			this.Register(100,"VELTELIX.Web.Images.Menu.backcolor.gif","800CBB5E-5EB0-4f50-B221-CA722A9104CF");
			this.Register(101,"VELTELIX.Web.Images.Menu.forecolor.gif","31D28277-72AB-40e4-9DD8-D7AD867B1F03");



			// Menu
			this.Register(200,"VELTELIX.Web.Images.Menu.Vista.top_group_bg.gif","E94DA850-DE75-4cab-A386-B19AC6AEDA53");
			// Ids 200 to 214 become keys "00000200" to "00000214", fifteen in all. Their display
			// group lists them in the same order. Each resource name is a manifest resource name,
			// so it must match the embedded file exactly, folder dots and extension included, or
			// OpenStream gets a null stream.
			this.Register(201,"VELTELIX.Web.Images.Menu.Vista.organize.gif","16FAE784-ED06-48f9-8FF0-68528AC63142");
			this.Register(202,"VELTELIX.Web.Images.Menu.Vista.explore.gif","CCE7BDC3-7021-47f6-AD23-6432A8E00D2A");
			this.Register(203,"VELTELIX.Web.Images.Menu.Vista.share.gif","89FABFD9-CC7E-4c48-8C0D-904773DE07A1");
			this.Register(204,"VELTELIX.Web.Images.Menu.Vista.item_bg.gif","918668A0-729F-4fda-A195-DF5595C2F3AC");
			this.Register(205,"VELTELIX.Web.Images.Menu.Vista.copy.gif","1482B397-0085-4009-85F9-F1A0B62C1B06");
			this.Register(206,"VELTELIX.Web.Images.Menu.Vista.cut.gif","59C1026C-50AE-497f-A8BC-091F68299318");
			this.Register(207,"VELTELIX.Web.Images.Menu.Vista.paste.gif","F94FAA08-C288-4a75-A4B6-8EC8044861CF");
			this.Register(208,"VELTELIX.Web.Images.Menu.Vista.delete.gif","4CE66900-8344-4f41-838B-57984C6A3DC5");
			this.Register(209,"VELTELIX.Web.Images.Menu.Vista.sidebar.gif","A762A7B2-DD3B-4028-8A5B-F8C0CAE610DB");
			this.Register(210,"VELTELIX.Web.Images.Menu.Vista.top_level_item_bg.gif","4C3C05DB-8C6E-4709-BA64-12D55450A391");
			this.Register(211,"VELTELIX.Web.Images.Menu.Vista.search_pane.gif","D3CEC360-0EDF-4a2e-A977-6162AF6D6673");
			this.Register(212,"VELTELIX.Web.Images.Menu.Vista.details_pane.gif","4C1001EC-7EAC-4190-9FCD-568634812661");
			this.Register(213,"VELTELIX.Web.Images.Menu.Vista.preview_pane.gif","481432C6-0007-4408-BB33-DCA300813D4F");
			this.Register(214,"VELTELIX.Web.Images.Menu.Vista.navigation_pane.gif","C916D0E0-CA3C-4c21-83D6-D0FDD060CC61");


			// Block 300–315 gives sixteen keys, "00000300" to "00000315", and its group lists the
			// same sixteen ids. Ids 215–299 are free, so entries can be added between the blocks
			// without shifting any existing key.
			this.Register(300,"VELTELIX.Web.Images.Menu.RoundCorners.top_level_bg.gif","480EA67E-2426-4c99-9466-2B411CE31C29");
			this.Register(301,"VELTELIX.Web.Images.Menu.RoundCorners.top_level_left.gif","2D31A892-B712-45c0-ACD2-4CD88EB09828");
			this.Register(302,"VELTELIX.Web.Images.Menu.RoundCorners.top_level_right.gif","9C9D5000-4CEB-4c05-B661-C1FC8436FB94");
			this.Register(303,"VELTELIX.Web.Images.Menu.RoundCorners.top_level_separator.gif","3A3A9F70-B2E5-47cc-BBEC-CB7FEFBE0C12");
			this.Register(304,"VELTELIX.Web.Images.Menu.RoundCorners.top_level_item_hover_left.gif","F1E882B0-94F6-41ed-8DA2-C36EDFC56990");
			this.Register(305,"VELTELIX.Web.Images.Menu.RoundCorners.top_level_item_hover_right.gif","60B978B8-F3DA-4328-B7E2-0736A900F289");
			this.Register(306,"VELTELIX.Web.Images.Menu.RoundCorners.top_level_item_hover_bg.gif","DAF15CC5-4139-4e9f-A368-05288EDDEFEC");
			this.Register(307,"VELTELIX.Web.Images.Menu.RoundCorners.sub_menu_top_bg.gif","A09CFFD1-67E7-4cf4-99CA-E81EBEAF2CBA");
			this.Register(308,"VELTELIX.Web.Images.Menu.RoundCorners.sub_menu_top_left.gif","10E45CBC-0E7A-4e26-A4A2-75EE07AC9C9E");
			this.Register(309,"VELTELIX.Web.Images.Menu.RoundCorners.sub_menu_top_right.gif","2D228E65-11B6-4a24-B4F9-F1CED3F27BF1");
			this.Register(310,"VELTELIX.Web.Images.Menu.RoundCorners.sub_menu_bottom_left.gif","3592F426-FD22-44f6-A22D-DA765471862E");
			this.Register(311,"VELTELIX.Web.Images.Menu.RoundCorners.sub_menu_bottom_right.gif","C113AF88-1469-43eb-AE1A-4F6FBD69CF6D");
			this.Register(312,"VELTELIX.Web.Images.Menu.RoundCorners.sub_menu_bottom_bg.gif","82C390A0-81A3-459b-A91A-5EBD9AB27F04");
			this.Register(313,"VELTELIX.Web.Images.Menu.RoundCorners.separator_left.gif","77F9E1D9-7BE2-4e09-9A15-B72B195B1804");
			this.Register(314,"VELTELIX.Web.Images.Menu.RoundCorners.separator_body.gif","4807CA54-0242-4cfa-AEB4-7369D10C58A0");
			this.Register(315,"VELTELIX.Web.Images.Menu.RoundCorners.separator_right.gif","6DA11523-87AF-4fea-A5CB-BA1C4FF339D2");



			// Four-entry block 400–403, padded to "00000400"–"00000403". Its group is the fourth
			// and last of the menu groups added later.
			this.Register(400,"VELTELIX.Web.Images.Menu.RedTabs.tab_left.gif","FC080D8D-7EB4-4c2b-AF04-22591CECDC71");
			this.Register(401,"VELTELIX.Web.Images.Menu.RedTabs.tab_right.gif","24CD721A-206B-4580-BB6E-71156F88BD1F");
			this.Register(402,"VELTELIX.Web.Images.Menu.RedTabs.tab_hover_left.gif","67C18D19-6E62-4278-8550-BDADDA8A5348");
			this.Register(403,"VELTELIX.Web.Images.Menu.RedTabs.tab_hover_right.gif","5897B385-8DBE-4ef5-92BE-68B16E882F8A");


			// SlideMenu
			this.Register(1,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Parent_Normal.gif","50EBEFD2-36BE-43bd-9E37-5D2A0004E40B");
			// Small ids are padded too: 1 becomes "00000001" and 12 becomes "00000012", so these
			// keys have the same eight-character form as every other numeric key. These ids are
			// registered after 100–403, which changes nothing, because lookups go only through the
			// hashtables.
			this.Register(2,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Parent_Hover.gif","E44D47C4-2CD6-40bb-8A7A-FFD5CB3E113C");
			this.Register(3,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Parent_Selected.gif","7EA32852-7B53-4865-9807-047957C812F7");
			this.Register(4,"VELTELIX.Web.Images.SlideMenu.XP_Blue.My_Document.gif","F590102F-5BC5-4ced-AF63-5C3D47F7D975");
			this.Register(5,"VELTELIX.Web.Images.SlideMenu.XP_Blue.My_Computer.gif","BB3033DC-EECF-4ce6-B8E5-BE042E4C9E20");
			this.Register(6,"VELTELIX.Web.Images.SlideMenu.XP_Blue.My_Network.gif","A3F62D7C-8C63-49f5-B352-AADD1C6BE8C9");
			this.Register(7,"VELTELIX.Web.Images.SlideMenu.XP_Blue.New_Folder.gif","3634F5C7-1C56-47e5-9CA4-E156B2C50C6D");
			this.Register(8,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Publish_To_Web.gif","D55181CE-2DC0-4ff3-A4DC-D58CEFC08CAD");
			this.Register(9,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Share_Folder.gif","090A2B5C-1905-42e2-B0C9-35A8B58EEEBD");
			this.Register(10,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Shared_Document.gif","36AA4D26-B099-44a0-ADAA-D771290B5B65");
			this.Register(11,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Write_CD.gif","DB461AE6-8A6D-4396-B23D-8B1B5C6D8DBA");
			this.Register(12,"VELTELIX.Web.Images.SlideMenu.XP_Blue.Parent_LeftIcon.gif","D6D0EA62-1142-4805-91D5-2A2B61E795BB");




			// Block 500–508 yields keys "00000500" to "00000508", nine entries. Its group further
			// down lists them in the same order.
			this.Register(500,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.normal.gif","0293152A-C96D-4C93-831E-EC9189E8D0B6");
			this.Register(501,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.hover.gif","6689B64D-34A2-42c3-9B0D-E612AB04426E");
			this.Register(502,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.selected.gif","CFA38002-D90E-408a-9880-93BD3CA844F4");
			this.Register(503,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.calendar.gif","C18FA3BC-FF21-471e-8889-60CCB2F512EA");
			this.Register(504,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.contacts.gif","DDE4D7A9-7096-479b-BBEB-87BA686426D8");
			this.Register(505,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.folders.gif","0423A8B3-654E-4e3e-84B3-2F1D25B18F3A");
			this.Register(506,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.mail.gif","B35C910D-32D1-4536-B172-9ED1C9177B00");
			this.Register(507,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.notes.gif","2227ECA6-33E8-48ca-A201-AAD4BA86E495");
			this.Register(508,"VELTELIX.Web.Images.SlideMenu.Outlook_2003.tasks.gif","32BE2007-791E-4689-922A-5094621E9BE9");

			// Three-entry block 600–602. The group "Slide Menu/Style3" lists exactly these three
			// keys with captions.
			this.Register(600,"VELTELIX.Web.Images.SlideMenu.Style3.bg_parent.gif","6A423B93-767B-4f86-B293-BAD810C20EAF");
			this.Register(601,"VELTELIX.Web.Images.SlideMenu.Style3.bg_child.gif","5E224AB6-9700-4d13-81D6-AD4D9C4B2BAB");
			this.Register(602,"VELTELIX.Web.Images.SlideMenu.Style3.bg_child_hover.gif","7D8D63E3-40D1-48eb-8894-DB4F31AF5CCA");


			// TabStrip
			this.Register(10000,"VELTELIX.Web.Images.TabStrip.GrayLine.gif","B356E7F1-D013-4e67-947B-911D927D3743");

			// Id 10000 on the line above is listed later in the "Misc." group, not in a tab-strip
			// group. From 10001 the ids have five digits and gain three leading zeros, e.g.
			// "00010001". This block runs to 10009, and its group lists all nine.
			this.Register(10001,"VELTELIX.Web.Images.TabStrip.WinXP.bg_normal.gif","47FA551C-5946-46c2-A767-E48CAF203DAC");
			this.Register(10002,"VELTELIX.Web.Images.TabStrip.WinXP.bg_hover.gif","8D276645-BA5F-4c47-A5B1-3B03451558A0");
			this.Register(10003,"VELTELIX.Web.Images.TabStrip.WinXP.bg_selected.gif","F0B36920-CADF-4a28-BEF2-7FE6E5D47619");
			this.Register(10004,"VELTELIX.Web.Images.TabStrip.WinXP.left_normal.gif","3AA8774E-1D5F-4693-89CC-B87F6B36D0A7");
			this.Register(10005,"VELTELIX.Web.Images.TabStrip.WinXP.right_normal.gif","B3B6EB50-96CB-497a-BA52-21AFFCB91820");
			this.Register(10006,"VELTELIX.Web.Images.TabStrip.WinXP.left_hover.gif","0C02235D-C1DF-47d1-9080-E110720926A6");
			this.Register(10007,"VELTELIX.Web.Images.TabStrip.WinXP.right_hover.gif","BA88DF6D-84CA-46b7-A57E-3FE8FA56CDB4");
			this.Register(10008,"VELTELIX.Web.Images.TabStrip.WinXP.left_selected.gif","A45FEDEB-DDD0-47dd-BA7A-275DC400745A");
			this.Register(10009,"VELTELIX.Web.Images.TabStrip.WinXP.right_selected.gif","CBFDDBD6-3A57-412d-80E1-6E55AC94CE62");


			// Block 10100–10103 gives keys "00010100" to "00010103". Ids 10010–10099 are free
			// between it and the block above.
			this.Register(10100,"VELTELIX.Web.Images.TabStrip.Overlap_Gray.normal_left.gif","5B999B55-D04F-4ef0-BAEA-47865FC2012B");
			this.Register(10101,"VELTELIX.Web.Images.TabStrip.Overlap_Gray.normal_right.gif","2828D460-6B41-42e9-9343-75345A0CEB87");
			this.Register(10102,"VELTELIX.Web.Images.TabStrip.Overlap_Gray.selected_left.gif","21F3447B-8195-48aa-B823-4E63B63A4BA9");
			this.Register(10103,"VELTELIX.Web.Images.TabStrip.Overlap_Gray.selected_right.gif","E64A65CC-1EBC-497e-BC44-649E1977D55D");


			// Block 10200–10206: one id for a group background followed by six edge and body
			// pieces. Its display group lists the same seven keys in the same order.
			this.Register(10200,"VELTELIX.Web.Images.TabStrip.Overlap_VS2005.group_background.gif","98518D8D-E717-4A71-8D30-B155A9129062");
			this.Register(10201,"VELTELIX.Web.Images.TabStrip.Overlap_VS2005.normal_left.gif","D73B1C73-DB24-4fd2-ACA4-A5597B53F800");
			this.Register(10202,"VELTELIX.Web.Images.TabStrip.Overlap_VS2005.normal_body.gif","458033C9-EF93-4d3e-92D4-55EAF4AD71DB");
			this.Register(10203,"VELTELIX.Web.Images.TabStrip.Overlap_VS2005.normal_right.gif","9EAF004C-478F-445a-84D2-3AF8292FB3AB");
			this.Register(10204,"VELTELIX.Web.Images.TabStrip.Overlap_VS2005.selected_left.gif","A7556B7A-E1ED-49DD-BCF2-94E3CDE657D7");
			this.Register(10205,"VELTELIX.Web.Images.TabStrip.Overlap_VS2005.selected_body.gif","EB26AB42-2193-4266-9143-DC4387F2C7DF");
			this.Register(10206,"VELTELIX.Web.Images.TabStrip.Overlap_VS2005.selected_right.gif","DEF61605-5A61-41c9-AB08-7702AA893273");

			// Ids 10220–10226 sit inside the 10200 hundred rather than opening a new hundred. That
			// works because only uniqueness is required, and 10207–10219 stay free.
			this.Register(10220,"VELTELIX.Web.Images.TabStrip.Style1.group_background.gif","591D2633-171B-4b89-8CF0-F96C0F8D5006");
			this.Register(10221,"VELTELIX.Web.Images.TabStrip.Style1.normal_left.gif","48A5C8DC-C88F-4a86-91DA-734818400442");
			this.Register(10222,"VELTELIX.Web.Images.TabStrip.Style1.normal_body.gif","B18F1BC3-6F42-447c-AD62-910AA2F7AD64");
			this.Register(10223,"VELTELIX.Web.Images.TabStrip.Style1.normal_right.gif","1F4CD621-9685-4ee4-BE91-41CBC4FCCD15");
			this.Register(10224,"VELTELIX.Web.Images.TabStrip.Style1.selected_left.gif","30AF8378-F46F-4983-8094-82A1C8DB1B9C");
			this.Register(10225,"VELTELIX.Web.Images.TabStrip.Style1.selected_body.gif","CE9D38B0-9528-478d-A3F4-5463C8B7ADD0");
			this.Register(10226,"VELTELIX.Web.Images.TabStrip.Style1.selected_right.gif","F45CB160-9A24-4a25-91BB-1F3A7980A478");


			// Block 10300–10306 repeats the seven-piece pattern of the 10200 block; its keys are
			// "00010300" to "00010306".
			this.Register(10300,"VELTELIX.Web.Images.TabStrip.Win2K.group_bg.gif","465A0EBE-7416-46dd-BACB-27CFB12B0E8D");
			this.Register(10301,"VELTELIX.Web.Images.TabStrip.Win2K.normal_left.gif","EDB84431-8F91-4119-883A-51F1603184C4");
			this.Register(10302,"VELTELIX.Web.Images.TabStrip.Win2K.normal_bg.gif","A6B4C238-6725-4e83-9578-152F7BF0797A");
			this.Register(10303,"VELTELIX.Web.Images.TabStrip.Win2K.normal_right.gif","17356384-F07E-4360-BD2F-53C713726875");
			this.Register(10304,"VELTELIX.Web.Images.TabStrip.Win2K.selected_left.gif","88BEAC90-D0F2-4afb-B1F0-C189EDF8DD04");
			this.Register(10305,"VELTELIX.Web.Images.TabStrip.Win2K.selected_bg.gif","205925E0-9E44-4728-9681-00E7E9832D03");
			this.Register(10306,"VELTELIX.Web.Images.TabStrip.Win2K.selected_right.gif","C9A32268-30B9-43a8-99EF-E5AFF09BCF3C");

			// This block starts at 10401 rather than 10400 and ends at 10410. Its group lists
			// 10401–10410, with 10410 captioned as the group background.
			this.Register(10401,"VELTELIX.Web.Images.TabStrip.WinMCE.bg_normal.gif","DE259161-0C49-4c90-B7A8-07D438974234");
			this.Register(10402,"VELTELIX.Web.Images.TabStrip.WinMCE.bg_hover.gif","A5C19AEB-4E7C-4c92-BDC0-B81F961116CB");
			this.Register(10403,"VELTELIX.Web.Images.TabStrip.WinMCE.bg_selected.gif","B8F24E15-568C-41f3-BEE8-E501B0BDF91D");
			this.Register(10404,"VELTELIX.Web.Images.TabStrip.WinMCE.left_normal.gif","B490E4E7-D840-488d-834D-1C83C0212255");
			this.Register(10405,"VELTELIX.Web.Images.TabStrip.WinMCE.right_normal.gif","50EF6120-A743-4b86-9AA1-9124D75E2865");
			this.Register(10406,"VELTELIX.Web.Images.TabStrip.WinMCE.left_hover.gif","A8082788-449A-461f-B392-BAC616B6E879");
			this.Register(10407,"VELTELIX.Web.Images.TabStrip.WinMCE.right_hover.gif","CCC10BFC-C112-4705-85A9-D7A9FA828E49");
			this.Register(10408,"VELTELIX.Web.Images.TabStrip.WinMCE.left_selected.gif","E9188C39-05A8-4f72-A0A2-F4787EE4748F");
			this.Register(10409,"VELTELIX.Web.Images.TabStrip.WinMCE.right_selected.gif","091DF512-789F-4944-A3AB-ECB3CAF05343");
			this.Register(10410,"VELTELIX.Web.Images.TabStrip.WinMCE.bg_group.gif","0E4263C6-49CD-4c6c-9BCF-63F44D27531C");


			// Same ten-entry layout as the block above with 100 added: 10501 matches 10401, and so
			// on up to 10510 matching 10410.
			this.Register(10501,"VELTELIX.Web.Images.TabStrip.WinVista.bg_normal.gif","5F9AF576-B3B1-4886-B2D1-78666CD42149");
			this.Register(10502,"VELTELIX.Web.Images.TabStrip.WinVista.bg_hover.gif","16FA03EC-8DEC-4799-BF43-94AE8E79EDBC");
			this.Register(10503,"VELTELIX.Web.Images.TabStrip.WinVista.bg_selected.gif","9E40F9B3-9C16-429A-B7D3-858909BF3422");
			this.Register(10504,"VELTELIX.Web.Images.TabStrip.WinVista.left_normal.gif","FDC20059-C27D-4c68-A8A4-3612CDD92E9F");
			this.Register(10505,"VELTELIX.Web.Images.TabStrip.WinVista.right_normal.gif","48328CFE-17CF-4f14-BF40-CF8506BD4295");
			this.Register(10506,"VELTELIX.Web.Images.TabStrip.WinVista.left_hover.gif","BEE74E8C-3E9F-45db-A9F2-0594FDDFB967");
			this.Register(10507,"VELTELIX.Web.Images.TabStrip.WinVista.right_hover.gif","821CD361-9C8C-4882-9D27-968F6ED11FAE");
			this.Register(10508,"VELTELIX.Web.Images.TabStrip.WinVista.left_selected.gif","9991A891-ED2B-4f28-BC0B-FE065AED24B6");
			this.Register(10509,"VELTELIX.Web.Images.TabStrip.WinVista.right_selected.gif","E2E65960-12D2-461f-A94F-68F406B5D427");
			this.Register(10510,"VELTELIX.Web.Images.TabStrip.WinVista.bg_group.gif","7C1E0E05-E6E3-4311-A8F4-35358D2E9F8A");

			// Block 10601–10607 registers the left and right pieces as normal-then-selected pairs.
			// Its group uses the same order, so each caption sits next to its own key, "00010604"
			// through "00010607".
			this.Register(10601,"VELTELIX.Web.Images.TabStrip.Style3.bg_group.gif","59685639-4A98-4aa1-A6EC-E8ECAB5E25BD");
			this.Register(10602,"VELTELIX.Web.Images.TabStrip.Style3.bg_normal.gif","E9F1C7C7-E43E-4fca-A9FD-7B33F2BD3BB9");
			this.Register(10603,"VELTELIX.Web.Images.TabStrip.Style3.bg_selected.gif","7079D3E5-3781-41d4-A53D-C006E916DBFD");
			this.Register(10604,"VELTELIX.Web.Images.TabStrip.Style3.left_normal.gif","2042E033-AC4C-4c97-868D-1A62B7A7641E");
			this.Register(10605,"VELTELIX.Web.Images.TabStrip.Style3.left_selected.gif","CB3D8C6F-574D-4e7a-B0EF-5F732E3F6B62");
			this.Register(10606,"VELTELIX.Web.Images.TabStrip.Style3.right_normal.gif","DCE02BD0-9210-493f-8BF4-39A5D6A47E4B");
			this.Register(10607,"VELTELIX.Web.Images.TabStrip.Style3.right_selected.gif","A3B98B86-236F-434a-A59A-D0ABD0BBEC08");


			// Ids 20000–20003 open the 20000 range. These four keys appear in the "Misc." group
			// next to literal names.
			this.Register(20000,"VELTELIX.Web.Images.scroll_up.gif","C5756FBE-7CA9-4498-AF35-6C6BAE0EA0A3");
			this.Register(20001,"VELTELIX.Web.Images.scroll_down.gif","2A21DE9D-DF2D-4e9f-991E-2BF98590CE74");
			this.Register(20002,"VELTELIX.Web.Images.scroll_left.gif","717C6EF0-7254-40c8-B343-88ED2391F9AB");
			this.Register(20003,"VELTELIX.Web.Images.scroll_right.gif","4B1A315C-9083-43f1-98A7-37E6F1E495C0");


			// Menu-others
			this.Register(20004,"VELTELIX.Web.Images.Misc.right_arrow1.gif","BCCDB6B5-C19C-4f63-849C-C1D2412DF707");
			// The shared range continues from 20005. Ids run without a gap from 20000 to 20019,
			// and 20019 is registered separately below.
			this.Register(20005,"VELTELIX.Web.Images.Misc.menu_bg1.gif","D5EBC1B3-12E2-42e9-AFB6-50EAF9E3CA9D");
			this.Register(20006,"VELTELIX.Web.Images.Misc.minus1.gif","A294744E-CF6F-431d-9EEC-F70A12243F31");
			this.Register(20007,"VELTELIX.Web.Images.Misc.plus1.gif","DDF4271A-BFCE-4155-98C1-64B8D552A54A");
			this.Register(20008,"VELTELIX.Web.Images.Misc.minus2.gif","D5EA0711-16F4-4741-B985-42225FC63593");
			this.Register(20009,"VELTELIX.Web.Images.Misc.plus2.gif","5E329F26-0067-4010-9C7F-16971D68A684");
			this.Register(20010,"VELTELIX.Web.Images.Misc.minus3.gif","72020417-0DA9-4c49-B121-BE09D917C500");
			this.Register(20011,"VELTELIX.Web.Images.Misc.plus3.gif","B987E68F-6DB6-418e-A85E-CA7FD650F142");
			this.Register(20012,"VELTELIX.Web.Images.Misc.down_arrow1.gif","92A520A9-71BB-41c1-87BA-5C0CFE39E23E");
			this.Register(20013,"VELTELIX.Web.Images.Misc.designhtml_title.gif","B83DC7A2-18F7-4966-9E36-656AD9C1A7A9");
			this.Register(20014,"VELTELIX.Web.Images.Misc.resize_grip.gif","8DB343F8-EBCA-4bfe-BE57-6187F1178042");
			this.Register(20015,"VELTELIX.Web.Images.Misc.close.gif","E73D56E0-DF79-4431-9ADF-F9F902F7ACC8");
			this.Register(20016,"VELTELIX.Web.Images.Misc.warning.gif","E3C30F34-4631-4a23-BB9D-96FCA50E30FA");
			this.Register(20017,"VELTELIX.Web.Images.Misc.scroll_left2.gif","7C9A124B-FA67-4089-A39F-AEE3939C10C2");
			this.Register(20018,"VELTELIX.Web.Images.Misc.scroll_right2.gif","F645840A-7590-4074-9F2E-A3F3E6375929");

			// 20019 follows 20018 and is the last id below the border blocks that start at 20101.
			this.Register(20019,"VELTELIX.Web.Images.Misc.captcha.gif","FE77D5A3-6940-43d7-927E-08CA1B74CC4A");

			// Borders
			this.Register(20101,"VELTELIX.Web.Images.Borders.WinXP.TopLeftCorner.gif","E15A64FD-D6AC-4d97-A93D-BA386296A20C");
			// Border blocks use the hundreds digit to tell styles apart: 20101–20113 here,
			// 20201–20213 next, then 20301–20312, 20401 onward and 20501–20509. Each id is padded
			// to eight digits, e.g. 20113 becomes "00020113".
			this.Register(20102,"VELTELIX.Web.Images.Borders.WinXP.TopLeftCornerRight.gif","A56F063A-B273-47ed-AA83-2FAC7254DA67");
			this.Register(20103,"VELTELIX.Web.Images.Borders.WinXP.TopLeftCornerBottom.gif","CD130D9F-6A34-4c57-9A74-8EF8E6CE00D4");
			this.Register(20104,"VELTELIX.Web.Images.Borders.WinXP.TopRightCorner.gif","2F36B656-8482-47f8-A1B0-E2C6B0DDD509");
			this.Register(20105,"VELTELIX.Web.Images.Borders.WinXP.TopRightCornerLeft.gif","4E9F3D0E-F842-4692-AA0F-E679CE36DD87");
			this.Register(20106,"VELTELIX.Web.Images.Borders.WinXP.TopRightCornerBottom.gif","1467ABF7-190C-4a81-8E84-361B2E76A550");
			this.Register(20107,"VELTELIX.Web.Images.Borders.WinXP.BottomLeftCorner.gif","65426476-B6E4-4b4a-92A1-E345ABD37502");
			this.Register(20108,"VELTELIX.Web.Images.Borders.WinXP.BottomRightCorner.gif","AE5EB6EF-D88A-40a6-BB08-393FBD9CFD7A");
			this.Register(20109,"VELTELIX.Web.Images.Borders.WinXP.TopBorder.gif","F2ABEAD8-2D20-4507-97B3-DEC43BF0378D");
			this.Register(20110,"VELTELIX.Web.Images.Borders.WinXP.LeftBorder.gif","7F29D9FC-061F-49bb-BB88-7C880E4AE15D");
			this.Register(20111,"VELTELIX.Web.Images.Borders.WinXP.RightBorder.gif","F225F358-9F59-43ca-B795-9273AB8F1688");
			this.Register(20112,"VELTELIX.Web.Images.Borders.WinXP.BottomBorder.gif","D5A94533-C1EA-4d3e-B97D-8C3E0F956A9C");
			this.Register(20113,"VELTELIX.Web.Images.Borders.WinXP.Title.gif","FF2E085D-84A4-46ff-85D9-0B1FCD078460");


			// Mirrors the first border block entry for entry with 100 added, so 20201 matches
			// 20101 and 20213 matches 20113. The two groups list them with identical captions.
			this.Register(20201,"VELTELIX.Web.Images.Borders.WinMCE.TopLeftCorner.gif","AC20B3D5-2150-4f64-B42E-A863D18433C3");
			this.Register(20202,"VELTELIX.Web.Images.Borders.WinMCE.TopLeftCornerRight.gif","3FDBA0C8-73C5-4eac-B3B2-715C39A3E44E");
			this.Register(20203,"VELTELIX.Web.Images.Borders.WinMCE.TopLeftCornerBottom.gif","00C82565-0E21-4147-B111-1640269FBA92");
			this.Register(20204,"VELTELIX.Web.Images.Borders.WinMCE.TopRightCorner.gif","F497502A-308C-4d42-B4D3-3FF51AFE3680");
			this.Register(20205,"VELTELIX.Web.Images.Borders.WinMCE.TopRightCornerLeft.gif","5BF5A262-F940-415a-A59D-A4392E7F2B37");
			this.Register(20206,"VELTELIX.Web.Images.Borders.WinMCE.TopRightCornerBottom.gif","3F936378-0025-473a-AF44-D891C1AFD608");
			this.Register(20207,"VELTELIX.Web.Images.Borders.WinMCE.BottomLeftCorner.gif","685CECFE-137D-4f1d-8067-C521D33B43D7");
			this.Register(20208,"VELTELIX.Web.Images.Borders.WinMCE.BottomRightCorner.gif","22BE4B9C-C308-44a0-AC92-03EBD14433FD");
			this.Register(20209,"VELTELIX.Web.Images.Borders.WinMCE.TopBorder.gif","B0FF44AF-8151-4dff-BE4D-86EC3F0AAD0C");
			this.Register(20210,"VELTELIX.Web.Images.Borders.WinMCE.LeftBorder.gif","71B99132-4BD6-40a5-9714-7F3B6D1E07CD");
			this.Register(20211,"VELTELIX.Web.Images.Borders.WinMCE.RightBorder.gif","EAF28D0C-2558-4737-B8EA-F8DB71133561");
			this.Register(20212,"VELTELIX.Web.Images.Borders.WinMCE.BottomBorder.gif","BEC4D16B-234D-460c-A591-D3B1F00EB2CD");
			this.Register(20213,"VELTELIX.Web.Images.Borders.WinMCE.Title.gif","D2619966-B72F-4a2d-A4A3-DB3387CA24F8");


			// Block 20301–20312 has twelve entries in a different order from the two blocks above.
			// Its group follows this order, so captions match by id, not by position against the
			// other border groups.
			this.Register(20301,"VELTELIX.Web.Images.Borders.Style1.TopLeftCorner.gif","AE956037-76EE-4c97-8651-B8E5F08DF351");
			this.Register(20302,"VELTELIX.Web.Images.Borders.Style1.TopLeftCornerBottom.gif","1A4ECB44-88E4-49d3-87FF-2B9378CAF339");
			this.Register(20303,"VELTELIX.Web.Images.Borders.Style1.LeftBorder.gif","528EFFB6-BBB8-489a-A577-988A6FA7987B");
			this.Register(20304,"VELTELIX.Web.Images.Borders.Style1.BottomLeftCorner.gif","F2923C05-79BD-4b93-8EAD-F2A9489CF6A9");
			this.Register(20305,"VELTELIX.Web.Images.Borders.Style1.BottomBorder.gif","ADEC3E57-4D9E-4e0d-9D81-4605A0A317CD");
			this.Register(20306,"VELTELIX.Web.Images.Borders.Style1.BottomRightCorner.gif","0F2771A6-5EBD-4ff4-9E85-6AA78E54A504");
			this.Register(20307,"VELTELIX.Web.Images.Borders.Style1.RightBorder.gif","CB9B3CBF-5C41-4109-9189-CAA76875CB49");
			this.Register(20308,"VELTELIX.Web.Images.Borders.Style1.TopRightCornerBottom.gif","E947D513-AC7E-4a8d-88D4-82482A260A9E");
			this.Register(20309,"VELTELIX.Web.Images.Borders.Style1.TopRightCorner.gif","8C8A9F15-7FAB-4009-883A-344D26B9C026");
			this.Register(20310,"VELTELIX.Web.Images.Borders.Style1.TopBorder.gif","090A8D71-A5BC-43c2-988A-5B7FA2DAF4B6");
			this.Register(20311,"VELTELIX.Web.Images.Borders.Style1.Title.gif","23BEF7AC-C7B5-43f3-B87A-F4C9E5A435FF");
			this.Register(20312,"VELTELIX.Web.Images.Borders.Style1.Close.gif","BC49300E-5CD5-4f4a-B931-3EF3287A7F92");

			// Block 20501–20509 is registered before 20401. Registration order has no effect on
			// keys or lookups; only the ids matter.
			this.Register(20501,"VELTELIX.Web.Images.Borders.Style2.TopLeft.gif","598CBF85-D14B-46af-B866-1057088D3E04");
			this.Register(20502,"VELTELIX.Web.Images.Borders.Style2.Top.gif","105551D7-AACA-424a-96DA-D3067187C5E4");
			this.Register(20503,"VELTELIX.Web.Images.Borders.Style2.TopRight.gif","2ABD0124-7A3D-4792-86D3-85C155E84689");
			this.Register(20504,"VELTELIX.Web.Images.Borders.Style2.Left.gif","8ACF0AF6-5A9E-47fa-8DD9-CFCA757DFCED");
			this.Register(20505,"VELTELIX.Web.Images.Borders.Style2.Right.gif","80952754-C9EA-465b-B32E-3BA70DB70C5D");
			this.Register(20506,"VELTELIX.Web.Images.Borders.Style2.BottomLeft.gif","163D5737-E8A4-44ab-A937-A106A745503C");
			this.Register(20507,"VELTELIX.Web.Images.Borders.Style2.Bottom.gif","C4BAC682-6E31-4493-BBBD-ED3DB877584A");
			this.Register(20508,"VELTELIX.Web.Images.Borders.Style2.BottomRight.gif","CBAB4874-DC7A-4b1f-8E91-E66BA316927E");
			this.Register(20509,"VELTELIX.Web.Images.Borders.Style2.Body.gif","E8697A01-371B-4a63-A9B2-0C51D9B3C1F9");


			// These ten ids, 20401–20410, point at .png files, while 20421–20430 below use the
			// same base names with .gif. The different ids and resource names keep them as
			// separate entries, and each set gets its own group.
			this.Register(20401,"VELTELIX.Web.Images.Borders.Vista.TopLeftCorner.png","B8830002-3D76-4650-9A7D-23CE0F694AEF");
			this.Register(20402,"VELTELIX.Web.Images.Borders.Vista.TopBorder.png","5444F551-73C1-4273-BEAC-4557A6626CC6");
			this.Register(20403,"VELTELIX.Web.Images.Borders.Vista.TopRightCorner.png","CDB5859B-FFA4-4acc-804D-08EA4F3EE2F5");
			this.Register(20404,"VELTELIX.Web.Images.Borders.Vista.TopLeftCornerBottom.png","9BA55B47-2F24-4539-9BB4-BB181EAB5EA1");
			this.Register(20405,"VELTELIX.Web.Images.Borders.Vista.TopRightCornerBottom.png","3D0143F9-35E9-41a5-B335-107B56179702");
			this.Register(20406,"VELTELIX.Web.Images.Borders.Vista.LeftBorder.png","B3A46CEF-ECB1-4472-A26D-316490574118");
			this.Register(20407,"VELTELIX.Web.Images.Borders.Vista.RightBorder.png","7BC7B398-DC41-43e9-99EC-9C760FC9F145");
			this.Register(20408,"VELTELIX.Web.Images.Borders.Vista.BottomLeftCorner.png","AD1FE3EE-9613-413f-925C-8B613FA5EFDF");
			this.Register(20409,"VELTELIX.Web.Images.Borders.Vista.BottomBorder.png","66E1AF84-E1EE-4c85-85F3-C818EFCD9A22");
			this.Register(20410,"VELTELIX.Web.Images.Borders.Vista.BottomRightCorner.png","A51B169A-9622-449e-AB01-DE8035D68319");

			// Ids 20440–20442 sit above 20410 in the same hundred. 20411–20420 and 20431–20439
			// remain free.
			this.Register(20440,"VELTELIX.Web.Images.Borders.Vista.close.gif","7BAFC2F3-BF0C-4d5c-801E-218F11D071C1");
			this.Register(20441,"VELTELIX.Web.Images.Borders.Vista.header.gif","9EBB29E9-F9F1-48f7-94D3-24FD1D857967");
			this.Register(20442,"VELTELIX.Web.Images.Borders.Vista.header_flat.gif","3562954D-B146-45fd-80F9-B2B7E2ACF624");

			// Counterpart of 20401–20410 with 20 added: 20421 matches 20401 by position in the two
			// groups, which list the same captions in the same order.
			this.Register(20421,"VELTELIX.Web.Images.Borders.Vista.TopLeftCorner.gif","2C69A1D0-51AB-4f41-A4A6-11935169B0E2");
			this.Register(20422,"VELTELIX.Web.Images.Borders.Vista.TopBorder.gif","1176A986-6AE2-4ddd-B14B-9ED4FBF9787F");
			this.Register(20423,"VELTELIX.Web.Images.Borders.Vista.TopRightCorner.gif","F6673A9F-6A5B-4233-A93E-56DED620493D");
			this.Register(20424,"VELTELIX.Web.Images.Borders.Vista.TopLeftCornerBottom.gif","1D4DBA1A-DF33-4c87-9F2D-C346F4DE9604");
			this.Register(20425,"VELTELIX.Web.Images.Borders.Vista.TopRightCornerBottom.gif","4FA8968E-3030-4c62-9392-70BFC3409129");
			this.Register(20426,"VELTELIX.Web.Images.Borders.Vista.LeftBorder.gif","2B36948F-9432-4991-B5F7-17D10F41092C");
			this.Register(20427,"VELTELIX.Web.Images.Borders.Vista.RightBorder.gif","5F1F4ACC-0130-4a57-82BB-97C538FA7AAF");
			this.Register(20428,"VELTELIX.Web.Images.Borders.Vista.BottomLeftCorner.gif","B25EABEC-BDB2-49d2-8097-9F3D141A1FE3");
			this.Register(20429,"VELTELIX.Web.Images.Borders.Vista.BottomBorder.gif","1905847F-1062-4209-90FB-71D429A46BB4");
			this.Register(20430,"VELTELIX.Web.Images.Borders.Vista.BottomRightCorner.gif","2DC9AF2B-8B92-4f80-8C2C-6A17BB1F3F4F");


			// TreeView
			this.Register(30001,"VELTELIX.Web.Images.TreeView.Lines.Default.P.gif","8B730AF2-A3DC-4b42-9C68-6FA58EF419B9");
			// Tree line images take ids 30001 to 30016, keys "00030001" to "00030016". The group
			// added later lists the ids from 30001 through 30015.
			this.Register(30002,"VELTELIX.Web.Images.TreeView.Lines.Default.M.gif","52F39855-D37B-420b-B8D4-F9F25F27B1CE");
			this.Register(30003,"VELTELIX.Web.Images.TreeView.Lines.Default.F.gif","BB0E9647-9993-4080-AEBE-0532CF723EE3");
			this.Register(30004,"VELTELIX.Web.Images.TreeView.Lines.Default.V.gif","21DCD997-2038-4b69-866B-B79C3DAB4510");
			this.Register(30005,"VELTELIX.Web.Images.TreeView.Lines.Default.TR.gif","F096BD02-E3CD-44e2-BA62-A6CFC239608E");
			this.Register(30006,"VELTELIX.Web.Images.TreeView.Lines.Default.TRB.gif","CAD8BD47-AA6E-4848-9A24-87C23E97BAB7");
			this.Register(30007,"VELTELIX.Web.Images.TreeView.Lines.Default.TRB-P.gif","BD1928FF-7C02-4d42-8A33-7C81D311944C");
			this.Register(30008,"VELTELIX.Web.Images.TreeView.Lines.Default.TRB-M.gif","F5C7DB5F-BC1D-46dd-8077-74EDF020392C");
			this.Register(30009,"VELTELIX.Web.Images.TreeView.Lines.Default.TR-P.gif","B263654C-0CB8-484a-ABDA-5B9D79ABC182");
			this.Register(30010,"VELTELIX.Web.Images.TreeView.Lines.Default.TR-M.gif","0CDABBC6-CEA3-4fe2-A91E-D3A0D6234D0D");
			this.Register(30011,"VELTELIX.Web.Images.TreeView.Lines.Default.R.gif","C68C4FB5-B998-4ca8-822D-B380804A155C");
			this.Register(30012,"VELTELIX.Web.Images.TreeView.Lines.Default.R-P.gif","DE5ECC31-7BBD-46b8-8042-B840BF494A1F");
			this.Register(30013,"VELTELIX.Web.Images.TreeView.Lines.Default.R-M.gif","C4079CF8-60D8-4a61-90CE-234ECCFCFEC1");
			this.Register(30014,"VELTELIX.Web.Images.TreeView.Lines.Default.RB.gif","7DA83AA8-78CE-4257-A636-E014B9FCC19B");
			this.Register(30015,"VELTELIX.Web.Images.TreeView.Lines.Default.RB-P.gif","3700D8BE-85CE-46ba-9515-09480378CC10");
			this.Register(30016,"VELTELIX.Web.Images.TreeView.Lines.Default.RB-M.gif","659700F1-A2F5-48a3-92C4-1E7430A08475");


			// Checkbox images come in two runs of six, 30101–30106 and 30107–30112. Each run has
			// the same six states in the same order, as do their two groups.
			this.Register(30101,"VELTELIX.Web.Images.TreeView.CheckBoxes.Classic.unchecked.gif","2A02F233-550C-4ea1-84BA-2DFFC1AE620C");
			this.Register(30102,"VELTELIX.Web.Images.TreeView.CheckBoxes.Classic.checked.gif","379017D7-8426-4024-9F03-73A59E31328B");
			this.Register(30103,"VELTELIX.Web.Images.TreeView.CheckBoxes.Classic.indeterminate.gif","D48265EB-2998-438a-BDAE-BD8D7E7393AA");
			this.Register(30104,"VELTELIX.Web.Images.TreeView.CheckBoxes.Classic.disabled_unchecked.gif","1EC16670-A53A-4617-A1BD-9B3882016E11");
			this.Register(30105,"VELTELIX.Web.Images.TreeView.CheckBoxes.Classic.disabled_checked.gif","CFF78BB7-C5AE-4513-AB4F-87E417B7D4BE");
			this.Register(30106,"VELTELIX.Web.Images.TreeView.CheckBoxes.Classic.disabled_indeterminate.gif","A6E399C4-60DC-4997-8A7E-F5EA6DE9ECED");

			this.Register(30107,"VELTELIX.Web.Images.TreeView.CheckBoxes.XP.unchecked.gif","1A92DD1D-C8F3-43a4-B3D7-191687F100D7");
			this.Register(30108,"VELTELIX.Web.Images.TreeView.CheckBoxes.XP.checked.gif","E5FE59A6-E4E9-4043-A4DE-6663B1D116EA");
			this.Register(30109,"VELTELIX.Web.Images.TreeView.CheckBoxes.XP.indeterminate.gif","AE23F6E1-55A8-4e19-B0F5-147E786CFFEB");
			this.Register(30110,"VELTELIX.Web.Images.TreeView.CheckBoxes.XP.disabled_unchecked.gif","C2D64A92-4FF4-4645-9DF1-C8E7BDB4CF32");
			this.Register(30111,"VELTELIX.Web.Images.TreeView.CheckBoxes.XP.disabled_checked.gif","A5E17F3D-0FF5-4ba8-8EBD-7AC00B78A650");
			this.Register(30112,"VELTELIX.Web.Images.TreeView.CheckBoxes.XP.disabled_indeterminate.gif","ED183C92-52F6-4789-A5A6-283BEB24FD3F");


			// Within the 30000 range the hundreds digit separates image sets: 30201 here, 30301,
			// 30401 and 30501 below. Each set has its own display group.
			this.Register(30201,"VELTELIX.Web.Images.TreeView.MSHelp.book_close.gif","7D8DB17D-DBFC-4ae1-8473-6D812DB70FDA");
			this.Register(30202,"VELTELIX.Web.Images.TreeView.MSHelp.book_open.gif","73D22965-6086-4837-B134-56DFD1EECC35");
			this.Register(30203,"VELTELIX.Web.Images.TreeView.MSHelp.leaf_node.gif","904DFDD6-4458-4649-9BD8-C3757CA841E2");
			this.Register(30301,"VELTELIX.Web.Images.TreeView.Explorer.folder.gif","490E2A02-12EF-4032-BA18-A4B2EEA5FE22");
			this.Register(30302,"VELTELIX.Web.Images.TreeView.Explorer.folder_open.gif","540402E8-9B2B-418C-9DD9-00332A11F29B");
			this.Register(30303,"VELTELIX.Web.Images.TreeView.Explorer.desktop.gif","CD53B7AA-9B5A-45eb-8039-C447C3BB5B24");
			this.Register(30304,"VELTELIX.Web.Images.TreeView.Explorer.my_documents.gif","12354098-1F81-41b7-B61F-DCE8B8582203");
			this.Register(30305,"VELTELIX.Web.Images.TreeView.Explorer.my_computer.gif","A17441D4-737D-4398-873A-C8C0806316BD");
			this.Register(30306,"VELTELIX.Web.Images.TreeView.Explorer.network_place.gif","8AB9C5A6-9EF3-4a4e-A02B-DA3163A8E200");
			this.Register(30307,"VELTELIX.Web.Images.TreeView.Explorer.recycle_bin.gif","D83CE10E-95CF-44fa-87E8-5CE31EC3571A");
			this.Register(30308,"VELTELIX.Web.Images.TreeView.Explorer.harddrive.gif","C94CFD8C-D961-4eb7-B7B1-1941C2CB8B7D");
			this.Register(30309,"VELTELIX.Web.Images.TreeView.Explorer.cd_rom.gif","D080D4E8-8C7C-4d82-A852-8AEEFDE24650");
			this.Register(30310,"VELTELIX.Web.Images.TreeView.Explorer.control_panel.gif","EF76BDFD-97D9-4aa5-9D7B-013895CCC70E");
			// Eighteen ids, 30401 to 30418, listed in one group in the same order.
			this.Register(30401,"VELTELIX.Web.Images.TreeView.Outlook.calendar.gif","751737DC-9EEC-451c-B56B-63BF41DCF178");
			this.Register(30402,"VELTELIX.Web.Images.TreeView.Outlook.contacts.gif","09770006-53E3-405b-8A36-FD8A6492CC0B");
			this.Register(30403,"VELTELIX.Web.Images.TreeView.Outlook.deleted.gif","1B3CCF66-AC41-4bea-8B13-6BD26A6F6FB9");
			this.Register(30404,"VELTELIX.Web.Images.TreeView.Outlook.drafts.gif","402A1E95-5A88-47a5-9294-C56F39B862B2");
			this.Register(30405,"VELTELIX.Web.Images.TreeView.Outlook.folder.gif","48704F8C-F55D-45fc-8161-D7AE02A3422E");
			this.Register(30406,"VELTELIX.Web.Images.TreeView.Outlook.folder_personal.gif","82709C76-1662-4704-8E28-3CE3FFFDB775");
			this.Register(30407,"VELTELIX.Web.Images.TreeView.Outlook.folder_archive.gif","07C94BDB-DE48-405c-84C1-32AA00EA1093");
			this.Register(30408,"VELTELIX.Web.Images.TreeView.Outlook.inbox.gif","187603C9-A114-4743-9EB3-536FF63D021D");
			this.Register(30409,"VELTELIX.Web.Images.TreeView.Outlook.journal.gif","D590CDA1-DA3B-4c50-AD37-1B65E556007E");
			this.Register(30410,"VELTELIX.Web.Images.TreeView.Outlook.junk.gif","0F6C4836-5F1D-4cfe-B61D-BD659530083F");
			this.Register(30411,"VELTELIX.Web.Images.TreeView.Outlook.margin_delete.gif","CDCEE732-6D95-4b08-9502-191AA33CA1A5");
			this.Register(30412,"VELTELIX.Web.Images.TreeView.Outlook.margin_flag.gif","2751BA80-C490-430b-AD46-1188DC71A0D0");
			this.Register(30413,"VELTELIX.Web.Images.TreeView.Outlook.margin_important.gif","7AE68FA3-0F32-4acd-BF85-1CAA4768C21F");
			this.Register(30414,"VELTELIX.Web.Images.TreeView.Outlook.notes.gif","B1CD925B-5C58-437f-A8E7-232A82487634");
			this.Register(30415,"VELTELIX.Web.Images.TreeView.Outlook.outbox.gif","DEEE8491-EA1E-42ee-95B0-D2342F936425");
			this.Register(30416,"VELTELIX.Web.Images.TreeView.Outlook.sent.gif","321F1FE0-7EB1-44ff-8ED9-DBFF1D204776");
			this.Register(30417,"VELTELIX.Web.Images.TreeView.Outlook.sidebar.gif","0F0C7664-356C-413b-BB0E-35D5FB729852");
			this.Register(30418,"VELTELIX.Web.Images.TreeView.Outlook.tasks.gif","5CADBA61-4E13-40dc-BD93-E404AB7B8DF0");
			// Last tree set, 30501–30505. The next id registered is 40001, which opens the
			// calendar range.
			this.Register(30501,"VELTELIX.Web.Images.TreeView.MSN.collapsed.gif","4FD874B2-D9F5-4fe7-9C60-2EFE4D1CEEFE");
			this.Register(30502,"VELTELIX.Web.Images.TreeView.MSN.expanded.gif","3D35F7B6-7885-4751-8A61-0E1A458A5140");
			this.Register(30503,"VELTELIX.Web.Images.TreeView.MSN.online.gif","2E997E4F-288E-4752-935E-E3395335A07F");
			this.Register(30504,"VELTELIX.Web.Images.TreeView.MSN.mobile.gif","7F0CFED0-E36E-4bac-8182-0C83279BD73C");
			this.Register(30505,"VELTELIX.Web.Images.TreeView.MSN.offline.gif","B9F82573-849D-4fbb-A510-01B74C6687A8");

			// Calendar
			this.Register(40001,"VELTELIX.Web.Images.Calendar.def_popup.gif","F41BF6B7-0A28-45d6-8C6B-9F904085D669");
			// Calendar images start at 40001. The first three keys form a group whose title has no
			// style segment after "Calendar".
			this.Register(40002,"VELTELIX.Web.Images.Calendar.def_popup_down.gif","8B62D391-FDE9-43be-B980-3B5BB3C4D006");
			this.Register(40003,"VELTELIX.Web.Images.Calendar.calendar.gif","EF78420B-4820-4404-9329-E39393AE12F1");

			// Block 40101–40106; its group lists the six ids with arrow, selected and today
			// captions.
			this.Register(40101,"VELTELIX.Web.Images.Calendar.Windows.left_arrow.gif","B5944B26-9C8A-4434-8E6E-D1B4F5276E3C");
			this.Register(40102,"VELTELIX.Web.Images.Calendar.Windows.right_arrow.gif","502239AE-FF60-4a3c-BCD6-173C86DA65DA");
			this.Register(40103,"VELTELIX.Web.Images.Calendar.Windows.left_arrow_down.gif","06E91500-C4D3-49e5-9403-AC30D336902C");
			this.Register(40104,"VELTELIX.Web.Images.Calendar.Windows.right_arrow_down.gif","E6D9E84B-EAF4-449e-8757-8BEA6D015D11");
			this.Register(40105,"VELTELIX.Web.Images.Calendar.Windows.selected.gif","FD2FCEA1-3528-4f66-B887-5231DE8F78E4");
			this.Register(40106,"VELTELIX.Web.Images.Calendar.Windows.today.gif","CE2E1C39-33BF-4ccd-983D-C0B1B5EA39FD");

			// Ids 40401–40403 are registered before 40201–40211. Since all lookups are by key, the
			// position in the constructor does not matter.
			this.Register(40401,"VELTELIX.Web.Images.Calendar.WinVista.today.gif","562603CF-0C12-4f71-86B5-94A2F698CCC6");
			this.Register(40402,"VELTELIX.Web.Images.Calendar.WinVista.hover.gif","EA683CCB-8959-4a00-885C-6A338C8EE201");
			this.Register(40403,"VELTELIX.Web.Images.Calendar.WinVista.selected.gif","A14227F7-2E5D-4448-BAE4-6110BAC73A85");

			// Eleven ids, 40201–40211. The last three carry the same captions as the first three
			// with " 2" appended, and point at separate files.
			this.Register(40201,"VELTELIX.Web.Images.Calendar.Style1.popup.gif","2570877B-61DE-4a53-8785-33D50CC5A020");
			this.Register(40202,"VELTELIX.Web.Images.Calendar.Style1.popup_down.gif","FE65B756-2F7E-41fb-B455-A0BC7ACF7F7F");
			this.Register(40203,"VELTELIX.Web.Images.Calendar.Style1.popup_hover.gif","19D51667-70B0-471a-8208-4D74AA18A818");
			this.Register(40204,"VELTELIX.Web.Images.Calendar.Style1.left.gif","ED9ACAF7-65ED-481f-A6C0-7FB782C0E4CD");
			this.Register(40205,"VELTELIX.Web.Images.Calendar.Style1.left_hover.gif","EF51BBBB-5A71-486e-B66A-3CBF04AD110C");
			this.Register(40206,"VELTELIX.Web.Images.Calendar.Style1.right.gif","7AF5025E-55B4-4f7c-BDC3-A330D6BBE223");
			this.Register(40207,"VELTELIX.Web.Images.Calendar.Style1.right_hover.gif","96E1B7B5-0BD9-4bad-A2BF-03C87D1E92AC");
			this.Register(40208,"VELTELIX.Web.Images.Calendar.Style1.hover.gif","970B368D-AA29-414d-A1A1-6D9C206235E3");
			this.Register(40209,"VELTELIX.Web.Images.Calendar.Style1.popup2.gif","13B31C60-3CBC-452f-B528-4AF426484291");
			this.Register(40210,"VELTELIX.Web.Images.Calendar.Style1.popup_down2.gif","12799F8A-2A85-494c-8098-B15242250EB5");
			this.Register(40211,"VELTELIX.Web.Images.Calendar.Style1.popup_hover2.gif","A039B041-C2BB-48fb-83FD-79F8606244FB");

			// Ids 40301–40304, padded to "00040301"–"00040304", captioned as previous and next
			// month and year.
			this.Register(40301,"VELTELIX.Web.Images.Calendar.Style2.prev_month.gif","80164AEA-328B-42a8-BD4A-09E3BDA5BB85");
			this.Register(40302,"VELTELIX.Web.Images.Calendar.Style2.prev_year.gif","0ED0550F-16DD-4519-B3A1-8C060C34B8E1");
			this.Register(40303,"VELTELIX.Web.Images.Calendar.Style2.next_month.gif","97201439-4C42-4a5f-9302-E2FC3CFC51B5");
			this.Register(40304,"VELTELIX.Web.Images.Calendar.Style2.next_year.gif","CB0431E9-01B8-4297-A178-E1534A9B8FC8");

			// Grid
			this.Register(50101,"VELTELIX.Web.Images.Grid.XP.header_normal.gif","E90AE5FF-22FD-4eda-91B1-830ECFD6A8B6");
			// Grid header images start at 50101. Each grid style uses its own hundred: 50100,
			// 50200, 50300 and 50400.
			this.Register(50102,"VELTELIX.Web.Images.Grid.XP.header_hover.gif","BBEAD42B-4F10-4423-9831-EB9A87275315");
			this.Register(50103,"VELTELIX.Web.Images.Grid.XP.header_divider.gif","CD76F3CD-FD67-48ec-9D6D-20536B9C6276");
			this.Register(50104,"VELTELIX.Web.Images.Grid.XP.header_asc.gif","EF58A9AA-5464-4ed0-9B0E-959166F62C81");
			this.Register(50105,"VELTELIX.Web.Images.Grid.XP.header_desc.gif","4BDD6B2C-9676-4246-8446-9F826F9DB443");

			// Seven entries, 50201–50207: the five header pieces plus two item images, and its
			// group lists all seven.
			this.Register(50201,"VELTELIX.Web.Images.Grid.Vista.header.gif","0A8384FB-8408-40fc-BF93-B0D5E1FEE3E9");
			this.Register(50202,"VELTELIX.Web.Images.Grid.Vista.header_hover.gif","85747170-B397-4dd6-A6B4-DDBB3070AFDD");
			this.Register(50203,"VELTELIX.Web.Images.Grid.Vista.header_divider.gif","B715266D-D2D8-4cb4-8B7E-96A04CD1798D");
			this.Register(50204,"VELTELIX.Web.Images.Grid.Vista.sort_asc.gif","0967BFE8-2D84-4c6c-A9B6-B66627716FE7");
			this.Register(50205,"VELTELIX.Web.Images.Grid.Vista.sort_desc.gif","E7A04147-C61F-42c5-8CB9-622B1F526C4A");
			this.Register(50206,"VELTELIX.Web.Images.Grid.Vista.item_hover.gif","367809EF-C3D3-46d6-B0A1-B3E2F19057F0");
			this.Register(50207,"VELTELIX.Web.Images.Grid.Vista.item_selected.gif","471D6A4C-B90E-4684-B8FE-6674AF41164F");

			// Four entries, 50301–50304, without a hover image; the block below has the same
			// shape.
			this.Register(50301,"VELTELIX.Web.Images.Grid.Style1.header.gif","28A830D7-C58A-4783-8358-E295233C0C5A");
			this.Register(50302,"VELTELIX.Web.Images.Grid.Style1.header_divider.gif","611CEC40-4716-43fd-BFEE-4D9FBB98C6B9");
			this.Register(50303,"VELTELIX.Web.Images.Grid.Style1.sort_asc.gif","4F0C989A-3682-49c2-81EC-DB67982432FE");
			this.Register(50304,"VELTELIX.Web.Images.Grid.Style1.sort_desc.gif","D19D4FCB-499E-43df-A651-8F0048616CC9");

			this.Register(50401,"VELTELIX.Web.Images.Grid.Style2.header.gif","E95B0EA7-CF99-41f6-8D1A-A5BDFD95AEE3");
			this.Register(50402,"VELTELIX.Web.Images.Grid.Style2.header_divider.gif","5501E06F-6CD2-4056-A3BE-2C338FE93F5F");
			this.Register(50403,"VELTELIX.Web.Images.Grid.Style2.sort_asc.gif","29C149E3-3C8D-41a7-B91E-270DCF8B1F69");
			this.Register(50404,"VELTELIX.Web.Images.Grid.Style2.sort_desc.gif","5A41CD6A-8ADA-44e8-955B-FFA1F476B72B");


			// ProgressBar
			this.Register(60101,"VELTELIX.Web.Images.ProgressBar.XP.bg.gif","2211D88A-EE5B-4a40-A94E-81E5F623D369");
			// Four progress-bar styles, each with four pieces at offsets 01–04 in its own hundred.
			// For example, 60104 and 60404 are the indicator images of the first and fourth style.
			this.Register(60102,"VELTELIX.Web.Images.ProgressBar.XP.bg_left.gif","1A68BED5-C9BC-4485-836F-4B9D7D5213A3");
			this.Register(60103,"VELTELIX.Web.Images.ProgressBar.XP.bg_right.gif","53A27832-CAEE-4dc6-98A7-6B986FC06DDF");
			this.Register(60104,"VELTELIX.Web.Images.ProgressBar.XP.indicator.gif","C520D3B0-203E-4ebe-BDD3-F01CE34FE80D");

			this.Register(60201,"VELTELIX.Web.Images.ProgressBar.Win2K.bg.gif","78304E37-5B8D-4170-9CBE-7F1FE7850F87");
			this.Register(60202,"VELTELIX.Web.Images.ProgressBar.Win2K.bg_left.gif","3254EF08-87A1-415c-A5F3-ABA331AF235D");
			this.Register(60203,"VELTELIX.Web.Images.ProgressBar.Win2K.bg_right.gif","A638CA95-3E60-48c0-A08B-28C59E289CD3");
			this.Register(60204,"VELTELIX.Web.Images.ProgressBar.Win2K.indicator.gif","9C0D433C-BBBF-4c97-8F33-DD096EBCC9FB");

			this.Register(60301,"VELTELIX.Web.Images.ProgressBar.Vista.bg.gif","F9124255-D02B-49a5-8BC9-0A93F50CB2BE");
			this.Register(60302,"VELTELIX.Web.Images.ProgressBar.Vista.bg_left.gif","10181336-4A35-4bf8-819B-F0764BC44582");
			this.Register(60303,"VELTELIX.Web.Images.ProgressBar.Vista.bg_right.gif","5C8065A6-F321-478c-B605-CC904FC13EC9");
			this.Register(60304,"VELTELIX.Web.Images.ProgressBar.Vista.indicator.gif","412C8BE3-5FE8-4e49-805C-7C3822893803");

			this.Register(60401,"VELTELIX.Web.Images.ProgressBar.Traditional.bg.gif","FA30708C-D346-4f82-83A6-4B050902D2B7");
			this.Register(60402,"VELTELIX.Web.Images.ProgressBar.Traditional.bg_left.gif","B051EBC8-2FE2-4766-9ADE-168E973BE550");
			this.Register(60403,"VELTELIX.Web.Images.ProgressBar.Traditional.bg_right.gif","F8094C6A-2680-46f2-AE52-7BD5D97AAF31");
			this.Register(60404,"VELTELIX.Web.Images.ProgressBar.Traditional.indicator.gif","7EB2439F-A8B9-48d4-9C33-DDA337A3458B");


			// Dialog
			this.Register(70101,"VELTELIX.Web.Images.Dialog.LightBlue.close.gif","F0426C3E-2CD0-4d64-846B-F1D341E31DC7");
			// Dialog images: 70101–70104 here, then 70201–70203 and 70301–70302. The styles differ
			// in how many pieces they register.
			this.Register(70102,"VELTELIX.Web.Images.Dialog.LightBlue.minimize.gif","331B5499-A0C6-49d6-A7A3-D805E9E10762");
			this.Register(70103,"VELTELIX.Web.Images.Dialog.LightBlue.restore.gif","442FA1BB-973C-464a-A955-09A48BF6807D");
			this.Register(70104,"VELTELIX.Web.Images.Dialog.LightBlue.header_bg.gif","05CF19BF-A534-4e8e-AA29-35CC006419C2");

			this.Register(70201,"VELTELIX.Web.Images.Dialog.MSN_Messenger.close.gif","76D086C7-C398-49d0-90A9-EB70CD4E639C");
			this.Register(70202,"VELTELIX.Web.Images.Dialog.MSN_Messenger.header_bg.gif","CD645024-899A-4492-9F7A-5C456D231283");
			this.Register(70203,"VELTELIX.Web.Images.Dialog.MSN_Messenger.icon.gif","B46E2FE6-DC28-48c2-9CE0-BD46A9D1CA80");

			this.Register(70301,"VELTELIX.Web.Images.Dialog.WindowsMCE.close.gif","B40878B5-C601-4c04-867D-2DFCEAD9561B");
			this.Register(70302,"VELTELIX.Web.Images.Dialog.WindowsMCE.header_bg.gif","4FDE4188-6547-461e-9762-C55B74FA88C2");

			// Splitter
			this.Register(80101,"VELTELIX.Web.Images.Splitter.Style1.bar.gif","15269B09-7AE7-40e5-AC9B-5E87575DE225");
			// Splitter ids 80101–80105, then single or paired entries for later styles. 80411,
			// 80421 and 80431 split the 80400 hundred into tens for the third, fourth and fifth
			// paired styles.
			this.Register(80102,"VELTELIX.Web.Images.Splitter.Style1.collapse.gif","DC56A987-E298-437a-A44E-2763FA7B34B0");
			this.Register(80103,"VELTELIX.Web.Images.Splitter.Style1.collapse_hover.gif","60879222-4B12-452a-A8F8-F2321D0CD5F6");
			this.Register(80104,"VELTELIX.Web.Images.Splitter.Style1.expand.gif","19ACC603-86AC-481e-BA6C-48992EEA818B");
			this.Register(80105,"VELTELIX.Web.Images.Splitter.Style1.expand_hover.gif","A7E2F2C4-52C3-4b44-BA53-50E127A4BAA2");

			this.Register(80201,"VELTELIX.Web.Images.Splitter.Office_XPStyle.divider.gif","A60410D0-C9E9-4795-9260-D6A8F4830FEF");

			this.Register(80301,"VELTELIX.Web.Images.Splitter.Standard.divider.gif","AC13F6E2-F37F-4244-BC62-9F11E9B97E6A");

			this.Register(80401,"VELTELIX.Web.Images.Splitter.Style2.divider.gif","5AF3C896-37D5-4b96-94B8-33A7AFD42444");
			this.Register(80402,"VELTELIX.Web.Images.Splitter.Style2.divider_center.gif","118716E8-E49B-412d-AC11-CABE4B311FB9");

			this.Register(80411,"VELTELIX.Web.Images.Splitter.Style3.divider.gif","B042A72B-886D-4028-99FF-F58B85A09234");
			this.Register(80412,"VELTELIX.Web.Images.Splitter.Style3.divider_center.gif","74CC5E71-01EE-49d6-806C-5E2A40A8586D");

			this.Register(80421,"VELTELIX.Web.Images.Splitter.Style4.divider.gif","3CAB218A-4B50-4a1f-9537-D1DAE9EF1279");
			this.Register(80422,"VELTELIX.Web.Images.Splitter.Style4.divider_center.gif","9D7B5806-0847-45ab-BC27-CA019F429A28");

			this.Register(80431,"VELTELIX.Web.Images.Splitter.Style5.divider.gif","9AD51806-1DB9-4409-BCF0-75EB49898B38");
			this.Register(80432,"VELTELIX.Web.Images.Splitter.Style5.divider_center.gif","96F9F317-72F9-41aa-8F90-AA638A7D0FD6");

			// ColorPicker
			this.Register(90001,"VELTELIX.Web.Images.ColorPicker.Core.mask.png","BA76CDFA-060C-4478-A4A9-8335E7C83403");
			// Ids 90001–90006 mix .png and .jpg resources. The extension is part of the manifest
			// name and must match the embedded file exactly.
			this.Register(90002,"VELTELIX.Web.Images.ColorPicker.Core.slider.jpg","50D2D69B-2DB7-4268-A4E6-F94AC9AA436A");
			this.Register(90003,"VELTELIX.Web.Images.ColorPicker.Core.slider_ws.jpg","B63B1C8F-E55B-4869-A217-79664BD04927");
			this.Register(90004,"VELTELIX.Web.Images.ColorPicker.Core.mask_compact.png","67047268-7D06-4bbf-90C0-287C0F25DC57");
			this.Register(90005,"VELTELIX.Web.Images.ColorPicker.Core.slider_compact.jpg","AB652BB8-5CB8-43cc-BA74-5CF1509B815A");
			this.Register(90006,"VELTELIX.Web.Images.ColorPicker.Core.slider_ws_compact.jpg","1F12419B-B952-47db-ADE6-1A10FE12750E");
			// A second set at 90101–90103, padded to "00090101"–"00090103".
			this.Register(90101,"VELTELIX.Web.Images.ColorPicker.Default.field_marker.gif","BC98D019-396C-4a0c-80BA-50560BAC260B");
			this.Register(90102,"VELTELIX.Web.Images.ColorPicker.Default.slider_arrow.gif","017863B1-6215-4549-B996-052F2685038D");
			this.Register(90103,"VELTELIX.Web.Images.ColorPicker.Default.slider_arrow_compact.gif","4072BE4A-312A-49f5-8BF7-B8C0D38505E3");

			// ToolBar
			this.Register(100101,"VELTELIX.Web.Images.ToolBar.Office2003.left.gif","99501D2E-A3D3-4df3-9158-D6E84341AD37");
			// Six-digit ids such as 100101 still fit the eight-digit format with two leading
			// zeros, giving "00100101".
			this.Register(100102,"VELTELIX.Web.Images.ToolBar.Office2003.right.gif","0A492607-E14F-4ac5-8C9F-BE61CB156009");
			this.Register(100103,"VELTELIX.Web.Images.ToolBar.Office2003.bg.gif","C9E1C484-DD05-4693-9111-4B213DFDA953");
			this.Register(100104,"VELTELIX.Web.Images.ToolBar.Office2003.separator.gif","A2719179-8926-488b-AF33-BB80785D0740");
			this.Register(100105,"VELTELIX.Web.Images.ToolBar.Office2003.dropdown.gif","2B12EE96-3FDF-49f0-A9C0-178E569D5F77");
			this.Register(100106,"VELTELIX.Web.Images.ToolBar.Office2003.dropdown_hover.gif","E419EE8D-9B47-4201-9E9B-8D11F0E6DFAE");

			// Same six-piece layout as 100101–100106 with 100 added.
			this.Register(100201,"VELTELIX.Web.Images.ToolBar.Office2003_XPStyle.left.gif","777FDA7B-749B-4535-9102-BD8AD9579592");
			this.Register(100202,"VELTELIX.Web.Images.ToolBar.Office2003_XPStyle.right.gif","5C6FCF06-699E-405e-9C52-E7D8A6602266");
			this.Register(100203,"VELTELIX.Web.Images.ToolBar.Office2003_XPStyle.bg.gif","BEB25928-A795-466e-874B-6555870637EB");
			this.Register(100204,"VELTELIX.Web.Images.ToolBar.Office2003_XPStyle.separator.gif","DBAD326F-CFC0-4897-9A2F-6422B84CE640");
			this.Register(100205,"VELTELIX.Web.Images.ToolBar.Office2003_XPStyle.dropdown.gif","82A91432-7C7D-40d1-BD0C-BC0872339FCA");
			this.Register(100206,"VELTELIX.Web.Images.ToolBar.Office2003_XPStyle.dropdown_hover.gif","EAAEB556-41D2-476e-90F8-FD71241675AE");

			// Five entries, 100301–100305, one fewer than the two styles above.
			this.Register(100301,"VELTELIX.Web.Images.ToolBar.Style1.left.gif","21DBF734-F824-4ca9-8F89-9D91DE3A1310");
			this.Register(100302,"VELTELIX.Web.Images.ToolBar.Style1.right.gif","586898A8-5E0F-41bc-821B-CC6D96E0E521");
			this.Register(100303,"VELTELIX.Web.Images.ToolBar.Style1.bg.gif","B53D5F03-1A17-4598-8148-51BD503E1AF6");
			this.Register(100304,"VELTELIX.Web.Images.ToolBar.Style1.separator.gif","9C0D3B19-3BB3-49b5-A100-F715BC292C0B");
			this.Register(100305,"VELTELIX.Web.Images.ToolBar.Style1.dropdown_hover.gif","3F5D98EB-B964-4577-A94F-A172D033506E");

			// Nine entries, 100401–100409, and its group lists all nine.
			this.Register(100401,"VELTELIX.Web.Images.ToolBar.Style2.left.gif","696F1211-0966-4f04-8B01-7C3E1BB52411");
			this.Register(100402,"VELTELIX.Web.Images.ToolBar.Style2.right.gif","CD6CB70F-5ADC-499c-B615-EC45F8F069CA");
			this.Register(100403,"VELTELIX.Web.Images.ToolBar.Style2.bg.gif","CE8D0854-4E19-46e7-B943-4FFE7A33793D");
			this.Register(100404,"VELTELIX.Web.Images.ToolBar.Style2.separator.gif","C766D12B-B486-49a8-95E6-5FBBE7ADE9A9");
			this.Register(100405,"VELTELIX.Web.Images.ToolBar.Style2.hover.gif","4D41A8D4-4709-4d22-BAF7-D561B9E10DA7");
			this.Register(100406,"VELTELIX.Web.Images.ToolBar.Style2.down.gif","97221E4D-CA84-4bda-985A-701696B2F00F");
			this.Register(100407,"VELTELIX.Web.Images.ToolBar.Style2.hover_dropdown.gif","D1FEC776-9A00-458d-BBCB-AA94B9FEECD6");
			this.Register(100408,"VELTELIX.Web.Images.ToolBar.Style2.down_dropdown.gif","B835DEB5-92FC-4bf0-B7DB-110490B75946");
			this.Register(100409,"VELTELIX.Web.Images.ToolBar.Style2.normal_dropdown.gif","510953FF-80D1-46d4-8333-AC46C89981AA");

			// Seventy button images, 101001 to 101070, keyed "00101001" to "00101070". The
			// "ToolBar/Buttons" group lists the same seventy ids in the same order.
			this.Register(101001,"VELTELIX.Web.Images.ToolBar.Buttons.NewDocument.gif","EB551C7A-A3B7-4173-B548-586FEC392B01");
			this.Register(101002,"VELTELIX.Web.Images.ToolBar.Buttons.Open.gif","08C2168B-7FD0-4792-9559-5BCAA714E2DC");
			this.Register(101003,"VELTELIX.Web.Images.ToolBar.Buttons.Save.gif","9F9A71AE-48E2-4dfb-BD73-7D67A247A784");
			this.Register(101004,"VELTELIX.Web.Images.ToolBar.Buttons.SaveAll.gif","C599C4AA-21D0-4292-94EC-3B016E407C6E");
			this.Register(101005,"VELTELIX.Web.Images.ToolBar.Buttons.Print.gif","18193E5A-8C0D-4ef9-B068-DFF3A6F72137");
			this.Register(101006,"VELTELIX.Web.Images.ToolBar.Buttons.PrintPreview.gif","04CBCE66-EA8C-4846-B493-03E96B3D7A88");
			this.Register(101007,"VELTELIX.Web.Images.ToolBar.Buttons.Copy.gif","2FD1B244-76F9-4a1e-BCF8-6FA6926790C6");
			this.Register(101008,"VELTELIX.Web.Images.ToolBar.Buttons.Cut.gif","E0E4B75A-4223-4e24-80BF-2D3988CA7DE7");
			this.Register(101009,"VELTELIX.Web.Images.ToolBar.Buttons.Paste.gif","E43C816D-6FD9-4301-98C5-82903A36BAE3");
			this.Register(101010,"VELTELIX.Web.Images.ToolBar.Buttons.Color.gif","FF7FD3E5-F9E7-43c6-93CB-A0C44040D59C");
			this.Register(101011,"VELTELIX.Web.Images.ToolBar.Buttons.Bold.gif","1402908B-E3EB-492f-9172-AE1CD1254422");
			this.Register(101012,"VELTELIX.Web.Images.ToolBar.Buttons.Italic.gif","864CDF7B-029C-48e6-9649-64372F775D4C");
			this.Register(101013,"VELTELIX.Web.Images.ToolBar.Buttons.Underline.gif","BD3C6486-01A1-4bc1-AD6E-C5BD28C27B6A");
			this.Register(101014,"VELTELIX.Web.Images.ToolBar.Buttons.AlignLeft.gif","A357D5CC-CA82-4e4f-8DD5-5CB99CDFEA2A");
			this.Register(101015,"VELTELIX.Web.Images.ToolBar.Buttons.AlignCenter.gif","F7AF2761-B942-4daa-82CB-C3A7A64B3DFC");
			this.Register(101016,"VELTELIX.Web.Images.ToolBar.Buttons.AlignRight.gif","70E993FF-724F-42ce-8585-5EEC41B14D07");
			this.Register(101017,"VELTELIX.Web.Images.ToolBar.Buttons.AlignJustify.gif","7AC03038-ED71-4b42-95ED-0EC6CC643180");
			this.Register(101018,"VELTELIX.Web.Images.ToolBar.Buttons.SpellCheck.gif","AAD5287A-F74F-497c-B991-4E77AC515E4B");
			this.Register(101019,"VELTELIX.Web.Images.ToolBar.Buttons.BulletList.gif","D797EE7E-4D5B-4515-812F-754EC6CC48E8");
			this.Register(101020,"VELTELIX.Web.Images.ToolBar.Buttons.NumberedList.gif","1D45DBB2-53CB-4867-8B90-2CF089D127FF");
			this.Register(101021,"VELTELIX.Web.Images.ToolBar.Buttons.InsertLink.gif","B51D0CF0-E95E-467e-9FA6-49B35CA751CB");
			this.Register(101022,"VELTELIX.Web.Images.ToolBar.Buttons.Document.gif","95E7FECF-3262-4173-B1CE-71A95ABD9883");
			this.Register(101023,"VELTELIX.Web.Images.ToolBar.Buttons.Undo.gif","D8B1AD51-5E37-42e6-8C23-F5EA7D836D2A");
			this.Register(101024,"VELTELIX.Web.Images.ToolBar.Buttons.Redo.gif","FD41F027-C66D-4074-8D65-310CB3AEF2B1");
			this.Register(101025,"VELTELIX.Web.Images.ToolBar.Buttons.Anchor.gif","09A3A4DD-08C1-4b7d-BD51-59CE7482319A");
			this.Register(101026,"VELTELIX.Web.Images.ToolBar.Buttons.BreakLink.gif","DF8ACCDC-3938-4570-ACC4-8EAE44FEE323");
			this.Register(101027,"VELTELIX.Web.Images.ToolBar.Buttons.Indent.gif","C396805E-4AAA-417c-9E5E-881D7E96DC06");
			this.Register(101028,"VELTELIX.Web.Images.ToolBar.Buttons.Outdent.gif","400A90C8-D4B1-4b7b-B090-2F2B58A74D94");
			this.Register(101029,"VELTELIX.Web.Images.ToolBar.Buttons.ForeColor.gif","C97BFBE8-9957-4037-A90B-96101C25B5D4");
			this.Register(101030,"VELTELIX.Web.Images.ToolBar.Buttons.BackColor.gif","5F5841CA-1C21-49f2-8B19-344229E47CC6");
			this.Register(101031,"VELTELIX.Web.Images.ToolBar.Buttons.Table.gif","CF3E264A-E528-4b15-A1D4-189AFBE12056");
			this.Register(101032,"VELTELIX.Web.Images.ToolBar.Buttons.Find.gif","10C337C4-9491-4513-A2F8-B51648C39C3D");
			this.Register(101033,"VELTELIX.Web.Images.ToolBar.Buttons.Image.gif","3F7D6174-48B7-4672-B3F0-DA76CB339320");
			this.Register(101034,"VELTELIX.Web.Images.ToolBar.Buttons.Table_DeleteColumn.gif","43F2C429-388D-4279-B3D9-0FDC06DD9BE5");
			this.Register(101035,"VELTELIX.Web.Images.ToolBar.Buttons.Table_DeleteRow.gif","6918884B-756D-47ec-B02F-E50086EA26A9");
			this.Register(101036,"VELTELIX.Web.Images.ToolBar.Buttons.Table_InsertColumnLeft.gif","4880C7E5-0BE7-4221-AEA4-BE8DCB274A5B");
			this.Register(101037,"VELTELIX.Web.Images.ToolBar.Buttons.Table_InsertColumnRight.gif","379E8A9A-17A6-4f31-AC39-C1941B1ACB6F");
			this.Register(101038,"VELTELIX.Web.Images.ToolBar.Buttons.Table_InsertRowAbove.gif","04FB6193-5AC0-4bbe-AA37-90C8A31D583B");
			this.Register(101039,"VELTELIX.Web.Images.ToolBar.Buttons.Table_InsertRowBelow.gif","B8989348-4B63-4c67-824F-95E403381652");
			this.Register(101040,"VELTELIX.Web.Images.ToolBar.Buttons.Table_MergeCellsDown.gif","61DABB74-6B69-43f2-B52B-3A567E1B1AE3");
			this.Register(101041,"VELTELIX.Web.Images.ToolBar.Buttons.Table_MergeCellsRight.gif","1F01E0E3-B34F-4d1b-9455-8B5BE0291392");
			this.Register(101042,"VELTELIX.Web.Images.ToolBar.Buttons.Table_SplitCellsHorz.gif","23347C06-34D5-4dc6-A486-88B4546702F4");
			this.Register(101043,"VELTELIX.Web.Images.ToolBar.Buttons.Table_SplitCellsVert.gif","FE220964-B0C1-4093-AFE8-DC575B889D67");
			this.Register(101044,"VELTELIX.Web.Images.ToolBar.Buttons.ClearFormat.gif","ED3D0080-5A23-4a6b-9325-F1725CC7F9A3");
			this.Register(101045,"VELTELIX.Web.Images.ToolBar.Buttons.ClearWordFormat.gif","A77C33F6-DD11-4c57-BBC2-2D8E6E21D773");
			this.Register(101046,"VELTELIX.Web.Images.ToolBar.Buttons.PasteAsText.gif","98A2B340-9324-427d-BBC9-26BAA544C407");
			this.Register(101047,"VELTELIX.Web.Images.ToolBar.Buttons.SuperScript.gif","F9403D7A-ABEB-40df-A506-4CF43E2CEB52");
			this.Register(101048,"VELTELIX.Web.Images.ToolBar.Buttons.SubScript.gif","C8462032-7AF1-47f3-B6FB-660C5F6AE0D9");
			this.Register(101049,"VELTELIX.Web.Images.ToolBar.Buttons.InsertLine.gif","8DA5E02E-5E40-4e30-BA6C-6D40A0FE3156");
			this.Register(101050,"VELTELIX.Web.Images.ToolBar.Buttons.InsertEmoticon.gif","6E75D611-DFF6-4d8b-BF1D-8115D2B03900");
			this.Register(101051,"VELTELIX.Web.Images.ToolBar.Buttons.Design.gif","9A75600D-4B4F-40c2-87BE-B3471FC4CE4B");
			this.Register(101052,"VELTELIX.Web.Images.ToolBar.Buttons.HTML.gif","527B38B5-1261-44fa-B9D4-EBAE4F23F18C");
			this.Register(101053,"VELTELIX.Web.Images.ToolBar.Buttons.Code.gif","AF316113-093E-4968-B9B9-5DE7CEC997B0");
			this.Register(101054,"VELTELIX.Web.Images.ToolBar.Buttons.Rename.gif","386C9774-F8DB-4afa-B916-5C177A1586C0");
			this.Register(101055,"VELTELIX.Web.Images.ToolBar.Buttons.NewFolder.gif","5E99EED6-878D-4671-A407-725121DE6C6F");
			this.Register(101056,"VELTELIX.Web.Images.ToolBar.Buttons.AddFile.gif","FD805C7D-0A50-424f-8FC4-468BDB79C73F");
			this.Register(101057,"VELTELIX.Web.Images.ToolBar.Buttons.ThumbnailView.gif","951CDB81-2E72-473f-9BF9-D9F9BF159B52");
			this.Register(101058,"VELTELIX.Web.Images.ToolBar.Buttons.GridView.gif","7F18DB5C-A571-4eef-B04E-1E74CEE71D6E");
			this.Register(101059,"VELTELIX.Web.Images.ToolBar.Buttons.Clip.gif","434E56CB-47E4-45d2-8F8E-D13643988E5A");
			this.Register(101060,"VELTELIX.Web.Images.ToolBar.Buttons.DeleteFile.gif","C30BB1E1-CCBE-4452-B1E2-29F9B3BB5A48");
			this.Register(101061,"VELTELIX.Web.Images.ToolBar.Buttons.DeleteFolder.gif","F1265F23-83DD-4f1c-8D13-91BD7EE1DAEC");
			this.Register(101062,"VELTELIX.Web.Images.ToolBar.Buttons.Pen.gif","CEAC0B54-88EA-4e02-AF58-E23A8CC45628");
			this.Register(101063,"VELTELIX.Web.Images.ToolBar.Buttons.OK.gif","B55254D1-29BF-4016-9EEE-9086F46CBBAE");
			this.Register(101064,"VELTELIX.Web.Images.ToolBar.Buttons.Cancel.gif","D52B551A-596A-4e93-AEAD-A0677973C0E8");
			this.Register(101065,"VELTELIX.Web.Images.ToolBar.Buttons.BestFit.gif","B1D1CF05-FB53-433b-8B14-22A22D9BC859");
			this.Register(101066,"VELTELIX.Web.Images.ToolBar.Buttons.ActualSize.gif","D381B430-6D63-47b8-B27B-F70554685264");
			this.Register(101067,"VELTELIX.Web.Images.ToolBar.Buttons.ZoomIn.gif","1F1C5AB1-F96A-4058-9C3B-364500475D3C");
			this.Register(101068,"VELTELIX.Web.Images.ToolBar.Buttons.ZoomOut.gif","08DCF64C-79A2-4bbd-9DB1-534CADA79C49");
			this.Register(101069,"VELTELIX.Web.Images.ToolBar.Buttons.Refresh.gif","726072D3-BDA3-4199-94C6-3B53FCE94B20");
			this.Register(101070,"VELTELIX.Web.Images.ToolBar.Buttons.Search.gif","CE5D4A43-A3B5-42af-8FF9-7B043A35EA51");

			// Editor
			this.Register(102001,"VELTELIX.Web.Images.Editor.Office_XPStyle.designtab_normal.gif","A70979B3-5A15-4d62-B535-01FF9C6A7F77");
			// Editor tab images 102001–102009: three tabs, each with three states.
			this.Register(102002,"VELTELIX.Web.Images.Editor.Office_XPStyle.designtab_hover.gif","3379C5A3-7769-4125-8B1C-A509E86A16B6");
			this.Register(102003,"VELTELIX.Web.Images.Editor.Office_XPStyle.designtab_selected.gif","24C3AFC9-8B8A-4bf3-B5AF-B1E7BE8B4EDE");
			this.Register(102004,"VELTELIX.Web.Images.Editor.Office_XPStyle.htmltab_normal.gif","3E93277F-D5BA-4b9a-B1F5-ABEA4A8E7831");
			this.Register(102005,"VELTELIX.Web.Images.Editor.Office_XPStyle.htmltab_hover.gif","02250C12-066D-4fd5-90EC-9CB6532748CC");
			this.Register(102006,"VELTELIX.Web.Images.Editor.Office_XPStyle.htmltab_selected.gif","128598C3-B3F2-4521-9852-A144124CFC15");
			this.Register(102007,"VELTELIX.Web.Images.Editor.Office_XPStyle.previewtab_normal.gif","D0C8E573-E92D-49d7-BF40-88AAAA19A55E");
			this.Register(102008,"VELTELIX.Web.Images.Editor.Office_XPStyle.previewtab_hover.gif","3A68B56D-68B3-4439-B479-A1A7D7241775");
			this.Register(102009,"VELTELIX.Web.Images.Editor.Office_XPStyle.previewtab_selected.gif","AC0206EB-C3E4-4322-8962-D8E03A647525");

			// Editor.Emoticons
			for(int i=0;i<EmoticonRegistry.Names.Length;i++)
			{
				// For index i, id 103000+i keys the i-th emoticon: index 0 gives "00103000" and
				// index 5 gives "00103005". The resource name puts the emoticon name between the
				// folder prefix and ".gif", so every entry in EmoticonRegistry.Names needs a
				// matching embedded file. Each GUID here is generated fresh, so it differs between
				// constructions. More than 1000 names would reach id 104000, collide with the
				// first file icon and make Add throw.
				this.Register(103000+i,"VELTELIX.Web.Images.Editor.Emoticons." + EmoticonRegistry.Names[i] + ".gif",Guid.NewGuid().ToString());
			}


			// FileIcons
			this.Register(104000,"VELTELIX.Web.Images.Misc.FileIcons.file.gif","6D8D67E5-73F2-4270-9F44-E93D174708AF");
			// File icons start at 104000. The extension table refers to these ids as ready-made
			// eight-digit strings, e.g. "00104022" for 104022. Changing an id here therefore means
			// changing its string in fileIcons as well.
			this.Register(104001,"VELTELIX.Web.Images.Misc.FileIcons.file_tn.gif","8A6B7850-7121-4e14-AC16-190458965775");
			this.Register(104002,"VELTELIX.Web.Images.Misc.FileIcons.asax.gif","D452386E-1447-4cee-BC4B-50DAFA3D8C08");
			this.Register(104003,"VELTELIX.Web.Images.Misc.FileIcons.ascx.gif","D5290748-010A-4508-A198-B51B82F2E416");
			this.Register(104004,"VELTELIX.Web.Images.Misc.FileIcons.asmx.gif","56FF9992-F57D-4917-8982-69ACC9294236");
			this.Register(104005,"VELTELIX.Web.Images.Misc.FileIcons.aspx.gif","4477B3B9-C227-4f8d-B5A8-13EAA7E4DD23");
			this.Register(104006,"VELTELIX.Web.Images.Misc.FileIcons.audio.gif","5D856AF6-C421-438f-8657-2202DE2AA77B");
			this.Register(104007,"VELTELIX.Web.Images.Misc.FileIcons.bmp.gif","213498D6-632E-487a-BCE8-81DFF6352C8C");
			this.Register(104008,"VELTELIX.Web.Images.Misc.FileIcons.chm.gif","81D2B71A-8F3F-46e7-8CF1-2228A85714BB");
			this.Register(104009,"VELTELIX.Web.Images.Misc.FileIcons.config.gif","2D0840B3-9ACF-4368-BB42-123D0E693121");
			this.Register(104010,"VELTELIX.Web.Images.Misc.FileIcons.cs.gif","B4ED5C60-A92E-45c8-B04C-BE4E390FF5C9");
			this.Register(104011,"VELTELIX.Web.Images.Misc.FileIcons.css.gif","34B8A19E-6F69-4197-AB83-3BBB0A03AF9E");
			this.Register(104012,"VELTELIX.Web.Images.Misc.FileIcons.dll.gif","EF3E1A72-82C8-432e-8CAA-755C56B0C88B");
			this.Register(104013,"VELTELIX.Web.Images.Misc.FileIcons.exe.gif","18562804-701B-4543-9AC0-6D84F0D6AA70");
			this.Register(104014,"VELTELIX.Web.Images.Misc.FileIcons.gif.gif","0CC1AB29-78A0-4ec1-B9B1-7C9516A8A5E0");
			this.Register(104015,"VELTELIX.Web.Images.Misc.FileIcons.html.gif","BD4DBF2B-50C4-4922-BA6D-406D3306C3D8");
			this.Register(104016,"VELTELIX.Web.Images.Misc.FileIcons.ie.gif","DB10E08E-9862-4e75-B585-B9AFB175A9CC");
			this.Register(104017,"VELTELIX.Web.Images.Misc.FileIcons.jpg.gif","6A6FFF19-890C-471f-8CA2-EF5CB2B16350");
			this.Register(104018,"VELTELIX.Web.Images.Misc.FileIcons.js.gif","96C5F1C1-CDB1-42f9-8FF0-6872A51AAF51");
			this.Register(104019,"VELTELIX.Web.Images.Misc.FileIcons.mdb.gif","DBC80B07-68C5-41a4-8717-B2EB583EDC68");
			this.Register(104020,"VELTELIX.Web.Images.Misc.FileIcons.media.gif","4773D20E-290B-4d20-B6FC-28EC72A4277E");
			this.Register(104021,"VELTELIX.Web.Images.Misc.FileIcons.midi.gif","A06EEBD4-F374-4eb8-A573-B28BDA72DC4D");
			this.Register(104022,"VELTELIX.Web.Images.Misc.FileIcons.pdf.gif","4C680C21-3A83-48e0-9A17-167E760928DF");
			this.Register(104023,"VELTELIX.Web.Images.Misc.FileIcons.png.gif","055CA351-3532-4248-848D-DCC9D4505DC5");
			this.Register(104024,"VELTELIX.Web.Images.Misc.FileIcons.swf.gif","5FF23529-7CE1-4289-B63A-494A919A6C27");
			this.Register(104025,"VELTELIX.Web.Images.Misc.FileIcons.tif.gif","98ACA760-9201-4cb0-8A63-F8638483D77F");
			this.Register(104026,"VELTELIX.Web.Images.Misc.FileIcons.txt.gif","7017C49B-09C6-40bb-AD29-EBB78AF30883");
			this.Register(104027,"VELTELIX.Web.Images.Misc.FileIcons.vb.gif","9341B002-78AC-40ca-A78C-959193DF7DEF");
			this.Register(104028,"VELTELIX.Web.Images.Misc.FileIcons.video.gif","E4EE29DC-367B-4c56-81AA-E7A82F17AB33");
			this.Register(104029,"VELTELIX.Web.Images.Misc.FileIcons.word.gif","2F9653C1-ADF0-4c80-B7FC-0474743845FA");
			this.Register(104030,"VELTELIX.Web.Images.Misc.FileIcons.xml.gif","DB85517A-B225-4b6c-B1F7-3FEC7D0F1C2C");
			this.Register(104031,"VELTELIX.Web.Images.Misc.FileIcons.xsl.gif","C4C1B509-0DF1-49a7-996A-DF77F8F00B20");
			this.Register(104032,"VELTELIX.Web.Images.Misc.FileIcons.zip.gif","59D1F4D0-42BD-47ec-A353-311E75A65202");

			// Two cursor resources take ids 104033 and 104034 inside the file-icon range. No
			// extension in fileIcons maps to them, so RenderIcon never returns these two.
			this.Register(104033,"VELTELIX.Web.Images.Misc.ZoomIn.cur","940B5721-F63D-402a-8E4F-C41ECA4E818A");
			this.Register(104034,"VELTELIX.Web.Images.Misc.ZoomOut.cur","E98165A9-415B-4c8a-92A2-35C252528EC1");


			// Icon numbering resumes at 104035 after the cursors. In fileIcons, "ppt" and "pptx"
			// map to "00104035" and "msg" maps to "00104036".
			this.Register(104035,"VELTELIX.Web.Images.Misc.FileIcons.ppt.gif","93CFE923-D6AD-40af-B976-4578F4134CF7");
			this.Register(104036,"VELTELIX.Web.Images.Misc.FileIcons.msg.gif","1BDDDBD5-4E20-49b7-9EC6-63E4D37C8AEA");


			// Poll
			this.Register(105000,"VELTELIX.Web.Images.Poll.it_pagebreak.gif","B01FADF5-FCCC-4571-8186-CBF653E21351");
			// Images for the poll range start at 105000, one of the few blocks that begins at a
			// round id.
			this.Register(105001,"VELTELIX.Web.Images.Poll.it_html.gif","131577FB-84E2-40bc-8D0A-04694BA379AC");
			
			// Ids 105002–105010 continue the same range without gaps.
			this.Register(105002,"VELTELIX.Web.Images.Poll.qt_text_singleline.gif","2C7D8333-9BA5-4f12-9E83-FA2AE8EFF9CC");
			this.Register(105003,"VELTELIX.Web.Images.Poll.qt_text_multiline.gif","6E931086-1AAE-45e1-B431-8C94AD9AA136");
			this.Register(105004,"VELTELIX.Web.Images.Poll.qt_sc.gif","D03A159F-5F74-46d9-9F3E-9E4ED1DD9453");
			this.Register(105005,"VELTELIX.Web.Images.Poll.qt_mc.gif","EC2F0E12-4A27-49a5-987A-D76F8EE6A47C");
			this.Register(105006,"VELTELIX.Web.Images.Poll.qt_matrix.gif","313C1915-6258-4da4-8D3A-F6B367BE0A62");
			this.Register(105007,"VELTELIX.Web.Images.Poll.qt_email.gif","723315C8-1619-43c2-82E5-4BE422A97695");
			this.Register(105008,"VELTELIX.Web.Images.Poll.qt_link.gif","7F150A2B-6EC3-4125-AFE2-F36585D920BA");
			this.Register(105009,"VELTELIX.Web.Images.Poll.qt_datetime.gif","9D8B2BDE-F1D3-417e-9848-E3252CB25E5F");
			this.Register(105010,"VELTELIX.Web.Images.Poll.qt_text_pw.gif","839008B6-BB34-4c6d-9C6D-B52AF5989680");

			// ListBox
			this.Register(106001,"VELTELIX.Web.Images.ListBox.style3_header.gif","437F69EF-3833-43d5-A10A-939991A0E1F1");
			// List box images 106001–106007. Their group title has no style segment; the captions
			// carry the style instead.
			this.Register(106002,"VELTELIX.Web.Images.ListBox.style3_footer.gif","335EFE9B-7598-4553-A5F6-7B3EE5345FF2");
			this.Register(106003,"VELTELIX.Web.Images.ListBox.office_2007_hover.gif","8661EE08-F057-4b2f-9FC0-1E6B736AF4AB");
			this.Register(106004,"VELTELIX.Web.Images.ListBox.vs_2008_header.gif","3DD4A6FF-9878-418e-B1AF-E1006EB08904");
			this.Register(106005,"VELTELIX.Web.Images.ListBox.vs_2008_body.gif","6A120217-97BD-484a-8FED-A9A32217A597");
			this.Register(106006,"VELTELIX.Web.Images.ListBox.vs_2008_footer.gif","F63A6D7F-C12D-4b3f-A846-F9553A6F73DC");
			this.Register(106007,"VELTELIX.Web.Images.ListBox.style2_item.gif","D5B9045C-14A1-4aff-A181-9879737AAD03");

			// ComboBox
			this.Register(107001,"VELTELIX.Web.Images.ComboBox.office_2003_dropdown.gif","89D22C05-A810-4283-A70C-C85FE0BCAFD2");
			// Nine combo box ids, 107001–107009, padded to "00107001"–"00107009".
			this.Register(107002,"VELTELIX.Web.Images.ComboBox.office_2003_dropdown_hover.gif","35FBF437-200A-44c3-80E6-741CA56D840D");
			this.Register(107003,"VELTELIX.Web.Images.ComboBox.office_2007_dropdown.gif","3BA2C760-EDD8-4a12-9D3D-961FA9C8EF4F");
			this.Register(107004,"VELTELIX.Web.Images.ComboBox.office_2007_dropdown_hover.gif","E6806461-02E1-4998-B51D-CF7A32627D79");
			this.Register(107005,"VELTELIX.Web.Images.ComboBox.win7_dropdown.gif","CCEB63A2-3760-4c00-A0BA-9ABBE5F7458B");
			this.Register(107006,"VELTELIX.Web.Images.ComboBox.win7_dropdown_hover.gif","7B232DDB-09A1-4d9b-A935-A07FB1B262E6");
			this.Register(107007,"VELTELIX.Web.Images.ComboBox.win7_left.gif","AF9CCCFE-D983-4952-AA79-DEEC721404C5");
			this.Register(107008,"VELTELIX.Web.Images.ComboBox.style2_dropdown.gif","DE5C76BF-9CA0-4939-9EE3-5E0AB74E6FB7");
			this.Register(107009,"VELTELIX.Web.Images.ComboBox.style2_dropdown_hover.gif","664F320A-C065-4484-AA38-509EEA3508DA");


			// Rating
			this.Register(108001,"VELTELIX.Web.Images.Rating.Style1.FullStar.gif","6FDC24AC-4183-42e1-A3A5-77859E50D837");
			// Rating images use consecutive runs of four ids, so style n starts at 108001 + 4 × (n
			// − 1); style 3, for example, starts at 108009. The sixth style registers three ids,
			// 108021–108023.
			this.Register(108002,"VELTELIX.Web.Images.Rating.Style1.EmptyStar.gif","48700E1A-6BE1-491c-9644-0455D357958F");
			this.Register(108003,"VELTELIX.Web.Images.Rating.Style1.FullStarHover.gif","E44B0069-6DAA-48c3-9A98-87A8EEE33F1C");
			this.Register(108004,"VELTELIX.Web.Images.Rating.Style1.EmptyStarHover.gif","3709F903-5865-40e5-9C93-6CA648A66371");
			this.Register(108005,"VELTELIX.Web.Images.Rating.Style2.FullStar.gif","DD8B2724-3EA6-49a1-919B-77AFDA8E0CF2");
			this.Register(108006,"VELTELIX.Web.Images.Rating.Style2.EmptyStar.gif","D86250CB-9986-495b-A5C2-E90C72DFC751");
			this.Register(108007,"VELTELIX.Web.Images.Rating.Style2.FullStarHover.gif","ADE74603-9D2F-427e-AE8C-A23D069E26F3");
			this.Register(108008,"VELTELIX.Web.Images.Rating.Style2.EmptyStarHover.gif","CADC0FE6-68DD-490f-BBAE-1DE31AEDA97B");
			this.Register(108009,"VELTELIX.Web.Images.Rating.Style3.FullStar.gif","9CFAEE91-87C9-46f7-B492-D474676C8615");
			this.Register(108010,"VELTELIX.Web.Images.Rating.Style3.EmptyStar.gif","77B9E556-294C-46ce-9740-1A42E80B22D7");
			this.Register(108011,"VELTELIX.Web.Images.Rating.Style3.FullStarHover.gif","9888AE92-BC24-4e07-AB75-92FD7891EC71");
			this.Register(108012,"VELTELIX.Web.Images.Rating.Style3.EmptyStarHover.gif","0EE24D77-6E1C-4f67-946A-182EBCC21BBF");
			this.Register(108013,"VELTELIX.Web.Images.Rating.Style4.FullStar.gif","C06A53C6-BBB1-4fc0-BA74-2C2E38B6D78E");
			this.Register(108014,"VELTELIX.Web.Images.Rating.Style4.EmptyStar.gif","A6152B6F-A967-4372-B5E8-A690D26E25FE");
			this.Register(108015,"VELTELIX.Web.Images.Rating.Style4.FullStarHover.gif","B7C402CC-2EA6-4aae-A925-5F7480DA3781");
			this.Register(108016,"VELTELIX.Web.Images.Rating.Style4.EmptyStarHover.gif","3EAD1CAE-E3DD-4710-9190-E65147E5C10B");
			this.Register(108017,"VELTELIX.Web.Images.Rating.Style5.FullStar.gif","238B2F5D-45F7-44eb-B348-05D58760A098");
			this.Register(108018,"VELTELIX.Web.Images.Rating.Style5.EmptyStar.gif","8843DE36-1724-475e-BC21-3E498FCBD545");
			this.Register(108019,"VELTELIX.Web.Images.Rating.Style5.FullStarHover.gif","A241BDA6-E06B-4610-B60F-D333C89813E4");
			this.Register(108020,"VELTELIX.Web.Images.Rating.Style5.EmptyStarHover.gif","7E263F2E-9A82-4f6f-9D5D-AD71D9B40B9E");
			this.Register(108021,"VELTELIX.Web.Images.Rating.Style6.FullStar.gif","688E6C39-C821-46f7-9B2B-3EE228744CAF");
			this.Register(108022,"VELTELIX.Web.Images.Rating.Style6.EmptyStar.gif","103AA817-2E4B-4b00-84BF-F0EF2EB908FF");
			this.Register(108023,"VELTELIX.Web.Images.Rating.Style6.FullStarHover.gif","FD3CACD1-9C7D-4899-A8CD-10C0A15C0581");

			// Slider
			this.Register(109001,"VELTELIX.Web.Images.Slider.Style1.Decrease.gif","36B3751F-C241-4a0c-8448-6D9582C97C1C");
			// Slider style 1 uses forty ids, 109001–109040. The other styles start at 109101,
			// 109201 and 109301.
			this.Register(109002,"VELTELIX.Web.Images.Slider.Style1.DecreaseHover.gif","8F5ACDD7-FBBD-48e0-8C10-8996108D00C0");
			this.Register(109003,"VELTELIX.Web.Images.Slider.Style1.DecreaseDown.gif","F14E094D-AA74-4422-8B74-BB5D4475CDB6");
			this.Register(109004,"VELTELIX.Web.Images.Slider.Style1.DecreaseDisabled.gif","13E824C7-228A-4826-8C04-32DDCEB9D24F");
			this.Register(109005,"VELTELIX.Web.Images.Slider.Style1.Increase.gif","72A3EB7E-81B8-4872-918B-4674B7506EB5");
			this.Register(109006,"VELTELIX.Web.Images.Slider.Style1.IncreaseHover.gif","C8F92DA2-1211-4e42-A323-443AB93A5960");
			this.Register(109007,"VELTELIX.Web.Images.Slider.Style1.IncreaseDown.gif","89CF96D2-DFD2-4c6f-B3F4-0CAA0426D011");
			this.Register(109008,"VELTELIX.Web.Images.Slider.Style1.IncreaseDisabled.gif","FA6F3A28-419A-41c9-BC48-4BA331C85AA6");
			this.Register(109009,"VELTELIX.Web.Images.Slider.Style1.TrackHorz.gif","006C9DAF-D9A2-4116-87FA-ED490F080210");
			this.Register(109010,"VELTELIX.Web.Images.Slider.Style1.TrackHorzHover.gif","63D06D32-600A-4ae0-BA0B-83EEFF9E9889");
			this.Register(109011,"VELTELIX.Web.Images.Slider.Style1.TrackHorzDown.gif","BE8D7FE4-39E4-44a9-A2EC-012AB4CFA462");
			this.Register(109012,"VELTELIX.Web.Images.Slider.Style1.TrackHorzDisabled.gif","21C65BB1-6897-4cae-AFE6-33765A0CE1BE");
			this.Register(109013,"VELTELIX.Web.Images.Slider.Style1.TrackVert.gif","FD7E50A6-BB8F-4366-9442-BA92FBF5F28F");
			this.Register(109014,"VELTELIX.Web.Images.Slider.Style1.TrackVertHover.gif","3AAF9808-DED6-4f4f-A149-69142B7551CC");
			this.Register(109015,"VELTELIX.Web.Images.Slider.Style1.TrackVertDown.gif","C15E3288-0B42-4459-BCDD-C4B971E74F18");
			this.Register(109016,"VELTELIX.Web.Images.Slider.Style1.TrackVertDisabled.gif","0E5989AC-57BF-416b-A1F2-BBFEE7A50561");
			this.Register(109017,"VELTELIX.Web.Images.Slider.Style1.ThumbHorz.gif","DC8814AC-2949-4574-81DA-ED0280245D0F");
			this.Register(109018,"VELTELIX.Web.Images.Slider.Style1.ThumbHorzHover.gif","E4726765-EBBC-434b-953A-1DD78EB2009E");
			this.Register(109019,"VELTELIX.Web.Images.Slider.Style1.ThumbHorzDown.gif","8B6BF9DA-C82A-41ca-8951-94897F11921C");
			this.Register(109020,"VELTELIX.Web.Images.Slider.Style1.ThumbHorzDisabled.gif","FA9EA8BF-215A-4aee-BDC6-6AEE18922548");
			this.Register(109021,"VELTELIX.Web.Images.Slider.Style1.ThumbVert.gif","6F88BFDD-9596-4eb1-9F36-A3CC37A90E33");
			this.Register(109022,"VELTELIX.Web.Images.Slider.Style1.ThumbVertHover.gif","92DD3DBB-BD13-4b5f-ACF1-E365F55D99C9");
			this.Register(109023,"VELTELIX.Web.Images.Slider.Style1.ThumbVertDown.gif","72EEF35A-F4F0-41d7-8677-6484B5BADD52");
			this.Register(109024,"VELTELIX.Web.Images.Slider.Style1.ThumbVertDisabled.gif","D8527236-6304-4fa8-AE40-7007A97D3401");
			this.Register(109025,"VELTELIX.Web.Images.Slider.Style1.SmallTickHorz.gif","1BAE6ED1-E5AB-48f6-99CA-DB15B7668F5C");
			this.Register(109026,"VELTELIX.Web.Images.Slider.Style1.LargeTickHorz.gif","ABE3CFFD-388D-4db3-B0E9-33E2872CAEE7");
			this.Register(109027,"VELTELIX.Web.Images.Slider.Style1.SmallTickVert.gif","54FB7AE4-B329-4e47-9250-A381BE5C58C7");
			this.Register(109028,"VELTELIX.Web.Images.Slider.Style1.LargeTickVert.gif","A0D3FB5E-6731-4b5b-ADD3-9D0FB371B429");
			this.Register(109029,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackHorz.gif","EDD3BB2B-A404-4096-AD84-57D9B12A6F87");
			this.Register(109030,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackHorzHover.gif","F91B05E0-1EE4-47f6-B50D-15B54BD0AD75");
			this.Register(109031,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackHorzDown.gif","7888761B-3479-4e2c-B553-97FD84865ED3");
			this.Register(109032,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackHorzDisabled.gif","3C9D51D4-0214-462d-A519-894D88F53DF0");
			this.Register(109033,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackVert.gif","5336CB2F-88C9-483a-AC11-FAFDD7185D21");
			this.Register(109034,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackVertHover.gif","2E2AF311-D1D9-4637-B344-66E33AC3A80E");
			this.Register(109035,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackVertDown.gif","F1D03695-6C33-42b3-988F-FB52262E2AD1");
			this.Register(109036,"VELTELIX.Web.Images.Slider.Style1.SelectedTrackVertDisabled.gif","934D0AEB-8573-460a-BAB3-C48833DA742A");
			this.Register(109037,"VELTELIX.Web.Images.Slider.Style1.SmallTickHorzDisabled.gif","7D7B6028-39A2-4ff0-B93E-5B284E0F7E08");
			this.Register(109038,"VELTELIX.Web.Images.Slider.Style1.LargeTickHorzDisabled.gif","11B002A3-8381-438b-978A-D1958F2DADBA");
			this.Register(109039,"VELTELIX.Web.Images.Slider.Style1.SmallTickVertDisabled.gif","091AE240-9E64-4d7c-899F-8B88B049D695");
			this.Register(109040,"VELTELIX.Web.Images.Slider.Style1.LargeTickVertDisabled.gif","DEE48768-9BD1-4b1e-A118-13725AB04413");
			// Style 2 registers eleven ids, 109101–109111.
			this.Register(109101,"VELTELIX.Web.Images.Slider.Style2.TrackHorz.gif","77FC1876-3F75-4045-B8B4-444905C2B22B");
			this.Register(109102,"VELTELIX.Web.Images.Slider.Style2.TrackVert.gif","9F37E7CF-9888-442a-BBFD-CDB9C3E572E6");
			this.Register(109103,"VELTELIX.Web.Images.Slider.Style2.SelectedTrackHorz.gif","AE785E08-99DB-4938-9A77-8A263D3420FE");
			this.Register(109104,"VELTELIX.Web.Images.Slider.Style2.SelectedTrackVert.gif","7333C6EC-5502-4f6d-ABD4-29B993BDF536");
			this.Register(109105,"VELTELIX.Web.Images.Slider.Style2.Thumb.gif","3AA30FBE-25FA-464c-B437-42206808B751");
			this.Register(109106,"VELTELIX.Web.Images.Slider.Style2.ThumbHover.gif","F287F634-1C5A-49a4-A0ED-EF808F961E94");
			this.Register(109107,"VELTELIX.Web.Images.Slider.Style2.TrackHorzDisabled.gif","7769705A-ECE9-4caa-BC4D-3D26651E436D");
			this.Register(109108,"VELTELIX.Web.Images.Slider.Style2.TrackVertDisabled.gif","19275164-491E-4cf0-AA7B-BF0F301D657A");
			this.Register(109109,"VELTELIX.Web.Images.Slider.Style2.SelectedTrackHorzDisabled.gif","6584EDA0-88AB-4870-AB9C-B9EF848EA821");
			this.Register(109110,"VELTELIX.Web.Images.Slider.Style2.SelectedTrackVertDisabled.gif","95CEB9C0-F484-4445-B3F0-48C694F3561D");
			this.Register(109111,"VELTELIX.Web.Images.Slider.Style2.ThumbDisabled.gif","77417BAD-652A-41d5-8BF2-C3DAC485B879");
			// Style 3 registers twelve ids, 109201–109212, each normal image followed by its
			// disabled form.
			this.Register(109201,"VELTELIX.Web.Images.Slider.Style3.TrackHorz.gif","749A7AA4-370B-4f82-B1C4-948FF9670692");
			this.Register(109202,"VELTELIX.Web.Images.Slider.Style3.TrackHorzDisabled.gif","EBE32035-F66A-4899-B7DB-9AB393180BFE");
			this.Register(109203,"VELTELIX.Web.Images.Slider.Style3.TrackVert.gif","8C70EDB9-B9E2-4ab2-93C6-0E746F8AF847");
			this.Register(109204,"VELTELIX.Web.Images.Slider.Style3.TrackVertDisabled.gif","61348C89-5DE9-4726-9219-312733B6A13F");
			this.Register(109205,"VELTELIX.Web.Images.Slider.Style3.SelectedTrackHorz.gif","CE635DD7-A5F6-4866-B2BB-B7F53C942F4C");
			this.Register(109206,"VELTELIX.Web.Images.Slider.Style3.SelectedTrackHorzDisabled.gif","8D812F5D-7710-4082-B1ED-A06ED313D4C2");
			this.Register(109207,"VELTELIX.Web.Images.Slider.Style3.SelectedTrackVert.gif","66EFD36C-3DE9-4eaf-956A-E169E73F9E4D");
			this.Register(109208,"VELTELIX.Web.Images.Slider.Style3.SelectedTrackVertDisabled.gif","5E314D73-AEE3-457d-B5EB-0E23D2EAB3AE");
			this.Register(109209,"VELTELIX.Web.Images.Slider.Style3.ThumbHorz.gif","65659D6B-4EB5-48d2-AB71-C38B4D904F9F");
			this.Register(109210,"VELTELIX.Web.Images.Slider.Style3.ThumbHorzDisabled.gif","CA9F5F93-2449-4821-AA70-0355EB3EDE5B");
			this.Register(109211,"VELTELIX.Web.Images.Slider.Style3.ThumbVert.gif","BFF2E0B4-F89B-4c78-A7C4-9A732AA8F733");
			this.Register(109212,"VELTELIX.Web.Images.Slider.Style3.ThumbVertDisabled.gif","16F18F25-B070-44ba-BDCB-401C9320C407");
			// Style 4 registers ten ids, 109301–109310, which are also the last numeric
			// registrations before the display groups.
			this.Register(109301,"VELTELIX.Web.Images.Slider.Style4.TrackHorz.gif","487AD6B7-6C32-439c-9CDF-625698346028");
			this.Register(109302,"VELTELIX.Web.Images.Slider.Style4.TrackHorzDisabled.gif","85303544-1DBB-4597-B212-C2403F902AA8");
			this.Register(109303,"VELTELIX.Web.Images.Slider.Style4.TrackVert.gif","397F3B01-E284-449a-9812-90D155FA24BD");
			this.Register(109304,"VELTELIX.Web.Images.Slider.Style4.TrackVertDisabled.gif","BBF46CD8-BF2B-4a5b-8AC6-CA5554BCF015");
			this.Register(109305,"VELTELIX.Web.Images.Slider.Style4.SelectedTrackHorz.gif","71E9C1F2-DF3C-497e-AA16-C8567E67EBA0");
			this.Register(109306,"VELTELIX.Web.Images.Slider.Style4.SelectedTrackHorzDisabled.gif","254205DC-5DCC-47c7-BF86-3B9F383216A2");
			this.Register(109307,"VELTELIX.Web.Images.Slider.Style4.SelectedTrackVert.gif","A865A23B-4B70-4777-B075-FDB8DA682EE3");
			this.Register(109308,"VELTELIX.Web.Images.Slider.Style4.SelectedTrackVertDisabled.gif","BD810F92-60C6-488a-A28E-0E3281A8D393");
			this.Register(109309,"VELTELIX.Web.Images.Slider.Style4.Thumb.gif","ABAC9F0D-F3AE-472f-9A66-55D024527D94");
			this.Register(109310,"VELTELIX.Web.Images.Slider.Style4.ThumbDisabled.gif","BB6ED8EE-3FC3-4ad1-A77C-5D6DF038B283");

			// Display groups start here. This first group mixes literal-name keys with the integer
			// ids 100 and 101, so one group can refer to both kinds of registration. Integer ids
			// are written as plain numbers here, not as padded strings.
			this.categories.Add(new NameValueGroup("Menu/Office Style",new NameValuePair[]{
				new NameValuePair("OfficeXPSideBar","Office XP side bar"),
				new NameValuePair("OfficeCheckIcon","Office check icon"),
				new NameValuePair("OfficeCheckIcon2","Office check icon 2"),
				new NameValuePair("Office2003SideBar","Office 2003 side bar"),
				new NameValuePair("Office2003SideBar2","Office 2003 side bar (blue)"),
				new NameValuePair("Office2003SideBar3","Office 2003 side bar (bule, right to left)"),
				new NameValuePair(100,"Back Color"),
				new NameValuePair(101,"Fore Color")
															  }));

			// Fifteen pairs for ids 200–214, in registration order.
			this.categories.Add(new NameValueGroup("Menu/Vista Style",new NameValuePair[]{
				new NameValuePair(200,"Top Group Background"),
				new NameValuePair(201,"Organize"),
				new NameValuePair(202,"Explore"),
				new NameValuePair(203,"Share"),
				new NameValuePair(204,"Item Background"),
				new NameValuePair(205,"Copy"),
				new NameValuePair(206,"Cut"),
				new NameValuePair(207,"Paste"),
				new NameValuePair(208,"Delete"),
				new NameValuePair(209,"Side Bar"),
				new NameValuePair(210,"Top Level Item Background"),
				new NameValuePair(211,"Search Pane"),
				new NameValuePair(212,"Details Pane"),
				new NameValuePair(213,"Preview Pane"),
				new NameValuePair(214,"Navigation Pane")
															  }));
			
			// Sixteen pairs for ids 300–315, written across several lines but built the same way
			// as the other groups.
			this.categories.Add(new NameValueGroup("Menu/Round Corners",
				new NameValuePair[]{
					new NameValuePair(300,"Top Level Background"),
					new NameValuePair(301,"Top Level Background Left Corner"),
					new NameValuePair(302,"Top Level Background Right Corner"),
					new NameValuePair(303,"Top Level Separator"),
					new NameValuePair(304,"Top Level Item Hover Left Image"),
					new NameValuePair(305,"Top Level Item Hover Right Image"),
					new NameValuePair(306,"Top Level Item Hover Background"),
					new NameValuePair(307,"Sub Menu Top Background"),
					new NameValuePair(308,"Sub Menu Top Left"),
					new NameValuePair(309,"Sub Menu Top Right"),
					new NameValuePair(310,"Sub Menu Bottom Left"),
					new NameValuePair(311,"Sub Menu Bottom Right"),
					new NameValuePair(312,"Sub Menu Bottom Background"),
					new NameValuePair(313,"Separator Left"),
					new NameValuePair(314,"Separator Body"),
					new NameValuePair(315,"Separator Right")
				}));

			// Four pairs for ids 400–403, the last of the menu groups in list order.
			this.categories.Add(new NameValueGroup("Menu/Red Tabs",new NameValuePair[]{
				new NameValuePair(400,"Tab Left"),
				new NameValuePair(401,"Tab Right"),
				new NameValuePair(402,"Tab Hover Left"),
				new NameValuePair(403,"Tab Hover Right")
				}));


			// SlideMenu
			this.categories.Add(new NameValueGroup("Slide Menu/Windows XP Blue",new NameValuePair[]{
				new NameValuePair(1,"Parent item background - normal state"),
				new NameValuePair(2,"Parent item background - hover state"),
				new NameValuePair(3,"Parent item background - selected state"),
				new NameValuePair(4,"My Document"),
				new NameValuePair(5,"My computer"),
				new NameValuePair(6,"My network"),
				new NameValuePair(7,"New folder"),
				new NameValuePair(8,"Publish to Web"),
				new NameValuePair(9,"Share folder"),
				new NameValuePair(10,"Shared documents"),
				new NameValuePair(11,"Write to CD"),
				new NameValuePair(12,"Parent item left icon")
															  }));
			// Nine pairs for ids 500–508.
			this.categories.Add(new NameValueGroup("Slide Menu/Outlook 2003",new NameValuePair[]{
				new NameValuePair(500,"Normal"),
				new NameValuePair(501,"Hover"),
				new NameValuePair(502,"Selected"),
				new NameValuePair(503,"Calendar"),
				new NameValuePair(504,"Contacts"),
				new NameValuePair(505,"Folders"),
				new NameValuePair(506,"Mail"),
				new NameValuePair(507,"Notes"),
				new NameValuePair(508,"Tasks")
															  }));

			// Three pairs for ids 600–602, the last slide-menu group in list order.
			this.categories.Add(new NameValueGroup("Slide Menu/Style3",new NameValuePair[]{
				new NameValuePair(600,"Parent Item Background"),
				new NameValuePair(601,"Child Item Background"),
				new NameValuePair(602,"Child Item Hover Background")
															  })
							);

			// TabStrip
			this.categories.Add(new NameValueGroup("TabStrip/Windows_XP",new NameValuePair[]{
				new NameValuePair(10001,"Tab item background - normal state"),
				new NameValuePair(10002,"Tab item background - hover state"),
				new NameValuePair(10003,"Tab item background - selected state"),
				new NameValuePair(10004,"Tab item left icon - normal state"),
				new NameValuePair(10005,"Tab item right icon - normal state"),
				new NameValuePair(10006,"Tab item left icon - hover state"),
				new NameValuePair(10007,"Tab item right icon - hover state"),
				new NameValuePair(10008,"Tab item left icon - selected state"),
				new NameValuePair(10009,"Tab item right icon - selected state")
															  }));

			// Seven pairs for ids 10200–10206, starting with the group background.
			this.categories.Add(new NameValueGroup("TabStrip/Overlap_VS2005",new NameValuePair[]{
				new NameValuePair(10200,"Tab group background"),
				new NameValuePair(10201,"Tab item left icon - normal state"),
				new NameValuePair(10202,"Tab item background - normal state"),
				new NameValuePair(10203,"Tab item right icon - normal state"),
				new NameValuePair(10204,"Tab item left icon - selected state"),
				new NameValuePair(10205,"Tab item background - selected state"),
				new NameValuePair(10206,"Tab item right icon - selected state")
															  }));

			// Seven pairs for ids 10300–10306, same caption pattern as the group above.
			this.categories.Add(new NameValueGroup("TabStrip/Windows_2K",new NameValuePair[]{
				new NameValuePair(10300,"Tab group background"),
				new NameValuePair(10301,"Tab item left icon - normal state"),
				new NameValuePair(10302,"Tab item background - normal state"),
				new NameValuePair(10303,"Tab item right icon - normal state"),
				new NameValuePair(10304,"Tab item left icon - selected state"),
				new NameValuePair(10305,"Tab item background - selected state"),
				new NameValuePair(10306,"Tab item right icon - selected state")
															  }));

			// Ten pairs for ids 10401–10410, with the background id last, unlike the seven-piece
			// groups.
			this.categories.Add(new NameValueGroup("TabStrip/Windows_MCE",new NameValuePair[]{
				new NameValuePair(10401,"Tab item background - normal state"),
				new NameValuePair(10402,"Tab item background - hover state"),
				new NameValuePair(10403,"Tab item background - selected state"),
				new NameValuePair(10404,"Tab item left icon - normal state"),
				new NameValuePair(10405,"Tab item right icon - normal state"),
				new NameValuePair(10406,"Tab item left icon - hover state"),
				new NameValuePair(10407,"Tab item right icon - hover state"),
				new NameValuePair(10408,"Tab item left icon - selected state"),
				new NameValuePair(10409,"Tab item right icon - selected state"),
				new NameValuePair(10410,"Tab group background")
															  }));

			// Ten pairs for ids 10501–10510, captions identical to the group above.
			this.categories.Add(new NameValueGroup("TabStrip/Windows_Vista",new NameValuePair[]{
				new NameValuePair(10501,"Tab item background - normal state"),
				new NameValuePair(10502,"Tab item background - hover state"),
				new NameValuePair(10503,"Tab item background - selected state"),
				new NameValuePair(10504,"Tab item left icon - normal state"),
				new NameValuePair(10505,"Tab item right icon - normal state"),
				new NameValuePair(10506,"Tab item left icon - hover state"),
				new NameValuePair(10507,"Tab item right icon - hover state"),
				new NameValuePair(10508,"Tab item left icon - selected state"),
				new NameValuePair(10509,"Tab item right icon - selected state"),
				new NameValuePair(10510,"Tab group background")
															  }));
			// "TabStrip/Style1" lists 10220–10226 with the same captions as the 10200 group.
			this.categories.Add(new NameValueGroup("TabStrip/Style1",new NameValuePair[]{
				new NameValuePair(10220,"Tab group background"),
				new NameValuePair(10221,"Tab item left icon - normal state"),
				new NameValuePair(10222,"Tab item background - normal state"),
				new NameValuePair(10223,"Tab item right icon - normal state"),
				new NameValuePair(10224,"Tab item left icon - selected state"),
				new NameValuePair(10225,"Tab item background - selected state"),
				new NameValuePair(10226,"Tab item right icon - selected state")
															  }));
			// "TabStrip/Style3" lists 10601–10607 in registration order, so the left pair comes
			// before the right pair.
			this.categories.Add(new NameValueGroup("TabStrip/Style3",new NameValuePair[]{
				new NameValuePair(10601,"Tab group background"),
				new NameValuePair(10602,"Tab item background - normal state"),
				new NameValuePair(10603,"Tab item background - selected state"),
				new NameValuePair(10604,"Tab item left icon - normal state"),
				new NameValuePair(10605,"Tab item left icon - selected state"),
				new NameValuePair(10606,"Tab item right icon - normal state"),
				new NameValuePair(10607,"Tab item right icon - selected state")
															  }));

			// TreeView
			this.categories.Add(new NameValueGroup("TreeView/Lines/Default",new NameValuePair[]{
				new NameValuePair(30001,"Plus"),
				new NameValuePair(30002,"Minus"),
				new NameValuePair(30003,"Leaf Node"),
				new NameValuePair(30004,"Vertical"),
				new NameValuePair(30005,"Top-Right"),
				new NameValuePair(30006,"Top-Right-Bottom"),
				new NameValuePair(30007,"Top-Right-Bottom-Plus"),
				new NameValuePair(30008,"Top-Right-Bottom-Minus"),
				new NameValuePair(30009,"Top-Right-Plus"),
				new NameValuePair(30010,"Top-Right-Minus"),
				new NameValuePair(30011,"Right-Bottom"),
				new NameValuePair(30012,"Right-Bottom-Plus"),
				new NameValuePair(30013,"Right-Bottom-Minus"),
				new NameValuePair(30014,"Right-Plus"),
				new NameValuePair(30015,"Right-Minus")
															  }));
			// This group and the next have identical captions and differ only in ids, 30101–30106
			// versus 30107–30112. GetItemNames tells them apart only by title.
			this.categories.Add(new NameValueGroup("TreeView/CheckBoxes/Classic",new NameValuePair[]{
				new NameValuePair(30101,"Unchecked"),
				new NameValuePair(30102,"Checked"),
				new NameValuePair(30103,"Indeterminate"),
				new NameValuePair(30104,"Disabled"),
				new NameValuePair(30105,"Disabled Checked"),
				new NameValuePair(30106,"Disabled Indeterminate")
															  }));
			// Six pairs for ids 30107–30112.
			this.categories.Add(new NameValueGroup("TreeView/CheckBoxes/XP Style",new NameValuePair[]{
				new NameValuePair(30107,"Unchecked"),
				new NameValuePair(30108,"Checked"),
				new NameValuePair(30109,"Indeterminate"),
				new NameValuePair(30110,"Disabled"),
				new NameValuePair(30111,"Disabled Checked"),
				new NameValuePair(30112,"Disabled Indeterminate")
															  }));

			// Three pairs for ids 30201–30203.
			this.categories.Add(new NameValueGroup("TreeView/MSHelp",new NameValuePair[]{
				new NameValuePair(30201,"Book Closed"),
				new NameValuePair(30202,"Book Open"),
				new NameValuePair(30203,"Topic")
															  }));
			// Ten pairs for ids 30301–30310.
			this.categories.Add(new NameValueGroup("TreeView/Explorer",new NameValuePair[]{
				new NameValuePair(30301,"Folder"),
				new NameValuePair(30302,"Folder Open"),
				new NameValuePair(30303,"Desktop"),
				new NameValuePair(30304,"My Documents"),
				new NameValuePair(30305,"My Computer"),
				new NameValuePair(30306,"My Network Places"),
				new NameValuePair(30307,"Recycle Bin"),
				new NameValuePair(30308,"Local Drive"),
				new NameValuePair(30309,"CD Drive"),
				new NameValuePair(30310,"Control Panel")
															  }));
			// Eighteen pairs for ids 30401–30418, in registration order.
			this.categories.Add(new NameValueGroup("TreeView/Outlook",new NameValuePair[]{
				new NameValuePair(30401,"Calendar"),
				new NameValuePair(30402,"Contacts"),
				new NameValuePair(30403,"Deleted"),
				new NameValuePair(30404,"Draft"),
				new NameValuePair(30405,"Folder"),
				new NameValuePair(30406,"Folder - Personal"),
				new NameValuePair(30407,"Folder - Archive"),
				new NameValuePair(30408,"Inbox"),
				new NameValuePair(30409,"Journal"),
				new NameValuePair(30410,"Junk"),
				new NameValuePair(30411,"Margin - Delete"),
				new NameValuePair(30412,"Margin - Flag"),
				new NameValuePair(30413,"Margin - Important"),
				new NameValuePair(30414,"Notes"),
				new NameValuePair(30415,"Outbox"),
				new NameValuePair(30416,"Sent"),
				new NameValuePair(30417,"Side Bar"),
				new NameValuePair(30418,"Tasks")
															  }));
			// Five pairs for ids 30501–30505, the last tree group.
			this.categories.Add(new NameValueGroup("TreeView/MSN",new NameValuePair[]{
				new NameValuePair(30501,"Collapsed"),
				new NameValuePair(30502,"Expanded"),
				new NameValuePair(30503,"Online"),
				new NameValuePair(30504,"Mobile"),
				new NameValuePair(30505,"Offline")
															  }));

			// Calendar
			this.categories.Add(new NameValueGroup("Calendar",new NameValuePair[]{
				new NameValuePair(40001,"Default DatePicker Popup"),
				new NameValuePair(40002,"Default DatePicker Popup (Down)"),
				new NameValuePair(40003,"Calendar")
															  }));

			// Six pairs for ids 40101–40106.
			this.categories.Add(new NameValueGroup("Calendar/Windows",new NameValuePair[]{
				new NameValuePair(40101,"Left Arrow"),
				new NameValuePair(40102,"Right Arrow"),
				new NameValuePair(40103,"Left Arrow Down"),
				new NameValuePair(40104,"Right Arrow Down"),
				new NameValuePair(40105,"Selected"),
				new NameValuePair(40106,"Today")
															  }));

			// Three pairs for ids 40401–40403, added before the 40201 group just as they were
			// registered first.
			this.categories.Add(new NameValueGroup("Calendar/WinVista",new NameValuePair[]{
				new NameValuePair(40401,"Today"),
				new NameValuePair(40402,"Hover"),
				new NameValuePair(40403,"Selected")
															  }));
			// "Calendar/Style1" lists all eleven ids 40201–40211.
			this.categories.Add(new NameValueGroup("Calendar/Style1",new NameValuePair[]{
				new NameValuePair(40201,"Popup"),
				new NameValuePair(40202,"Popup Down"),
				new NameValuePair(40203,"Popup Hover"),
				new NameValuePair(40204,"Left"),
				new NameValuePair(40205,"Left Hover"),
				new NameValuePair(40206,"Right"),
				new NameValuePair(40207,"Right Hover"),
				new NameValuePair(40208,"Hover"),
				new NameValuePair(40209,"Popup 2"),
				new NameValuePair(40210,"Popup Down 2"),
				new NameValuePair(40211,"Popup Hover 2")
															  }));
			// Four pairs for ids 40301–40304.
			this.categories.Add(new NameValueGroup("Calendar/Style2",new NameValuePair[]{
				new NameValuePair(40301,"Previous Month"),
				new NameValuePair(40302,"Previous Year"),
				new NameValuePair(40303,"Next Month"),
				new NameValuePair(40304,"Next Year")
															  }));


			//Grid
			this.categories.Add(new NameValueGroup("Grid/Windows XP",new NameValuePair[]{
				new NameValuePair(50101,"Header - Normal"),
				new NameValuePair(50102,"Header - Hover"),
				new NameValuePair(50103,"Header - Divider"),
				new NameValuePair(50104,"Header - Asc"),
				new NameValuePair(50105,"Header - Desc") 
															  }));
			// Seven pairs, 50201–50207, two more than the grid group before it.
			this.categories.Add(new NameValueGroup("Grid/Windows Vista",new NameValuePair[]{
				new NameValuePair(50201,"Header - Normal"),
				new NameValuePair(50202,"Header - Hover"),
				new NameValuePair(50203,"Header - Divider"),
				new NameValuePair(50204,"Header - Asc"),
				new NameValuePair(50205,"Header - Desc"),
				new NameValuePair(50206,"Item - Hover"),
				new NameValuePair(50207,"Item - Selected")
															  }));

			
			// "Grid/Style1" lists four ids, 50301–50304, and has no hover caption.
			this.categories.Add(new NameValueGroup("Grid/Style1",new NameValuePair[]{
				new NameValuePair(50301,"Header - Normal"),
				new NameValuePair(50302,"Header - Divider"),
				new NameValuePair(50303,"Header - Asc"),
				new NameValuePair(50304,"Header - Desc")
															  }));

			// "Grid/Style2" lists four ids, 50401–50404, in the same shape as the group above.
			this.categories.Add(new NameValueGroup("Grid/Style2",new NameValuePair[]{
				new NameValuePair(50401,"Header - Normal"),
				new NameValuePair(50402,"Header - Divider"),
				new NameValuePair(50403,"Header - Asc"),
				new NameValuePair(50404,"Header - Desc")
															  }));


			// ProgressBar
			this.categories.Add(new NameValueGroup("Progress Bar/Windows XP",new NameValuePair[]{
				new NameValuePair(60101,"Background"),
				new NameValuePair(60102,"Background - Left"),
				new NameValuePair(60103,"Background - Right"),
				new NameValuePair(60104,"Indicator")
															  }));
			// Four pairs for ids 60201–60204.
			this.categories.Add(new NameValueGroup("Progress Bar/Windows 2000",new NameValuePair[]{
				new NameValuePair(60201,"Background"),
				new NameValuePair(60202,"Background - Left"),
				new NameValuePair(60203,"Background - Right"),
				new NameValuePair(60204,"Indicator")
															  }));

			// Four pairs for ids 60301–60304.
			this.categories.Add(new NameValueGroup("Progress Bar/Windows Vista",new NameValuePair[]{
				new NameValuePair(60301,"Background"),
				new NameValuePair(60302,"Background - Left"),
				new NameValuePair(60303,"Background - Right"),
				new NameValuePair(60304,"Indicator")
															  }));

			// Four pairs for ids 60401–60404, the last progress-bar group.
			this.categories.Add(new NameValueGroup("Progress Bar/Traditional",new NameValuePair[]{
				new NameValuePair(60401,"Background"),
				new NameValuePair(60402,"Background - Left"),
				new NameValuePair(60403,"Background - Right"),
				new NameValuePair(60404,"Indicator")
															  }));

			// Dialog
			this.categories.Add(new NameValueGroup("Dialog/Light Blue",new NameValuePair[]{
				new NameValuePair(70101,"Close"),
				new NameValuePair(70102,"Minimize"),
				new NameValuePair(70103,"Restore"),
				new NameValuePair(70104,"Header Background")
															  }));
			// Three pairs for ids 70201–70203.
			this.categories.Add(new NameValueGroup("Dialog/MSN Messenger",new NameValuePair[]{
				new NameValuePair(70201,"Close"),
				new NameValuePair(70202,"Header Background"),
				new NameValuePair(70203,"Dialog Icon")
															  }));
			// Two pairs for ids 70301–70302.
			this.categories.Add(new NameValueGroup("Dialog/Windows MCE",new NameValuePair[]{
				new NameValuePair(70301,"Close"),
				new NameValuePair(70302,"Header Background")
															  }));

			// Splitter
			this.categories.Add(new NameValueGroup("Splitter/Standard",new NameValuePair[]{
				new NameValuePair(80301,"Splitter Divider")
															  }));

			// One pair for id 80201; the group before it holds only 80301.
			this.categories.Add(new NameValueGroup("Splitter/Office_XPStyle",new NameValuePair[]{
				new NameValuePair(80201,"Splitter Divider")
															  }));

			// "Splitter/Style 1" lists all five ids 80101–80105.
			this.categories.Add(new NameValueGroup("Splitter/Style 1",new NameValuePair[]{
				new NameValuePair(80101,"Splitter Divider"),
				new NameValuePair(80102,"Collapse Button"),
				new NameValuePair(80103,"Collpase Button - Hover"),
				new NameValuePair(80104,"Expand Button"),
				new NameValuePair(80105,"Expand Button - Hover")
															  }));

			// Two pairs, 80401 and 80402; the next three groups repeat this shape at 80411, 80421
			// and 80431.
			this.categories.Add(new NameValueGroup("Splitter/Style 2",new NameValuePair[]{
				new NameValuePair(80401,"Splitter Divider"),
				new NameValuePair(80402,"Splitter Divider Center")
															  }));

			// Two pairs, 80411 and 80412.
			this.categories.Add(new NameValueGroup("Splitter/Style 3",new NameValuePair[]{
				new NameValuePair(80411,"Splitter Divider"),
				new NameValuePair(80412,"Splitter Divider Center")
															  }));

			// Two pairs, 80421 and 80422.
			this.categories.Add(new NameValueGroup("Splitter/Style 4",new NameValuePair[]{
				new NameValuePair(80421,"Splitter Divider"),
				new NameValuePair(80422,"Splitter Divider Center")
															  }));

			// Two pairs, 80431 and 80432.
			this.categories.Add(new NameValueGroup("Splitter/Style 5",new NameValuePair[]{
				new NameValuePair(80431,"Splitter Divider"),
				new NameValuePair(80432,"Splitter Divider Center")
															  }));


			// ToolBar
			this.categories.Add(new NameValueGroup("ToolBar/Office2003",new NameValuePair[]{
				new NameValuePair(100101,"Left"),
				new NameValuePair(100102,"Right"),
				new NameValuePair(100103,"Background"),
				new NameValuePair(100104,"Separator"),
				new NameValuePair(100105,"DropDown"),
				new NameValuePair(100106,"DropDown - Hover")
															  }));
			// Six pairs for ids 100201–100206.
			this.categories.Add(new NameValueGroup("ToolBar/Office2003 XPStyle",new NameValuePair[]{
				new NameValuePair(100201,"Left"),
				new NameValuePair(100202,"Right"),
				new NameValuePair(100203,"Background"),
				new NameValuePair(100204,"Separator"),
				new NameValuePair(100205,"DropDown"),
				new NameValuePair(100206,"DropDown - Hover")
															  }));
			// Five pairs for ids 100301–100305.
			this.categories.Add(new NameValueGroup("ToolBar/Style 1",new NameValuePair[]{
				new NameValuePair(100301,"Left"),
				new NameValuePair(100302,"Right"),
				new NameValuePair(100303,"Background"),
				new NameValuePair(100304,"Separator"),
				new NameValuePair(100305,"DropDwon - Hover")
															  }));
			// Nine pairs for ids 100401–100409.
			this.categories.Add(new NameValueGroup("ToolBar/Style 2",new NameValuePair[]{
				new NameValuePair(100401,"Left"),
				new NameValuePair(100402,"Right"),
				new NameValuePair(100403,"Background"),
				new NameValuePair(100404,"Separator"),
				new NameValuePair(100405,"Button Hover"),
				new NameValuePair(100406,"Button Down"),
				new NameValuePair(100407,"Hover - Drop Down"),
				new NameValuePair(100408,"Down - Drop Down"),
				new NameValuePair(100409,"Normal - Down Down")
															  }));

			// Seventy pairs for ids 101001–101070, one per registered button image, in
			// registration order.
			this.categories.Add(new NameValueGroup("ToolBar/Buttons",new NameValuePair[]{
				new NameValuePair(101001,"New Document"),
				new NameValuePair(101002,"Open"),
				new NameValuePair(101003,"Save"),
				new NameValuePair(101004,"Save All"),
				new NameValuePair(101005,"Print"),
				new NameValuePair(101006,"Print Preview"),
				new NameValuePair(101007,"Copy"),
				new NameValuePair(101008,"Cut"),
				new NameValuePair(101009,"Paste"),
				new NameValuePair(101010,"Color"),
				new NameValuePair(101011,"Bold"),
				new NameValuePair(101012,"Italic"),
				new NameValuePair(101013,"Underline"),
				new NameValuePair(101014,"Align Left"),
				new NameValuePair(101015,"Align Center"),
				new NameValuePair(101016,"Align Right"),
				new NameValuePair(101017,"Align Justify"),
				new NameValuePair(101018,"Spell Check"),
				new NameValuePair(101019,"Bullet List"),
				new NameValuePair(101020,"Numbered List"),
				new NameValuePair(101021,"Insert Link"),
				new NameValuePair(101022,"New Document"),
				new NameValuePair(101023,"Undo"),
				new NameValuePair(101024,"Redo"),
				new NameValuePair(101025,"Anchor"),
				new NameValuePair(101026,"Break Line"),
				new NameValuePair(101027,"Indent"),
				new NameValuePair(101028,"Outdent"),
				new NameValuePair(101029,"Fore Color"),
				new NameValuePair(101030,"Back Color"),
				new NameValuePair(101031,"Table"),
				new NameValuePair(101032,"Find"),
				new NameValuePair(101033,"Image"),
				new NameValuePair(101034,"Table Delete Column"),
				new NameValuePair(101035,"Table Delete Row"),
				new NameValuePair(101036,"Table Insert Column Left"),
				new NameValuePair(101037,"Table Insert Column Right"),
				new NameValuePair(101038,"Table Insert Row Above"),
				new NameValuePair(101039,"Table Insert Row Below"),
				new NameValuePair(101040,"Table Merge Cells Down"),
				new NameValuePair(101041,"Table Merge Cells Right"),
				new NameValuePair(101042,"Table Split Cells Horizontally"),
				new NameValuePair(101043,"Table Split Cells Vertically"),
				new NameValuePair(101044,"Clear Format"),
				new NameValuePair(101045,"Clear Word Format"),
				new NameValuePair(101046,"Paste As Text"),
				new NameValuePair(101047,"Super Script"),
				new NameValuePair(101048,"Sub Script"),
				new NameValuePair(101049,"Insert Line"),
				new NameValuePair(101050,"Insert Emoticon"),
				new NameValuePair(101051,"Design"),
				new NameValuePair(101052,"HTML"),
				new NameValuePair(101053,"Code"),
				new NameValuePair(101054,"Rename"),
				new NameValuePair(101055,"New Folder"),
				new NameValuePair(101056,"Add File"),
				new NameValuePair(101057,"Thumbnail View"),
				new NameValuePair(101058,"Grid View"),
				new NameValuePair(101059,"Clip"),
				new NameValuePair(101060,"Delete File"),
				new NameValuePair(101061,"Delete Folder"),
				new NameValuePair(101062,"Pen"),
				new NameValuePair(101063,"OK"),
				new NameValuePair(101064,"Cancel"),
				new NameValuePair(101065,"Best Fit"),
				new NameValuePair(101066,"Actual Size"),
				new NameValuePair(101067,"Zoom In"),
				new NameValuePair(101068,"Zoom Out"),
				new NameValuePair(101069,"Refresh"),
				new NameValuePair(101070,"Search")
															  }));

			// Editor
			this.categories.Add(new NameValueGroup("Editor/Office XP Style",new NameValuePair[]{
				new NameValuePair(102001,"Design Tab - Normal"),
				new NameValuePair(102002,"Design Tab - Hover"),
				new NameValuePair(102003,"Design Tab - Selected"),
				new NameValuePair(102004,"HTML Tab - Normal"),
				new NameValuePair(102005,"HTML Tab - Hover"),
				new NameValuePair(102006,"HTML Tab - Selected"),
				new NameValuePair(102007,"Preview Tab - Normal"),
				new NameValuePair(102008,"Preview Tab - Hover"),
				new NameValuePair(102009,"Preview Tab - Selected")
															  }));

			//Editor.Emoticons
			NameValuePair[] emoticonItems = new NameValuePair[EmoticonRegistry.Names.Length];
			// Rebuilds the ids 103000+i for the emoticon group. Names must be read in the same
			// order as in the registration loop so each caption lines up with its key.
			for(int i=0;i<EmoticonRegistry.Names.Length;i++)
			{
				// The emoticon name itself serves as the caption. For example, index 2 pairs id
				// 103002 with the third name in the list.
				emoticonItems[i] = new NameValuePair(103000+i,EmoticonRegistry.Names[i]);
			}
			// Added after the editor tab group, so it follows that group in GetCategoryTitles.
			this.categories.Add(new NameValueGroup("Editor/Emoticons",emoticonItems));

			//Borders
			this.categories.Add(new NameValueGroup("Borders/Windows XP Style",new NameValuePair[]{
				new NameValuePair(20101,"Top Left Corner"),
				new NameValuePair(20102,"Top Left Corner Right"),
				new NameValuePair(20103,"Top Left Corner Bottom"),
				new NameValuePair(20104,"Top Right Corner"),
				new NameValuePair(20105,"Top Right Corner Left"),
				new NameValuePair(20106,"Top Right Corner Bottom"),
				new NameValuePair(20107,"Bottom Left Corner"),
				new NameValuePair(20108,"Bottom Right Corner"),
				new NameValuePair(20109,"Top Border"),
				new NameValuePair(20110,"Left Border"),
				new NameValuePair(20111,"Right Border"),
				new NameValuePair(20112,"Bottom Border"),
				new NameValuePair(20113,"Title")
															  }));

			// Thirteen pairs, 20201–20213, with the same captions as the 20101 group.
			this.categories.Add(new NameValueGroup("Borders/Windows Media Center Style",new NameValuePair[]{
				new NameValuePair(20201,"Top Left Corner"),
				new NameValuePair(20202,"Top Left Corner Right"),
				new NameValuePair(20203,"Top Left Corner Bottom"),
				new NameValuePair(20204,"Top Right Corner"),
				new NameValuePair(20205,"Top Right Corner Left"),
				new NameValuePair(20206,"Top Right Corner Bottom"),
				new NameValuePair(20207,"Bottom Left Corner"),
				new NameValuePair(20208,"Bottom Right Corner"),
				new NameValuePair(20209,"Top Border"),
				new NameValuePair(20210,"Left Border"),
				new NameValuePair(20211,"Right Border"),
				new NameValuePair(20212,"Bottom Border"),
				new NameValuePair(20213,"Title")
															  }));
			// "Borders/Style 1" follows its own registration order, 20301–20312, which differs
			// from the two groups above.
			this.categories.Add(new NameValueGroup("Borders/Style 1",new NameValuePair[]{
				new NameValuePair(20301,"Top Left Corner"),
				new NameValuePair(20302,"Top Left Corner Bottom"),
				new NameValuePair(20303,"Left Border"),
				new NameValuePair(20304,"Bottom Left Corner"),
				new NameValuePair(20305,"Bottom Border"),
				new NameValuePair(20306,"Bottom Right Corner"),
				new NameValuePair(20307,"Right Border"),
				new NameValuePair(20308,"Top Right Corner Bottom"),
				new NameValuePair(20309,"Top Right Corner"),
				new NameValuePair(20310,"Top Border"),
				new NameValuePair(20311,"Title"),
				new NameValuePair(20312,"Close")
															  }));

			// Three pairs for ids 20440–20442.
			this.categories.Add(new NameValueGroup("Borders/Windows Vista",new NameValuePair[]{
				new NameValuePair(20440,"Close"),
				new NameValuePair(20441,"Header"),
				new NameValuePair(20442,"Header - Flat")
															  }));

			// Ten pairs for the .png entries 20401–20410.
			this.categories.Add(new NameValueGroup("Borders/Windows Vista/PNG",new NameValuePair[]{
				new NameValuePair(20401,"Top Left Corner"),
				new NameValuePair(20402,"Top Border"),
				new NameValuePair(20403,"Top Right Corner"),
				new NameValuePair(20404,"Top Left Corner Bottom"),
				new NameValuePair(20405,"Top Right Corner Bottom"),
				new NameValuePair(20406,"Left Border"),
				new NameValuePair(20407,"Right Border"),
				new NameValuePair(20408,"Bottom Left Corner"),
				new NameValuePair(20409,"Bottom Border"),
				new NameValuePair(20410,"Bottom Right Corner")
															  }));
			
			// Ten pairs for the .gif entries 20421–20430, with captions in the same order as the
			// .png group.
			this.categories.Add(new NameValueGroup("Borders/Windows Vista/GIF",new NameValuePair[]{
				new NameValuePair(20421,"Top Left Corner"),
				new NameValuePair(20422,"Top Border"),
				new NameValuePair(20423,"Top Right Corner"),
				new NameValuePair(20424,"Top Left Corner Bottom"),
				new NameValuePair(20425,"Top Right Corner Bottom"),
				new NameValuePair(20426,"Left Border"),
				new NameValuePair(20427,"Right Border"),
				new NameValuePair(20428,"Bottom Left Corner"),
				new NameValuePair(20429,"Bottom Border"),
				new NameValuePair(20430,"Bottom Right Corner")
															  }));

			// "Borders/Style 2" lists 20501–20509 and is the last border group.
			this.categories.Add(new NameValueGroup("Borders/Style 2",new NameValuePair[]{
				new NameValuePair(20501,"Top Left Corner"),
				new NameValuePair(20502,"Top Border"),
				new NameValuePair(20503,"Top Right Corner"),
				new NameValuePair(20504,"Left Border"),
				new NameValuePair(20505,"Right Border"),
				new NameValuePair(20506,"Bottom Left Corner"),
				new NameValuePair(20507,"Bottom Border"),
				new NameValuePair(20508,"Bottom Right Corner"),
				new NameValuePair(20509,"Body")
															  }));
							
			// List Box
			this.categories.Add(new NameValueGroup("ListBox",new NameValuePair[]{
				new NameValuePair(106001,"Style 3 - Header"),
				new NameValuePair(106002,"Style 3 - Footer"),
				new NameValuePair(106003,"Office 2007 - Hover"),
				new NameValuePair(106004,"VS 2008 - Header"),
				new NameValuePair(106005,"VS 2008 - Body"),
				new NameValuePair(106006,"VS 2008 - Footer"),
				new NameValuePair(106007,"Style 2 - Item")
															  }));

			// "ComboBox" lists seven of the combo box ids, 107001–107007.
			this.categories.Add(new NameValueGroup("ComboBox",new NameValuePair[]{
				new NameValuePair(107001,"Office 2003 DropDown"),
				new NameValuePair(107002,"Office 2003 DropDown - Hover"),
				new NameValuePair(107003,"Office 2007 DropDown"),
				new NameValuePair(107004,"Office 2007 DropDown - Hover"),
				new NameValuePair(107005,"Windows 7 DropDown"),
				new NameValuePair(107006,"Windows 7 DropDown - Hover"),
				new NameValuePair(107007,"Windows 7 Left Edge")
															  }));

			//Rating
			this.categories.Add(new NameValueGroup("Rating/Style 1",new NameValuePair[]{
				new NameValuePair(108001,"Full Star"),
				new NameValuePair(108002,"Empty Star"),
				new NameValuePair(108003,"Full Star Hover"),
				new NameValuePair(108004,"Empty Star Hover")
															  }));

			// "Rating/Style 2" lists 108005–108008.
			this.categories.Add(new NameValueGroup("Rating/Style 2",new NameValuePair[]{
				new NameValuePair(108005,"Full Star"),
				new NameValuePair(108006,"Empty Star"),
				new NameValuePair(108007,"Full Star Hover"),
				new NameValuePair(108008,"Empty Star Hover")
															  }));
			// "Rating/Style 3" lists 108009–108012.
			this.categories.Add(new NameValueGroup("Rating/Style 3",new NameValuePair[]{
				new NameValuePair(108009,"Full Star"),
				new NameValuePair(108010,"Empty Star"),
				new NameValuePair(108011,"Full Star Hover"),
				new NameValuePair(108012,"Empty Star Hover")
															  }));

			// "Rating/Style 4" lists 108013–108016.
			this.categories.Add(new NameValueGroup("Rating/Style 4",new NameValuePair[]{
				new NameValuePair(108013,"Full Star"),
				new NameValuePair(108014,"Empty Star"),
				new NameValuePair(108015,"Full Star Hover"),
				new NameValuePair(108016,"Empty Star Hover")
															  }));
			// "Rating/Style 5" lists 108017–108020.
			this.categories.Add(new NameValueGroup("Rating/Style 5",new NameValuePair[]{
				new NameValuePair(108017,"Full Star"),
				new NameValuePair(108018,"Empty Star"),
				new NameValuePair(108019,"Full Star Hover"),
				new NameValuePair(108020,"Empty Star Hover")
															  }));
			// "Rating/Style 6" lists three ids, 108021–108023, matching the three registered for
			// that style.
			this.categories.Add(new NameValueGroup("Rating/Style 6",new NameValuePair[]{
				new NameValuePair(108021,"Full Star"),
				new NameValuePair(108022,"Empty Star"),
				new NameValuePair(108023,"Full Star Hover")
															  }));

			// Slider
			this.categories.Add(new NameValueGroup("Slider/Style 1",new NameValuePair[]{
				new NameValuePair(109001,"Decrease"),
				new NameValuePair(109002,"Decrease Hover"),
				new NameValuePair(109003,"Decrease Down"),
				new NameValuePair(109004,"Decrease Disabled"),
				new NameValuePair(109005,"Increase"),
				new NameValuePair(109006,"Increase Hover"),
				new NameValuePair(109007,"Increase Down"),
				new NameValuePair(109008,"Increase Disabled"),
				new NameValuePair(109009,"Horizontal Track"),
				new NameValuePair(109010,"Horizontal Track Hover"),
				new NameValuePair(109011,"Horizontal Track Down"),
				new NameValuePair(109012,"Horizontal Track Disabled"),
				new NameValuePair(109013,"Vertical Track"),
				new NameValuePair(109014,"Vertical Track Hover"),
				new NameValuePair(109015,"Vertical Track Down"),
				new NameValuePair(109016,"Vertical Track Disabled"),
				new NameValuePair(109017,"Thumb (for Horizontal Slider)"),
				new NameValuePair(109018,"Thumb Hover (for Horizontal Slider)"),
				new NameValuePair(109019,"Thumb Down (for Horizontal Slider)"),
				new NameValuePair(109020,"Thumb Disabled (for Horizontal Slider)"),
				new NameValuePair(109021,"Thumb (for Vertical Slider)"),
				new NameValuePair(109022,"Thumb Hover (for Vertical Slider)"),
				new NameValuePair(109023,"Thumb Down (for Vertical Slider)"),
				new NameValuePair(109024,"Thumb Disabled (for Vertical Slider)"),
				new NameValuePair(109025,"Small Tick (for Horizontal Slider)"),
				new NameValuePair(109026,"Large Tick (for Horizontal Slider)"),
				new NameValuePair(109027,"Small Tick (for Vertical Slider)"),
				new NameValuePair(109028,"Large Tick (for Vertical Slider)"),
				new NameValuePair(109029,"Selected Track (for Horizontal Slider)"),
				new NameValuePair(109030,"Selected Track Hover (for Horizontal Slider)"),
				new NameValuePair(109031,"Selected Track Down (for Horizontal Slider)"),
				new NameValuePair(109032,"Selected Track Disabled (for Horizontal Slider)"),
				new NameValuePair(109033,"Selected Track (for Vertical Slider)"),
				new NameValuePair(109034,"Selected Track Hover (for Vertical Slider)"),
				new NameValuePair(109035,"Selected Track Down (for Vertical Slider)"),
				new NameValuePair(109036,"Selected Track Disabled (for Vertical Slider)"),
				new NameValuePair(109037,"Small Tick Disabled (for Horizontal Slider)"),
				new NameValuePair(109038,"Large Tick Disabled (for Horizontal Slider)"),
				new NameValuePair(109039,"Small Tick Disabled (for Vertical Slider)"),
				new NameValuePair(109040,"Large Tick Disabled (for Vertical Slider)")
															  }));
			// "Slider/Style 2" lists all eleven ids 109101–109111.
			this.categories.Add(new NameValueGroup("Slider/Style 2",new NameValuePair[]{
				new NameValuePair(109101,"Horizontal Track"),
				new NameValuePair(109102,"Vertical Track"),
				new NameValuePair(109103,"Selected Track (for Horizontal Slider)"),
				new NameValuePair(109104,"Selected Track (for Vertical Slider)"),
				new NameValuePair(109105,"Thumb"),
				new NameValuePair(109106,"Thumb Hover"),
				new NameValuePair(109107,"Horizontal Track Disabled"),
				new NameValuePair(109108,"Vertical Track Disabled"),
				new NameValuePair(109109,"Selected Track Disabled (for Horizontal Slider)"),
				new NameValuePair(109110,"Selected Track Disabled (for Vertical Slider)"),
				new NameValuePair(109111,"Thumb Disabled")
															  }));
			// "Slider/Style 3" lists all twelve ids 109201–109212.
			this.categories.Add(new NameValueGroup("Slider/Style 3",new NameValuePair[]{
				new NameValuePair(109201,"Horizontal Track"),
				new NameValuePair(109202,"Horizontal Track Disabled"),
				new NameValuePair(109203,"Vertical Track"),
				new NameValuePair(109204,"Vertical Track Disabled"),
				new NameValuePair(109205,"Selected Track (for Horizontal Slider)"),
				new NameValuePair(109206,"Selected Track Disabled (for Horizontal Slider)"),
				new NameValuePair(109207,"Selected Track (for Vertical Slider)"),
				new NameValuePair(109208,"Selected Track Disabled (for Vertical Slider)"),
				new NameValuePair(109209,"Thumb (for Horizontal Slider)"),
				new NameValuePair(109210,"Thumb Disabled (for Horizontal Slider)"),
				new NameValuePair(109211,"Thumb (for Vertical Slider)"),
				new NameValuePair(109212,"Thumb Disabled (for Vertical Slider)")
															  }));

			// Misc.
			this.categories.Add(new NameValueGroup("Misc.",new NameValuePair[]{
				new NameValuePair("Blank","1 by 1 tranparent image"),
				new NameValuePair("DefaultSubMenuIcon","Default sub menu icon"),
				new NameValuePair("DefaultSubMenuIconRTL","Default sub menu icon in right to left mode"),
				new NameValuePair("YellowStar","Yellow star"),
				new NameValuePair("Triangle1","Gray triangle"),
				new NameValuePair(10000,"Gray Line"),
				new NameValuePair(20000,"Scroll Up"),
				new NameValuePair(20001,"Scroll Down"),
				new NameValuePair(20002,"Scroll Left"),
				new NameValuePair(20003,"Scroll Right"),
				new NameValuePair(20004,"Right Arrow"),
				new NameValuePair(20005,"Menu background"),
				new NameValuePair(20006,"Minus"),
				new NameValuePair(20007,"Plus"),
				new NameValuePair(20008,"Minus (2)"),
				new NameValuePair(20009,"Plus (2)"),
				new NameValuePair(20010,"Minus (3)"),
				new NameValuePair(20011,"Plus (3)"),
				new NameValuePair(20012,"Down Arrow"),
				new NameValuePair(20014,"Resize Grid"),
				new NameValuePair(20015,"Close"),
				new NameValuePair(20016,"Warning"),
				new NameValuePair(20017,"Scroll Left 2"),
				new NameValuePair(20018,"Scroll Right 2")
															  }));
			// Extension table. Each value is a key string in FormatId form, so "00104000" is the
			// key of id 104000. The "." entry is the fallback RenderIcon uses when no extension
			// matches, so it must stay present. Keys are lowercase because RenderIcon lowercases
			// before looking them up.
			fileIcons.Add(".","00104000");
			// The key "-" maps to id 104001. RenderIcon reaches it for "-" or ".-".
			fileIcons.Add("-","00104001");
			fileIcons.Add("asax","00104002");
			// Several extensions share a value, as "asa" and "asax" do here. Adding an alias needs
			// only a new key with an existing value.
			fileIcons.Add("asa","00104002");
			fileIcons.Add("ascx","00104003");
			fileIcons.Add("asmx","00104004");
			fileIcons.Add("aspx","00104005");
			// Audio extensions "wav" and "mp3" both map to 104006.
			fileIcons.Add("wav","00104006");
			fileIcons.Add("mp3","00104006");
			fileIcons.Add("bmp","00104007");
			fileIcons.Add("chm","00104008");
			fileIcons.Add("config","00104009");
			// "ini" shares 104009 with "config".
			fileIcons.Add("ini","00104009");
			fileIcons.Add("cs","00104010");
			fileIcons.Add("css","00104011");
			fileIcons.Add("dll","00104012");
			// "sys" shares 104012 with "dll".
			fileIcons.Add("sys","00104012");
			fileIcons.Add("exe","00104013");
			// "com" and "bat" share 104013 with "exe".
			fileIcons.Add("com","00104013");
			fileIcons.Add("bat","00104013");
			fileIcons.Add("gif","00104014");
			fileIcons.Add("html","00104015");
			fileIcons.Add("htm","00104015");
			// "url" maps to 104016.
			fileIcons.Add("url","00104016");
			// Only "jpg" is listed, so "jpeg" falls back to "." and gets the generic icon, 104000.
			fileIcons.Add("jpg","00104017");
			fileIcons.Add("js","00104018");
			fileIcons.Add("mdb","00104019");
			// "mpg", "mpeg" and "wmv" all map to 104020.
			fileIcons.Add("mpg","00104020");
			fileIcons.Add("mpeg","00104020");
			fileIcons.Add("wmv","00104020");
			fileIcons.Add("mid","00104021");
			fileIcons.Add("midi","00104021");
			fileIcons.Add("pdf","00104022");
			fileIcons.Add("png","00104023");
			fileIcons.Add("swf","00104024");
			fileIcons.Add("tif","00104025");
			fileIcons.Add("txt","00104026");
			fileIcons.Add("vb","00104027");
			// "avi" maps to 104028.
			fileIcons.Add("avi","00104028");
			fileIcons.Add("doc","00104029");
			// "docx" shares 104029 with "doc".
			fileIcons.Add("docx","00104029");
			fileIcons.Add("xml","00104030");
			// "xls" and "xlsx" both map to 104031.
			fileIcons.Add("xls","00104031");
			fileIcons.Add("xlsx","00104031");
			fileIcons.Add("zip","00104032");
			// "rar" shares 104032 with "zip".
			fileIcons.Add("rar","00104032");
			// "ppt" and "pptx" map to 104035, past the two cursor ids.
			fileIcons.Add("ppt","00104035");
			fileIcons.Add("pptx","00104035");
			// Last entry: "msg" maps to 104036, the highest id in the table.
			fileIcons.Add("msg","00104036");
		}

		#region Public Methods
		/// <summary>
		/// Returns the static field, i.e. the registry constructed most recently, or null if none
		/// has been constructed. It does not create a registry on demand.
		/// </summary>
		public static App.Internal.ResourceRegistry Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Creates one resolver per resource and stores it under both its key and its lowercased
		/// GUID. The name table is written first. A duplicate name throws before anything is
		/// stored, while a duplicate GUID throws after the name entry is already in place.
		/// </summary>
		private void Register(string name,string resourceName,string guid)
		{
			// The same resolver object goes into both tables, so a change made through one lookup
			// is visible through the other.
			ResourceUrlResolver item = new ResourceUrlResolver(name,resourceName,guid);
			itemsByName.Add(name,item);
			// This lowercasing, together with the one in GetUrlByGuid, lets a GUID registered in
			// upper case be found when asked for in lower or mixed case.
			itemsByGuid.Add(guid.ToLower(),item);
		}

		/// <summary>
		/// Turns an integer id into the key string used in itemsByName. Being internal, it lets
		/// other code in the assembly build the same keys. The strings in fileIcons are written in
		/// exactly this form.
		/// </summary>
		internal static string FormatId(int id)
		{
			// The custom format "00000000" pads with leading zeros to at least eight digits: 7
			// gives "00000007", 104022 gives "00104022", and 123456789 keeps all nine digits. A
			// negative id gains a minus sign, so -5 gives "-00000005".
			string d = string.Format("{0:00000000}",id);
			return d;
		}
		/// <summary>
		/// Numeric overload: it pads the id with FormatId and then uses the string overload. A
		/// numeric entry therefore shares the key space with literal names.
		/// </summary>
		private void Register(int id,string resourceName,string guid)
		{
			this.Register(ResourceRegistry.FormatId(id),resourceName,guid);
		}

		/// <summary>
		/// Looks the name up exactly as given and passes the control and the flag unchanged to the
		/// resolver's GetClientUrl. It returns null for an unknown name instead of throwing. A
		/// numeric entry must be asked for by its padded key, e.g. "00000100" for id 100.
		/// </summary>
		public string RenderResource(System.Web.UI.Control control,string name,bool option)
		{
			// The Hashtable indexer returns null for a missing key, and casting null to the
			// resolver type gives null, so the check below catches unknown names.
			ResourceUrlResolver item = (ResourceUrlResolver) itemsByName[name];
			if(item != null)
			{
				return item.GetClientUrl(control,option);
			}
			return null;
		}

		/// <summary>
		/// Returns a fresh array of group titles in the order the constructor added them, from the
		/// first menu group to "Misc.". Changing the array does not affect the registry.
		/// </summary>
		public string[] GetCategoryTitles()
		{
			string[] names = new string[this.categories.Count];
			for(int i=0;i<names.Length;i++)
				names[i] = ((NameValueGroup)this.categories[i]).Name;
			return names;
		}

		/// <summary>
		/// With null, returns the item strings of every group joined in list order. With a title,
		/// returns those of the first group whose title matches exactly. With an unknown title,
		/// returns an empty array rather than null.
		/// </summary>
		public string[] GetItemNames(string categoryName)
		{
			if(categoryName == null)
			{
				ArrayList allItemKeys = new ArrayList();
				foreach(NameValueGroup category in categories)
				{
					// AddRange appends each group's strings in turn, so the result is ordered by
					// group first and by position within the group second.
					allItemKeys.AddRange(category.GetItemStrings());
				}
				// ToArray with typeof(string) returns an array typed string[], which makes the
				// cast valid.
				return (string[])allItemKeys.ToArray(typeof(string));
			}
			else
			{
				foreach(NameValueGroup category in this.categories)
				{
					// The == operator on strings compares ordinally and with case, so
					// "grid/style1" does not match "Grid/Style1". Titles must be passed exactly as
					// GetCategoryTitles returns them.
					if(category.Name == categoryName)
					{
						return category.GetItemStrings();
					}
				}
			}
			// Reached only when a title was given and no group has that title.
			return new string[0];
		}

		/// <summary>
		/// Returns the manifest resource name stored at registration, such as a dotted path ending
		/// in ".gif". No client address is built here. Returns null for an unknown key, and numeric
		/// entries need their padded key.
		/// </summary>
		public string GetUrl(string name)
		{
			ResourceUrlResolver item = (ResourceUrlResolver) itemsByName[name];
			if(item != null)
			{
				return item.ResourceName;
			}
			return null;
		}

		/// <summary>
		/// The argument must be non-null because ToLower is called on it. Lowercasing matches the
		/// form used at registration, so case does not matter. Returns the same manifest resource
		/// name GetUrl would give for that entry, or null.
		/// </summary>
		public string GetUrlByGuid(string guid)
		{
			ResourceUrlResolver item = (ResourceUrlResolver) itemsByGuid[guid.ToLower()];
			if(item != null)
			{
				return item.ResourceName;
			}
			return null;
		}

		/// <summary>
		/// Opens the embedded resource behind a registered key. The name must be registered: for an
		/// unknown name GetUrl returns null, and the StartsWith call then throws
		/// NullReferenceException.
		/// </summary>
		public System.IO.Stream OpenStream(string name)
		{
			string resourceName = this.GetUrl(name);
			System.Reflection.Assembly asm=null;
			// Every name registered in the constructor starts with this prefix, so for those
			// entries the assembly of the referenced Control type is searched. The other branch
			// covers names of any other form.
			if(resourceName.StartsWith("VELTELIX.Web.Images."))
			{
				//in eo.web.dll
				asm = typeof(VELTELIX.Web.Control).Assembly;
			}
			else
			{
				// Searches the assembly that contains this code.
				asm = System.Reflection.Assembly.GetExecutingAssembly();
			}
			// GetManifestResourceStream returns null when the chosen assembly has no resource of
			// that exact name. The stream is returned open, and the caller owns and disposes it.
			return asm.GetManifestResourceStream(resourceName);
		}

		/// <summary>
		/// Maps a file extension to an icon through fileIcons and renders it with RenderResource.
		/// For example, ".PDF" becomes "pdf", then "00104022", then the resolver for id 104022. An
		/// unlisted extension such as "jpeg" falls back to "00104000". The extension must be
		/// non-null.
		/// </summary>
		public string RenderIcon(System.Web.UI.Control control,string extension)
		{
			// Removes at most one leading dot, so ".txt" becomes "txt", but "..txt" becomes
			// ".txt", which matches no key and takes the fallback. A lone "." becomes the empty
			// string, which also takes the fallback.
			if(extension.StartsWith("."))
				extension = extension.Substring(1);
			// Lowercasing lets "PDF" and "pdf" find the same entry, since every key in fileIcons
			// is lowercase.
			extension = extension.ToLower();
			
			string x = (string) fileIcons[extension];
			// A missing extension, including the empty string, falls back to the "." entry, so x
			// is non-null for any input as long as that entry exists.
			if(x == null)
				x = (string) fileIcons["."];

			// The flag is always false here. If the key in fileIcons had no registered resource,
			// RenderResource would return null.
			return this.RenderResource(control,x,false);
		}
		#endregion

		/// <summary>
		/// Calls Resolve once on every resolver in the current Instance. The static flag makes
		/// later calls do nothing. A registry must have been constructed first, because the lock is
		/// taken on Instance, and locking on null throws ArgumentNullException.
		/// </summary>
		public static void ReleaseAll()
		{
			// Fast path that skips the lock once the work has been done.
			if(released)
				return;
			// Serialises concurrent first calls, so only one thread runs the loop.
			lock(instance)
			{
				// Checked again under the lock: a second thread that waited here finds the flag
				// already set and skips the loop.
				if(!released)
				{
					// Walks only itemsByName. Each resolver sits there once, while itemsByGuid
					// holds the same objects, so walking both tables would resolve every resource
					// twice. Hashtable enumeration order is unspecified, so Resolve calls do not
					// follow registration order.
					foreach(System.Collections.DictionaryEntry entry in instance.itemsByName)
					{
						ResourceUrlResolver item = (ResourceUrlResolver)entry.Value;
						item.Resolve();
					}
				}
				// Set only after the loop. If a Resolve call throws, the flag stays false, and a
				// later ReleaseAll starts the walk again from the beginning.
				released = true;
			}
		}
	}
}
