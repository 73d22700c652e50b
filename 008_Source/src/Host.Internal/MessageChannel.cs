/*
 * Adds request tracking on top of the base channel through an EventDispatcher bound to this
 * channel. CreateMessage builds an envelope for an object kind and hands it to the base class.
 * HandleMessage and CompleteMessage check incoming messages by their id and either drop the
 * registry entry or try to subscribe them. MessageScope subscribes one message per channel for its
 * lifetime and unsubscribes them on Dispose.
 */
namespace Host.Internal
{
    using System;
    
    class MessageChannel : oswi<TypedRecord, RecordEnvelope, TypedRecordHandle>
    {
        protected EventDispatcher registry;
        /// <summary>
        /// The dispatcher is created with this channel, so Registry is never null after
        /// construction.
        /// </summary>
        protected MessageChannel( bool enabled, string name, ossg options ) : base( enabled, name, options ) { this.registry = new EventDispatcher( this ); }
        public EventDispatcher Registry {
            get {
                return this.registry;
            }
        }
        /// <summary>
        /// The envelope is passed to the base class before it is returned, so the caller gets an
        /// already registered message.
        /// </summary>
        public RecordEnvelope CreateMessage( ObjectKind kind )
        {
            TypedRecordHandle request = new TypedRecordHandle( kind );
            RecordEnvelope response = new RecordEnvelope( request.gqaq, ( byte[] ) null );
            base.xmwq( response );
            return response;
        }

        protected override bool HandleMessage( object state )
        {
            tdpx item = ( tdpx ) state;
            int requestId = item.Msg.vybw;
            // Messages with an id of zero or less skip the registry and are reported as handled.
            if ( requestId > 0 )
            {
                if ( base.xmws( item.Msg ) )
                {
                    OnMessageReceived( requestId );

                    this.registry.Unsubscribe( requestId );
                }
                else if ( !this.registry.TrySubscribe( item.Msg ) )
                {
                    // Returning false signals that the message could not be subscribed.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hook for subclasses, called just before the registry entry for that id is removed.
        /// </summary>
        protected virtual void OnMessageReceived( int messageId ) { }

        protected override void CompleteMessage( object state )
        {
            RecordEnvelope message = ( RecordEnvelope ) state;
            if ( base.xmws( message ) )
            {
                this.registry.Unsubscribe( message.vybw );
                base.xmwo( message );
                return;
            }
            // Messages not matching the base check are passed to utui instead of being
            // unsubscribed.
            base.utui( message );
        }

        internal class MessageScope : IDisposable
        {
            private MessageChannel[] channels;
            private int[] messageIds;

            public MessageScope( params MessageChannel[] channels )
            {
                this.channels = channels;
                // Slots line up with channels; a null channel leaves its slot at zero, so Dispose
                // skips it.
                this.messageIds = new int[ channels.Length ];

                for ( int i = 0 ; i < channels.Length ; i++ )
                {
                    MessageChannel engine = channels[ i ];
                    if ( engine != null )
                    {
                        RecordEnvelope message = engine.CreateMessage( ObjectKind.Kind147 );
                        engine.Registry.Subscribe( message );

                        this.messageIds[ i ] = message.vybw;
                    }
                }
            }
            public void Dispose()
            {
                for ( int i = 0 ; i < this.messageIds.Length ; i++ )
                {
                    int num2 = this.messageIds[ i ];
                    // Only positive ids were recorded from subscribed messages, so zero marks a
                    // slot with nothing to release.
                    if ( num2 > 0 )
                    {
                        this.channels[ i ].Registry.Unsubscribe( num2 );
                    }
                }
            }
        }
    }
}
