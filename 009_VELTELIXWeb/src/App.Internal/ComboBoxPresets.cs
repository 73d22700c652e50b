/*
 * Builds five preconfigured ComboBox skins once, in the static constructor, and serves them from a
 * shared Hashtable keyed by skin ID. CreateComboBox gives every skin the same base settings:
 * width, default icon, hint text and a placeholder drop-down template. It stores the combo box
 * before returning it, so each skin method then only assigns CSS text to style properties on that
 * stored instance. The getters lock the table and hand out the shared instances, and
 * GetComboBoxesSorted orders them by skin ID.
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
	public class ComboBoxPresets
	{
		/// <summary>
		/// Maps skin ID strings to ComboBox instances; it is written only during static
		/// construction.
		/// </summary>
		private static Hashtable skins;

		/// <summary>
		/// The order of these calls does not affect lookups or the sorted list, because both are
		/// keyed by skin ID.
		/// </summary>
		static ComboBoxPresets()
		{
			skins = new Hashtable();
			Office2003();
			Office2007();
			Windows7();
			Style1();
			Style2();
		}

		/// <summary>
		/// Every skin passes a null description, so DesignOptions.Description is null for all five.
		/// </summary>
		private static VELTELIX.Web.ComboBox CreateComboBox(string skinId, string description)
		{
			VELTELIX.Web.ComboBox comboBox = new VELTELIX.Web.ComboBox() ;
			
			comboBox.ApplySkinOverride() ; 
			// Registered before any styling, so the CSS assignments made later land on the stored
			// object; a duplicate ID would overwrite the earlier entry.
			skins[skinId] = comboBox;
			comboBox.ControlSkinID = skinId;
			comboBox.DesignOptions.Description = description;
			// The integer Unit constructor gives a pixel unit, so every skin starts 150px wide.
			comboBox.Width = new Unit(150);
			comboBox.DefaultIcon = @"00101070";
			comboBox.HintText = "Type here";
			// Runs last among the base settings and fills the template only while it is still
			// null.
			SetDefaultDropDownTemplate(comboBox);
			return comboBox;
		}

		/// <summary>
		/// Leaves an existing DropDownTemplate untouched, so calling this again, or calling it on a
		/// combo box that already has a template, changes nothing.
		/// </summary>
		internal static void SetDefaultDropDownTemplate(VELTELIX.Web.ComboBox comboBox)
		{
			if (comboBox.DropDownTemplate == null)
			{
				// The placeholder renders as one fixed div through LiteralTemplate, which adds a
				// new LiteralControl each time the template is instantiated.
				comboBox.DropDownTemplate = new LiteralTemplate("<div style='width:200px;height:120px;font-family:Verdana; font-size:12px;border:solid 1px #909090;padding:4px;background-color:white;'>Edit the ComboBox's DropDownTemplate to place a list (for example, an VELTELIX.Web.ListBox control) here.</div>");
			}
		}

		/// <summary>
		/// The most complete skin: it sets both normal and hover styles for the icon area, text
		/// area, button and button area. The hover styles change the border colour to #0a246a and
		/// swap the button's background colour and image.
		/// </summary>
		private static void Office2003()
		{
			VELTELIX.Web.ComboBox comboBox = CreateComboBox("Office 2003", null);
			comboBox.TextStyle.CssText = "font-family: tahoma; font-size: 11px;";
			comboBox.ButtonStyle.CssText = "width:13px;height:18px;background-color:#dee1e7; background-image:url(00107001); background-position: center center; background-repeat: no-repeat;";
			comboBox.IconAreaStyle.CssText = "font-family: tahoma; font-size: 11px; border-left: solid 1px #dddad3; border-top: solid 1px #dddad3; border-bottom: solid 1px #dddad3; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.IconAreaHoverStyle.CssText = "font-family: tahoma; font-size: 11px; border-left: solid 1px #0a246a; border-top: solid 1px #0a246a; border-bottom: solid 1px #0a246a; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.TextAreaStyle.CssText = "font-family: tahoma; font-size: 11px; border-top: solid 1px #dddad3; border-bottom: solid 1px #dddad3; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.TextAreaHoverStyle.CssText = "font-family: tahoma; font-size: 11px; border-top: solid 1px #0a246a; border-bottom: solid 1px #0a246a; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.IconStyle.CssText = "width:16px;height:16px;";
			comboBox.HintTextStyle.CssText = "font-style:italic;background-color:#c0c0c0;color:white;line-height:15px;";
			comboBox.ButtonAreaStyle.CssText = "border-top: solid 1px #dddad3; border-right: solid 1px #dddad3;border-bottom: solid 1px #dddad3; vertical-align:middle;";
			comboBox.ButtonHoverStyle.CssText = "width:13px;height:18px;background-color:#b6bdd2; background-image:url(00107002); background-position: center center; background-repeat: no-repeat;";
			// The normal button area has no left border, but this hover style draws a border on
			// all four sides.
			comboBox.ButtonAreaHoverStyle.CssText = "border: solid 1px #0a246a; vertical-align:middle;";
		}

		/// <summary>
		/// Sets no ButtonAreaStyle or ButtonAreaHoverStyle, so those keep whatever values the combo
		/// box had after CreateComboBox. Hover is shown through the button style and the icon area
		/// and text area hover styles.
		/// </summary>
		private static void Office2007()
		{
			VELTELIX.Web.ComboBox comboBox = CreateComboBox("Office 2007", null);
			comboBox.IconAreaStyle.CssText = "font-family: tahoma; font-size: 12px; border-left: solid 1px #abc1de; border-top: solid 1px #abc1de; border-bottom: solid 1px #abc1de; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.ButtonStyle.CssText = "width:14px;height:22px;background-image:url(00107003); background-position: center center; background-repeat: no-repeat;";
			comboBox.ButtonHoverStyle.CssText = "width:14px;height:22px;background-image:url(00107004); background-position: center center; background-repeat: no-repeat;";
			comboBox.IconAreaHoverStyle.CssText = "font-family: tahoma; font-size: 12px; border-left: solid 1px #b3c7e1; border-top: solid 1px #b3c7e1; border-bottom: solid 1px #b3c7e1; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.TextAreaStyle.CssText = "font-family: tahoma; font-size: 12px; border-top: solid 1px #abc1de; border-bottom: solid 1px #abc1de; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.TextAreaHoverStyle.CssText = "font-family: tahoma; font-size: 12px; border-top: solid 1px #b3c7e1; border-bottom: solid 1px #b3c7e1; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.IconStyle.CssText = "width:16px;height:16px;";
			comboBox.HintTextStyle.CssText = "font-style:italic;background-color:#c0c0c0;color:white;line-height:16px;";
			comboBox.TextStyle.CssText = "font-family: tahoma; font-size: 12px;";
		}

		/// <summary>
		/// Puts the button's look in the button area background images for normal and hover, while
		/// the button style only fixes its size. It sets no hover styles for the icon area or text
		/// area.
		/// </summary>
		private static void Windows7()
		{
			VELTELIX.Web.ComboBox comboBox = CreateComboBox("Windows 7", null);
			comboBox.ButtonStyle.CssText = "width:17px;height:23px;";
			comboBox.ButtonAreaStyle.CssText = "background-image:url(00107005);";
			comboBox.ButtonAreaHoverStyle.CssText = "background-image:url(00107006);";
			comboBox.IconAreaStyle.CssText = "font-family: tahoma; font-size: 11px; background-image:url(00107007); background-position: left left; background-repeat:no-repeat; vertical-align:middle;padding-left:2px; padding-right:2px;";
			// The top and bottom borders of the text area use different colours in this skin.
			comboBox.TextAreaStyle.CssText = "font-family: tahoma; font-size: 11px; border-top: solid 1px #3d7bad; border-bottom: solid 1px #b7d9ed; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.IconStyle.CssText = "width:16px;height:16px;";
			comboBox.HintTextStyle.CssText = "font-style:italic;background-color:#c0c0c0;color:white;line-height:15px;";
			comboBox.TextStyle.CssText = "font-family: tahoma; font-size: 11px;";
		}

		/// <summary>
		/// Follows the Office 2003 structure with a #a8b1c6 border. ButtonStyle and
		/// ButtonHoverStyle use the same background image and differ only in background colour.
		/// </summary>
		private static void Style1()
		{
			VELTELIX.Web.ComboBox comboBox = CreateComboBox("Style 1", null);
			comboBox.IconAreaStyle.CssText = "font-family: tahoma; font-size: 12px; border-left: solid 1px #a8b1c6; border-top: solid 1px #a8b1c6; border-bottom: solid 1px #a8b1c6; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.IconAreaHoverStyle.CssText = "font-family: tahoma; font-size: 12px; border-left: solid 1px #0a246a; border-top: solid 1px #0a246a; border-bottom: solid 1px #0a246a; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.TextAreaStyle.CssText = "font-family: tahoma; font-size: 12px; border-top: solid 1px #a8b1c6; border-bottom: solid 1px #a8b1c6; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.TextAreaHoverStyle.CssText = "font-family: tahoma; font-size: 12px; border-top: solid 1px #0a246a; border-bottom: solid 1px #0a246a; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.ButtonStyle.CssText = "width:14px;height:18px;background-color:#dee1e7; background-image:url(00020012); background-position: center center; background-repeat: no-repeat;";
			comboBox.IconStyle.CssText = "width:16px;height:16px;";
			comboBox.HintTextStyle.CssText = "font-style:italic;background-color:#c0c0c0;color:white;line-height:15px;";
			comboBox.ButtonAreaStyle.CssText = "border: solid 1px #a8b1c6; vertical-align:middle;";
			comboBox.ButtonHoverStyle.CssText = "width:14px;height:18px;background-color:#b6bdd2; background-image:url(00020012); background-position: center center; background-repeat: no-repeat;";
			comboBox.ButtonAreaHoverStyle.CssText = "border: solid 1px #0a246a; vertical-align:middle;";
		}

		/// <summary>
		/// Laid out like Windows 7: the button's look comes from the button area images, and there
		/// are no hover styles for the icon area or text area.
		/// </summary>
		private static void Style2()
		{
			VELTELIX.Web.ComboBox comboBox = CreateComboBox("Style 2", null);
			comboBox.ButtonStyle.CssText = "width:18px;height:24px;";
			comboBox.ButtonAreaStyle.CssText = "background-image:url(00107008);";
			comboBox.ButtonAreaHoverStyle.CssText = "background-image:url(00107009);";
			comboBox.IconAreaStyle.CssText = "border-top: solid 1px #7a8187; border-left: solid 1px #7a8187; border-bottom: solid 1px #7a8187; font-family: tahoma; font-size: 11px; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.TextAreaStyle.CssText = "font-family: tahoma; font-size: 11px; border-top: solid 1px #7a8187; border-bottom: solid 1px #7a8187; vertical-align:middle;padding-left:2px; padding-right:2px;";
			comboBox.IconStyle.CssText = "width:16px;height:16px;";
			// Unlike the other skins, the hint text here sets a fixed height of 17px instead of a
			// line-height.
			comboBox.HintTextStyle.CssText = "font-style:italic;background-color:#c0c0c0;color:white;height:17px;";
			comboBox.TextStyle.CssText = "font-family: tahoma; font-size: 11px;";
		}

		/// <summary>
		/// Gets the skin with the specified skin ID.
		/// </summary>
		public static VELTELIX.Web.ComboBox GetComboBox(string skinId)
		{
			lock(skins)
			{
				// An unknown skin ID yields null; a known one returns the shared instance, not a
				// copy, so a caller's changes affect later lookups of the same ID.
				return (VELTELIX.Web.ComboBox)skins[skinId];
			}
		}

		/// <summary>
		/// Gets an array of all of the built-in skins.
		/// </summary>
		public static VELTELIX.Web.ComboBox[] GetComboBoxesSorted()
		{
			lock(skins)
			{
				string[] Strs = new string[skins.Count];
				skins.Keys.CopyTo(Strs, 0);
				// Keys sort with the default string comparison, giving "Office 2003", "Office
				// 2007", "Style 1", "Style 2", "Windows 7"; the combo boxes are copied in that
				// order.
				Array.Sort(Strs);
				VELTELIX.Web.ComboBox[] Skins = new VELTELIX.Web.ComboBox[skins.Count];
				for(int i = 0; i < Strs.Length; i ++)
				{
					Skins[i] = (VELTELIX.Web.ComboBox)skins[Strs[i]];
				}
				return Skins;
			}
		}
	}
}
