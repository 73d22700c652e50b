namespace Host.Internal
{
    using System;
    using System.Collections.Specialized;
    using System.Text;

    /// <summary>
    /// The name/value pairs of a cookie value ("a=1&amp;b=2").
    /// </summary>
    internal class CookieValueStore : NameValueCollection
    {
        public CookieValueStore() : base( StringComparer.OrdinalIgnoreCase ) { }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        internal void ClearValues() { Clear(); }

        /// <summary>
        /// Fills the collection from a cookie value ("a=1&amp;b=2"; an item without '=' has a null name).
        /// </summary>
        internal void Parse( string text )
        {
            foreach ( string item in text.Split( '&' ) )
            {
                int pos = item.IndexOf( '=' );
                if ( pos >= 0 ) Add( item.Substring( 0, pos ), item.Substring( pos + 1 ) );
                else Add( null, item );
            }
        }

        /// <summary>
        /// Joins the pairs back into a cookie value.
        /// </summary>
        internal string _ToString( bool urlEncode )
        {
            StringBuilder sb = new StringBuilder();
            for ( int i = 0 ; i < Count ; i++ )
            {
                string key = GetKey( i );
                string[] values = GetValues( i );
                if ( values == null ) values = new string[] { null };
                foreach ( string value in values )
                {
                    if ( sb.Length > 0 ) sb.Append( '&' );
                    if ( key != null )
                    {
                        sb.Append( urlEncode ? Uri.EscapeDataString( key ) : key );
                        sb.Append( '=' );
                    }
                    if ( value != null ) sb.Append( urlEncode ? Uri.EscapeDataString( value ) : value );
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Compares cookie attribute names ("$Path", "$Domain").
    /// </summary>
    internal static class CookieNameMatcher
    {
        internal static bool Matches( string name, string expected )
        {
            return string.Equals( name, expected, StringComparison.OrdinalIgnoreCase );
        }
    }

    /// <summary>
    /// Formats a cookie's expiry date the way Cookie.Parse reads it back ("Sat, 01-Jan-2000 00:00:00 GMT").
    /// </summary>
    internal static class DateFormatter
    {
        internal static string Format( DateTime value )
        {
            return value.ToUniversalTime().ToString( "ddd, dd-MMM-yyyy HH':'mm':'ss 'GMT'", System.Globalization.DateTimeFormatInfo.InvariantInfo );
        }
    }
}
