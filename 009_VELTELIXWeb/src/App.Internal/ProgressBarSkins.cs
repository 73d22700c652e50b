/*
 * Builds a fixed set of preconfigured progress bar instances once, in the static constructor, and
 * keeps them in a shared table keyed by skin ID. Callers can list the IDs, fetch all instances
 * sorted by skin name, or fetch one by ID. Every entry goes through CreateProgressBar, which
 * registers the instance and gives it a common preview state. The constructor then adds each
 * skin's own images or CSS settings. Reads take a lock on the table, which is filled only during
 * static construction.
 */
using VELTELIX.Web;
using System;
using System.Collections;
using System.Web.UI.WebControls;

namespace App.Internal
{
	/// <summary>
	/// Provides mapping from skin IDs to progress bar skins.
	/// </summary>
	public class ProgressBarSkins
	{
		/// <summary>
		/// Maps each skin ID string to its ProgressBar; a key that was never added reads back as
		/// null.
		/// </summary>
		static Hashtable _progressBars = new Hashtable();
		static ProgressBarSkins()
		{
			VELTELIX.Web.ProgressBar pb;
			pb = CreateProgressBar("Traditional", "Traditional solid color Windows progress bar.");
			pb.BackgroundImage = "00060401";
			pb.BackgroundImageLeft = "00060402";
			pb.BackgroundImageRight = "00060403";
			pb.IndicatorImage = "00060404";
			pb = CreateProgressBar("Windows_XP", "Windows XP style progress bar.");
			pb.BackgroundImage = "00060101";
			pb.BackgroundImageLeft = "00060102";
			pb.BackgroundImageRight = "00060103";
			pb.IndicatorImage = "00060104";
			// Only this skin and the next one set IndicatorIncrement, 7 here and 8 there; the
			// other skins keep the control's own value.
			pb.IndicatorIncrement = 7;
			pb = CreateProgressBar("Windows_2000", "Windows 2000 style progress bar.");
			pb.BackgroundImage = "00060201";
			pb.BackgroundImageLeft = "00060202";
			pb.BackgroundImageRight = "00060203";
			pb.IndicatorImage = "00060204";
			pb.IndicatorIncrement = 8;
			pb = CreateProgressBar("Windows_Vista", "Windows Vista style progress bar.");
			pb.BackgroundImage = "00060301";
			pb.BackgroundImageLeft = "00060302";
			pb.BackgroundImageRight = "00060303";
			pb.IndicatorImage = "00060304";

			//Style1
			pb = CreateProgressBar("Style1", "A light blue progress bar that uses CSS style rather than image.");
			// This skin sets no images; its look comes only from the 16 pixel height, the 1 pixel
			// black solid border and the indicator color.
			pb.Height = Unit.Pixel(16);
			pb.BorderStyle = BorderStyle.Solid;
			pb.BorderWidth = Unit.Pixel(1);
			pb.BorderColor = System.Drawing.Color.Black;
			pb.IndicatorColor = System.Drawing.Color.LightBlue;

			//Style2
			pb = CreateProgressBar("Style2", "A progress bar with RepeatIndicatorImage set to <b>False</b>.");
			// These are the same four image IDs as the skin registered just before Style1; what
			// differs is that RepeatIndicatorImage is False.
			pb.BackgroundImage = "00060301";
			pb.BackgroundImageLeft = "00060302";
			pb.BackgroundImageRight = "00060303";
			pb.IndicatorImage = "00060304";
			pb.RepeatIndicatorImage = VELTELIX.Web.NullableBool.False;
		}

		/// <summary>
		/// Stores the new instance under skinID before configuring it, so a repeated ID replaces
		/// the earlier entry. Every skin gets Value 30 and ShowPercentage, so each preview shows
		/// the same partial fill with its percentage. The caller then sets the skin-specific
		/// properties on the returned instance.
		/// </summary>
		private static VELTELIX.Web.ProgressBar CreateProgressBar(string skinID, string description)
		{
			VELTELIX.Web.ProgressBar pb = new VELTELIX.Web.ProgressBar();
			pb.ApplySkinOverride();
			_progressBars[skinID] = pb;
			pb.ControlSkinID = skinID;
			pb.DesignOptions.Description = description;
			pb.Value = 30;
			pb.ShowPercentage = true;
			return pb;
		}

		/// <summary>
		/// Gets all progress bar skin IDs.
		/// </summary>
		/// <returns>The skin IDs.</returns>
		public static string[] GetSkinNames()
		{
			lock (_progressBars)
			{
				// Keys come out in Hashtable order, which is unspecified, so unlike
				// GetProgressBars this list is not sorted.
				string[] ss = new string[_progressBars.Count];
				_progressBars.Keys.CopyTo(ss, 0);
				return ss;

			}
		}
		/// <summary>
		/// Gets ProgressBar instances to be used as skins.
		/// </summary>
		/// <returns></returns>
		public static VELTELIX.Web.ProgressBar[] GetProgressBars()
		{
			lock (_progressBars)
			{
				VELTELIX.Web.ProgressBar[] ss = new VELTELIX.Web.ProgressBar[_progressBars.Count];
				_progressBars.Values.CopyTo(ss, 0);
				// Hashtable enumeration order is unspecified, so the array is ordered with
				// SkinNameComparer before it is returned.
				Array.Sort(ss, new SkinNavigatorCollection.SkinNameComparer());
				return ss;
			}
		}
		/// <summary>
		/// Gets the progress bar skin instance for the specified ID.
		/// </summary>
		/// <param name="progressBarSkinID">The skin ID.</param>
		/// <returns>The ProgessBar instance if found.</returns>
		public static VELTELIX.Web.ProgressBar GetProgressBar(string progressBarSkinID)
		{
			lock (_progressBars)
			{
				// Returns null for an unknown ID; a null ID makes Hashtable throw
				// ArgumentNullException.
				return (VELTELIX.Web.ProgressBar)_progressBars[progressBarSkinID];
			}
		}
	}
}
