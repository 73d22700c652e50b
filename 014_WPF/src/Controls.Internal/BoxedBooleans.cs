/*
 * Maps a bool to one of two shared boxed objects, so repeated calls return the same instances.
 */
namespace Controls.Internal
{
  internal static class BoxedBooleans
  {
    #region Methods

    internal static object GetBoxed(bool value)
    {
      return value ? TrueValue : FalseValue;
    }

    #endregion

    #region Other Members

    /// <summary>
    /// Both fields are writable statics, so reassigning one changes what GetBoxed returns
    /// everywhere.
    /// </summary>
    internal static object FalseValue = false;

    internal static object TrueValue = true;

    #endregion
  }
}
