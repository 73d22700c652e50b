/*
 * Builds four preconfigured ColorPicker instances once, in the static constructor, and serves them
 * from a shared Hashtable keyed by skin ID. Style1 and Style2 each loop twice to make an RGB and
 * an HSB variant that share text box and popup CSS. Style2 also gives each variant a popup layout
 * template built by BuildPopupLayout. CreatePicker stores each picker in the table before the
 * caller styles it, so the stored object is the one being configured. The public getters lock the
 * table and return the stored instances themselves, not copies.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELTELIX.Web;
using System.Collections;

namespace App.Internal
{
	/// <summary>
	/// Represents all of the built-in skins.
	/// </summary>
	public class ColorPickerPresets
	{
		/// <summary>
		/// Maps skin ID strings to ColorPicker instances; only the static constructor fills it, and
		/// the getters read it under lock.
		/// </summary>
		private static Hashtable skins;

		static ColorPickerPresets()
		{
			skins = new Hashtable();
			Style1();
			Style2();
		}

		private static ColorPicker CreatePicker(string skinId, string description)
		{
			ColorPicker picker = new VELTELIX.Web.ColorPicker() ;
			
			picker.ApplySkinOverride() ; 
			// A repeated skin ID would replace the earlier picker, because the Hashtable indexer
			// overwrites instead of throwing.
			skins[skinId] = picker;
			picker.ControlSkinID = skinId;
			picker.DesignOptions.Description = description;
			return picker;
		}

		private static void Style1()
		{
			// Pass 0 produces the RGB variant and pass 1 the HSB variant; the skin ID, the
			// description and the ColorModel are all chosen from i.
			for (int i = 0; i < 2; i ++)
			{
				ColorPicker picker = i == 0? CreatePicker("Style 1 - RGB", "Built-in Style1 with ColorModel set to RGB."):CreatePicker("Style 1 - HSB", "Built-in Style1 with ColorModel set to HSB.");
				picker.ColorModel = i == 0? ColorModel.RGB : ColorModel.HSB;
				picker.TextBoxStyle.CssText = "border-right: #7f9db9 1px solid; border-top: #7f9db9 1px solid; border-left: #7f9db9 1px solid; border-bottom: #7f9db9 1px solid";
				picker.PopupStyle.CssText = "border-right: #999999 1px solid; border-top: #999999 1px solid; font-size: 10pt; border-left: #999999 1px solid; color: #0751b8; border-bottom: #999999 1px solid; font-family: arial; background-color: white";
			}
		}

		private static void Style2()
		{
			for (int i = 0; i < 2; i ++)
			{
				ColorPicker picker = i == 0? CreatePicker("Style 2 - RGB", "Built-in Style2 with ColorModel set to RGB."):CreatePicker("Style 2 - HSB", "Built-in Style2 with ColorModel set to HSB.");
				picker.ColorModel = i == 0? ColorModel.RGB : ColorModel.HSB;
				picker.TextBoxStyle.CssText = "border-right: #7f9db9 1px solid; border-top: #7f9db9 1px solid; border-left: #7f9db9 1px solid; border-bottom: #7f9db9 1px solid";
				picker.PopupStyle.CssText = "background-color:white;border-bottom-color:#999999;border-bottom-style:solid;border-bottom-width:1px;border-left-color:#999999;border-left-style:solid;border-left-width:1px;border-right-color:#999999;border-right-style:solid;border-right-width:1px;border-top-color:#999999;border-top-style:solid;border-top-width:1px;font-family:Verdana;font-size:10pt;padding-bottom:10px;padding-left:10px;padding-right:10px;padding-top:10px;";
				// Each branch passes a fixed flag. A single delegate that read i would see its
				// final value, 2, whenever the template runs after the loop.
				picker.PopupLayoutTemplate = i == 0? new DelegateTemplateBuilder(delegate(System.Web.UI.Control container)
				{
					BuildPopupLayout(container, true);
				}, null) : new DelegateTemplateBuilder(delegate(System.Web.UI.Control container)
				{
					BuildPopupLayout(container, false);
				}, null);
			}
		}

		/// <summary>
		/// Fills the container with literal HTML fragments interleaved with named child controls,
		/// so the order of the Add calls is the order in which the table cells render. With rgb
		/// true, the channel labels and text box IDs use R, G and B; with rgb false, they use H, S
		/// and B and the Hue, Sat and Brt IDs.
		/// </summary>
		private static void BuildPopupLayout(System.Web.UI.Control container, bool rgb)
		{
			container.Controls.Add(new LiteralControl(@"
					<TABLE cellspacing=""2"" cellpadding=""0"">
						<tr>
							<td colspan=""2"">
								<TABLE cellspacing=""2"" cellpadding=""0"">
									<tr>
										<td width=""100"">"));
			Label TitleText2 = new Label();
			TitleText2.ID = "TitleText";
			TitleText2.Text = "Select color:";
			container.Controls.Add(TitleText2);
			container.Controls.Add(new LiteralControl(@"
										</td>
										<td style=""border: 1px solid lightgrey;"" width=""40"">&nbsp;"));
			PlaceHolder AdjustedColor2 = new PlaceHolder();
			AdjustedColor2.ID = "AdjustedColor";
			container.Controls.Add(AdjustedColor2);
			container.Controls.Add(new LiteralControl(@"
										</td>
									</tr>
								</TABLE>
							</td>
						</tr>
						<tr>
							<td>"));
			PlaceHolder ColorField1 = new PlaceHolder();
			ColorField1.ID = "ColorField";
			container.Controls.Add(ColorField1);
			container.Controls.Add(new LiteralControl(@"
							</td>
							<td>"));
			PlaceHolder SpectrumSlider1 = new PlaceHolder();
			SpectrumSlider1.ID = "SpectrumSlider";
			container.Controls.Add(SpectrumSlider1);
			container.Controls.Add(new LiteralControl(@"
							</td>
						</tr>
					</TABLE>"));
			// For example, rgb false formats this first channel label as "&nbsp;H:".
			container.Controls.Add(new LiteralControl(string.Format(@"
					<TABLE cellspacing=""1"" cellpadding=""0"">
						<TR>
							<TD width=""20"">&nbsp;{0}:</TD>
							<TD>", rgb? "R" : "H")));
			TextBox RTextBox1 = new TextBox();
			RTextBox1.ID = rgb? "RTextBox" : "HueTextBox";
			RTextBox1.Style["width"] = "48px";
			container.Controls.Add(RTextBox1);
			container.Controls.Add(new LiteralControl(string.Format(@"</TD>
							<TD width=""20"">&nbsp;{0}:</TD>
							<TD>", rgb? "G" : "S")));
			TextBox GTextBox1 = new TextBox();
			GTextBox1.ID = rgb? "GTextBox" : "SatTextBox";
			GTextBox1.Style["width"] = "48px";
			container.Controls.Add(GTextBox1);
			// The third channel label is a literal B because both colour models end in B; only the
			// text box ID below differs.
			container.Controls.Add(new LiteralControl(@"</TD>
						</TR>
						<TR>
						</TR>
						<TR>
							<TD width=""20"">&nbsp;B:</TD>
							<TD>"));
			TextBox BTextBox1 = new TextBox();
			BTextBox1.ID = rgb? "BTextBox" : "BrtTextBox";
			BTextBox1.Style["width"] = "48px";
			container.Controls.Add(BTextBox1);
			container.Controls.Add(new LiteralControl(@"</TD>
							<TD width=""20"">&nbsp;#</TD>
							<TD>"));
			// Sits beside the "#" label and has no RGB or HSB variant, so its ID is the same in
			// both layouts.
			TextBox WebColorTextBox1 = new TextBox();
			WebColorTextBox1.ID = "WebColorTextBox";
			WebColorTextBox1.Style["width"] = "48px";
			container.Controls.Add(WebColorTextBox1);
			container.Controls.Add(new LiteralControl(@"</TD>
						</TR>
						<tr>
							<td colspan=""4"" align=""middle"">"));
			LinkButton OKButton1 = new LinkButton();
			OKButton1.ID = "OKButton";
			OKButton1.Text = "OK";
			container.Controls.Add(OKButton1);
			container.Controls.Add(new LiteralControl(@"</td>
						</tr>
					</TABLE>"));
		}

		/// <summary>
		/// Gets a list of skin IDs.
		/// </summary>
		public static string[] GetPickerNames()
		{
			lock(skins)
			{
				// Hashtable key order is unspecified, so these names come back in no set order;
				// GetPickersSorted is the method that sorts them.
				string[] Strs = new string[skins.Count];
				skins.Keys.CopyTo(Strs, 0);
				return Strs;
			}
		}

		/// <summary>
		/// Gets the skin with the specified skin ID.
		/// </summary>
		public static ColorPicker GetPicker(string skinId)
		{
			lock(skins)
			{
				// An unknown skin ID yields null; a known one returns the shared instance, so a
				// caller's changes show up in later lookups.
				return (ColorPicker)skins[skinId];
			}
		}

		/// <summary>
		/// Gets an array of all of the built-in skins.
		/// </summary>
		public static ColorPicker[] GetPickersSorted()
		{
			lock(skins)
			{
				string[] Strs = new string[skins.Count];
				skins.Keys.CopyTo(Strs, 0);
				// Keys sort with the default string comparison, so "Style 1 - HSB" comes before
				// "Style 1 - RGB" and both come before the Style 2 entries; the pickers are then
				// read in that order.
				Array.Sort(Strs);
				ColorPicker[] Skins = new ColorPicker[skins.Count];
				for(int i = 0; i < Strs.Length; i ++)
				{
					Skins[i] = (ColorPicker)skins[Strs[i]];
				}
				return Skins;
			}
		}
	}
}
