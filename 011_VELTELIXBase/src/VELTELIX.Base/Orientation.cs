namespace VELTELIX.Base
{
    /// <exclude/>
    public enum Orientation
    {
        /// <summary>
        /// Horizontal orientation.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical orientation.
        /// </summary>
        Vertical,

        /// <summary>
        /// Landscape page orientation (pages wider than high).
        /// </summary>
        Landscape
    }
}
