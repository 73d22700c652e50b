/*
 * Creates six preset Rating controls in its static constructor, stores each in a static Hashtable
 * under its skin name, and serves them through getters that lock the table. CreateRating registers
 * a new Rating with that name as its skin id, a null description and a starting value of 3. The
 * constructor then sets four star image values on each preset. The last preset sets only three
 * image values and instead fixes the star size at 18 by 18.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELTELIX.Web;


namespace App.Internal{
	/// <summary>
	/// This class contains method for registring skins defined for 
	/// VELTELIX.Web.Rating control. Exact skin based on skin's name.
	/// </summary>
	public class RatingPresets{
		/// <summary>
		/// Maps a skin name to its Rating; it is written only by the static constructor and read
		/// under lock(s_Skins).
		/// </summary>
		static readonly System.Collections.Hashtable s_Skins;

		/// <summary>
		/// Static constructor.
		/// </summary>
		static RatingPresets(){
			s_Skins = new System.Collections.Hashtable();
			//start
			Rating i = CreateRating("Style 1",null);
			i.FullStarImageUrl ="00108001";
			i.EmptyStarImageUrl ="00108002";
			i.FullStarHoverImageUrl ="00108003";
			i.EmptyStarHoverImageUrl = "00108004";
			//start
			i = CreateRating("Style 2",null);
			i.FullStarImageUrl ="00108005";
			i.EmptyStarImageUrl ="00108006";
			i.FullStarHoverImageUrl ="00108007";
			i.EmptyStarHoverImageUrl = "00108008";
			//start
			i = CreateRating("Style 3",null);
			i.FullStarImageUrl ="00108009";
			i.EmptyStarImageUrl ="00108010";
			i.FullStarHoverImageUrl ="00108011";
			i.EmptyStarHoverImageUrl = "00108012";
			//start
			i = CreateRating("Style 4",null);
			i.FullStarImageUrl ="00108013";
			i.EmptyStarImageUrl ="00108014";
			i.FullStarHoverImageUrl ="00108015";
			i.EmptyStarHoverImageUrl = "00108016";
			//start               
			i = CreateRating("Style 5",null);
			i.FullStarImageUrl ="00108017";
			i.EmptyStarImageUrl ="00108018";
			i.FullStarHoverImageUrl ="00108019";
			i.EmptyStarHoverImageUrl = "00108020";  
			//Start
			i = CreateRating("Style 6",null);
			i.FullStarImageUrl ="00108021";
			i.EmptyStarImageUrl ="00108022";
			i.FullStarHoverImageUrl ="00108023";
			i.StarWidth = 18;
			i.StarHeight = 18;
		}   
		private static Rating CreateRating(string name,string description)
		{
			Rating r = new Rating ();
			r.ApplySkinOverride();
			// The rating is stored before the caller sets its images, and since the table holds
			// the same reference, those later settings still reach the registered entry.
			s_Skins[name] = r;
			r.ControlSkinID = name;
			r.DesignOptions.Description = description;
			r.Value = 3; 
			return r;
		}
		/// <summary>
		/// Get all registered skin names.
		/// </summary>
		public static string[] GetNames()
		{
			lock(s_Skins){
				string[] names = new string[s_Skins.Count];
				s_Skins.Keys.CopyTo(names,0);
				return names;
			}
		}
		/// <summary>
		/// Get all registered skins.
		/// </summary>
		public static Rating[] GetAllRatings()
		{
			lock(s_Skins){
				Rating[] skins = new Rating[s_Skins.Count];
				s_Skins.Values.CopyTo(skins,0);
				// Values are copied and then sorted with SkinNavigatorCollection.SkinNameComparer,
				// not left in the Hashtable's order.
				System.Array.Sort(skins, (System.Collections.IComparer)new SkinNavigatorCollection.SkinNameComparer());
				return skins;
			}
		}
		/// <summary>
		/// Gets a registered skins.
		/// </summary>
		public static Rating GetRating(string skinName)
		{
			// Returns null for an unknown name; a null name makes the Hashtable indexer throw
			// ArgumentNullException.
			lock(s_Skins)
				return  (Rating)s_Skins[skinName];
		}
	}
	
}
