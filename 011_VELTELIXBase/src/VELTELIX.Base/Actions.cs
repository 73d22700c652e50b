namespace VELTELIX.Base
{
    /// <summary>
    /// Delegate to a method that takes no arguments and returns an object.
    /// </summary>
    public delegate object ActionWithResult();

    /// <summary>
    /// Delegate to a method that takes one argument and returns nothing.
    /// </summary>
    /// <typeparam name="T">The type of the argument.</typeparam>
    /// <param name="arg">The argument.</param>
    public delegate void Action<T>(T arg);
}
