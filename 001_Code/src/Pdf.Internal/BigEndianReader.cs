using System;
using System.IO;
using System.Text;

namespace Pdf.Internal
{
    // Reads the big-endian numbers of TrueType/OpenType font files.
    internal class BigEndianReader : BinaryReader
    {
        public BigEndianReader(Stream input)
            : base(input)
        {
        }

        private byte[] ReadReversed(int count)
        {
            byte[] bytes = base.ReadBytes(count);
            if (bytes.Length < count) throw new EndOfStreamException();
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return bytes;
        }

        public override short ReadInt16()
        {
            return BitConverter.ToInt16(this.ReadReversed(2), 0);
        }

        public override ushort ReadUInt16()
        {
            return BitConverter.ToUInt16(this.ReadReversed(2), 0);
        }

        public override int ReadInt32()
        {
            return BitConverter.ToInt32(this.ReadReversed(4), 0);
        }

        public override uint ReadUInt32()
        {
            return BitConverter.ToUInt32(this.ReadReversed(4), 0);
        }

        public override long ReadInt64()
        {
            return BitConverter.ToInt64(this.ReadReversed(8), 0);
        }

        // The stream read.
        public Stream InputStream
        {
            get { return this.BaseStream; }
        }

        // True at the end of the stream.
        public bool AtEnd
        {
            get { return this.BaseStream.Position >= this.BaseStream.Length; }
        }

        // Reads a tag.
        public string ReadTag(int length)
        {
            return this.ReadString(length);
        }

        // FWORD / SHORT.
        public short ReadShort()
        {
            return this.ReadInt16();
        }

        // USHORT.
        public ushort ReadUShort()
        {
            return this.ReadUInt16();
        }

        // ULONG.
        public uint ReadULong()
        {
            return this.ReadUInt32();
        }

        // ULONG as a count.
        public int ReadCount()
        {
            return (int)this.ReadUInt32();
        }

        // Reads a tag or an ASCII string of the given length.
        public string ReadString(int length)
        {
            return Encoding.ASCII.GetString(base.ReadBytes(length));
        }

        // Reads the rest of the stream.
        public byte[] ReadAllBytes()
        {
            MemoryStream output = new MemoryStream();
            this.BaseStream.CopyTo(output);
            return output.ToArray();
        }

        public static short ReadInt16(byte[] data, ref int offset)
        {
            short value = (short)((data[offset] << 8) | data[offset + 1]);
            offset += 2;
            return value;
        }
    }

    // Writes the big-endian numbers of TrueType/OpenType font files.
    internal class BigEndianWriter : BinaryWriter
    {
        public BigEndianWriter(Stream output)
            : base(output)
        {
        }

        private void WriteReversed(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            base.Write(bytes);
        }

        public void WriteInt16(int value)
        {
            this.WriteReversed(BitConverter.GetBytes((short)value));
        }

        public void WriteUInt16(int value)
        {
            this.WriteReversed(BitConverter.GetBytes((ushort)value));
        }

        public void WriteInt32(int value)
        {
            this.WriteReversed(BitConverter.GetBytes(value));
        }

        public void WriteUInt32(uint value)
        {
            this.WriteReversed(BitConverter.GetBytes(value));
        }

        public void WriteInt64(long value)
        {
            this.WriteReversed(BitConverter.GetBytes(value));
        }

        // USHORT.
        public void WriteUShort(uint value)
        {
            this.WriteUInt16((ushort)value);
        }

        // SHORT.
        public void WriteShort(int value)
        {
            this.WriteInt16((short)value);
        }

        // ULONG.
        public void WriteULong(uint value)
        {
            this.WriteUInt32(value);
        }

        // LONG.
        public void WriteLong(int value)
        {
            this.WriteInt32(value);
        }

        public void WriteByte(byte value)
        {
            base.Write(value);
        }

        public void WriteBytes(byte[] data)
        {
            base.Write(data);
        }

        // Writes a tag or an ASCII string.
        public void WriteString(string text)
        {
            base.Write(Encoding.ASCII.GetBytes(text));
        }
    }
}
