namespace Controls.Internal
{
    /// <summary>
    /// Wraps WPF's internal ContextLayoutManager of a dispatcher.
    /// </summary>
    internal sealed class ContextLayoutManager
    {
        internal readonly object LayoutManager;

        internal ContextLayoutManager(object layoutManager)
        {
            LayoutManager = layoutManager;
        }
    }
}
