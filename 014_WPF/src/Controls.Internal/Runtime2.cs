using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Controls.Internal
{
    internal enum LogLevel
    {
        Info,
        Warning,
        Error
    }

    internal sealed class HookArgument
    {
    }

    /// <summary>A product's hook into the runtime's licence check.</summary>
    internal abstract class ModuleHook
    {
        internal abstract Type kipi(string productName);
        internal abstract bool kiph(object target, string methodName, HookArgument[] args, bool flag, out bool handled);
        internal abstract void kipl(string value);
        internal abstract bool kipf(object target);
        internal abstract void kipg();
        internal abstract void kipj();
        internal abstract string[] kipk();
    }

    /// <summary>Runtime that holds the product hooks and answers licence queries.</summary>
    internal sealed class Runtime2
    {
        internal static readonly Runtime2 qkmo = new Runtime2();

        readonly List<ModuleHook> hooks = new List<ModuleHook>();

        /// <summary>Adds a product hook.</summary>
        internal void wxsy(ModuleHook hook)
        {
            lock (hooks)
                hooks.Add(hook);
        }

        /// <summary>Whether a licence is registered for the product owning the type. No key is ever registered.</summary>
        internal bool wxsz(Type type)
        {
            return false;
        }
    }

    internal static class Logger
    {
        internal static void vbyu(LogLevel level, string message)
        {
            Trace.WriteLine(string.Format("LorlaNor [{0}] {1}", level, message));
        }
    }

    internal static class Diagnostics2
    {
        /// <summary>Reports that the product runs without a licence.</summary>
        internal static void wrbb(LogLevel level)
        {
            Logger.vbyu(level, "No licence found: running as a trial version.");
        }
    }
}
