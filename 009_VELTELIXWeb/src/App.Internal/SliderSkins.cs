/*
 * Builds sixteen preconfigured slider instances once, in the static constructor: four styles, each
 * in a horizontal and a vertical form, created both as RangeSlider and as Slider. CreateSlider
 * picks the table from the range flag and registers the instance under its skin ID. Each
 * CreateStyle method then sets that style's size, orientation and part images on the returned
 * instance. Range and plain sliders live in separate tables, so a skin ID such as "Style 1 -
 * Horizontal" appears once in each. The public methods take the range flag to pick a table, then
 * list its IDs, return its instances sorted by skin name, or look one up.
 */
using VELTELIX.Web;
using System;
using System.Collections;
using System.Web.UI.WebControls;

namespace App.Internal
{
	/// <summary>
	/// Provides mapping from skin IDs to slider skins.
	/// </summary>
	public class SliderSkins
	{
		/// <summary>
		/// Holds the plain Slider skins keyed by skin ID; _rangeSliders holds the RangeSlider skins
		/// under the same IDs.
		/// </summary>
		static Hashtable _sliders = new Hashtable();
		static Hashtable _rangeSliders = new Hashtable();

		static SliderSkins()
		{
			// The first eight calls fill _rangeSliders and the last eight fill _sliders, and every
			// style is built in both orientations for each table.
			CreateStyle1(true, true);
			CreateStyle1(true, false);
			CreateStyle2(true, true);
			CreateStyle2(true, false);
			CreateStyle3(true, true);
			CreateStyle3(true, false);
			CreateStyle4(true, true);
			CreateStyle4(true, false);

			CreateStyle1(false, true);
			CreateStyle1(false, false);
			CreateStyle2(false, true);
			CreateStyle2(false, false);
			CreateStyle3(false, true);
			CreateStyle3(false, false);
			CreateStyle4(false, true);
			CreateStyle4(false, false);
		}

		/// <summary>
		/// The range flag picks both the concrete type and the table: true gives a RangeSlider
		/// stored in _rangeSliders, false a Slider stored in _sliders. The instance is stored
		/// before ApplySkinOverride and the skin settings run. A repeated ID in the same table
		/// replaces the earlier entry. Every style passes null as the description.
		/// </summary>
		private static VELTELIX.Web.SliderBase CreateSlider(bool range, string skinID, string description)
		{
			VELTELIX.Web.SliderBase slider;
			if (range)
			{
				slider = new RangeSlider();
				_rangeSliders[skinID] = slider;
			}
			else
			{
				slider = new Slider();
				_sliders[skinID] = slider;
			}
			slider.ApplySkinOverride();
			slider.ControlSkinID = skinID;
			slider.DesignOptions.Description = description;
			return slider;
		}

		/// <summary>
		/// Style 1 is the only style with increase and decrease buttons and tick images. Its
		/// vertical form swaps the horizontal sizes, so the thumb goes from 9x13 to 13x9 and the
		/// tracks go from 5 high to 5 wide.
		/// </summary>
		private static VELTELIX.Web.SliderBase CreateStyle1(bool range, bool horizontal)
		{
			VELTELIX.Web.SliderBase slider;
			if (horizontal)
			{
				slider = CreateSlider(range, "Style 1 - Horizontal", null);
				// Only the horizontal branch sets Width, and only the vertical branch sets Height
				// and Orientation; the horizontal form keeps whatever Orientation the control
				// starts with.
				slider.Width = Unit.Pixel(300);
			}
			else
			{
				slider = CreateSlider(range, "Style 1 - Vertical", null);
				slider.Height = Unit.Pixel(300);
				slider.Orientation = VELTELIX.Web.Orientation.Vertical;
			}

			// Button size and button images are the same in both orientations, with one image per
			// state: normal, hover, down and disabled.
			slider.DecreaseButton.Width = 20;
			slider.DecreaseButton.Height = 20;
			slider.DecreaseButton.ImageUrl = "00109001";
			slider.DecreaseButton.HoverImageUrl = "00109002";
			slider.DecreaseButton.DownImageUrl = "00109003";
			slider.DecreaseButton.DisabledImageUrl = "00109004";
			slider.IncreaseButton.Width = 20;
			slider.IncreaseButton.Height = 20;
			slider.IncreaseButton.ImageUrl = "00109005";
			slider.IncreaseButton.HoverImageUrl = "00109006";
			slider.IncreaseButton.DownImageUrl = "00109007";
			slider.IncreaseButton.DisabledImageUrl = "00109008";
			if (horizontal)
			{
				slider.Track.Height = 5;
				slider.Track.ImageUrl = "00109009";
				slider.Track.HoverImageUrl = "00109010";
				slider.Track.DownImageUrl = "00109011";
				slider.Track.DisabledImageUrl = "00109012";
				slider.SelectedTrack.Height = 5;
				slider.SelectedTrack.ImageUrl = "00109029";
				slider.SelectedTrack.HoverImageUrl = "00109030";
				slider.SelectedTrack.DownImageUrl = "00109031";
				slider.SelectedTrack.DisabledImageUrl = "00109032";
				slider.Thumb.Width = 9;
				slider.Thumb.Height = 13;
				slider.Thumb.ImageUrl = "00109017";
				slider.Thumb.HoverImageUrl = "00109018";
				slider.Thumb.DownImageUrl = "00109019";
				slider.Thumb.DisabledImageUrl = "00109020";
				// Ticks are 1 thick, with large ticks 20 long against 13 for small ones; the
				// vertical branch swaps Width and Height so the ticks lie across the vertical
				// track.
				slider.SmallTickImage.Width = 1;
				slider.SmallTickImage.Height = 13;
				slider.SmallTickImage.ImageUrl = "00109025";
				slider.SmallTickImage.DisabledImageUrl = "00109037";
				slider.LargeTickImage.Width = 1;
				slider.LargeTickImage.Height = 20;
				slider.LargeTickImage.ImageUrl = "00109026";
				slider.LargeTickImage.DisabledImageUrl = "00109038";
			}
			else
			{
				slider.Track.Width = 5;
				slider.Track.ImageUrl = "00109013";
				slider.Track.HoverImageUrl = "00109014";
				slider.Track.DownImageUrl = "00109015";
				slider.Track.DisabledImageUrl = "00109016";
				slider.SelectedTrack.Width = 5;
				slider.SelectedTrack.ImageUrl = "00109033";
				slider.SelectedTrack.HoverImageUrl = "00109034";
				slider.SelectedTrack.DownImageUrl = "00109035";
				slider.SelectedTrack.DisabledImageUrl = "00109036";
				slider.Thumb.Width = 13;
				slider.Thumb.Height = 9;
				slider.Thumb.ImageUrl = "00109021";
				slider.Thumb.HoverImageUrl = "00109022";
				slider.Thumb.DownImageUrl = "00109023";
				slider.Thumb.DisabledImageUrl = "00109024";
				slider.SmallTickImage.Height = 1;
				slider.SmallTickImage.Width = 13;
				slider.SmallTickImage.ImageUrl = "00109027";
				slider.SmallTickImage.DisabledImageUrl = "00109039";
				slider.LargeTickImage.Height = 1;
				slider.LargeTickImage.Width = 20;
				slider.LargeTickImage.ImageUrl = "00109028";
				slider.LargeTickImage.DisabledImageUrl = "00109040";
			}
			// Ticks are placed on both sides of the track in either orientation.
			slider.SmallTickPosition = SliderTickPosition.Both;
			slider.LargeTickPosition = SliderTickPosition.Both;

			return slider;
		}

		/// <summary>
		/// Style 2 uses tracks 10 thick and a 14x14 thumb that is the same in both orientations.
		/// Unlike Style 1 it sets no down images, and only the thumb gets a hover image.
		/// </summary>
		private static VELTELIX.Web.SliderBase CreateStyle2(bool range, bool horizontal)
		{
			VELTELIX.Web.SliderBase slider;
			if (horizontal)
			{
				slider = CreateSlider(range, "Style 2 - Horizontal", null);
				slider.Width = Unit.Pixel(300);
				slider.Track.ImageUrl = "00109101";
				slider.Track.DisabledImageUrl = "00109107";
				slider.Track.Height = 10;
				slider.SelectedTrack.ImageUrl = "00109103";
				slider.SelectedTrack.DisabledImageUrl = "00109109";
				slider.SelectedTrack.Height = 10;
			}
			else
			{
				slider = CreateSlider(range, "Style 2 - Vertical", null);
				slider.Height = Unit.Pixel(300);
				slider.Track.ImageUrl = "00109102";
				slider.Track.DisabledImageUrl = "00109108";
				slider.Track.Width = 10;
				slider.SelectedTrack.ImageUrl = "00109104";
				slider.SelectedTrack.DisabledImageUrl = "00109110";
				slider.SelectedTrack.Width = 10;
				slider.Orientation = VELTELIX.Web.Orientation.Vertical;
			}
			slider.Thumb.Width = 14;
			slider.Thumb.Height = 14;
			slider.Thumb.ImageUrl = "00109105";
			slider.Thumb.DisabledImageUrl = "00109111";
			slider.Thumb.HoverImageUrl = "00109106";
			return slider;
		}

		/// <summary>
		/// Style 3 sets every image and size inside the orientation branch, with a 12x18 thumb
		/// horizontally and 18x12 vertically, and no hover or down images.
		/// </summary>
		private static VELTELIX.Web.SliderBase CreateStyle3(bool range, bool horizontal)
		{
			VELTELIX.Web.SliderBase slider;
			if (horizontal)
			{
				slider = CreateSlider(range, "Style 3 - Horizontal", null);
				slider.Width = Unit.Pixel(300);
				slider.Track.ImageUrl = "00109201";
				slider.Track.DisabledImageUrl = "00109202";
				slider.Track.Height = 10;
				slider.SelectedTrack.ImageUrl = "00109205";
				slider.SelectedTrack.DisabledImageUrl = "00109206";
				slider.SelectedTrack.Height = 10;
				slider.Thumb.ImageUrl = "00109209";
				slider.Thumb.DisabledImageUrl = "00109210";
				slider.Thumb.Width = 12;
				slider.Thumb.Height = 18;
			}
			else
			{
				slider = CreateSlider(range, "Style 3 - Vertical", null);
				slider.Height = Unit.Pixel(300);
				slider.Track.ImageUrl = "00109203";
				slider.Track.DisabledImageUrl = "00109204";
				slider.Track.Width = 10;
				slider.SelectedTrack.ImageUrl = "00109207";
				slider.SelectedTrack.DisabledImageUrl = "00109208";
				slider.SelectedTrack.Width = 10;
				slider.Orientation = VELTELIX.Web.Orientation.Vertical;
				slider.Thumb.ImageUrl = "00109211";
				slider.Thumb.DisabledImageUrl = "00109212";
				slider.Thumb.Width = 18;
				slider.Thumb.Height = 12;
			}
			return slider;
		}

		/// <summary>
		/// Style 4 uses thin tracks, 3 thick, and a wider 30x18 thumb with the same images in both
		/// orientations, and it turns on ShowValueOnThumb.
		/// </summary>
		private static VELTELIX.Web.SliderBase CreateStyle4(bool range, bool horizontal)
		{
			VELTELIX.Web.SliderBase slider;
			if (horizontal)
			{
				slider = CreateSlider(range, "Style 4 - Horizontal", null);
				slider.Width = Unit.Pixel(300);
				slider.Track.ImageUrl = "00109301";
				slider.Track.DisabledImageUrl = "00109302";
				slider.Track.Height = 3;
				slider.SelectedTrack.ImageUrl = "00109305";
				slider.SelectedTrack.DisabledImageUrl = "00109306";
				slider.SelectedTrack.Height = 3;
			}
			else
			{
				slider = CreateSlider(range, "Style 4 - Vertical", null);
				slider.Height = Unit.Pixel(300);
				slider.Track.ImageUrl = "00109303";
				slider.Track.DisabledImageUrl = "00109304";
				slider.Track.Width = 3;
				slider.SelectedTrack.ImageUrl = "00109307";
				slider.SelectedTrack.DisabledImageUrl = "00109308";
				slider.SelectedTrack.Width = 3;
				slider.Orientation = VELTELIX.Web.Orientation.Vertical;
			}
			slider.Thumb.ImageUrl = "00109309";
			slider.Thumb.DisabledImageUrl = "00109310";
			slider.Thumb.Width = 30;
			slider.Thumb.Height = 18;
			slider.ShowValueOnThumb = true;
			return slider;
		}

		/// <summary>
		/// Gets all slider skin IDs.
		/// </summary>
		/// <returns>The skin IDs.</returns>
		public static string[] GetSkinNames(bool range)
		{
			// Both tables are read under the one lock on _sliders; the IDs come back in
			// unspecified Hashtable order and are not sorted.
			lock (_sliders)
			{
				Hashtable h = range ? _rangeSliders : _sliders;
				string[] ss = new string[h.Count];
				h.Keys.CopyTo(ss, 0);
				return ss;

			}
		}
		/// <summary>
		/// Gets Slider instances to be used as skins.
		/// </summary>
		/// <returns></returns>
		public static VELTELIX.Web.SliderBase[] GetSliders(bool range)
		{
			lock (_sliders)
			{
				// True returns the RangeSlider skins and false the Slider skins, each array sorted
				// with SkinNameComparer.
				Hashtable h=range? _rangeSliders:_sliders;
				VELTELIX.Web.SliderBase[] ss = new VELTELIX.Web.SliderBase[h.Count];
				h.Values.CopyTo(ss, 0);
				Array.Sort(ss, new SkinNavigatorCollection.SkinNameComparer());
				return ss;
			}
		}
		/// <summary>
		/// Gets the slider skin instance for the specified ID.
		/// </summary>
		/// <param name="skinID">The skin ID.</param>
		/// <returns>The slider instance if found.</returns>
		public static VELTELIX.Web.SliderBase GetSlider(string skinID, bool range)
		{
			// Unlike the two methods above, this locks the selected table itself. An unknown ID
			// returns null. The range flag must match the kind wanted, because each ID exists in
			// both tables.
			Hashtable h = range ? _rangeSliders : _sliders;
			lock (h)
			{
				return (VELTELIX.Web.SliderBase)h[skinID];
			}
		}
	}
}
