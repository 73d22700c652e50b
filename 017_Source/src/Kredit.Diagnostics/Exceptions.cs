using System;

namespace Kredit.Diagnostics
{
    public static class Exceptions
    {
        /// <summary>
        /// Records an exception that a caller has caught and turned into its own error answer.
        /// </summary>
        public static void Handle(Exception x)
        {
            Log.AppendLine("Exception: " + x);
        }
    }
}
