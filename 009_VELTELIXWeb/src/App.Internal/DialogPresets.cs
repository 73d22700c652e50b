/*
 * Builds a fixed, named set of preconfigured VELTELIX.Web.Dialog instances once, in the static
 * constructor, and serves them through three static lookup methods. Each preset starts with
 * createSample, which creates the dialog, registers it in the shared Hashtable under its name and
 * sets common defaults. The constructor then sets that preset's borders, colors, sizes, image
 * values and CSS for the header, content and footer. GetPresetNames, GetPresets and GetPreset read
 * that same table under a lock on it, and none of them adds or removes entries.
 */
using System;
using System.Drawing;
using System.Web.UI.WebControls;
using System.Collections;

namespace App.Internal{
	public class DialogPresets
	{
		/// <summary>
		/// Maps each preset name to its Dialog. Only createSample writes to it, during the static
		/// constructor; after that it is only read. It is also the lock object for the three
		/// getters.
		/// </summary>
		static System.Collections.Hashtable dict;

		/// <summary>
		/// The runtime runs this once, before any static member is first used, so every preset is
		/// in dict before any getter can read it. Each block calls createSample and then overrides
		/// or adds properties on the returned g. Reassigning g to the next sample ends the previous
		/// block, and the image values are passed through exactly as given.
		/// </summary>
		static DialogPresets(){

            // The table must exist before the first createSample call, because createSample writes
            // into it.
            dict = new Hashtable();
			
			// Light_Blue sets no Width or Height, so it keeps createSample's 300 by 200 size. Only
			// this preset and Windows_Vista turn on AllowResize.
			VELTELIX.Web.Dialog g = createSample("Light_Blue","A simple light blue dialog.");
    		g.ResizeImageUrl="00020014";
    		g.AllowResize=true;
    		g.ShadowColor=Color.LightGray;
    		g.BorderWidth=new Unit(1);
    		g.BorderStyle=BorderStyle.Solid;
    		g.BorderColor=Color.FromArgb(51,92,136);
    		g.ShadowDepth=3;
    		g.HeaderHtml="Dialog Title";
    		g.MinimizeButtonUrl="00070102";
    		g.RestoreButtonUrl="00070103";
    		g.CloseButtonUrl="00070101";
    		g.HeaderStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 11px; background-image: url(00070104); padding-bottom: 3px; padding-top: 3px; font-family: tahoma";
    		g.ContentStyleActive.CssText="border-top: #335c88 1px solid; background-color: #e5f1fd";
    		g.FooterStyleActive.CssText="background-color: #e5f1fd; padding-bottom: 8px;";
    
    		g=createSample("Style1","A simple and clean style.");
    		g.BorderWidth=new Unit(1);
    		g.BorderStyle=BorderStyle.Solid;
    		g.BorderColor=Color.FromArgb(189,209,236);
    		g.HeaderHtml="Dialog Title";
    		g.CloseButtonUrl="00020015";
    		g.BackColor=Color.White;
    		g.HeaderStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-weight: bold; font-size: 11px; padding-bottom: 6px; color: #b1b1b1; padding-top: 6px; font-family: verdana";
    		g.ContentStyleActive.CssText="padding-right: 4px; border-top: #bdd1ec 1px solid; padding-left: 4px; font-size: 11px; padding-bottom: 4px; padding-top: 4px; font-family: verdana";
    
    		// Overrides the default size to 168 by 120 and is the only preset that sets IconUrl.
    		g=createSample("MSN_Messenger","Small popup window likes those of MSN Messenger's.");
    		g.Width=new Unit(168);
    		g.BorderWidth=new Unit(1);
    		g.BorderStyle=BorderStyle.Solid;
    		g.BorderColor=Color.FromArgb(189,209,236);
    		g.BorderColor=Color.FromArgb(114,142,184);
    		g.HeaderHtml="MSN Messenger";
    		g.Height=new Unit(120);
    		g.CloseButtonUrl="00070201";
    		g.BackColor=Color.White;
    		g.IconUrl="00070203";
    		g.HeaderStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 11px; background-image: url(00070202); padding-bottom: 2px; padding-top: 2px; font-family: arial";
    		g.ContentStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 11px; padding-bottom: 4px; padding-top: 4px; font-family: verdana; background-color: #f8fafd";
    		g.FooterStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 11px; padding-bottom: 4px; padding-top: 4px; font-family: verdana; background-color: #f8fafd";
    		
    		// Dark_Blue sets no BorderWidth, BorderStyle or BorderImages, so its visible edges
    		// come only from the border declarations in the footer, header and content CSS below.
    		g=createSample("Dark_Blue","A simple dark blue style dialog.");
            g.Width=new Unit(168);
            g.Height=new Unit(100);
            g.HeaderHtml="Dialog Title";
            g.BackColor=Color.FromArgb(71,114,159);
            g.FooterStyleActive.CssText="border-right: #22456a 1px solid; padding-right: 4px; border-top: #7d97b6 1px solid; padding-left: 4px; border-left-width: 1px; font-size: 11px; border-left-color: #728eb8; padding-bottom: 4px; color: white; padding-top: 4px; border-bottom: #22456a 1px solid; font-family: verdana";
            g.HeaderStyleActive.CssText="border-right: #22456a 1px solid; padding-right: 4px; border-top: #ffbf00 3px solid; padding-left: 4px; font-weight: bold; font-size: 11px; padding-bottom: 2px; color: white; padding-top: 2px; border-bottom: #22456a 1px solid; font-family: verdana";
    		g.ContentStyleActive.CssText="border-right: #22456a 1px solid; padding-right: 4px; border-top: #7d97b6 1px solid; padding-left: 4px; border-left-width: 1px; font-size: 11px; border-left-color: #728eb8; padding-bottom: 4px; color: white; padding-top: 4px; border-bottom: #22456a 1px solid; font-family: verdana";

    		// Draws the frame with BorderImages instead of BorderWidth and BorderStyle, filling
    		// all twelve edge and corner slots. Windows_MCE below fills the same twelve slots with
    		// its own values.
    		g=createSample("Windows_XP","Windows XP style dialog.");
    		g.Width=new Unit(320);
    		g.Height=new Unit(216);
    		g.HeaderHtml="Dialog Title";
    		g.BackColor=Color.FromArgb(236,233,216);
    		g.CloseButtonUrl="00070301";
    		g.BorderImages.BottomBorder="00020112";
    		g.BorderImages.RightBorder="00020111";
    		g.BorderImages.TopRightCornerBottom="00020106";
    		g.BorderImages.TopLeftCornerRight="00020102";
    		g.BorderImages.TopRightCorner="00020104";
    		g.BorderImages.LeftBorder="00020110";
    		g.BorderImages.TopLeftCorner="00020101";
    		g.BorderImages.BottomRightCorner="00020108";
    		g.BorderImages.TopLeftCornerBottom="00020103";
    		g.BorderImages.BottomLeftCorner="00020107";
    		g.BorderImages.TopRightCornerLeft="00020105";
    		g.BorderImages.TopBorder="00020109";
    		g.FooterStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 8pt; padding-bottom: 4px; padding-top: 4px; font-family: tahoma";
    		g.HeaderStyleActive.CssText="padding-right: 3px; padding-left: 8px; font-weight: bold; font-size: 10pt; background-image: url(00020113); padding-bottom: 3px; color: white; padding-top: 0px; font-family: 'trebuchet ms';height:20px;";
    		g.ContentStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 8pt; padding-bottom: 4px; padding-top: 4px; font-family: tahoma";

    		g=createSample("Windows_MCE","Windows Media Center Edition style dialog.");
    		g.Width=new Unit(320);
    		g.Height=new Unit(216);
    		g.HeaderHtml="Dialog Title";
    		g.BackColor=Color.FromArgb(235,235,235);
    		g.CloseButtonUrl="00070301";
    		g.BorderImages.BottomBorder="00020212";
    		g.BorderImages.RightBorder="00020211";
    		g.BorderImages.TopRightCornerBottom="00020206";
    		g.BorderImages.TopLeftCornerRight="00020202";
    		g.BorderImages.TopRightCorner="00020204";
    		g.BorderImages.LeftBorder="00020210";
    		g.BorderImages.TopLeftCorner="00020201";
    		g.BorderImages.BottomRightCorner="00020208";
    		g.BorderImages.TopLeftCornerBottom="00020203";
    		g.BorderImages.BottomLeftCorner="00020207";
    		g.BorderImages.TopRightCornerLeft="00020205";
    		g.BorderImages.TopBorder="00020209";
    		g.FooterStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 8pt; padding-bottom: 4px; padding-top: 4px; font-family: tahoma";
    		g.HeaderStyleActive.CssText="padding-right: 3px; padding-left: 8px; font-weight: bold; font-size: 10pt; background-image: url(00020213); padding-bottom: 3px; color: white; padding-top: 0px; font-family: 'trebuchet ms';height:20px;";
    		g.ContentStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 8pt; padding-bottom: 4px; padding-top: 4px; font-family: tahoma";

    		// This reuses the name Style1, so createSample's indexer assignment replaces the
    		// earlier Style1 entry, and only this gray-bordered dialog stays in dict. It fills ten
    		// border slots and leaves TopLeftCornerRight and TopRightCornerLeft unset.
    		g=createSample("Style1","A style with gray borders.");
    		g.Width=new Unit(320);
    		g.Height=new Unit(216);
    		g.HeaderHtml="Dialog Title";
    		g.BackColor=Color.White;
    		g.CloseButtonUrl="00020312";
    		g.BorderImages.BottomBorder="00020305";
    		g.BorderImages.RightBorder="00020307";
    		g.BorderImages.TopRightCornerBottom="00020308";
    		g.BorderImages.TopRightCorner="00020309";
    		g.BorderImages.LeftBorder="00020303";
    		g.BorderImages.TopLeftCorner="00020301";
    		g.BorderImages.BottomRightCorner="00020306";
    		g.BorderImages.TopLeftCornerBottom="00020302";
    		g.BorderImages.BottomLeftCorner="00020304";
    		g.BorderImages.TopBorder="00020310";
    		g.FooterStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 8pt; padding-bottom: 4px; padding-top: 4px; font-family: tahoma";
    		g.HeaderStyleActive.CssText="background-image:url('00020311');color:black;font-family:'trebuchet ms';font-size:10pt;font-weight:bold;padding-bottom:5px;padding-left:8px;padding-right:3px;padding-top:0px;height:18px;";
    		g.ContentStyleActive.CssText="padding-right: 4px; padding-left: 4px; font-size: 8pt; padding-bottom: 4px; padding-top: 4px; font-family: tahoma";

			// Adds a HeaderHtmlFormat string with a {0} placeholder, a header image 27 high, and
			// resizing limited to at least 150 wide and 100 high.
			g=createSample("Windows_Vista","Windows Vista style dialog.");
			g.Width=new Unit(320);
			g.Height=new Unit(216);
			g.HeaderHtmlFormat="<div style=\"padding-top:4px\">{0}</div>";
			g.HeaderHtml="Dialog Title";
			g.CloseButtonUrl="00020440";
			g.HeaderImageUrl="00020441";
			g.HeaderImageHeight=27;
			g.AllowResize=true;
			g.MinHeight=100;
			g.MinWidth=150;
			g.FooterStyleActive.CssText="background-color:#f0f0f0; padding-right: 4px; padding-left: 4px; font-size: 8pt; padding-bottom: 4px; padding-top: 4px; font-family: tahoma";
    		g.HeaderStyleActive.CssText="background-image:url(00020442);color:#444444;font-family:'trebuchet ms';font-size:10pt;font-weight:bold;padding-bottom:7px;padding-left:8px;padding-right:0px;padding-top:0px;";
    		g.ContentStyleActive.CssText="background-color:#f0f0f0;font-family:tahoma;font-size:8pt;padding-bottom:4px;padding-left:4px;padding-right:4px;padding-top:4px";
			// Each border slot here gets two comma-separated values, while the other presets give
			// one value per slot.
			g.BorderImages.BottomBorder="00020409,00020429";
			g.BorderImages.RightBorder="00020407,00020427";
			g.BorderImages.TopRightCornerBottom="00020405,00020425";
			g.BorderImages.TopRightCorner="00020403,00020423";
			g.BorderImages.LeftBorder="00020406,00020426";
			g.BorderImages.TopLeftCorner="00020401,00020421";
			g.BorderImages.BottomRightCorner="00020410,00020430";
			g.BorderImages.TopLeftCornerBottom="00020404,00020424";
			g.BorderImages.BottomLeftCorner="00020408,00020428";
			g.BorderImages.TopBorder="00020402,00020422";
		}

		/// <summary>
		/// Creates one preset, stores it in dict under sampleName, and returns it so the static
		/// constructor can finish configuring it. ControlSkinID is set to the same name that is
		/// used as the key.
		/// </summary>
		static VELTELIX.Web.Dialog createSample(string sampleName,string desc)
		{
			VELTELIX.Web.Dialog g=new VELTELIX.Web.Dialog();
			// Called before any property is set, so both the defaults below and each preset's own
			// values are applied after it.
			g.ApplySkinOverride();
			// The indexer replaces any existing entry with the same key instead of throwing as
			// Hashtable.Add would, so a repeated name keeps only the last dialog created.
			dict[sampleName]=g;
			g.ControlSkinID=sampleName;
			g.DesignOptions.Description=desc;
			g.AllowMove=true;
			// Common defaults that a preset can override. For example, MSN_Messenger later sets
			// Width to 168 and Height to 120, while Style1 keeps 300 by 200.
			g.Width=new Unit(300);
			g.Height=new Unit(200);
			g.InitialState=VELTELIX.Web.DialogState.Visible;
            return g;
		}

        /// <summary>
        /// Copies the keys into a new array sized to dict.Count while holding the lock, so the
        /// count and the copy cannot disagree. The order is whatever the Hashtable enumerates,
        /// which is not sorted and need not match the order GetPresets returns. Because each call
        /// makes a new array, a caller can change it without affecting dict.
        /// </summary>
        public static string[] GetPresetNames()
        {
            lock (dict)
            {
                string[] result = new string[dict.Count];
                dict.Keys.CopyTo(result,0);
                return result;
            }
        }
        public static VELTELIX.Web.Dialog[] GetPresets()
        {
            // The values are copied under the lock the same way as the names in GetPresetNames,
            // then ordered with SkinNavigatorCollection.SkinNameComparer. Each call returns a new
            // array.
            lock(dict){
                VELTELIX.Web.Dialog[] result=new VELTELIX.Web.Dialog[dict.Count];
                dict.Values.CopyTo(result, 0);
                Array.Sort(result, new SkinNavigatorCollection.SkinNameComparer());
                return result;
            }
        }
        /// <summary>
        /// A name that is not a key returns null, because the Hashtable indexer yields null and
        /// casting null to Dialog succeeds. A null name throws ArgumentNullException. Keys are
        /// compared with ordinary case-sensitive string equality, so "light_blue" does not find
        /// Light_Blue.
        /// </summary>
        public static VELTELIX.Web.Dialog GetPreset(string sampleName)
        {
            lock (dict)
            {
                return (VELTELIX.Web.Dialog)dict[sampleName];
            }
        }
  }
}
