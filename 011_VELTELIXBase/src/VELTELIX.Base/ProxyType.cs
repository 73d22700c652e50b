namespace VELTELIX.Base
{
    /// <exclude/>
    /// <summary>
    /// The type of a proxy configuration.
    /// </summary>
    public enum ProxyType
    {
        HTTP,
        HTTPS,
        Socks4,
        Socks4A,
        Socks5,
    }
}
