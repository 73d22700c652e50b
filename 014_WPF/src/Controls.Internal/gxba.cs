namespace Controls.Internal
{
    /// <summary>
    /// Wraps WPF's internal ContextLayoutManager of a dispatcher.
    /// </summary>
    internal sealed class gxba
    {
        internal readonly object LayoutManager;

        internal gxba(object layoutManager)
        {
            LayoutManager = layoutManager;
        }
    }
}
