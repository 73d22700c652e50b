// Part of the stand-in for the native Chromium engine of VELTELIX.WebEngine (see StandInEngine.cs).
namespace StandIn
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using VELTELIX.WebEngine;

    /// <summary>
    /// The engine's cookies, in memory, matched to URLs by domain, path, secure flag and expiry.
    /// </summary>
    internal class CookieJar
    {
        private readonly List<Cookie> cookies = new List<Cookie>();

        public Cookie[] Get(string url, bool includeHttpOnly)
        {
            Uri uri = url == null ? null : new Uri(url);
            List<Cookie> result = new List<Cookie>();
            lock (cookies)
            {
                cookies.RemoveAll(c => c.Expires != DateTime.MinValue && c.Expires < DateTime.Now);
                foreach (Cookie c in cookies)
                {
                    if (!includeHttpOnly && c.HttpOnly) continue;
                    if (uri == null || Matches(c, uri)) result.Add(Copy(c));
                }
            }
            return result.ToArray();
        }

        public bool Set(string url, Cookie cookie)
        {
            if (string.IsNullOrEmpty(cookie.Name)) return false;
            Uri uri = new Uri(url);
            Cookie stored = Copy(cookie);
            if (string.IsNullOrEmpty(stored.Domain)) stored.Domain = uri.Host;
            else if (!DomainMatches(stored.Domain, uri.Host)) return false;
            if (string.IsNullOrEmpty(stored.Path)) stored.Path = DefaultPath(uri.AbsolutePath);
            lock (cookies)
            {
                cookies.RemoveAll(c => c.Name == stored.Name && SameDomain(c.Domain, stored.Domain) && c.Path == stored.Path);
                if (stored.Expires == DateTime.MinValue || stored.Expires > DateTime.Now) cookies.Add(stored);
            }
            return true;
        }

        public void Delete(string url, string name)
        {
            Uri uri = url == null ? null : new Uri(url);
            lock (cookies) cookies.RemoveAll(c => (name == null || c.Name == name) && (uri == null || Matches(c, uri)));
        }

        /// <summary>
        /// The Cookie header for a request to the URL (null if it has none): the cookies that match, then the
        /// request's own Cookie header (may be null), whose cookies stand in place of those of the same names.
        /// </summary>
        public string GetHeader(Uri uri, string own)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Cookie c in Get(uri.AbsoluteUri, true))
            {
                if (own != null && Regex.IsMatch(own, @"(^|;)\s*" + Regex.Escape(c.Name) + @"\s*=")) continue;
                if (sb.Length > 0) sb.Append("; ");
                sb.Append(c.Name).Append('=').Append(c.Value);
            }
            if (!string.IsNullOrEmpty(own)) sb.Append(sb.Length > 0 ? "; " : string.Empty).Append(own);
            return sb.Length == 0 ? null : sb.ToString();
        }

        private static Cookie Copy(Cookie c)
        {
            Cookie copy = new Cookie(c.Name, c.Value);
            copy.Domain = c.Domain;
            copy.Path = c.Path;
            copy.Secure = c.Secure;
            copy.HttpOnly = c.HttpOnly;
            if (c.Expires != DateTime.MinValue) copy.Expires = c.Expires;
            return copy;
        }

        private static bool Matches(Cookie c, Uri uri)
        {
            if (c.Secure && uri.Scheme != Uri.UriSchemeHttps) return false;
            if (!DomainMatches(c.Domain, uri.Host)) return false;
            string path = string.IsNullOrEmpty(c.Path) ? "/" : c.Path, requested = uri.AbsolutePath;
            // RFC 6265 5.1.4: the same path, or a prefix of it that ends at a '/'.
            return requested.StartsWith(path, StringComparison.Ordinal)
                && (requested.Length == path.Length || path.EndsWith("/") || requested[path.Length] == '/');
        }

        /// <summary>The path a cookie set without one gets (RFC 6265 5.1.4): the URL's path up to its last '/'.</summary>
        private static string DefaultPath(string path)
        {
            int last = path.LastIndexOf('/');
            return last <= 0 ? "/" : path.Substring(0, last);
        }

        private static bool DomainMatches(string domain, string host)
        {
            string d = domain.TrimStart('.');
            return string.Equals(host, d, StringComparison.OrdinalIgnoreCase)
                || host.EndsWith("." + d, StringComparison.OrdinalIgnoreCase);
        }

        private static bool SameDomain(string a, string b)
        {
            return string.Equals((a ?? "").TrimStart('.'), (b ?? "").TrimStart('.'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
