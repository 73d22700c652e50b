namespace Controls.Internal
{
    /// <summary>
    /// Placeholder bookkeeping of a control. DropDown and DockViewCollection each create one but
    /// call none of its members, so it has none here.
    /// </summary>
    internal sealed class PlaceholderHelper
    {
    }
}
