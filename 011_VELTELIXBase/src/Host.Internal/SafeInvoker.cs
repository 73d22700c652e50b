using System;

namespace Host.Internal
{
    /// <summary>Runs code whose failure must not stop the caller; the error goes to the log.</summary>
    internal class SafeInvoker
    {
        public static void InvokeSafely(VELTELIX.Base.Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                DiagnosticHelper.Log(ex.ToString());
            }
        }
    }
}
