using System.Collections.Generic;
using System.IO;

namespace Pdf.Internal
{
    // LZW encoding (the decoding half, Encrypt, is in LzwDecompressor.cs).
    public partial class LzwDecompressor
    {
        public void Decrypt(byte[] data, Stream output, PdfDictionary parameters, int objectNumber)
        {
            Dictionary<string, int> table = new Dictionary<string, int>();
            int bitWidth = 9, buffer = 0, bitCount = 0;
            System.Action<int> put = delegate(int code)
            {
                buffer = (buffer << bitWidth) | code;
                bitCount += bitWidth;
                while (bitCount >= 8)
                {
                    output.WriteByte((byte)(buffer >> (bitCount - 8)));
                    bitCount -= 8;
                }
            };
            System.Action reset = delegate()
            {
                table.Clear();
                for (int i = 0; i < 256; i++) table[((char)i).ToString()] = i;
            };
            reset();
            int next = 258;
            put((int)ClearTable);
            string current = "";
            foreach (byte value in data)
            {
                string extended = current + (char)value;
                if (table.ContainsKey(extended))
                {
                    current = extended;
                    continue;
                }
                put(table[current]);
                table[extended] = next++;
                if (next + 1 >= (1 << bitWidth) && bitWidth < 12) bitWidth++;
                if (next >= 4094)
                {
                    put((int)ClearTable);
                    reset();
                    next = 258;
                    bitWidth = 9;
                }
                current = ((char)value).ToString();
            }
            if (current.Length > 0) put(table[current]);
            put((int)EndOfData);
            if (bitCount > 0) output.WriteByte((byte)(buffer << (8 - bitCount)));
        }
    }
}
