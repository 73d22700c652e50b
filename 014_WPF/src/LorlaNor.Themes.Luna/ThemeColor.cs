using System.Reflection;

namespace LorlaNor.Themes.Luna {
	/// <summary>
	/// The luna theme color.
	/// </summary>
	[Obfuscation(Feature="rename",ApplyToMembers=false)]
	public enum ThemeColor 
	{
		/// <summary>
		/// The normal theme color.
		/// </summary>
		NormalColor,

		/// <summary>
		/// The homestead theme color.
		/// </summary>
		Homestead,

		/// <summary>
		/// The metallic theme color.
		/// </summary>
		Metallic,
	}
}
