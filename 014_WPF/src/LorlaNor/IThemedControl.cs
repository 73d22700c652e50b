namespace LorlaNor
{
    /// <summary>
    /// Marks a control whose look comes from the LorlaNor themes (Themes/Generic.xaml).
    /// </summary>
    public interface IThemedControl
    {
    }
}
