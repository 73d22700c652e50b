/*
 * Defines a binary layout for drawing types, strings, arrays and name-value collections. Writers
 * send each field through an IStringSink, and readers pull the same fields, in the same order,
 * from a BinaryReader. Arrays and collections start with an int count, where -1 stands for null,
 * and strings go through StringCodec. Stream helpers copy a whole stream and read fixed-size
 * marshaled structs, throwing when a struct is cut short.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Host.Internal
{
	internal class SerializationHelper
	{
		public static void WriteBytes(Stream stream, byte[] data)
		{
			stream.Write(data, 0, data.Length);
		}

		public static bool HasRemaining(Stream stream)
		{
			// Needs a stream that supports Position and Length.
			return stream.Position < stream.Length;
		}

		public static byte[] ReadAllBytes(Stream stream)
		{
			MemoryStream memoryStream = new MemoryStream();
			byte[] array = new byte[10000];
			int num;
			do
			{
				// Reads in 10000-byte chunks until Read returns 0 at end of stream; the last pass
				// writes 0 bytes and adds nothing.
				num = stream.Read(array, 0, array.Length);
				memoryStream.Write(array, 0, num);
			}
			while (num != 0);
			return memoryStream.ToArray();
		}

		public static T ReadStructFromStream<T>(Stream stream) where T : struct
		{
			int num = Marshal.SizeOf(typeof(T));
			byte[] array = new byte[num];
			// A short read, such as 6 of 8 bytes at end of stream, throws rather than building a
			// partial struct.
			if (stream.Read(array, 0, num) != num)
			{
				throw new Exception();
			}
			return MarshalHelper.BytesToStruct<T>(array);
		}

		public static void WriteString(IStringSink writer, string value)
		{
			StringCodec.WriteString(writer, value, true);
		}

		public static void WriteSize(IStringSink writer, Size value)
		{
			// Width then Height, the order ReadSize reads them.
			writer.Write(value.Width);
			writer.Write(value.Height);
		}

		public static void WriteSizeF(IStringSink writer, SizeF value)
		{
			writer.Write(value.Width);
			writer.Write(value.Height);
		}

		public static void WritePoint(IStringSink writer, Point value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		public static void WritePointF(IStringSink writer, PointF value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		public static void WriteRectangle(IStringSink writer, Rectangle value)
		{
			// The order X, Y, Width, Height must match ReadRectangle.
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Width);
			writer.Write(value.Height);
		}

		public static void WriteRectangleF(IStringSink writer, RectangleF value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Width);
			writer.Write(value.Height);
		}

		public static void WriteByteArray(IStringSink writer, byte[] value)
		{
			if (value == null)
			{
				// -1 marks null, so ReadByteArray can tell it apart from an empty array, which
				// writes 0.
				writer.Write(-1);
				return;
			}
			writer.Write(value.Length);
			writer.Write(value, 0, value.Length);
		}

		public static void WriteStringArray(IStringSink writer, string[] value)
		{
			if (value == null)
			{
				writer.Write(-1);
				return;
			}
			writer.Write(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				WriteString(writer, value[i]);
			}
		}

		public static void WriteNameValues(IStringSink writer, NameValueCollection value)
		{
			if (value == null)
			{
				writer.Write(-1);
				return;
			}
			writer.Write(value.Count);
			for (int i = 0; i < value.Count; i++)
			{
				// The indexer returns all values of a key joined by commas, so a key with several
				// values reads back as one combined value.
				string text = value.Keys[i];
				string text2 = value[text];
				WriteString(writer, text);
				WriteString(writer, text2);
			}
		}

		public static string ReadString(BinaryReader reader)
		{
			string text = StringCodec.ReadString(reader, true);
			// Empty becomes null, so readers never get an empty string from here.
			if (text == string.Empty)
			{
				text = null;
			}
			return text;
		}

		public static Size ReadSize(BinaryReader reader)
		{
			return new Size(reader.ReadInt32(), reader.ReadInt32());
		}

		public static SizeF ReadSizeF(BinaryReader reader)
		{
			return new SizeF(reader.ReadSingle(), reader.ReadSingle());
		}

		public static Point ReadPoint(BinaryReader reader)
		{
			return new Point(reader.ReadInt32(), reader.ReadInt32());
		}

		public static PointF ReadPointF(BinaryReader reader)
		{
			return new PointF(reader.ReadSingle(), reader.ReadSingle());
		}

		public static Rectangle ReadRectangle(BinaryReader reader)
		{
			return new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
		}

		public static RectangleF ReadRectangleF(BinaryReader reader)
		{
			return new RectangleF(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}

		public static byte[] ReadByteArray(BinaryReader reader)
		{
			int num = reader.ReadInt32();
			// Any negative count, not just -1, reads as null.
			if (num < 0)
			{
				return null;
			}
			// At end of stream, ReadBytes returns fewer bytes than asked.
			return reader.ReadBytes(num);
		}

		public static string[] ReadStringArray(BinaryReader reader)
		{
			int num = reader.ReadInt32();
			if (num < 0)
			{
				return null;
			}
			string[] array = new string[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = ReadString(reader);
			}
			return array;
		}

		public static void WriteColor(IStringSink writer, Color value)
		{
			// Color.A and the other channels are bytes, so this writes four single bytes in the
			// order ReadColor expects.
			writer.Write(value.A);
			writer.Write(value.R);
			writer.Write(value.G);
			writer.Write(value.B);
		}

		public static Color ReadColor(BinaryReader reader)
		{
			int alpha = reader.ReadByte();
			int red = reader.ReadByte();
			int green = reader.ReadByte();
			int blue = reader.ReadByte();
			return Color.FromArgb(alpha, red, green, blue);
		}

		public static T ReadStruct<T>(BinaryReader reader) where T : struct
		{
			int num = Marshal.SizeOf(typeof(T));
			byte[] array = new byte[num];
			// Reads Marshal.SizeOf(T) bytes, the same count WriteStruct writes without a length
			// prefix.
			reader.Read(array, 0, num);
			return MarshalHelper.BytesToStruct<T>(array);
		}

		public static void WriteStruct<T>(IStringSink writer, T value) where T : struct
		{
			byte[] array = MarshalHelper.StructToBytes<T>(value);
			writer.Write(array);
		}

		public static NameValueCollection ReadNameValues(BinaryReader reader)
		{
			int num = reader.ReadInt32();
			if (num < 0)
			{
				return null;
			}
			NameValueCollection nameValueCollection = new NameValueCollection();
			for (int i = 0; i < num; i++)
			{
				string name = ReadString(reader);
				string value = ReadString(reader);
				// Add keeps duplicates, so repeated names gather several values under one key.
				nameValueCollection.Add(name, value);
			}
			return nameValueCollection;
		}
	}
}
