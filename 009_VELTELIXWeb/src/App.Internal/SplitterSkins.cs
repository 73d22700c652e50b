/*
 * Builds seven preconfigured splitter instances once, in the static constructor, and keeps them in
 * a shared table keyed by skin ID. CreateSplitter registers each instance and applies the settings
 * every skin shares: a solid 1px border and a 300 by 200 size. The constructor then sets each
 * skin's border color, divider images and divider size. Callers can list the IDs, get all
 * instances sorted by skin name, or look one up by ID, each under a lock on the table.
 */
using VELTELIX.Web;
using System;
using System.Collections;
using System.Web.UI.WebControls;

namespace App.Internal
{
	/// <summary>
	/// Provides mapping from skin IDs to splitter skins.
	/// </summary>
	public class SplitterSkins
	{
		/// <summary>
		/// Maps each skin ID to its Splitter; a key that was never added reads back as null.
		/// </summary>
		static Hashtable _splitters = new Hashtable();
		static SplitterSkins()
		{
			//Standard
			VELTELIX.Web.Splitter splitter = CreateSplitter("Standard",  "A simple splitter with gray divider.");
			splitter.BorderColor = System.Drawing.Color.FromArgb(167, 166, 170);
			splitter.DividerImage = "00080301";
			splitter.DividerSize = 7;

			//Office_XPStyle
			splitter = CreateSplitter("Office_XPStyle", "Microsoft Office XP style splitter.");
			splitter.BorderColor = System.Drawing.Color.FromArgb(59, 97, 156);
			splitter.DividerImage = "00080201";
			splitter.DividerSize = 6;


			//Style1
			splitter = CreateSplitter("Style1", "A splitter with expand/collapse buttons.");
			splitter.BorderColor = System.Drawing.Color.FromArgb(160, 160, 160);
			splitter.DividerImage = "00080101";
			splitter.CollapseButtonImage = "00080102";
			splitter.CollapseButtonHoverImage = "00080103";
			splitter.ExpandButtonImage = "00080104";
			splitter.ExpandButtonHoverImage = "00080105";
			splitter.DividerSize = 8;


			//Style2
			splitter = CreateSplitter("Style2", "A splitter with DividerCenterImage set.");
			splitter.BorderColor = System.Drawing.Color.FromArgb(190, 214, 224);
			splitter.DividerImage = "00080401";
			splitter.DividerCenterImage = "00080402";
			splitter.DividerSize = 11;

			//Style3
			splitter = CreateSplitter("Style3", "Another splitter with DividerCenterImage set.");
			splitter.BorderColor = System.Drawing.Color.FromArgb(181, 181, 181);
			splitter.DividerImage = "00080411";
			splitter.DividerCenterImage = "00080412";
			splitter.DividerSize = 10;

			//Style4
			splitter = CreateSplitter("Style4", "Horizontal version of Style2.");
			splitter.BorderColor = System.Drawing.Color.FromArgb(190, 214, 224);
			splitter.Orientation =  VELTELIX.Web.Orientation.Horizontal;
			splitter.DividerImage = "00080421";
			splitter.DividerCenterImage = "00080422";
			splitter.DividerSize = 11;

			//Style5
			splitter = CreateSplitter("Style5", "Horizontal version of Style3.");
			splitter.BorderColor = System.Drawing.Color.FromArgb(181, 181, 181);
			splitter.Orientation = VELTELIX.Web.Orientation.Horizontal;
			splitter.DividerImage = "00080431";
			splitter.DividerCenterImage = "00080432";
			splitter.DividerSize = 10;
		}

		/// <summary>
		/// Stores the instance before configuring it, so a repeated ID replaces the earlier entry.
		/// Width and Height are assigned plain ints, which Unit converts to pixel values, so every
		/// skin starts at 300 by 200 pixels before any per-skin changes.
		/// </summary>
		private static VELTELIX.Web.Splitter CreateSplitter( string skinID, string description)
		{
			VELTELIX.Web.Splitter splitter = new VELTELIX.Web.Splitter();
			splitter.ApplySkinOverride();
			_splitters[skinID] = splitter;
			splitter.ControlSkinID = skinID;
			splitter.BorderStyle = BorderStyle.Solid;
			splitter.BorderWidth = new Unit("1px");
			splitter.DesignOptions.Description = description;
			splitter.Width = 300;
			splitter.Height = 200;
			return splitter;
		}

		/// <summary>
		/// Gets all splitter skin IDs.
		/// </summary>
		/// <returns>The skin IDs.</returns>
		public static string[] GetSkinNames()
		{
			lock (_splitters)
			{
				// Keys come out in unspecified Hashtable order; only GetSplitters sorts its
				// result.
				string[] ss = new string[_splitters.Count];
				_splitters.Keys.CopyTo(ss, 0);
				return ss;

			}
		}
		/// <summary>
		/// Gets Splitter instances to be used as skins.
		/// </summary>
		/// <returns></returns>
		public static VELTELIX.Web.Splitter[] GetSplitters()
		{
			lock (_splitters)
			{
				VELTELIX.Web.Splitter[] ss = new VELTELIX.Web.Splitter[_splitters.Count];
				_splitters.Values.CopyTo(ss, 0);
				// The instances are ordered with SkinNameComparer because Hashtable enumeration
				// order is unspecified.
				Array.Sort(ss, new SkinNavigatorCollection.SkinNameComparer());
				return ss;
			}
		}
		/// <summary>
		/// Gets the splitter skin instance for the specified ID.
		/// </summary>
		/// <param name="skinID">The skin ID.</param>
		/// <returns>The splitter instance if found.</returns>
		public static VELTELIX.Web.Splitter GetSplitter(string skinID)
		{
			lock (_splitters)
			{
				// Returns null when no splitter is registered under skinID.
				return (VELTELIX.Web.Splitter)_splitters[skinID];
			}
		}
	}
}
