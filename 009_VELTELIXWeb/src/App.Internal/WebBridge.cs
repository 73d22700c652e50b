/*
 * Adapts ITextFormatter calls to static helpers in ClientScripts, ScriptEscaper and ScriptLibrary.
 * The constructor calls ScriptLibrary.RegisterModules, so that call runs before any member is
 * used.
 */
namespace App.Internal
{
	using System.Web.UI;

	internal class WebBridge : ITextFormatter
	{
		public WebBridge()
		{
			ScriptLibrary.RegisterModules();
		}

		public void RegisterControl(string id, Control control)
		{
			ClientScripts.RegisterControl(id, control);
		}

		/// <summary>
		/// The adapter must be a WebControlAdapter; anything else throws InvalidCastException at
		/// the cast.
		/// </summary>
		public void RenderCallback(object adapter, bool firstFlag, bool secondFlag, HtmlTextWriter writer, string arg1, string arg2, string arg3, string arg4)
		{
			ClientScripts.RenderControl((WebControlAdapter)adapter, firstFlag, secondFlag, writer, arg1, arg2, arg3, arg4);
		}

		public string FormatText(string text, bool flag)
		{
			return ScriptEscaper.QuoteString(text, flag);
		}

		public string Quote(string name)
		{
			return ClientScripts.GetFunctionName(name);
		}

		public string ToText(object value)
		{
			return ClientScripts.SerializeObject(value);
		}

		/// <summary>
		/// Writes through the current request and response, so it needs an active HttpContext.
		/// </summary>
		public void Append(string content)
		{
			ScriptLibrary.WriteCompressedResponse(System.Web.HttpContext.Current.Request, System.Web.HttpContext.Current.Response, content);
		}
	}
}
