namespace VELTELIX.WebEngine
{
    using System;
    using System.Collections.Specialized;
    using System.Globalization;

    /// <summary>
    /// Describes a cookie.
    /// </summary>
    public sealed class Cookie
    {
        internal bool IsAdded;
        internal bool isModified;// True if the cookie is modified
        private string domain; // Domain=VALUE ; Sets the domain to which the cookie is sent.
        private bool hasExpires; // 是否设置了到期时间
        private DateTime expires; // Expires=DATE ; Sets the expiry date (timestamp) for the cookie.
        private bool httpOnly; // HttpOnly          ; Prevents the cookie from being accessed by client side scripts.
        private Host.Internal.CookieValueStore values;
        private string name; // Cookieは名前をもつ
        private string path;// Path=PATH        ; Sets the path that must exist in the requested URL for the browser to send the Cookie header.
        private bool secure; // Secure            ; Sets the cookie to only be transmitted across a secure HTTPS connection
        private string rawValue; // The cookie value if there is no '=' or '&' string
        internal Cookie() { path = "/"; isModified = true; }

        /// <summary>
        /// 构建名字为name、值为空的cookie。
        /// </summary>
        /// <param name="name">Cookie的名字，不能为空。</param>
        public Cookie( string name ) { path = "/"; this.name = name; isModified = true; }

        /// <summary>
        /// 构建一个Cookie
        /// </summary>
        /// <param name="name">Cookie的名字，不能为空。</param>
        /// <param name="value">Cookie的值，如果值中包含'='或者'&amp;', 将被认作是kev-value对构成的一个name-value集合。</param>
        public Cookie( string name, string value ) { path = "/"; this.name = name; rawValue = value; isModified = true; }

        internal static Cookie Parse( string text )
        {
            if ( string.IsNullOrEmpty( text ) ) return null;

            string[] items = text.Split( new char[] { ';' } );
            if ( items.Length < 1 ) return null;
            string key, value;
            if ( TrySplit( items[ 0 ], out key, out value ) )
            {
                Cookie cookie = new Cookie();
                cookie.name = key;
                cookie.rawValue = value;
                for ( int i = 1 ; i < items.Length ; i++ )
                {
                    text = items[ i ].Trim();
                    if ( text == "HttpOnly" )
                    {
                        cookie.httpOnly = true;
                        continue;
                    }
                    if ( string.Equals( text, "secure", StringComparison.OrdinalIgnoreCase ) )
                    {
                        cookie.secure = true;
                        continue;
                    }
                    if ( TrySplit( text, out key, out value ) )
                    {
                        if ( key != null ) key = key.ToLower();
                        if ( key == "expires" ) 
                            cookie.Expires = ParseExpires( value );
                        else if ( key == "path" ) 
                            cookie.path = value;
                        else if ( key == "domain" ) 
                            cookie.domain = value;
                    }
                }
                return cookie;
            }
            return null;
        }

        // 解析出等号左右的部分，比如 DEBUG=; path=/; expires=Sat, 01-Jan-2000 00:00:00 GMT;
        private static bool TrySplit( string text, out string key, out string value )
        {
            key = CutAt( ref text, '=' );
            value = key != null ? text : null;
            return key != null;
        }

        // 返回DateTime.MinValue表示格式不正确
        private static DateTime ParseExpires( string text )
        {
            if ( CutAt( ref text, ',' ) == null ) return DateTime.MinValue; // 去掉星期部分，比如 Sat, 01-Jan-2000 00:00:00 GMT
            text = text.ToLower();
            if ( !text.EndsWith( "gmt" ) ) return DateTime.MinValue; //必须是GMT timestamp
            text = text.Substring( 0, text.Length - 3 ); // 01-Jan-2000 00:00:00
            text = text.Trim(); //这个函数不是locale bound的因为所有的web服务器都使用三位的英文

            DateTime datetime;
            return DateTime.TryParseExact( text, "dd-MMM-yyyy HH':'mm':'ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out datetime ) ? datetime : DateTime.MinValue;
        }

        private static string CutAt(ref string text, char separator)
        {
            int pos = text.IndexOf(separator);
            if (pos < 0)
                return null;

            string key = text.Substring(0, pos);
            text = text.Substring(pos + 1);
            return key;
        }

        /// <summary>
        /// Returns a string representation of a this object.
        /// </summary>
        /// <returns>
        /// A string representation of this object.
        /// </returns>
        public override string ToString() { return Serialize(false); }

        internal string Serialize(bool includeAttributes)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(name))
            {
                sb.Append(name);
                sb.Append('=');
            }

            if ( values != null )
                sb.Append( values._ToString( false ) );
            else if ( rawValue != null )
                sb.Append( rawValue );

            if (includeAttributes)
            {
                if (!string.IsNullOrEmpty(domain))
                {
                    sb.Append("; domain=");
                    sb.Append(domain);
                }

                if ( hasExpires && expires != DateTime.MinValue )
                {
                    sb.Append( "; expires=" );
                    sb.Append( Host.Internal.DateFormatter.Format( expires ) );
                }

                if (!string.IsNullOrEmpty(path))
                {
                    sb.Append("; path=");
                    sb.Append(path);
                }

                if (secure) sb.Append("; secure");
                if (httpOnly) sb.Append("; HttpOnly");
            }
            return sb.ToString();
        }

        /// <summary>
        /// SCookie的作用域
        /// </summary>
        public string Domain { get { return domain; } set { domain = value; isModified = true; } }
        /// <summary>
        /// SCookie有效期
        /// </summary>
        public DateTime Expires {
            get { return hasExpires ? expires : DateTime.MinValue; }
            set { expires = value; hasExpires = true; isModified = true; }
        }
        /// <summary>
        /// 如果Cookie以name=value;age=xx这种方式构成的话，这个属性可用来知道Key-value对是否存在
        /// </summary>
        public bool HasKeys { get { return Values.HasKeys(); } }
        /// <summary>
        /// HTTP only的cookie在网页里通过SCRIPT语言无法访问
        /// </summary>
        public bool HttpOnly { get { return httpOnly; } set { httpOnly = value; isModified = true; } }
        /// <summary>
        /// 如果Cookie以name=value;age=xx这种方式构成的话，返回键值为key的Key-value值
        /// </summary>
        public string this[ string key ] { get { return Values[ key ]; } set { Values[ key ] = value; isModified = true; } }
        /// <summary>
        /// Cookie的名字
        /// </summary>
        public string Name { get { return name; } set { name = value; isModified = true; } }

        /// <summary>
        /// Cookie的路径
        /// </summary>
        public string Path { get { return path; } set { path = value; isModified = true; } }

        /// <summary>
        /// 指示Cookie是否安全：如果安全，则Cookie只在HTTPS构成的SSL链接上可用
        /// </summary>
        public bool Secure { get { return secure; } set { secure = value; isModified = true; } }

        /// <summary>
        /// Cookie的值
        /// </summary>
        public string Value {
            get
            {
                return values != null ? values._ToString( false ) : rawValue;
            }
            set {
                if ( values != null )
                {
                    values.ClearValues();
                    values.Add( null, value );
                }
                else rawValue = value;
                isModified = true;
            }
        }

        /// <summary>
        /// Values是一个Cookie中的Key-Value集合，每一个Key-value对构成一个NameValue
        /// </summary>
        public NameValueCollection Values {
            get
            {
                if ( values == null )
                {
                    values = new Host.Internal.CookieValueStore();
                    if ( rawValue != null )
                    {
                        if ( rawValue.IndexOf( '&' ) >= 0 || rawValue.IndexOf( '=' ) >= 0 )
                            values.Parse( rawValue );
                        else
                            values.Add( null, rawValue );
                        rawValue = null;
                    }
                }
                isModified = true;
                return values;
            }
        }

        /// <summary>
        /// Implicitly converts to a System.Net.Cookie object.
        /// </summary>
        public static implicit operator System.Net.Cookie(Cookie src)
        {
            System.Net.Cookie ok = new System.Net.Cookie();
            ok.Domain = src.Domain;
            ok.Expires = src.Expires;
            ok.HttpOnly = src.HttpOnly;
            ok.Name = src.Name;
            ok.Path = src.Path;
            ok.Secure = src.Secure;
            ok.Value = src.Value;
            return ok;
        }

        /// <summary>
        /// Creates a deep copy of this instance.
        /// </summary>
        /// <returns></returns>
        public Cookie Clone() { string s = Serialize(true); Cookie c = Parse(s); c.Domain = Domain; return c; }
    }
}
