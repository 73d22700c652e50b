using System;

namespace VELTELIX.Web
{
	/// <summary>
	/// Stores the IDs of special Looks.
	/// </summary>
	public class SpecialLookIDs
	{
		internal const string SpecialIdList = "_TopGroup|_TopLevelItem|_Separator|_Default|";

		/// <summary>String ID of the None Look.</summary>
		public const string None = "None";

		/// <summary>String ID of the Default Look.</summary>
		public const string Default = "_Default";

		/// <summary>String ID of a separator Look.</summary>
		public const string Separator = "_Separator";

		/// <summary>String ID of TopGroup.</summary>
		public const string TopGroup ="_TopGroup";

		/// <summary>String ID of TopLevelItem.</summary>
		public const string TopLevelItem = "_TopLevelItem";


		/// <summary>String ID of Auto.</summary>
		public const string Auto = "Auto";

		/// <summary>
		/// We do not want instanalized this class
		/// </summary>
		private SpecialLookIDs()
		{
		}

		public static bool IsSpecialLookId(string strValue)
		{
			switch (strValue)
			{
				case SpecialLookIDs.None:
				case SpecialLookIDs.Default:
				case SpecialLookIDs.Separator:
				case SpecialLookIDs.TopGroup:
				case SpecialLookIDs.TopLevelItem:
					return true;
			}
			return false;
		}
	}
}
