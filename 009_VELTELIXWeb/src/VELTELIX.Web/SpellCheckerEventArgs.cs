using System;

namespace VELTELIX.Web
{
	/// <summary>
	/// Provides data for the spell checker events.
	/// </summary>
	public class SpellCheckerEventArgs : EventArgs
	{
		private string _CustomWord;

		internal SpellCheckerEventArgs(string newCustomWord)
		{
			this._CustomWord=newCustomWord;
		}

		/// <summary>
		/// Gets the custom word currently being added or if a new spell was added.
		/// </summary>
		public string CustomWord
		{
			get{return _CustomWord;}
		}
	}
}
