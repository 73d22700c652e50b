/*
 * Shared constants: Int32.MinValue marks an integer property as unset, alongside debug levels,
 * designer category names, a path separator and default sizes.
 */
using System;

namespace VELTELIX.Web
{
	public class Consts
	{
		public const int IntNotSet = Int32.MinValue;
		
		public const string None = "None";

		public const int DebugLevel_On = -1;
		
		public const int DebugLevel_Off = 0;

		internal const string IndentAppearance = "\t\t\t\tAppearance";
		internal const string IndentStyles = "\t\t\tStyles";
		internal const string IndentBehavior = "\t\tBehavior";
		internal const string IndentLayout = "\t\tLayout";
		internal const string DataSection = "Data";


		internal const char PathSeparator = '/';

		internal const int DefaultIndex = 0;
		internal const int DefaultWidth = 300;
		internal const int DefaultShortHeight = 200;
		internal const int DefaultHeight = 300;

		/// <summary>
		/// The private constructor keeps the class from being instantiated.
		/// </summary>
		private Consts()
		{
		}
	}

}
