namespace Host.Internal
{
    /// <summary>Base class of the loggers.</summary>
    internal abstract class LoggerBase
    {
    }
}
