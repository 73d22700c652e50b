/*
 * Holds a piece of PDF text both as raw bytes and as decoded Unicode, along with a per-code
 * segment table that records each code's byte and char lengths. Decoding walks the raw bytes
 * through a CharCodec. Encoding walks a string through either a code-map decoder, which writes
 * two- or four-byte codes, or a single-byte glyph encoding. After construction, Reset and repeated
 * MoveNext calls iterate the segments, advancing byte and char offsets together so each TextRun
 * gets its text slice and raw code. Characters that a glyph encoding cannot map are recorded with
 * their glyph names in UnmappedCharNames.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace Pdf.Internal
{
    internal class EncodedText
    {
        private string text;
        private byte[] bytes;
        private char[] chars;
        /// <summary>
        /// Holds one entry per character code, in order. The summed ByteLength and CharLength
        /// values must match the lengths of bytes and chars, or MoveNext slices at the wrong
        /// places.
        /// </summary>
        private EncodedText.EncodedSegment[] segments;
        private Dictionary<int, string> unmappedCharNames;
        /// <summary>
        /// Iterator cursor for MoveNext, together with the two offsets below. All three start at
        /// zero and are cleared by Reset.
        /// </summary>
        private int segmentIndex;
        private int byteOffset;
        private int charOffset;
        /// <summary>
        /// Construct by raw data. A string will be also created.
        /// </summary>
        public EncodedText(byte[] data, CharCodec codec)
        {
            // index into data
            int index = 0;
            StringBuilder sb = new StringBuilder();
            List<EncodedText.EncodedSegment> blocks = new List<EncodedText.EncodedSegment>();
            List<byte[]> codes = new List<byte[]>();
            // A null array gives empty text and no segments.
            if (data != null)
            {
                while (index < data.Length)
                {
                    int start_index = index;
                    int i_start = sb.Length;
                    // The codec moves index past one code and appends that code's text to sb. The
                    // before and after differences give the segment's byte and char lengths.
                    int code = codec.ReadCharCode(data, ref index, sb);
                    // start_index is reused to hold the byte count. For example, index 4 before
                    // and 6 after gives a 2-byte code.
                    start_index = index - start_index;
                    int i_offset = sb.Length;
                    int offset = i_offset - i_start;
                    EncodedText.EncodedSegment block = new EncodedText.EncodedSegment();
                    // Both lengths are stored as byte, so each code is expected to span at most
                    // 255 bytes and 255 chars.
                    block.ByteLength = (byte)start_index;
                    block.CharLength = (byte)offset;
                    block.CharCode = code;
                    blocks.Add(block);
                }
            }
            this.chars = new char[sb.Length];
            this.bytes = data;
            sb.CopyTo(0, this.chars, 0, this.chars.Length);
            this.segments = blocks.ToArray();
            this.text = sb.ToString();
        }
        /// <summary>
        /// Construct by string. The raw data will be created.
        /// </summary>
        public EncodedText(string text, CharCodec codec)
        {
            // Chooses the path by codec type. Any codec that is not a CodeMapDecoder is cast to
            // GlyphEncoding, so other codec types throw an invalid cast.
            if (codec is CodeMapDecoder)
            {
                this.Encode(text, (CodeMapDecoder)codec);
            }
            else
            {
                this.Encode(text, (GlyphEncoding)codec);
            }
        }
        /// <summary>
        /// Create from unicode string.
        /// </summary>
        private void Encode(string text, CodeMapDecoder decoder)
        {
            List<char> cs = new List<char>();
            MemoryStream stream = new MemoryStream();
            List<EncodedText.EncodedSegment> blocks = new List<EncodedText.EncodedSegment>();
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char c1 = text[i];
                    char c2 = (char)0;
                    int code_length = 1;
                    // A surrogate that does not start a valid pair, including a high surrogate at
                    // the end of text, gets code_length -1 and becomes a segment with no chars and
                    // no bytes.
                    if (char.IsSurrogate(c1))
                    {
                        code_length = -1;
                        if (i < text.Length - 1)
                        {
                            c2 = text[i + 1];
                            if (char.IsSurrogatePair(c1, c2))
                            {
                                code_length = 2;
                            }
                        }
                    }
                    if (code_length > 0)
                    {
                        cs.Add(c1);
                        if (code_length > 1)
                        {
                            cs.Add(c2);
                        }
                        EncodedText.EncodedSegment block = new EncodedText.EncodedSegment();
                        block.CharLength = (byte)code_length;
                        int code = decoder.MapCode(code_length, c1, c2);
                        block.CharCode = code;
                        // Codes above 0xFFFF are written as four big-endian bytes, all others as
                        // two. For example, 0x00012345 writes 00 01 23 45 with ByteLength 4, and
                        // 0x4E2D writes 4E 2D with ByteLength 2.
                        if (code > 0xffff)
                        {
                            stream.WriteByte((byte)((code >> 24) & 0xff));
                            stream.WriteByte((byte)((code >> 16) & 0xff));
                            block.ByteLength = 2;
                        }
                        stream.WriteByte((byte)((code >> 8) & 0xff));
                        stream.WriteByte((byte)(code & 0xff));
                        block.ByteLength += 2;
                        blocks.Add(block);
                        if (code_length > 1)
                        {
                            // Skips the low surrogate, which was already consumed as c2.
                            i++;
                        }
                    }
                    else
                    {
                        // Not supported by the encoding.
                        EncodedText.EncodedSegment block = new EncodedText.EncodedSegment();
                        // This zero-length segment keeps one entry per unencodable unit without
                        // moving the byte or char offsets.
                        blocks.Add(block);
                    }
                }
            }
            this.chars = cs.ToArray();
            this.segments = blocks.ToArray();
            this.bytes = stream.ToArray();
            this.text = new string(this.chars);
        }
        private void Encode(string text, GlyphEncoding encoding)
        {
            List<char> cs = new List<char>();
            List<EncodedText.EncodedSegment> blocks = new List<EncodedText.EncodedSegment>();
            MemoryStream stream = new MemoryStream();
            for (int i = 0; i < text.Length; i++)
            {
                char c1 = text[i];
                // The Unicode char is mapped to a glyph name through the shared glyph list, and
                // that name to this encoding's code. A char with no glyph name is treated as
                // space.
                string glyph_name = encoding.GetGlyphNameForChar(c1);
                int code = encoding.GetCodeForName(glyph_name);
                // Could not be encoded directly in pdf encoding.
                EncodedText.EncodedSegment block = new EncodedText.EncodedSegment();
                block.ByteLength = 1;
                block.CharLength = 1;
                // A code of 0 means the glyph name has no code in this encoding.
                if (code > 0)
                {
                    cs.Add(c1);
                    stream.WriteByte((byte)code);
                    block.CharCode = code;
                }
                else
                {
                    if (this.unmappedCharNames == null)
                    {
                        this.unmappedCharNames = new Dictionary<int, string>();
                    }
                    // An unmapped char is written as its own low byte and remembered with its
                    // glyph name. For example, char 0x4E2D writes byte 0x2D.
                    this.unmappedCharNames[c1] = glyph_name;
                    cs.Add(c1);
                    stream.WriteByte((byte)c1);
                    block.CharCode = c1;
                }
                blocks.Add(block);
            }
            this.chars = cs.ToArray();
            this.segments = blocks.ToArray();
            this.bytes = stream.ToArray();
            // Every char is added to cs on this path, so keeping the input string as Text matches
            // chars exactly.
            this.text = text;
        }
        /// <summary>
        /// Gt the raw data
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return this.bytes;
            }
        }
        /// <summary>
        /// For improve Glyph usage. Key is unicode, value is glyph name.
        /// </summary>
        public Dictionary<int, string> UnmappedCharNames
        {
            get
            {
                return this.unmappedCharNames;
            }
        }
        public string Text
        {
            get
            {
                return this.text;
            }
        }
        public int SegmentCount
        {
            get
            {
                return this.segments.Length;
            }
        }
        public int FirstCharCode
        {
            get
            {
                // Throws when there are no segments, since there is then no first code.
                EncodedText.EncodedSegment block = this.segments[0];
                return block.CharCode;
            }
        }
        public override string ToString()
        {
            return this.text;
        }
        /// <summary>
        /// Reset iterator
        /// </summary>
        public void Reset()
        {
            this.segmentIndex = 0;
            this.byteOffset = 0;
            this.charOffset = 0;
        }
        /// <summary>
        /// Get next text block. A text block describes a series of chars that can be encoded by the same codes.
        /// </summary>
        public bool MoveNext(ref TextRun run)
        {
            // Returns false once all segments are consumed; call Reset to iterate again.
            if (this.segmentIndex >= this.segments.Length)
            {
                return false;
            }
            EncodedText.EncodedSegment block = this.segments[this.segmentIndex];
            int offset = block.ByteLength;
            int i_offset = block.CharLength;
            int code = block.CharCode;
            run.CharCode = code;
            if (this.chars != null)
            {
                run.Text = new string(this.chars, this.charOffset, i_offset);
            }
            // Reads ByteLength bytes at the current byte offset as one big-endian number. For
            // example, bytes 4E 2D give 0x4E2D.
            run.RawCode = CharCodec.ReadBigEndian(this.bytes, this.byteOffset, offset);
            run.ByteLength = offset;
            // All three cursors advance together, so the next segment starts right after this one
            // in both bytes and chars.
            this.segmentIndex++;
            this.byteOffset += offset;
            this.charOffset += i_offset;
            return true;
        }
        /// <summary>
        /// One record per code. CharLength and ByteLength of zero mark a character that the code
        /// map could not encode.
        /// </summary>
        private class EncodedSegment
        {
            public int CharCode;
            public byte CharLength;
            public byte ByteLength;
        }
    }
}
