/*
 * Holds cookies keyed by name, compared without regard to case, and can be filled by parsing a
 * Cookie header whose items are separated by ';'. Every mutating member drops the cached key and
 * array snapshots and sets a modified flag that HasChanges reports. The header-parsing constructor
 * clears that flag at its end, so a freshly parsed collection reports no changes. When built
 * around an IRefreshable source, Add, Remove, Clear and lookups of an absent name first ask the
 * source to refresh, and an absent name yields a new empty cookie that is added. Conversions lead
 * to System.Net.CookieCollection and from Cookie arrays.
 */
namespace VELTELIX.WebEngine
{
    using Host.Internal;
    using System;
    using System.Collections.Specialized;
    using System.Text;

    /// <summary>
    /// A set of cookie instances.
    /// </summary>
    public sealed class CookieCollection : NameObjectCollectionBase
    {
        /// <summary>
        /// Snapshot built lazily by CopyTo; set to null on every add, remove or clear so the next
        /// copy rebuilds it.
        /// </summary>
        private Cookie[] cookieArray;
        private string[] allKeys;
        /// <summary>
        /// Reported by HasChanges; set by every add, remove and clear.
        /// </summary>
        private bool modified;
        /// <summary>
        /// Only set by the IRefreshable constructor; while null, Get(string) returns null for
        /// absent names instead of creating a cookie.
        /// </summary>
        private IRefreshable source;
        internal CookieCollection( bool readOnly ) : base( System.StringComparer.OrdinalIgnoreCase ) { IsReadOnly = readOnly; }
        /// <summary>
        /// Parses a header such as "a=1; $Path=/x; b=2": each trimmed non-empty item becomes a
        /// Cookie through ParseCookie, and a $Path or $Domain item is applied to the cookie before
        /// it instead of being added, so this example yields two cookies, the first with Path "/x".
        /// </summary>
        internal CookieCollection( string cookieHeader, bool readOnly )
        {
            // posStart holds the header length (0 for null) and posEnd the start of the next item,
            // so the loop runs until the header is used up.
            int posStart = (cookieHeader != null) ? cookieHeader.Length : 0;
            int posEnd = 0;
            Cookie lastCookie = null;

            while (posEnd < posStart)
            {
                int pos;
                for (pos = posEnd; pos < posStart; pos++)
                {
                    char ch = cookieHeader[pos];
                    if (ch == ';') break;
                }
                string cookie = cookieHeader.Substring(posEnd, pos - posEnd).Trim();
                posEnd = pos + 1; // skip ';'

                if (cookie.Length != 0)
                {
                    Cookie nameValue = ParseCookie( cookie );
                    // Parsed cookies start unmodified, since they arrived in the header rather
                    // than being set by code.
                    nameValue.isModified = false;

                    // meta NameValues of form $xxxx apply to the previous cookie
                    if ( lastCookie != null )
                    {
                        string name = nameValue.Name;
                        // Any $-prefixed item after the first cookie is consumed here, and names
                        // other than $Path and $Domain are dropped without effect; a $-item before
                        // any cookie is added as an ordinary cookie.
                        if ( name != null && name.Length > 0 && name[ 0 ] == '$' )
                        {
                            if ( CookieNameMatcher.Matches( name, "$Path" ) )
                                lastCookie.Path = nameValue.Value;
                            else if ( CookieNameMatcher.Matches( name, "$Domain" ) )
                                lastCookie.Domain = nameValue.Value;
                            continue;
                        }
                    }

                    AddInternal( nameValue, true );
                    lastCookie = nameValue;				
                }
            }
            // AddInternal set modified for every parsed cookie, so clearing it makes the parsed
            // state the baseline.
            modified = false;
            // Read-only is applied only after parsing, because BaseAdd rejects additions to a
            // read-only collection.
            IsReadOnly = readOnly;
        }
        internal CookieCollection( IRefreshable source, bool readOnly ) : base( System.StringComparer.OrdinalIgnoreCase ) { this.source = source; IsReadOnly = readOnly; }
        /// <summary>
        /// Takes the text before the first '=' as the name and splits the rest at '&amp;' into
        /// sub-values. For "a=x=1&amp;y=2" the name is "a" and Values gets x=1 and y=2; for "a=1"
        /// Values gets one entry with a null key and value "1"; "flag" becomes a cookie named
        /// "flag" with no value.
        /// </summary>
        internal static Cookie ParseCookie( string text )
        {
            Cookie c = new Cookie();
            int len = (text != null) ? text.Length : 0;
            int posEnd = 0;
            bool needName = true;
            int num = 1;
            while (posEnd < len)
            {
                int end = text.IndexOf('&', posEnd);
                if (end < 0)
                {
                    end = len;
                }
                int sep;
                if (needName)
                {
                    sep = text.IndexOf('=', posEnd);
                    // found '=' in the NameValue pair
                    if (sep >= 0 && sep < end)
                    {
                        c.Name = text.Substring(posEnd, sep - posEnd);
                        posEnd = sep + 1;
                    } // found no '=' that indicates single NameValue ("NAME" without "=VALUE")
                    else if (end == len)
                    {
                        // Reached only when the item contains no '=' and no '&', so the whole text
                        // is the name.
                        c.Name = text;
                        return c;
                    }
                    // If the first segment lacks '=' but an '&' follows, no name is set and that
                    // segment is stored below as an unnamed value.
                    needName = false;
                }
                sep = text.IndexOf('=', posEnd);
                if (sep < 0 && end == len && num == 0)
                {
                    c.Value = text.Substring(posEnd, len - posEnd);
                }
                // found '=' and it is withing current NameValue - explicit NAME="Value"
                else if (sep >= 0 && sep < end)
                {
                    // A '=' inside the current segment splits it into a key and a value.
                    c.Values.Add(text.Substring(posEnd, sep - posEnd), text.Substring(sep + 1, end - sep - 1));
                    num++;
                }
                else
                {
                    // A segment without its own '=' is stored under a null key.
                    c.Values.Add(null, text.Substring(posEnd, end - posEnd));
                    num++;
                }
                posEnd = end + 1;
            }
            return c;
        }
        private void RefreshSource()
        {
            if ( source != null ) source.Refresh();
        }
        internal void MakeReadOnly() { IsReadOnly = true; }
        /// <summary>
        /// 添加一个Cookie对象到CookieCollection集合。 
        /// </summary>
        /// <param name="cookie">将被添加到集合中的cookie对象</param>
        public void Add(Cookie cookie)
        {
            if (cookie == null) return;

            // The source is asked to refresh before the collection changes.
            RefreshSource();

            AddInternal(cookie, true);
        }

        internal void AddInternal( Cookie cookie, bool isNew )
        {
            // Any change makes the cached snapshots stale.
            cookieArray = null;
            allKeys = null;

            //if adding a cookie (not just updating one) flag it as added
            if ( isNew )
            {
                // New cookies are appended with BaseAdd, which keeps an earlier entry of the same
                // name rather than replacing it.
                cookie.IsAdded = true;
                BaseAdd( cookie.Name, cookie );
            }
            else
            {
                // Updating replaces the first entry of that name, or adds one if none exists, and
                // marks the cookie modified only when an entry already existed.
                if ( BaseGet( cookie.Name ) != null )
                    cookie.isModified = true;
                BaseSet( cookie.Name, cookie );               
            }
            modified = true;
        }

        /// <summary>
        /// 清除CookieCollection
        /// </summary>
        public void Clear() { ClearInternal(); modified = true; }

        /// <summary>
        ///  Copies the elements of the CookieCollection to an Array, 
        ///  starting at a specific index
        /// </summary>
        public void CopyTo( Array array, int index )
        {
            // Copies from the cached array, rebuilding it in index order after a change has
            // cleared it.
            if ( cookieArray == null )
            {
                int cnt = Count;
                cookieArray = new Cookie[ cnt ];
                for ( int i = 0 ; i < cnt ; i++ )
                    cookieArray[ i ] = Get( i );
            }
            cookieArray.CopyTo( array, index );
        }

        /// <summary>
        /// 获得一个Cookie byIndex
        /// </summary>
        public Cookie Get( int index ) { return ( Cookie ) BaseGet( index ); }

        /// <summary>
        /// 通过Cookie名得到Cookie对象
        /// </summary>
        public Cookie Get( string name )
        {
            Cookie c = ( Cookie ) BaseGet( name );
            // For a source-backed collection a missing name is created empty and added, so this
            // lookup does not return null there and it changes the collection.
            if ( c == null && source != null )
            {
                c = new Cookie( name );
                RefreshSource();
                AddInternal( c, true );
		    }
		    return c;
        }
        internal string GetKey( int index ) { return BaseGetKey( index ); }
        internal Cookie GetCookieByName( string name ) { return ( Cookie ) BaseGet( name ); }
        /// <summary>
        /// 从集合中删除一个Cookie对象
        /// </summary>
        public void Remove( string name ) { RefreshSource(); RemoveInternal( name ); }
        internal void RemoveInternal( string name )
        {
            cookieArray = null;
            allKeys = null;
            BaseRemove( name );
            modified = true;
        }
        internal void ClearInternal()
        {
            RefreshSource();
            cookieArray = null;
            allKeys = null;
            BaseClear();
            modified = true;
        }

        /// <summary>
        /// Gets all the keys in the cookie collection.
        /// </summary>
        public string[] AllKeys {
            get
            {
                if ( allKeys == null )
                    allKeys = BaseGetAllKeys();
                return allKeys;
            }
        }
        internal bool HasChanges() { return modified; }
        /// <summary>
        /// 返回一个cookie实例
        /// </summary>
        public Cookie this[ string name ] { get { return Get( name ); } }
        /// <summary>
        /// 返回一个cookie实例
        /// </summary>
        public Cookie this[ int index ] { get { return Get( index ); } }

        /// <summary>
        /// Returns the equivalent of this instance in .NET.
        /// </summary>
        public static implicit operator System.Net.CookieCollection(CookieCollection src)
        {
            System.Net.CookieCollection dest = new System.Net.CookieCollection();

            // Each entry goes through Cookie's implicit conversion to System.Net.Cookie.
            for (int i = 0; i < src.Count; i++)
            {
                Cookie item = src[i];
                System.Net.Cookie netItem = item;
                dest.Add(netItem);
            }

            return dest;
        }

        /// <summary>
        /// Implicitly converts to a cookie collection.
        /// </summary>
        public static implicit operator CookieCollection(Cookie[] cookies)
        {
            // Add skips null entries of the array; the result is made read-only only after all
            // adds.
            CookieCollection cc = new CookieCollection(false);
            foreach (Cookie cookie in cookies) cc.Add(cookie);
            cc.MakeReadOnly();
            return cc;
        }

        /// <summary>
        /// Returns a string representation of a this object.
        /// </summary>
        /// <returns>
        /// A string representation of this object.
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                // Each line is name=value only, without domain, path or other attributes.
                string Values = this[i].ToString();
                sb.AppendLine(Values);
            }
            return sb.ToString();
        }
    }
}
