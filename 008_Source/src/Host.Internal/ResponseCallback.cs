namespace Host.Internal
{
    /// <summary>
    /// Receives the engine's answer to a request sent with Engine.SendRequest (null when the engine is gone).
    /// </summary>
    internal delegate void ResponseCallback( IResponse response );
}
