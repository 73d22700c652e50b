using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Collections;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Pdf.Internal {
	public class StreamMuxer : IDisposable {
		private int disposeCount = 0;
		private readonly Stream inner;
		private readonly bool leaveOpen;

        ~StreamMuxer()
        {
            disp(false);
        }

		public void Dispose() {
			disp(true);
            System.GC.SuppressFinalize(this);
		}

		protected bool IsDisposed
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return disposeCount > 0; 
			}
		}

        private void disp(bool disposing)
        {
            if (!(1 == Interlocked.Increment(ref this.disposeCount)))
                return;
            CloseInner(disposing);
        }

		/// <summary>
		/// This factors out the port-esque seek routine
		/// from Stream
		/// </summary>
		public static long SeekStream(Stream stream, long offset, SeekOrigin origin) {
			long seek_to;

			switch (origin) {
				case SeekOrigin.Begin:
					seek_to = offset;
					break;
				case SeekOrigin.Current:
					seek_to = stream.Position + offset;
					break;
				case SeekOrigin.End:
					seek_to = stream.Length + offset;
					break;
				default:
					throw new ArgumentException("origin is invalid", "origin");
			}
			stream.Position = seek_to;

			return seek_to;
		}

		/// <summary>
		/// Gets a handle to the inner stream; ensures
		/// that the StreamMuxer hasn't been disposed.
		/// </summary>
		protected Stream ActiveStream
		{
			get
			{
				if (IsDisposed)
					throw new ObjectDisposedException("StreamMuxer");
				return inner; 
			}
		}

		/// <summary>
		/// Initializes an instance of StreamMuxer with the provided inner 
		/// stream.
		/// </summary>
		/// <param name="stream">
		/// The stream you are building this StreamMuxer upon.
		/// </param>
		public StreamMuxer(Stream stream)
			:this(stream, false) { 
		}

		/// <summary>
		/// Initializes an instance of StreamMuxer with the provided inner 
		/// stream.
		/// </summary>
		/// <param name="stream">
		/// The stream you are building this StreamMuxer upon.
		/// </param>
		/// <param name="leave_open">
		/// True if disposing the StreamMuxer leaves this stream open.
		/// </param>
		public StreamMuxer(Stream stream, bool leave_open) {
			Guard.RequireStreamCapabilities(stream, "inner", false, false, true);
			this.inner = stream;
			this.leaveOpen = leave_open;
		}

		/// <summary>
		/// A method for disposing of this StreamMuxer.
		/// </summary>
		/// <param name="disposing">
		/// True if calling from Dispose().
		/// </param>
		protected void CloseInner(bool disposing) {
			if (!disposing)
				return;
			inner.Flush();
			if (!leaveOpen) {
				inner.Close();
				inner.Dispose();
			}
		}

		/// <summary>
		/// Gets the length of the underlying stream.
		/// This can change if other streams built upon this
		/// one can grow the array.
		/// </summary>
		/// <returns>
		/// Length of the inner stream.
		/// </returns>
		public long InnerLength
		{
			get
			{
				var lck = ActiveStream;
				bool lck_b = false; try { Monitor.Enter(lck, ref lck_b); 
				return ActiveStream.Length;
				} finally { if (lck_b) Monitor.Exit(lck); }
			}
		}

		/// <summary>
		/// Flushes the internal stream.
		/// </summary>
		public void FlushInner() {
			var lck = ActiveStream;
			bool lck_b = false; try { Monitor.Enter(lck, ref lck_b); 
			ActiveStream.Flush();
			} finally { if (lck_b) Monitor.Exit(lck); }
		}

		/// <summary>
		/// Writes a segment of bytes to the underlying stream
		/// at the given position.
		/// </summary>
		/// <param name="buffer">Buffer of bytes to write to the stream.</param>
		/// <param name="offset">Offset into the buffer to start writing from.</param>
		/// <param name="count">The number of bytes to write.</param>
		/// <param name="source_pos">A position to write these bytes from.</param>
		public void WriteAt(byte[] buffer, int offset, int count, long source_pos) {
			Guard.RequireRange(buffer, offset, count);

			if (!ActiveStream.CanWrite)
				throw new NotSupportedException();

			var lck = ActiveStream;
			bool lck_b = false; try { Monitor.Enter(lck, ref lck_b); 
			ActiveStream.Position = source_pos;
			ActiveStream.Write(buffer, offset, count);
			} finally { if (lck_b) Monitor.Exit(lck); }
		}

		/// <summary>
		/// Creates a new Stream (really a SubStream) which allows seek
		/// and writed, reads the entirety of the Stream.
		/// </summary>
		/// <returns>
		/// A new SubStream instance.
		/// </returns>
		public Stream CreateSubStream() {
			return CreateSubStream(true, true);
		}

		/// <summary>
		/// Creates a new Stream (really a SubStream) which allows seek
		/// and reads the entirety of the Stream.
		/// </summary>
		/// <param name="can_read">True if this new Stream can read, false otherwise.</param>
		/// <param name="can_write">True if this new Stream can write, false otherwise.</param>
		/// <returns>
		/// A new SubStream instance.
		/// </returns>
		public Stream CreateSubStream(bool can_read, bool can_write) {
			return CreateSubStream(can_read, can_write, 0, -1);
		}

		/// <summary>
		/// Creates a new Stream (really a SubStream) which allows seek
		/// and is built upon the underlying stream.
		/// </summary>
		/// <param name="can_read">True if this new Stream can read, false otherwise.</param>
		/// <param name="can_write">True if this new Stream can write, false otherwise.</param>
		/// <param name="offset">The offset into the underlying stream to start reading from.</param>
		/// <param name="size">The size of the new Stream. -1 for until the end of the stream.</param>
		/// <returns>
		/// A new SubStream instance.
		/// </returns>
		public Stream CreateSubStream(bool can_read, bool can_write, long offset, long size) {
			return new MuxedSubStream(this, can_read, can_write, offset, size);
		}

		[Serializable()]
		public class MuxerException : ApplicationException {
			public MuxerException() : base() { }
			public MuxerException(string message) : base(message) { }
			public MuxerException(string message, Exception inner) : base(message, inner) { }
			protected MuxerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
			}	
		}

		[Serializable()]
		public class MuxerReadOnlyException : MuxerException {
			public MuxerReadOnlyException() : base() { }
			public MuxerReadOnlyException(string message) : base(message) { }
			public MuxerReadOnlyException(string message, Exception inner) : base(message, inner) { }
			protected MuxerReadOnlyException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
			}	
		}

		[Serializable()]
		public class MuxerAlreadyInUseException : MuxerException {
			public MuxerAlreadyInUseException() : base() { }
			public MuxerAlreadyInUseException(string message) : base(message) { }
			public MuxerAlreadyInUseException(string message, Exception inner) : base(message, inner) { }
			protected MuxerAlreadyInUseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
			}	
		}

		[Serializable()]
		public class MuxerDisposedException : MuxerException {
			public MuxerDisposedException() : base() { }
			public MuxerDisposedException(string message) : base(message) { }
			public MuxerDisposedException(string message, Exception inner) : base(message, inner) { }
			protected MuxerDisposedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
			}	
		}

		[Serializable()]
		public class MuxerNotWritableException : MuxerDisposedException {
			public MuxerNotWritableException() : base() { }
			public MuxerNotWritableException(string message) : base(message) { }
			public MuxerNotWritableException(string message, Exception inner) : base(message, inner) { }
			protected MuxerNotWritableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
			}	
		}

		[Serializable()]
		public class MuxerInvalidTransitionException : MuxerDisposedException {
			public MuxerInvalidTransitionException()
				: base() { }
			public MuxerInvalidTransitionException(string message)
				: base(message) { }
			public MuxerInvalidTransitionException(string from_state, string to_state)
				: this(String.Format("Cannot transition from {0} to {1}", from_state, to_state)) { }
			public MuxerInvalidTransitionException(string message, Exception inner)
				: base(message, inner) { }
			protected MuxerInvalidTransitionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
				: base(info, context) {
			}
		}

		[Serializable()]
		public class MuxerStateException : MuxerDisposedException {
			public MuxerStateException() : base() { }
			public MuxerStateException(string message) : base(message) { }
			public MuxerStateException(string message, Exception inner) : base(message, inner) { }
			protected MuxerStateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
			}	
		}

		[Serializable()]
		public class MuxerFailureException : MuxerException
	    {
			public MuxerFailureException() : base() { }
			public MuxerFailureException(string message) : base(message) { }
			public MuxerFailureException(string message, Exception inner) : base(message, inner) { }
			protected MuxerFailureException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
			}	
		}

		/// <summary>
		/// Argument and state checks.
		/// </summary>
		public static class Guard {
			public static void Acquire(ref bool in_use) {
				if (in_use)
					throw new MuxerAlreadyInUseException();
				in_use = true;
			}

			public static void Acquire(ref int counter) {
				if (!(1 == Interlocked.Increment(ref counter)))
					throw new MuxerAlreadyInUseException();
			}

			public static void RequireNonNegative(double value, string name) {
				if (value < 0d)
					throw new ArgumentOutOfRangeException("Must be >= 0", name);
			}

			public static void RequireNonNegative(long value, string name) {
				if (value < 0L)
					throw new ArgumentOutOfRangeException("Must be >= 0", name);
			}

			public static void RequireNotNull(object value, string name) {
				if (value == null)
					throw new ArgumentNullException(name);
			}

			public static void RequireInRange(double value, string name, double min, double max) {
				if (value < min || value > max)
					throw new ArgumentOutOfRangeException(name, value, String.Format("{0} must be between {1} and {2}", name, min, max));
			}

			public static void RequireNonEmpty(string value, string name) {
				RequireLength(value, name, false, 1, int.MaxValue);
			}

			public static void RequireOfType(object value, string name, Type type) {
				RequireNotNull(value, name);
				RequireAssignable(value.GetType(), type);
			}

			public static void RequireAssignable(Type testType, Type isType) {
				RequireNotNull(testType, "testType");
				RequireNotNull(isType, "isType");
				if (isType.IsAssignableFrom(testType))
					return;
				throw new ArgumentException(String.Format("{0} is not a {1}", testType, isType));
			}

			public static void RequireLength(string value, string name, bool allow_null, int min_len, int max_len) {
				if (min_len > max_len)
					throw new ArgumentException("minLen cannot be > than maxLen");
				if (!allow_null && value == null)
					throw new ArgumentNullException(name);
				if (value.Length < min_len)
					throw new ArgumentException(String.Format("{0} must be at least {1} chars", name, min_len), name);
				if (value.Length > max_len)
					throw new ArgumentException(String.Format("{0} must be lenn than {1} chars", name, max_len), name);
			}

			public static void RequireRange(IList list, int offset, int size) {
				RequireRange(list, offset, size, 0, null, false);
			}

			public static void RequireNonEmptyCollection(ICollection collection, string name) {
				RequireNotNull(collection, name);
				if (collection.Count == 0)
					throw new ArgumentException(String.Format("{0} must have at least 1 member", name), name);
			}

			public static void RequireRange(IList list, int offset, int size, int min_size, string name, bool allow_null) {
				if (name == null)
					name = "";
				if (!allow_null && list == null)
					throw new ArgumentNullException(name);
				if (size < min_size)
					throw new ArgumentException(String.Format("size must be >= {0}", min_size));
				if (offset < 0)
					throw new ArgumentException("offset must be >= 0");
				if (size + offset > list.Count)
					throw new ArgumentException(String.Format("size+offset must be <= {0}.Count", name));
			}

			public static void RequireFileExists(string path, string name) {
				RequireNonEmpty(path, name);
				if (!File.Exists(path))
					throw new ArgumentException(String.Format("File=[{0}] does not exist", path), name);
			}

			public static void RequireDirectoryExists(string path, string name) {
				RequireNonEmpty(path, name);
				if (!Directory.Exists(path))
					throw new ArgumentException(String.Format("Directory=[{0}] does not exist", path), name);
			}

			public static void RequireOpenConnection(IDbConnection connection, string name) {
				RequireNotNull(connection, name);
				if (connection.State != ConnectionState.Open)
					throw new InvalidOperationException("The connection must be open");
			}

			public static void RequireOpenTransaction(IDbTransaction transaction, string name) {
				RequireNotNull(transaction, name);
				RequireOpenConnection(transaction.Connection, name + ".Connection");
			}

			public static void RequireStreamCapabilities(Stream stream, string name, bool need_read, bool need_write, bool need_seek) {
				RequireNotNull(stream, name);
				if (need_read && !stream.CanRead)
					throw new ArgumentException("Cannot read from this stream", name);
				if (need_write && !stream.CanWrite)
					throw new ArgumentException("Cannot write to this stream", name);
				if (need_seek && !stream.CanSeek)
					throw new ArgumentException("Cannot seek in this stream", name);
			}

			public static void RequireReadable(Stream stream, string name) {
				RequireStreamCapabilities(stream, name, true, false, false);
			}

			public static void RequireReadable(Stream stream, string name, bool need_seek) {
				RequireStreamCapabilities(stream, name, true, false, need_seek);
			}

			public static void RequireWritable(Stream stream, string name) {
				RequireStreamCapabilities(stream, name, false, true, false);
			}

			public static void RequireWritable(Stream stream, string name, bool need_seek) {
				RequireStreamCapabilities(stream, name, false, true, need_seek);
			}

			public static void RequireMutable(bool is_read_only) {
				if (is_read_only)
					throw new MuxerNotWritableException();
			}

			public static void RequireValidHandle(IntPtr handle, string name) {
				RequireValidHandle(handle, name, false);
			}

			public static void RequireValidHandle(IntPtr handle, string name, bool allow_minus_one) {
				if (handle == IntPtr.Zero || (!allow_minus_one && (int)handle == -1))
					throw new ArgumentException("Handle is not valid", name);
			}
		}

		/// <summary>
		/// A class which reads a seekable Stream's data by using a MuxerSubStream layered
		/// on top of it.
		/// </summary>
		private class MuxedSubStream : Stream {
			private readonly StreamMuxer streammuxer;
			private readonly Stream substream;

			private readonly long m_offset;

			private bool disposed;
			private readonly bool m_can_read;
			private readonly bool m_can_write;

			private readonly long m_size;
			private long m_pos;

			public MuxedSubStream(StreamMuxer master, bool can_read, bool can_write, long offset, long size) {
				Guard.RequireNotNull(master, "muxer");

				this.streammuxer = master;
				this.substream = master.ActiveStream;

				Guard.RequireInRange(offset, "offset", 0, substream.Length);
				if (size != -1) {
					Guard.RequireInRange(size, "size", 0, substream.Length - offset + 1);
				}
				this.m_offset = offset;
				this.m_size = size;

				this.m_can_read = can_read;
				this.m_can_write = can_write;
			}


			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
 
				this.disposed = true;
			}

			override public bool CanRead {
				[System.Diagnostics.DebuggerStepThrough]
				get {
					return (!disposed) ? this.m_can_read && this.streammuxer.ActiveStream.CanRead : false;
				}
			}

			override public bool CanWrite {
				[System.Diagnostics.DebuggerStepThrough]
				get {
					return (!disposed) ? this.m_can_write && this.streammuxer.ActiveStream.CanWrite : false;
				}
			}
			
			override public bool CanSeek { 
				[System.Diagnostics.DebuggerStepThrough]
				get {
					return !disposed;
				}
			}

			public override long Seek(long offset, SeekOrigin origin) {
				return SeekStream(this, offset, origin);
			}

			override public void SetLength(long value) {
				if (!CanWrite)
					throw new InvalidOperationException();
				// can only set length of whole streams
				if (m_size != -1 || m_offset != 0)
					throw new InvalidOperationException();
				this.substream.SetLength(value);
			}
				
			override public long Length { 
				get {
					if (disposed)
						throw new MuxerDisposedException();
						
					if (m_size == -1)
						return this.substream.Length - m_offset;
					else
						return this.m_size;
				} 
			}
			
			override public long Position { 
				get {
					if (disposed)
						throw new MuxerDisposedException();

					return m_pos; 
				} 
				set {
					if (disposed)
						throw new MuxerDisposedException();

					try {
						Guard.RequireInRange(value, "value", 0, this.Length);
					} catch (Exception e) {
						throw new NotSupportedException("New Position is past the acceptable bounds", e);
					}
					this.m_pos = value;
				} 
			} 

			override public void Close() {
				base.Close ();
				this.disposed = true;
			}

			override public void Flush() {
				if (disposed)
					throw new MuxerDisposedException();

				this.streammuxer.FlushInner();
			}

			override public int Read(byte[] buffer, int offset, int count) {
				if (!CanRead)
					throw new MuxerDisposedException();
					

				Guard.RequireRange(buffer, offset, count);

				// bind count to what we're allowed to read
				count = (int)Math.Min(count, this.Length - Position);

				var lck = substream;
				bool lck_b = false; try { Monitor.Enter(lck, ref lck_b); 
				substream.Position = m_offset + Position;

				int read_bytes = substream.Read(buffer, offset, count);
				Position += read_bytes;

				return read_bytes;
				} finally { if (lck_b) Monitor.Exit(lck); }
			}

			override public void Write(byte[] buffer, int offset, int count) {
				if (!CanWrite)
					throw new MuxerNotWritableException();

				if (m_size != -1 && this.Position + count > m_size)
					throw new NotSupportedException("Write is past the end of the sub-stream");

				streammuxer.WriteAt(buffer, offset, count, m_offset + this.Position);
        
				this.Position += count;
			}
		}
	}
}
