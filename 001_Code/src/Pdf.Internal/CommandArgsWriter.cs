using System.IO;
using Host.Internal;

namespace Pdf.Internal
{
    /// <summary>
    /// Writes the arguments of a renderer command (little-endian; strings in the project's pipe format).
    /// </summary>
    internal class CommandArgsWriter
    {
        private readonly BinaryWriter writer;

        public CommandArgsWriter(BinaryWriter writer)
        {
            this.writer = writer;
        }

        public void WriteInt(int value)
        {
            writer.Write(value);
        }

        public void WriteBool(bool value)
        {
            writer.Write(value);
        }

        public void WriteFloat(float value)
        {
            writer.Write(value);
        }

        /// <summary>
        /// Writes a string: int32 byte count, UTF-16 bytes; terminated adds a NUL character.
        /// </summary>
        public void WriteString(string value, bool terminated = false)
        {
            StringCodec.WriteString(new BinaryWriterAdapter(writer), value, terminated);
        }
    }

    /// <summary>
    /// Reads what the renderer writes: strings and rectangles.
    /// </summary>
    internal static class CookieStringIO
    {
        /// <summary>
        /// Writes raw bytes to a stream (form field appearances).
        /// </summary>
        public static void WriteBytes(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Reads a string written by CommandArgsWriter.WriteString (null when empty).
        /// </summary>
        public static string ReadStringOrNull(BinaryReader reader)
        {
            string value = StringCodec.ReadString(reader, false);
            return string.IsNullOrEmpty(value) ? null : StringCodec.TrimNull(value);
        }

        /// <summary>
        /// Writes a string (int32 byte count, UTF-16; null and empty write 0).
        /// </summary>
        public static void WriteString(IStringSink sink, string value)
        {
            StringCodec.WriteString(sink, value, false);
        }

        /// <summary>
        /// Reads a string written by WriteString (null when empty).
        /// </summary>
        public static string ReadString(BinaryReader reader)
        {
            return ReadStringOrNull(reader);
        }

        /// <summary>
        /// Reads a rectangle: x, y, width, height as floats.
        /// </summary>
        public static System.Drawing.RectangleF ReadRectangle(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float w = reader.ReadSingle();
            float h = reader.ReadSingle();
            return new System.Drawing.RectangleF(x, y, w, h);
        }
    }
}
