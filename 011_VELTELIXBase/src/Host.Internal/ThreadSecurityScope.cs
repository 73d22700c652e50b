using System;
using System.Security.Principal;

namespace Host.Internal
{
    /// <summary>
    /// Runs code under the identity of the process rather than the identity the thread impersonates
    /// (an ASP.NET request thread may impersonate a user who can not read the license data).
    /// </summary>
    internal class ThreadSecurityScope
    {
        public static void RunImpersonated(VELTELIX.Base.Action action)
        {
            WindowsImpersonationContext context = null;
            try
            {
                context = WindowsIdentity.Impersonate(IntPtr.Zero);
            }
            catch (Exception)
            {
                // Not impersonating, or no Windows identities on this platform: run as we are.
                context = null;
            }
            try
            {
                action();
            }
            finally
            {
                if (context != null)
                {
                    context.Undo();
                }
            }
        }
    }
}
