using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VELTELIX.Base
{
    /// <summary>
    /// Records the products whose controls are in use. No licence is registered here, so every
    /// product runs as a trial: the first registration writes the trial notice.
    /// </summary>
    public static class LicenseRegistrar
    {
        static readonly HashSet<string> s_Products = new HashSet<string>();

        /// <summary>Gets whether the product runs as a trial (no licence key has been added).</summary>
        public static bool IsTrial(string productName)
        {
            return true;
        }

        public static void Register(string productName)
        {
            lock (s_Products)
            {
                if (!s_Products.Add(productName))
                    return;
            }
            if (IsTrial(productName))
                Trace.WriteLine(string.Format("{0}: no licence found, running as a trial version.", productName));
        }
    }
}
