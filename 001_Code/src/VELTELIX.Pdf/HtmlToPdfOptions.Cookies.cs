using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;

namespace VELTELIX.Pdf
{
    public partial class HtmlToPdfOptions : IServiceProvider
    {
        /// <summary>
        /// VELTELIX.Web's ASPXToPDF asks for the handler that takes the page's forms authentication and session
        /// cookies as "ASPCOOKIE2:" followed by one Set-Cookie style line a cookie; they join <see cref="Cookies"/>.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType != typeof(DoWorkEventArgs))
                return null;
            return new DoWorkEventHandler(delegate(object sender, DoWorkEventArgs e) { AddCookieLines(e.Argument as string); });
        }

        private void AddCookieLines(string text)
        {
            const string prefix = "ASPCOOKIE2:";
            if (text == null || !text.StartsWith(prefix, StringComparison.Ordinal))
                return;
            foreach (string line in text.Substring(prefix.Length).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split(';');
                int eq = parts[0].IndexOf('=');
                if (eq <= 0)
                    continue;
                Cookie cookie = new Cookie(parts[0].Substring(0, eq).Trim(), parts[0].Substring(eq + 1).Trim());
                for (int i = 1; i < parts.Length; i++)
                {
                    string attribute = parts[i].Trim();
                    int at = attribute.IndexOf('=');
                    string value = at < 0 ? null : attribute.Substring(at + 1);
                    DateTime expires;
                    switch ((at < 0 ? attribute : attribute.Substring(0, at)).ToLowerInvariant())
                    {
                        case "path": cookie.Path = value; break;
                        case "domain": cookie.Domain = value; break;
                        case "secure": cookie.Secure = true; break;
                        case "httponly": cookie.HttpOnly = true; break;
                        case "expires":
                            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out expires))
                                cookie.Expires = expires;
                            break;
                    }
                }
                Cookies.Add(cookie);
            }
        }
    }
}
