/*
 * Converts System.Net cookies between three forms: field-by-field copies, a binary stream and the
 * tab-separated curl cookie-file line. WriteCookies and ReadCookies are a pair and must keep the
 * same field order: a presence flag, a count, then HttpOnly, domain, path, name, value, expiry
 * ticks, Secure and Version for each cookie. ParseCookie and FormatCookie are the text pair, with
 * the expiry held as whole seconds since the Unix epoch and HttpOnly shown as a line prefix.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Net;
using System.IO;
using VELTELIX.Base;
using Pdf.Internal;
using Host.Internal;
namespace Pdf.Internal
{
    class CookieUtil
    {
        /// <summary>
        /// Base for the expiry column of curl lines; its Kind is Unspecified, so AddSeconds and
        /// subtraction do no time-zone conversion.
        /// </summary>
        static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

        public static CookieCollection CopyCookies(CookieCollection source)
        {
            // A null source gives null rather than an empty collection.
            if (source == null) return null;
            CookieCollection result = new CookieCollection();
            foreach (Cookie cookie in source)
            {
                // Copies the same eight properties that WriteCookies stores, so a copy and a
                // stream round trip hold the same data.
                Cookie copy = new Cookie();
                copy.HttpOnly = cookie.HttpOnly;
                copy.Domain = cookie.Domain;
                copy.Path = cookie.Path;
                copy.Name = cookie.Name;
                copy.Value = cookie.Value;
                copy.Expires = cookie.Expires;
                copy.Secure = cookie.Secure;
                copy.Version = cookie.Version;
                result.Add(copy);
            }
            return result;
        }
        public static void WriteCookies(IStringSink writer, CookieCollection cookies)
        {
            // Null and empty are both written as a single false flag, so ReadCookies returns null
            // for either.
            if (cookies == null || cookies.Count == 0) { writer.Write(false); return; }
            writer.Write(true);
            writer.Write(cookies.Count);
            for (int i = 0; i < cookies.Count; i++)
            {
                Cookie cookie = cookies[i];
                writer.Write(cookie.HttpOnly);
                CookieStringIO.WriteString(writer, cookie.Domain);
                CookieStringIO.WriteString(writer, cookie.Path);
                CookieStringIO.WriteString(writer, cookie.Name);
                CookieStringIO.WriteString(writer, cookie.Value);
                writer.Write(cookie.Expires.Ticks);
                writer.Write(cookie.Secure);
                writer.Write(cookie.Version);
            }
        }
        /// <summary>
        /// Loads cookies from a BinaryReader.
        /// </summary>
        public static CookieCollection ReadCookies(BinaryReader reader)
        {
            if (!reader.ReadBoolean())
                return null;
            CookieCollection result = new CookieCollection();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Cookie cookie = new Cookie();
                cookie.HttpOnly = reader.ReadBoolean();
                cookie.Domain = CookieStringIO.ReadString(reader);
                cookie.Path = CookieStringIO.ReadString(reader);
                cookie.Name = CookieStringIO.ReadString(reader);
                cookie.Value = CookieStringIO.ReadString(reader);
                cookie.Expires = new DateTime(reader.ReadInt64());
                cookie.Secure = reader.ReadBoolean();
                cookie.Version = reader.ReadInt32();
                result.Add(cookie);
            }
            return result;
        }

        /// <summary>
        /// Loads a cookie from a curl(libcurl) format string.
        /// </summary>
        public static Cookie ParseCookie(string line)
        {
            Cookie cookie = new Cookie();
            // The prefix marks an HttpOnly cookie; its ten characters are cut off before splitting
            // so the domain becomes the first field.
            if (line.StartsWith("#HttpOnly_"))
            {
                cookie.HttpOnly = true;
                line = line.Substring(10);
            }
            // Fields in order are domain, a flag that is not read, path, secure, expiry seconds,
            // name and value; a line with fewer than seven fields gives null.
            string[] fields = line.Split('\t');
            if (fields.Length >= 7)
            {
                cookie.Domain = fields[0];
                // The path is unescaped here and escaped again in FormatCookie, so a path with
                // spaces survives a round trip.
                cookie.Path = Uri.UnescapeDataString(fields[2]);
                cookie.Secure = fields[3] == "TRUE";
                if (!string.IsNullOrEmpty(fields[4]))
                {
                    try
                    {
                        // A number that cannot be parsed, or one too large for AddSeconds, is
                        // swallowed by the empty catch and leaves Expires at its default; for
                        // example "86400" sets Expires to one day after the epoch.
                        long seconds = long.Parse(fields[4], System.Globalization.CultureInfo.InvariantCulture);
                        cookie.Expires = UnixEpoch.AddSeconds(seconds);
                    }
                    catch
                    {
                    }
                }
                cookie.Name = fields[5];
                cookie.Value = fields[6];
                return cookie;
            }
            return null;
        }
        /// <summary>
        /// Converts a Cookie to a curl(libcurl) format string.
        /// </summary>
        public static string FormatCookie(Cookie cookie)
        {
            if (string.IsNullOrEmpty(cookie.Name) || string.IsNullOrEmpty(cookie.Value))
                throw new Exception("Cookie must at least has a name and a value.");
            if (cookie.Value.IndexOf(',') >= 0 || cookie.Value.IndexOf(';') >= 0)
                throw new Exception("Cookie's Value can not contain semicolon or comma.");
            // "0" is kept for an unset (MinValue) expiry and for any expiry at or before the
            // epoch; an expiry 90.7 seconds after the epoch becomes "90" because the cast
            // truncates.
            string expires = "0";
            if (cookie.Expires != DateTime.MinValue)
            {
                long seconds = (long)(cookie.Expires - UnixEpoch).TotalSeconds;
                if (seconds > 0)
                    expires = seconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            // Columns mirror ParseCookie; the second column is always TRUE, an empty domain
            // becomes "." and an empty path "/".
            return string.Format("{0}{1}\t{2}\t{3}\t{4}\t{5:r}\t{6}\t{7}",
                cookie.HttpOnly ? "#HttpOnly_" : string.Empty,
                string.IsNullOrEmpty(cookie.Domain) ? "." : cookie.Domain,
                "TRUE",
                string.IsNullOrEmpty(cookie.Path) ? "/" : Uri.EscapeUriString(cookie.Path),
                cookie.Secure ? "TRUE" : "FALSE",
                expires,
                cookie.Name,
                cookie.Value);
        }
    }
}
