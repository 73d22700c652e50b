using System;
using System.Globalization;
using System.Text;

namespace App.Internal
{
    /// <summary>URL escaping for addresses handed to the PDF converter (ASPXToPDF's base URL).</summary>
    internal static class UrlEncoder
    {
        /// <summary>Escapes the characters a URL may not hold as they are (spaces, non-ASCII ...), keeping its structure.</summary>
        public static string EscapeUrl(string url)
        {
            return Uri.EscapeUriString(Uri.UnescapeDataString(url));
        }
    }

    /// <summary>Cookies in the one-line form the PDF converter takes (ASPXToPDF forwards the forms/session cookies).</summary>
    internal static class CookieHelper
    {
        /// <summary>"name=value; path=...; domain=...; expires=...; secure; httponly" (Set-Cookie form).</summary>
        public static string FormatCookieLine(System.Net.Cookie cookie)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(cookie.Name).Append('=').Append(cookie.Value);
            if (!string.IsNullOrEmpty(cookie.Path))
                sb.Append("; path=").Append(cookie.Path);
            if (!string.IsNullOrEmpty(cookie.Domain))
                sb.Append("; domain=").Append(cookie.Domain);
            if (cookie.Expires != DateTime.MinValue)
                sb.Append("; expires=").Append(cookie.Expires.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));
            if (cookie.Secure)
                sb.Append("; secure");
            if (cookie.HttpOnly)
                sb.Append("; httponly");
            return sb.ToString();
        }
    }
}
