namespace Host.Internal
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A node of named values passed to the native engine on its command line (EngineOptions.WriteFeatures).
    /// </summary>
    internal class ConfigNode
    {
        private readonly List<KeyValuePair<string, object>> attributes = new List<KeyValuePair<string, object>>();

        public void SetAttribute( string name, ConfigValue value ) { Put( name, value ); }

        public void SetAttribute( string name, ConfigValue[] values ) { Put( name, values ); }

        private void Put( string name, object value )
        {
            attributes.RemoveAll( a => a.Key == name );
            attributes.Add( new KeyValuePair<string, object>( name, value ) );
        }

        /// <summary>
        /// Writes the node as {name:value,...}; lists as [a,b].
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder( "{" );
            foreach ( KeyValuePair<string, object> a in attributes )
            {
                if ( sb.Length > 1 ) sb.Append( ',' );
                sb.Append( a.Key ).Append( ':' );
                ConfigValue[] list = a.Value as ConfigValue[];
                if ( list == null ) sb.Append( a.Value );
                else sb.Append( '[' ).Append( string.Join( ",", ( object[] ) list ) ).Append( ']' );
            }
            return sb.Append( '}' ).ToString();
        }

        internal class ConfigValue
        {
            private readonly object value;

            public ConfigValue( int value ) { this.value = value; }

            public ConfigValue( ConfigNode value ) { this.value = value; }

            public override string ToString() { return value == null ? string.Empty : value.ToString(); }
        }
    }
}
