/*
 * Caches per-account identity entries for a process-wide lookup. GetOrCreate returns a fresh entry
 * carrying only the subject when one is given. Otherwise it builds a key from the account SID, the
 * trust flag, the proxy and the persistence flag, and reuses or stores the matching entry under a
 * lock on the type. Callers then read the stored token, flags and proxy through the properties.
 */
namespace Host.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Security.Principal;

    class IdentityCache
    {
        object subject;
        WindowsIdentity identity;
        string cacheKey;
        string userName;
        IntPtr token;
        bool isTrusted;
        bool isPersistent;
        VELTELIX.Base.ProxyInfo proxy;

        private IdentityCache( object subject, string userName, IntPtr token, bool isTrusted, bool isPersistent, VELTELIX.Base.ProxyInfo proxy )
        {
            this.subject = subject;
            this.userName = userName;
            this.token = token;
            this.isTrusted = isTrusted;
            this.isPersistent = isPersistent;
            this.proxy = proxy;
        }

        /// <summary>
        /// Static, so every caller shares it; the class only adds entries here and nothing in it
        /// removes them.
        /// </summary>
        static Dictionary<string, IdentityCache> cache = new Dictionary<string, IdentityCache>();
        public static IdentityCache GetOrCreate( object subject, WindowsIdentity identity, bool isTrusted, bool isPersistent, VELTELIX.Base.ProxyInfo proxy )
        {

            // A non-null subject bypasses the cache entirely, and identity, isTrusted,
            // isPersistent and proxy are ignored for that call.
            if ( subject != null )
            {
                return new IdentityCache(subject, null, IntPtr.Zero,false,false,null);
            }
            lock ( typeof( IdentityCache ) )
            {

                // The key grows as parts are appended: "<sid>,True", then "<sid>,True,<proxy>"
                // when a proxy is given, then ",True" once more when persistent; false persistence
                // adds nothing.
                string key = string.Format("{0},{1}",identity.User, isTrusted);
                if ( proxy != null ) key = string.Format( "{0},{1}", key, proxy.ToString() );
                if (isPersistent) key = string.Format( "{0},{1}", key, isPersistent);
                if ( !cache.TryGetValue( key, out var cacheInfo ) )
                {
                    cacheInfo = new IdentityCache( null, identity.User.ToString(), identity.Token,isTrusted,isPersistent , proxy);
                    // The constructor takes no identity, so it is assigned here, only for cached
                    // entries.
                    cacheInfo.identity = identity;
                    cacheInfo.cacheKey = key;
                    cache[ key ] = cacheInfo;
                }
                return cacheInfo;
            }
        }
        public object  Subject{
            get{return subject;}
        }
        public string CacheKey {
            get { return cacheKey; }
        }
        public IntPtr Token {
            get { return token; }
        }
        public bool IsTrusted {
            get { return isTrusted; }
        }
        public bool IsPersistent {
            get { return isPersistent; }
        }
        public VELTELIX.Base.ProxyInfo Proxy {
            get { return proxy; }
        }
    }
}
