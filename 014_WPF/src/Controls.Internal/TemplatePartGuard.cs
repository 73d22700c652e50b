/*
 * Throws a plain Exception naming a missing required template part; it never returns.
 */
using System;
using LorlaNor;

namespace Controls.Internal
{
    static class TemplatePartGuard
    {
        public static void ThrowMissingPart(string partName)
        {
            throw new Exception(string.Format("Template part '{0}' is required but missing.", partName));
        }
    }
}
