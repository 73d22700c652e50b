/*
 * Decodes LZW-compressed bytes: a BitReader pulls variable-width codes most-significant bit first,
 * and a CodeTable maps each code to its byte sequence. The table grows as decoded output is fed
 * back into it, with a trie of known sequences used for lookup. Code 256 restarts with a fresh
 * table and 9-bit codes, and code 257 ends decoding. The reader widens to 10, 11 and 12 bits one
 * code before the table reaches 512, 1024 and 2048 entries. The decoded bytes then pass through
 * PdfFilterFactory.RemovePredictor with the given parameters before being written to the output
 * stream.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Pdf.Internal
{
    public partial class LzwDecompressor
        : IStreamCipher
    {
        /// <summary>
        /// Codes 0 to 255 stand for single bytes, so these two control codes come next and the
        /// first learned sequence gets code 258.
        /// </summary>
        private const long ClearTable = 256;
        private const long EndOfData = 257;

        private class BitReader
        {
            /// <summary>
            /// buffer holds the current source byte and bitsLeft counts its unread low bits; -1 in
            /// buffer marks the end of the stream.
            /// </summary>
            int bitWidth; MemoryStream stream; int buffer; int bitsLeft;
            public BitReader(MemoryStream source)
            {
                stream = source; bitsLeft = 0; bitWidth = 8;
            }

            /// <summary>
            /// ORs the given bits in above the unread ones and counts bitWidth more bits as
            /// available.
            /// </summary>
            public void PutBits(long bits) { bits = (bits << bitsLeft); buffer |= (int)(bits); bitsLeft += bitWidth; }
            /// <summary>
            /// Builds a code of bitWidth bits by taking bits from the high end of each byte
            /// downward, refilling from the stream when a byte is used up; returns -1 once the
            /// stream is exhausted.
            /// </summary>
            public long ReadCode()
            {
                long code = 0;
                for (int i = 0; (i < bitWidth && (code != -1)); i = (i + 1))
                {
                    if ((bitsLeft == 0)) { buffer = (stream.ReadByte()); bitsLeft = 8; }
                    if ((buffer == -1)) { code = -1; }
                    else { code = (code << 1); code |= ((buffer >> (bitsLeft - 1)) & 1); bitsLeft--; }
                }
                return code;
            }
            public int BitWidth() { return bitWidth; }
            public void SetBitWidth(int width) { bitWidth = width; }
        }

        private class TrieNode
        {
            /// <summary>
            /// Each node stands for the byte sequence on its path from the root, and code is the
            /// table code for that sequence.
            /// </summary>
            private Dictionary<byte, TrieNode> children = new Dictionary<byte, TrieNode>(); long code;
            public int ChildCount() { return children.Count; }
            public void AddChild(byte value, TrieNode child) { children[value] = child; }
            public TrieNode GetChild(byte value) { TrieNode child = null; if (children.TryGetValue(value, out child) == true) { return child; } return null; }
            /// <summary>
            /// Follows values one byte per level and returns null as soon as a step is missing.
            /// </summary>
            public TrieNode GetChild(byte[] values)
            {
                TrieNode node = this; for (int i = 0; (i < values.Length && node != null); i = (i + 1)) { node = node.GetChild(values[i]); }
                return node;
            }
            public long GetCode() { return code; }
            public void SetCode(long value) { code = value; }
        }

        private class CodeTable
        {
            /// <summary>
            /// buffer collects the sequence being extended, entries maps codes to sequences, and
            /// root is the trie for the reverse lookup; the constructor seeds codes 0 to 255 as
            /// single bytes.
            /// </summary>
            MemoryStream buffer = new MemoryStream(); Dictionary<long, byte[]> entries = new Dictionary<long, byte[]>(); TrieNode root = new TrieNode(); long nextCode = 258; int codeBits = 9; public CodeTable()
            {
                for (long i = 0; i < ClearTable; i = (i + 1))
                {
                    TrieNode node = new TrieNode();
                    node.SetCode(i);
                    root.AddChild((byte)(i), node);
                    entries[i] = new byte[] { (byte)(i) };
                }
            }

            public byte[] TryGetEntry(long code) { byte[] entry = null; if (entries.TryGetValue(code, out entry) == true) { return entry; } return null; }
            public void Append(byte[] data) { for (int i = 0; (i < data.Length); i = (i + 1)) { Append(data[i]); } }
            /// <summary>
            /// Extends the pending sequence by one byte. If the result is already known, nothing is
            /// added; otherwise it gets nextCode and the pending sequence restarts as just this
            /// byte. Example: with [65] pending, appending 66 stores [65,66] as 258 and leaves [66]
            /// pending.
            /// </summary>
            public void Append(byte value)
            {
                buffer.WriteByte(value);
                byte[] sequence = buffer.ToArray();
                TrieNode parent = null;
                TrieNode node = root;
                bool added = false;
                // Only the last byte can be new here, because the pending prefix was itself a
                // known sequence.
                for (int j = 0; (j < sequence.Length && node != null); j = (j + 1))
                {
                    parent = node;
                    node = node.GetChild(sequence[j]);
                    if ((node == null))
                    {
                        added = true;
                        node = new TrieNode();
                        parent.AddChild(sequence[j], node);
                    }
                }
                if ((added == true)) { node.SetCode(nextCode); nextCode++; entries[(nextCode - 1)] = sequence; buffer = new MemoryStream(); buffer.WriteByte(value); UpdateCodeBits(); }
            }
            public long NextCode() { return nextCode; }
            public int CodeBits() { return codeBits; }
            /// <summary>
            /// Width needed for nextCode: 9 bits below 512, stepping up to 12 bits from 2048.
            /// </summary>
            private void UpdateCodeBits()
            {
                if (nextCode >= (1 << 11))
                {
                    codeBits = 12;
                }
                else
                {
                    if (nextCode >= (1 << 10))
                    {
                        codeBits = 11;
                    }
                    else
                    {
                        if (nextCode >= (1 << 9))
                        {
                            codeBits = 10;
                        }
                        else
                        {
                            codeBits = 9;
                        }
                    }
                }
            }

            public void ResetBuffer() { buffer = new MemoryStream(); }

            public TrieNode FindCode(byte[] sequence) { return root.GetChild(sequence); }
        }

        public void Encrypt(byte[] data, Stream output, PdfDictionary parameters, int objectNumber)
        {
            MemoryStream decoded = new MemoryStream();
            BitReader reader = null;
            reader = new BitReader(new MemoryStream(data));
            reader.SetBitWidth(9);
            CodeTable table = new CodeTable();
            byte previous = 0;
            long code = 0;
            // Input that ends without code 257 yields -1, which has no entry and reaches the
            // exception below.
            while (((code = reader.ReadCode()) != EndOfData))
            {
                if ((code == ClearTable))
                {
                    // previous is kept across a clear; the fresh table starts with nothing
                    // pending.
                    reader.SetBitWidth(9);
                    table = new CodeTable();
                    continue;
                }
                byte[] entry = table.TryGetEntry(code);
                // A code not yet in the table is the one about to be made: the previous entry plus
                // its own first byte. Appending previous completes that entry; for example, after
                // 65, code 258 becomes [65,65]. The buffer is then cleared so the Append below
                // re-feeds the whole entry.
                if ((entry == null))
                {
                    table.Append(previous);
                    entry = table.TryGetEntry(code);
                    table.ResetBuffer();
                }
                // Still missing means the code lies beyond the next one to be assigned.
                if ((entry == null))
                {
                    throw new Exception("Error: data is null");
                }
                // Feeds the output back so the table learns each previous-entry-plus-first-byte
                // sequence as decoding goes.
                table.Append(entry);
                // Widths change one code early: once nextCode reaches 511, the next code is read
                // with 10 bits.
                if ((table.NextCode() >= 2047))
                {
                    reader.SetBitWidth(12);
                }
                else
                {
                    if ((table.NextCode() >= 1023))
                    {
                        reader.SetBitWidth(11);
                    }
                    else
                    {
                        if ((table.NextCode() >= 511))
                        {
                            reader.SetBitWidth(10);
                        }
                        else
                        {
                            reader.SetBitWidth(9);
                        }
                    }
                }
                // Kept for the unknown-code case above.
                previous = entry[0];
                decoded.Write(entry, 0, entry.Length);
            }
            byte[] result = PdfFilterFactory.RemovePredictor(decoded.ToArray(), parameters);
            output.Write(result, 0, result.Length);
            output.Flush();
        }
    }
}
