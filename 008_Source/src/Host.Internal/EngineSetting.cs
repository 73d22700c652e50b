namespace Host.Internal
{
    using System;
    using System.Configuration;
    using System.Reflection;

    /// <summary>
    /// Chooses the class Engine.CreateInternal creates. The setting "VELTELIX.WebEngine.Engine" (an appSettings
    /// key of the program's .config, or the environment variable VELTELIX_WEBENGINE_ENGINE) names a type derived
    /// from Engine with a constructor (IdentityCache, bool), e.g. "StandIn.StandInEngine, StandInEngine";
    /// without it the native ChromiumEngine is used.
    /// </summary>
    internal static class EngineSetting
    {
        internal const string Key = "VELTELIX.WebEngine.Engine";

        internal const string EnvironmentKey = "VELTELIX_WEBENGINE_ENGINE";

        internal const string DefaultTypeName = "Host.Internal.ChromiumEngine";

        internal static string TypeName
        {
            get
            {
                string name = null;
                try { name = ConfigurationManager.AppSettings[ Key ]; }
                catch ( ConfigurationErrorsException ) { }
                if ( string.IsNullOrEmpty( name ) ) name = Environment.GetEnvironmentVariable( EnvironmentKey );
                return string.IsNullOrEmpty( name ) ? DefaultTypeName : name.Trim();
            }
        }

        static Type FindType( string name )
        {
            Type type = typeof( VELTELIX.WebEngine.Engine ).Assembly.GetType( name, false );
            return type ?? Type.GetType( name, false );
        }

        internal static VELTELIX.WebEngine.Engine CreateEngine( IdentityCache identityCache, bool isDefaultEngine )
        {
            string name = TypeName;
            Type type = FindType( name );
            if ( type == null || !typeof( VELTELIX.WebEngine.Engine ).IsAssignableFrom( type ) )
                throw new Exception( string.Format( "The browser engine '{0}' is not available. Set {1} (appSettings) or {2} to the engine type.", name, Key, EnvironmentKey ) );
            try
            {
                return ( VELTELIX.WebEngine.Engine ) Activator.CreateInstance( type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { identityCache, isDefaultEngine }, null );
            }
            catch ( TargetInvocationException ex )
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Calls a static method of the chosen engine class if it has one.
        /// </summary>
        internal static void InvokeStatic( string methodName, params object[] args )
        {
            Type type = FindType( TypeName );
            MethodInfo method = type == null ? null : type.GetMethod( methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
            if ( method != null ) method.Invoke( null, args );
        }
    }
}
