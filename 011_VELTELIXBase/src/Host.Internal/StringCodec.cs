using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using int32 = System.Int32;
using uint32 = System.UInt32;

namespace Host.Internal {
	/// <summary>
	/// Reads and writes length-prefixed strings of pipe messages.
	/// </summary>
	internal class StringCodec {
		#region Constants
		private static System.Text.Encoding latin1Encoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
		#endregion
		#region Methods
		#region Data format
		/// <summary>
		/// Writes a string as UTF-16, the length if forwarded before it.
		/// </summary>
		/// <param name="out1">Already openned for write, should not be null, can be at arbitrary position.</param>
		/// <param name="data">String to write; null or empty writes a zero length.</param>
		/// <param name="isNULL">Append a NULL character after the content.</param>
		public static void WriteString(IStringSink out1, string data, Boolean isNULL) {
			if (null == out1) {
				throw new ArgumentException();
			}
			if (string.IsNullOrEmpty(data)) {
				out1.Write(0);
				return;
			}
			byte[] bytes = (System.Text.Encoding.Unicode).GetBytes(data);
			int length = bytes.Length;
			if (isNULL) {
				length += 2;//NULL is 2-bytes for UNICODE
			}
			out1.Write(length);
			out1.Write(bytes);
			if (isNULL) {
				out1.Write((Int16)0);//write NULL after the content.
			}
		}
		public static void WriteString(IStringSink sink, SecureString value2write, Boolean isNULL) {
			if (null == sink) {
				throw new ArgumentException();
			}
			if (null == value2write || 0 == value2write.Length) {
				sink.Write(0);
				return;
			}
			IntPtr system = IntPtr.Zero;
			try {
				system = Marshal.SecureStringToGlobalAllocUnicode(value2write);
				int length = value2write.Length * 2;
				int length2 = length;
				if (isNULL) {
					length2 += 2;//NULL is 2-bytes for UNICODE
				}
				sink.Write(length2);
				for (int i = 0; i < length; i++) {
					byte systemChar = Marshal.ReadByte(system, i);
					sink.Write(systemChar);
				}
				if (isNULL) {
					sink.Write((Int16)0);//write NULL after the content.
				}
			} finally {
				if (IntPtr.Zero != system) {
					Marshal.ZeroFreeGlobalAllocUnicode(system);
				}
			}
		}
		//the high bit of the length marks a single-byte string.
		public static string ReadString(BinaryDataReader reader, bool isNULL) {
			int length4Bytes = reader.ReadInt();
			bool numericNULL = (length4Bytes & (0x80000000)) != 0;
			length4Bytes &= int.MaxValue;
			if (0 == length4Bytes) {
				return string.Empty;
			}
			byte[] data = reader.ReadBytes(length4Bytes);
			int dataLen = data.Length;
			//
			string result;
			if (numericNULL) {
				if (isNULL) {
					if (dataLen > 1) {
						dataLen--;//remove the "NULL" character
					}
				}
				result = latin1Encoding.GetString(data, 0, dataLen);
				return result;
			} else {
				if (isNULL) {
					if (dataLen >= 2) {
						dataLen -= 2;//remove the "NULL" character
					}
				}
				return Encoding.Unicode.GetString(data, 0, dataLen);
			}
		}
		public static string ReadString(BinaryReader reader, Boolean isNULL) {
			BinaryDataReader stream = new BinaryDataReader(reader);
			return ReadString(stream, isNULL);
		}
		public static string TrimNull(string value) {
			if (null != value) {
				if (value.Length > 0) {
					char isNullTerminatedEmbddedbyClient = value[value.Length - 1];
					if (0 == isNullTerminatedEmbddedbyClient) {
						value = value.Substring(0, value.Length - 1);
					}
				}
			}
			return value;
		}
		#endregion
		#endregion
	}
}
