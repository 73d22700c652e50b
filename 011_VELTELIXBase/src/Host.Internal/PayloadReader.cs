/*
 * Wraps a received payload: a record of type TRecord plus a MemoryStream over the same bytes,
 * positioned past the record, with a BinaryDataReader on top. The typed read methods forward to
 * that reader and so share one stream position. ReadRemainingBytes peeks at the unread tail
 * without moving the position, and ExtractRecord copies that tail into a new serializer bound to
 * the same record. Initialize must run with a non-null payload before any read.
 */
using System;
using System.IO;
using System.Text;
using VELTELIX.Base;

namespace Host.Internal
{
    internal class PayloadReader<TRecord>: RecordHolder<TRecord>, IResponse
        where TRecord: Record, new()
    {
        private byte[] data;
        private bool isPacked;
        private MemoryStream stream;
        private BinaryDataReader reader;

        public PayloadReader()
        {
        }

        public PayloadReader(TRecord record, byte[] payload, int offset = 0)
        {
            Initialize(record, payload, false, offset);
        }

        /// <summary>
        /// Decodes the record from the start of the payload, skipping 4 leading bytes first when
        /// packed. The body then starts at the record's size when packed, or 4 bytes earlier when
        /// not: with a GetSize() of 20, packed gives offset 20 and unpacked gives 16.
        /// </summary>
        public PayloadReader(byte[] payload, bool packed)
        {
            TRecord record = new TRecord();
            MemoryCursor cursor = new MemoryCursor(payload);
            int offset = record.GetSize();
            if (packed == true)
            {
                cursor.Skip(4);
            }
            else
            {
                offset -= 4;
            }
            record.Read(cursor);
            Initialize(record, payload, packed, offset);
        }

        public BinaryDataReader GetReader()
        {
            return reader;
        }

        /// <summary>
        /// Lets a payload reader be passed where a BinaryDataReader is expected; null maps to null.
        /// </summary>
        public static implicit operator BinaryDataReader(PayloadReader<TRecord> payloadReader)
        {
            if (payloadReader != null)
            {
                return payloadReader.reader;
            }
            else
            {
                return null;
            }
        }

        public byte[] Data
        {
            get
            {
                return data;
            }
        }

        public bool IsPacked
        {
            get
            {
                return isPacked;
            }
        }

        /// <summary>
        /// A null payload leaves the stream and reader untouched, so read calls will then fail. An
        /// offset of 0 or below keeps the stream at its start.
        /// </summary>
        public void Initialize(TRecord record, byte[] payload, bool packed = false, int offset = 0)
        {
            SetRecord(record);
            data = payload;
            isPacked = packed;
            if (payload != null)
            {
                stream = new MemoryStream(payload);
                if (offset > 0)
                {
                    stream.Seek(offset, SeekOrigin.Begin);
                }
                BinaryReader binaryReader = new BinaryReader(stream, Encoding.Unicode);
                reader = new BinaryDataReader(binaryReader);
            }
        }

        public virtual bool IsTerminated()
        {
            return false;
        }

        /// <summary>
        /// Returns the unread tail and then seeks back, so the next read starts where it did
        /// before; returns null when no stream exists.
        /// </summary>
        public byte[] ReadRemainingBytes()
        {
            if (stream == null)
            {
                return null;
            }
            int position = (int)stream.Position;
            byte[] result = new byte[stream.Length - position];
            stream.Read(result, 0, result.Length);
            stream.Seek(position, SeekOrigin.Begin);
            return result;
        }

        public bool HasMoreData()
        {
            return stream.Length > stream.Position;
        }

        public int ReadInt()
        {
            return reader.ReadInt();
        }

        public long ReadLong()
        {
            return reader.ReadLong();
        }

        public float ReadFloat()
        {
            return reader.ReadFloat();
        }

        public double ReadDouble()
        {
            return reader.ReadDouble();
        }

        public bool ReadBool()
        {
            return reader.ReadBool();
        }

        public string ReadString()
        {
            return reader.ReadString();
        }

        public string ReadPackedString()
        {
            return reader.ReadPackedString();
        }

        public DateTime ReadDateTime(bool toLocal = true)
        {
            return reader.ReadDateTime(toLocal);
        }

        public byte[] ReadBytes(int count)
        {
            return reader.ReadBytes(count);
        }

        /// <summary>
        /// Copies the unread bytes from data, starting at the stream's current position, without
        /// advancing the stream.
        /// </summary>
        public TSerializer ExtractRecord<TSerializer>()
            where TSerializer: RecordSerializer<TRecord>, new()
        {
            TSerializer serializer = new TSerializer();
            serializer.SetRecord(Record);
            byte[] remaining = new byte[data.Length - (int)stream.Position];
            Array.Copy(data, (int)(stream.Position), remaining, 0, remaining.Length);
            serializer.WriteBytes(remaining);
            return serializer;
        }
    }
}
