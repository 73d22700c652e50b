using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Pdf.Internal
{
    // Finds the codec of a stream filter. A codec's Encrypt decodes the stream data, its Decrypt
    // encodes it (see PdfStream.DecodeWith / EncodeWith).
    internal static class PdfFilterFactory
    {
        public static IStreamCipher Create(string filterName)
        {
            switch (filterName)
            {
                case "FlateDecode":
                case "Fl":
                    return new FlateCodec();
                case "LZWDecode":
                case "LZW":
                    return new LzwDecompressor();
                case "ASCIIHexDecode":
                case "AHx":
                    return new AsciiHexCodec();
                case "ASCII85Decode":
                case "A85":
                    return new Ascii85Codec();
                case "RunLengthDecode":
                case "RL":
                    return new RunLengthCodec();
                default:
                    return new NotSupportedCodec(filterName);
            }
        }

        // Undoes the PNG / TIFF predictors of Flate and LZW data (DecodeParms /Predictor).
        internal static byte[] RemovePredictor(byte[] data, PdfDictionary parameters)
        {
            if (parameters == null) return data;
            int predictor = parameters.GetInt("Predictor", 1);
            if (predictor < 10 && predictor != 2) return data;
            int colors = parameters.GetInt("Colors", 1);
            int bits = parameters.GetInt("BitsPerComponent", 8);
            int columns = parameters.GetInt("Columns", 1);
            if (predictor == 2) return UndoTiffPredictor(data, colors, bits, columns);
            int bytesPerPixel = Math.Max(1, (colors * bits + 7) / 8);
            int rowLength = (colors * bits * columns + 7) / 8;
            MemoryStream output = new MemoryStream();
            byte[] previous = new byte[rowLength];
            byte[] row = new byte[rowLength];
            for (int offset = 0; offset + 1 <= data.Length; offset += rowLength + 1)
            {
                int type = data[offset];
                int count = Math.Min(rowLength, data.Length - offset - 1);
                Array.Clear(row, 0, rowLength);
                Array.Copy(data, offset + 1, row, 0, count);
                for (int i = 0; i < rowLength; i++)
                {
                    int left = i >= bytesPerPixel ? row[i - bytesPerPixel] : 0;
                    int up = previous[i];
                    int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
                    switch (type)
                    {
                        case 1: row[i] = (byte)(row[i] + left); break;
                        case 2: row[i] = (byte)(row[i] + up); break;
                        case 3: row[i] = (byte)(row[i] + (left + up) / 2); break;
                        case 4:
                            int p = left + up - upLeft;
                            int pa = Math.Abs(p - left), pb = Math.Abs(p - up), pc = Math.Abs(p - upLeft);
                            row[i] = (byte)(row[i] + (pa <= pb && pa <= pc ? left : (pb <= pc ? up : upLeft)));
                            break;
                    }
                }
                output.Write(row, 0, count);
                byte[] swap = previous; previous = row; row = swap;
            }
            return output.ToArray();
        }

        // TIFF predictor 2: each sample is stored as the difference to the same component of the pixel before it.
        private static byte[] UndoTiffPredictor(byte[] data, int colors, int bits, int columns)
        {
            byte[] result = (byte[])data.Clone();
            int rowLength = (colors * bits * columns + 7) / 8;
            if (rowLength <= 0) return result;
            int mask = (int)((1L << bits) - 1);
            for (int rowStart = 0; rowStart + rowLength <= result.Length; rowStart += rowLength)
            {
                for (int s = colors; s < colors * columns; s++)
                {
                    int value = (GetSample(result, rowStart, s, bits) + GetSample(result, rowStart, s - colors, bits)) & mask;
                    SetSample(result, rowStart, s, bits, value);
                }
            }
            return result;
        }

        private static int GetSample(byte[] data, int rowStart, int index, int bits)
        {
            int value = 0;
            for (int b = 0; b < bits; b++)
            {
                int pos = rowStart * 8 + index * bits + b;
                value = (value << 1) | ((data[pos >> 3] >> (7 - (pos & 7))) & 1);
            }
            return value;
        }

        private static void SetSample(byte[] data, int rowStart, int index, int bits, int value)
        {
            for (int b = 0; b < bits; b++)
            {
                int pos = rowStart * 8 + index * bits + b;
                int bit = 1 << (7 - (pos & 7));
                if (((value >> (bits - 1 - b)) & 1) != 0) data[pos >> 3] = (byte)(data[pos >> 3] | bit);
                else data[pos >> 3] = (byte)(data[pos >> 3] & ~bit);
            }
        }
    }

    // FlateDecode: zlib data (2-byte header, deflate data, Adler-32), through System.IO.Compression.
    internal class FlateCodec : IStreamCipher
    {
        public void Encrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            MemoryStream decoded = new MemoryStream();
            int start = data.Length >= 2 && (data[0] & 0x0F) == 8 && ((data[0] << 8) | data[1]) % 31 == 0 ? 2 : 0;
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(data, start, data.Length - start), CompressionMode.Decompress))
            {
                try
                {
                    inflater.CopyTo(decoded);
                }
                catch (InvalidDataException)
                {
                    // Keep what could be read: damaged streams often only lack their end.
                }
            }
            byte[] result = PdfFilterFactory.RemovePredictor(decoded.ToArray(), parameters);
            output.Write(result, 0, result.Length);
        }

        public void Decrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (DeflateStream deflater = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflater.Write(data, 0, data.Length);
            }
            uint a = 1, b = 0;
            foreach (byte value in data)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            output.WriteByte((byte)(adler >> 24));
            output.WriteByte((byte)(adler >> 16));
            output.WriteByte((byte)(adler >> 8));
            output.WriteByte((byte)adler);
        }
    }

    // ASCIIHexDecode: two hex digits per byte, '>' ends the data.
    internal class AsciiHexCodec : IStreamCipher
    {
        public void Encrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            int high = -1;
            foreach (byte c in data)
            {
                if (c == '>') break;
                int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
                if (digit < 0) continue;
                if (high < 0) high = digit;
                else
                {
                    output.WriteByte((byte)(high * 16 + digit));
                    high = -1;
                }
            }
            if (high >= 0) output.WriteByte((byte)(high * 16));
        }

        public void Decrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            byte[] text = Encoding.ASCII.GetBytes(BitConverter.ToString(data).Replace("-", "") + ">");
            output.Write(text, 0, text.Length);
        }
    }

    // ASCII85Decode: 4 bytes as 5 characters '!'..'u', 'z' for four zero bytes, "~>" ends the data.
    internal class Ascii85Codec : IStreamCipher
    {
        public void Encrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            uint tuple = 0;
            int count = 0;
            foreach (byte c in data)
            {
                if (c == '~') break;
                if (c == 'z' && count == 0)
                {
                    output.Write(new byte[4], 0, 4);
                    continue;
                }
                if (c < '!' || c > 'u') continue;
                tuple = tuple * 85 + (uint)(c - '!');
                if (++count == 5)
                {
                    output.WriteByte((byte)(tuple >> 24));
                    output.WriteByte((byte)(tuple >> 16));
                    output.WriteByte((byte)(tuple >> 8));
                    output.WriteByte((byte)tuple);
                    tuple = 0;
                    count = 0;
                }
            }
            if (count > 1)
            {
                for (int i = count; i < 5; i++) tuple = tuple * 85 + 84;
                for (int i = 0; i < count - 1; i++) output.WriteByte((byte)(tuple >> (24 - 8 * i)));
            }
        }

        public void Decrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            for (int offset = 0; offset < data.Length; offset += 4)
            {
                int count = Math.Min(4, data.Length - offset);
                uint tuple = 0;
                for (int i = 0; i < 4; i++) tuple = (tuple << 8) | (uint)(i < count ? data[offset + i] : 0);
                if (tuple == 0 && count == 4)
                {
                    output.WriteByte((byte)'z');
                    continue;
                }
                byte[] chars = new byte[5];
                for (int i = 4; i >= 0; i--)
                {
                    chars[i] = (byte)(tuple % 85 + '!');
                    tuple /= 85;
                }
                output.Write(chars, 0, count + 1);
            }
            output.WriteByte((byte)'~');
            output.WriteByte((byte)'>');
        }
    }

    // RunLengthDecode: a length byte n, then n+1 literal bytes (n < 128) or one byte repeated 257-n times; 128 ends.
    internal class RunLengthCodec : IStreamCipher
    {
        public void Encrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            int i = 0;
            while (i < data.Length)
            {
                int length = data[i++];
                if (length == 128) break;
                if (length < 128)
                {
                    int count = Math.Min(length + 1, data.Length - i);
                    output.Write(data, i, count);
                    i += count;
                }
                else if (i < data.Length)
                {
                    byte value = data[i++];
                    for (int n = 0; n < 257 - length; n++) output.WriteByte(value);
                }
            }
        }

        public void Decrypt(byte[] data, Stream output, PdfDictionary parameters, int filterIndex)
        {
            for (int offset = 0; offset < data.Length; offset += 128)
            {
                int count = Math.Min(128, data.Length - offset);
                output.WriteByte((byte)(count - 1));
                output.Write(data, offset, count);
            }
            output.WriteByte(128);
        }
    }
}
