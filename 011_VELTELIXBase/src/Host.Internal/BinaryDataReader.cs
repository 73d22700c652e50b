/*
 * Reads little-endian primitives, byte runs, strings and date-times from a BinaryReader, which can
 * be passed in or built over a stream or byte array. Every read advances the one underlying
 * stream, so values must be read in the order they were written.
 */
using System;
using System.IO;
using VELTELIX.Base;

namespace Host.Internal
{
    internal class BinaryDataReader
    {
        private BinaryReader reader;

        public BinaryDataReader(BinaryReader binaryReader)
        {
            reader = binaryReader;
        }

        public BinaryDataReader(Stream stream) : this(new BinaryReader(stream)) { }
        public BinaryDataReader(byte[] data) : this(new MemoryStream(data)) { }

        /// <summary>
        /// Counts the bytes between the current position and the end of the base stream; for
        /// example, length 10 at position 4 gives 6.
        /// </summary>
        public int RemainingBytes()
        {
            int position = (int)(reader.BaseStream.Position);
            int length = (int)(reader.BaseStream.Length);
            return length - position;
        }

        /// <summary>
        /// Consumes the rest of the source's stream; a null source yields an empty array instead of
        /// throwing.
        /// </summary>
        public static byte[] ReadRemaining(BinaryDataReader source)
        {
            if (source != null)
            {
                return source.ReadBytes(source.RemainingBytes());
            }
            else
            {
                return EmptyArray<byte>.Empty;
            }
        }

        public byte ReadByte()
        {
            return reader.ReadByte();
        }

        public int ReadInt()
        {
            return reader.ReadInt32();
        }

        public long ReadLong()
        {
            return reader.ReadInt64();
        }

        public float ReadFloat()
        {
            return reader.ReadSingle();
        }

        public double ReadDouble()
        {
            return reader.ReadDouble();
        }

        public bool ReadBool()
        {
            // Any nonzero byte counts as true, not just 1.
            return (reader.ReadByte() != 0);
        }

        public byte[] ReadBytes(int count)
        {
            return reader.ReadBytes(count);
        }

        public string ReadString()
        {
            return StringCodec.ReadString(this, false);
        }

        public string ReadPackedString()
        {
            return StringCodec.ReadString(this, true);
        }

        /// <summary>
        /// Expects seven 32-bit ints, year first and millisecond last; out-of-range parts make the
        /// DateTime constructor throw. The value has unspecified kind, so ToLocalTime treats it as
        /// UTC when toLocal is set.
        /// </summary>
        public DateTime ReadDateTime(bool toLocal = true)
        {
            int year = ReadInt();
            int month = ReadInt();
            int day = ReadInt();
            int hour = ReadInt();
            int minute = ReadInt();
            int second = ReadInt();
            int millisecond = ReadInt();
            DateTime result = new DateTime(year, month, day, hour, minute, second, millisecond);
            if (toLocal == true)
            {
                result = result.ToLocalTime();
            }
            return result;
        }

        /// <summary>
        /// Moves everything still unread into the writer, leaving this reader at the end of its
        /// stream.
        /// </summary>
        public void ReadInto(PayloadWriter writer)
        {
            byte[] bytes = ReadRemaining(this);
            writer.WriteBytes(bytes);
        }
    }

}
