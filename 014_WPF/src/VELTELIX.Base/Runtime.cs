namespace VELTELIX.Base
{
    /// <summary>
    /// Runtime settings shared by the products.
    /// </summary>
    public static class Runtime
    {
        /// <summary>
        /// Gets or sets the UI culture name used to load the string resources; null means the
        /// current thread's UI culture.
        /// </summary>
        public static string UICultureName { get; set; }
    }
}
