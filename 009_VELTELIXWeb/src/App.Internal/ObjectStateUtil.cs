/*
 * Reads a tree of named state entries sent back by the browser and looks up a child by name. The
 * encoded root comes from a form field, the query string or a named cookie, in that order. It is
 * parsed once and cached, then FindState searches only the root's direct children.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace App.Internal
{
	public class ObjectStateUtil
	{
		private const string StateFieldName = "__eo_obj_states";

		public static StateEntry FindState(string cookieName, string name, string encodedState)
		{
			StateEntry root = GetRootState(cookieName, encodedState);
			if (root != null)
			{
				foreach (StateEntry child in root.Children)
				{
					if (child.Name == name)
						return child;
				}
			}
			return null;
		}

		public static StateEntry FindState(string cookieName, string name)
		{
			return FindState(cookieName, name, (string)null);
		}

		public static void RegisterClientState(Control control)
		{
			control.Page.RegisterHiddenField("__eo_sc", string.Empty);
		}

		private static StateEntry GetRootState(string cookieName, string encodedState)
		{
			// Calls without explicit state reuse the root cached here, and every successful parse
			// overwrites it.
			Hashtable cache = ContextStore.GetTable(false);

			if (encodedState == null)
			{
				object cached = cache[StateFieldName];
				if (cached != null)
					return (StateEntry)cached;

				if (HttpContext.Current == null || HttpContext.Current.Request == null)
					return null;
				encodedState = HttpContext.Current.Request.Form[StateFieldName];
			}

			// An empty form value falls through to the query string, and then to the URL-decoded
			// cookie.
			if (encodedState == null || encodedState == string.Empty)
				encodedState = HttpContext.Current.Request.QueryString[StateFieldName];

			if (encodedState == null || encodedState == string.Empty)
			{
				if (cookieName != null)
				{
					HttpCookie cookie = HttpContext.Current.Request.Cookies[cookieName];
					if (cookie != null && StringHelpers.IsNonEmpty(cookie.Value))
						encodedState = HttpUtility.UrlDecode(cookie.Value);
				}
			}

			if (encodedState == null || encodedState == string.Empty)
				return null;

			// Only the first non-empty comma-separated segment is decoded; the rest are ignored.
			string[] parts = encodedState.Split(new char[] { ',' });
			encodedState = null;
			foreach (string part in parts)
			{
				if (!string.IsNullOrEmpty(part))
				{
					encodedState = part;
					break;
				}
			}
			if (encodedState == null)
				return null;

			StateEntry entry = ParseState(encodedState);
			cache[StateFieldName] = entry;
			return entry;
		}

		public static StateEntry ParseState(string encodedState)
		{
			byte[] bytes = Convert.FromBase64String(encodedState);
			char[] chars = new char[bytes.Length];
			// Each decoded byte becomes one char, and StateEntry.Parse turns value characters back
			// into bytes before UTF-8 decoding.
			for (int i = 0; i < chars.Length; i++)
				chars[i] = (char)bytes[i];
			encodedState = new string(chars);
			return StateEntry.Parse(encodedState);
		}

		public static string StripState(string url)
		{
			// The lazy match removes the parameter at the end of the URL together with its leading
			// ? or &, or removes the parameter up to the next &.
			string pattern = StateFieldName + "=[\\w\\W]+?";
			url = new Regex("[\\&\\?]?" + pattern + "$").Replace(url, string.Empty);
			url = new Regex(pattern + "\\&").Replace(url, string.Empty);
			url = new Regex("\\&" + pattern + "\\&").Replace(url, string.Empty);
			return url;
		}
	}
}
