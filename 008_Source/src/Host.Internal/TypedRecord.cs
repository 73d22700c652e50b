using System;
using VELTELIX;
using VELTELIX.Base;
using Host.Internal;
namespace Host.Internal
{
	/// <summary>
	/// Represents a Mojo message.
	/// </summary>
	internal class TypedRecord : Record
	{
		public TypedRecord( ObjectKind kind, int id ) : base( id ) {
			this.kind = kind;
		}

        
        public TypedRecord() : base(0) {}
       
        
        /// <summary>
        /// Gets the length of this message after serialization.
        /// </summary>
        public override int GetSize() {
            return base.GetSize() + 4;
        }

        /// <summary>
        /// Implements the deserialization logic.
        /// </summary>
        public override void Read( ReadCursor reader ) {
            base.Read( reader );
            kind = (ObjectKind)reader.ReadInt();
            reader.Skip( 4 );
        }

        /// <summary>
		/// Implements the serialization logic.
		/// </summary>
		public override void Write( PayloadWriter writer ) {
			base.Write( writer );
			writer.WriteInt( (int)Kind );
		}

		/// <summary>
		/// The message type.
		/// </summary>
		public ObjectKind Kind { get { return kind; } }

        public override String ToString() {
            return String.Format( "Type = {0}, Id = {1}", Kind, Value );
        } 

		private ObjectKind kind;
	}


	/// <summary>
	/// Encapsulates the creation logic of the Mojo requests.
	/// </summary>
	internal class TypedRecordHandle : RecordSerializer<TypedRecord>
	{
		private TypedRecordHandle( ObjectKind kind, int id ) : base( new TypedRecord( kind, id ) ) {
		}

		/// <summary>
		/// Creates a request based on a response.
		/// </summary>
		public static TypedRecordHandle FromMessage( RecordEnvelope message ) {
			return new TypedRecordHandle( message.Kind, message.Value );
		}

		/// <summary>
		/// Creates an event or response.
		/// </summary>
		public TypedRecordHandle( ObjectKind kind ) : this( kind, 0 ) {}

		/// <summary>
		/// The type of this message.
		/// </summary>
		public ObjectKind Kind { get { return Record.Kind; } }

        public override String ToString() {
            return Record.ToString();
        }
	}

	/// <summary>
	/// Represents a Mojo message in an engine channel.
	/// </summary>
	internal class RecordEnvelope : PayloadReader<TypedRecord>
	{
        public RecordEnvelope() { }

		public RecordEnvelope( TypedRecord record, byte[] data ) : base( record, data, 0 ) {}

		/// <summary>
		/// The message type.
		/// </summary>
		public ObjectKind Kind { get { return Record.Kind; } }

        public override bool IsTerminated() {
            return Kind == ObjectKind.None;
        }

		public RecordEnvelope Clone() {
			byte[] data = Data;
			return new RecordEnvelope( Record, data );
		}

		/// <summary>
        /// Creates a request based on this message.
        /// </summary>
        public TypedRecordHandle ToRecordHandle()
        {
			return TypedRecordHandle.FromMessage( this );
		}

        public override String ToString() {
            return Record.ToString();
        }
	}

	internal class MessageDispatcher
	{
        public MessageDispatcher( System.Action<RecordEnvelope> handler ) {
            this.handler = handler;
        }

        public void ClearHandler() {
            handler = null;
        }

        public void Dispatch( RecordEnvelope message )
        {
            if ( depth > 0 ) {
                if ( pending == null ) {
                    pending = new System.Collections.Generic.List<RecordEnvelope>();
                }
                pending.Add( message );
                return;
            }

            DispatchNow( message );
        }

        private void DispatchNow( RecordEnvelope message )
        {
            try {
                depth++;

                if ( handler != null ) {
                    handler( message );
                }
            }
            finally {
                depth--;
                
                if ( depth == 0 ) {
                    if ( pending != null && pending.Count > 0 ) {
                        message = pending[ 0 ];
                        pending.RemoveAt( 0 );
                        DispatchNow( message );
                    }
                }
            }
        }

		private int depth;
        private System.Collections.Generic.List<RecordEnvelope> pending;
        private System.Action<RecordEnvelope> handler;
    }
}
