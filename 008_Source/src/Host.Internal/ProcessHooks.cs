namespace Host.Internal
{
    using System;

    /// <summary>
    /// Runs handlers when the process exits (Engine.RegisterShutdownHook stops every engine then).
    /// </summary>
    internal class ProcessHooks
    {
        internal enum HookKind
        {
            ProcessExit
        }

        public static readonly ProcessHooks Hooks = new ProcessHooks();

        public void RegisterHandler( VELTELIX.Base.Action handler, HookKind kind )
        {
            EventHandler run = delegate { try { handler(); } catch ( Exception ex ) { Logger.Log( "Exit handler failed: " + ex ); } };
            AppDomain.CurrentDomain.ProcessExit += run;
            AppDomain.CurrentDomain.DomainUnload += run;
        }
    }
}
