namespace VELTELIX.WebEngine
{
    using System;

    /// <summary>
    /// Provides methods to manage cookies.
    /// </summary>
    public sealed class CookieManager
    {
        readonly Engine engine;
        internal CookieManager( Engine engine ) { this.engine = engine; }
        /// <summary>
        /// Returns all cookies from a given URL.
        /// </summary>
        /// <param name="url">The URL. an exact URL will return all cookies that should be sent to that URL. Explicitly-specified port number will not be considered in the URL matching. No wildcards are supported.</param>
        /// <param name="includeHttpOnly">It true, HttpOnly cookies will also be returned.</param>
        public Cookie[] GetCookies( string url = null, bool includeHttpOnly = true ) { return engine.ReadCookies( url, includeHttpOnly ); }
        /// <summary>
        /// Sets a cookie for the given URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="cookie">The cookie to set.</param>
        public bool SetCookie( string url, Cookie cookie ) { return engine.WriteCookie( url, cookie ); }
        /// <summary>
        /// Sets a cookie. 
        /// </summary>
        /// <param name="cookie">The cookie to set. To set up a cookie completely, you'll need to provide correct values for the Name, Value, Domain, Path, and Secure properties on the cookie.</param>
        public bool SetCookie( Cookie cookie )
        {
            if ( string.IsNullOrEmpty( cookie.Domain ) )
                throw new ArgumentException( "The cookie's Domain must be set." );

            string domain = cookie.Domain;
            if ( domain[ 0 ] == '.' ) domain = "www" + domain;
            string path = cookie.Path;
            if ( string.IsNullOrEmpty( path ) ) path = "/";
            string url = $"{(cookie.Secure ? "https" : "http")}://{domain}{path}";

            return SetCookie( url, cookie );
        }
        /// <summary>
        /// Clears all cookies.
        /// </summary>
        /// <param name="url">If not null, only the cookies sent to the given URL will be cleared (See GetCookies method for url matching rules.). NOTE: only exact domain/path match is currently supported; any wildcards will be ignored.</param>
        /// <param name="name">If not null, only the cookies whose name matches this parameter will be deleted.</param>
        public void DeleteCookies(string url = null, string name = null) { engine.DeleteCookies( url, name ); }
        /// <summary>
        /// Flushes the cookie store to disk immediately. This may be useful in cases where cookies change a lot and you want to check the cookies on disk.
        /// </summary>
        public void FlushCookieStore() { engine.FlushCookieStore(); }
    }
}
