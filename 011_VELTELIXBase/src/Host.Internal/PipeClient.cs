using System;
using System.IO;

namespace Host.Internal {
	/// <summary>
	/// Send a synchrous message to a pipe.
	/// And receive synchrous response.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class PipeClient<T> where T : struct , IConvertible {
		#region model
		private string pipeName;//pipe name for binding
		private PayloadWriter requestWriter;//for serializing the request
		private PipeClient2 pipe;
		#endregion model
		public PipeClient(string pipeName) {
			this.pipeName = pipeName;
		}
		public PayloadWriter RequestWriter {
			get {
				if (requestWriter == null) {
					requestWriter = new PayloadWriter();
				}
				return requestWriter;
			}
		}
		/// <summary>
		/// Connect to the IPC pipe.
		/// </summary>
		/// <returns>Successful.</returns>
		public bool Connect() {
			if (pipeName == null) {
				DiagnosticHelper.cihe("Pipe name is null.");
				return false;
			}
			string sServer = IpcNaming.PipePath(pipeName);
			PipeClient2 pipeClient = new PipeClient2( sServer);
			if (!pipeClient.Connect()) {
				DiagnosticHelper.cihe("Can not connect to pipe '{0}'", sServer);
				return false;
			}
			pipe = pipeClient;
			return true;
		}
		public void Disconnect() {
			if (pipe != null) {
				pipe.Disconnect();
			}
		}
		public BinaryDataReader Send(T request) {
			#region Construct and send request message
			int length = 4 + 4 + 4;
			byte[] messageData = null;
			if (requestWriter != null) {
				//serialize
				requestWriter.Flush();
				messageData = requestWriter.ToArray();
				length += messageData.Length;
				requestWriter = null;
			}
			//
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(pipe.Stream);
			writer.Write(length);
			writer.Write(0);
			writer.Write(request.ToInt32(System.Globalization.CultureInfo.InvariantCulture));
			if (messageData != null) {
				writer.Write(messageData);
			}
			writer.Flush();
			#endregion
			#region Wait for response message
			System.IO.BinaryReader reader = new System.IO.BinaryReader(pipe.Stream);
			length = reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadInt32();
			length -= 3 * sizeof(int);
			byte[] serializedMessage = reader.ReadBytes(length);
			return new BinaryDataReader(serializedMessage);
			#endregion
		}
	}

	/// <summary>
	/// Convenience class.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class PipeCall<T> : PipeClient<T> where T : struct , IConvertible {
		private T request;
		public PipeCall(string p, T code)
			: base(p) {
			this.request = code;
		}
		public T GetRequest() {
			return request;
		}
		public BinaryDataReader Execute() {
			try {
				if (!Connect()) {
					return null;
				}
				return Send(request);
			} finally {
				Disconnect();
			}
		}
	}
}
