/*
 * Read-only holder for a message box's title, text, caption and buttons; the constructor stores
 * the values as given.
 */
using VELTELIX.Web;

namespace App.Internal
{
	/// <summary>
	/// Describes a message box popup and its buttons.
	/// </summary>
	public class MessageBoxSpec
	{
		string title;
		string text;
		string caption;
		MsgBoxButton[] buttons;

		/// <summary>
		/// Called with no buttons, params makes Buttons an empty array.
		/// </summary>
		public MessageBoxSpec(string title, string text, string caption, params MsgBoxButton[] buttons)
		{
			this.title = title;
			this.text = text;
			this.caption = caption;
			this.buttons = buttons;
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
		}

		public string Caption
		{
			get
			{
				return caption;
			}
		}

		public MsgBoxButton[] Buttons
		{
			get
			{
				return buttons;
			}
		}
	}
}
