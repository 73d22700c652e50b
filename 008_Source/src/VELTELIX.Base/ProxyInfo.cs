namespace VELTELIX.Base
{
    using System;

    /// <summary>
    /// Describes the proxy server an engine uses.
    /// </summary>
    public class ProxyInfo
    {
        private ProxyType type;
        private string hostName;
        private int port;
        private string bypass;
        private bool useDirect;

        /// <summary>
        /// Creates a proxy setting that connects directly, bypassing any system proxy.
        /// </summary>
        public ProxyInfo() { useDirect = true; }

        /// <summary>
        /// Creates a proxy setting for the given server.
        /// </summary>
        public ProxyInfo( ProxyType type, string hostName, int port )
        {
            if ( string.IsNullOrEmpty( hostName ) ) throw new ArgumentException( "hostName" );
            this.type = type;
            this.hostName = hostName;
            this.port = port;
        }

        /// <summary>
        /// Gets whether connections go directly to the server.
        /// </summary>
        public bool UseDirect { get { return useDirect; } }

        /// <summary>
        /// Gets the proxy type.
        /// </summary>
        public ProxyType Type { get { return type; } }

        /// <summary>
        /// Gets the proxy server's host name.
        /// </summary>
        public string HostName { get { return hostName; } }

        /// <summary>
        /// Gets the proxy server's port.
        /// </summary>
        public int Port { get { return port; } }

        /// <summary>
        /// Gets or sets the hosts that bypass the proxy, separated by spaces, commas or semicolons.
        /// </summary>
        public string Bypass { get { return bypass; } set { bypass = value; } }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        public ProxyInfo Clone() { return ( ProxyInfo ) MemberwiseClone(); }

        /// <summary>
        /// Returns the proxy as a URI-like string (used as a cache key).
        /// </summary>
        public override string ToString()
        {
            if ( useDirect ) return "direct://";
            return string.Format( "{0}://{1}:{2};{3}", type.ToString().ToLower(), hostName, port, bypass );
        }
    }
}
