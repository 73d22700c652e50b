/*
 * Reads one character code from a byte string and appends its Unicode text to a builder.
 * ReadCharCode takes the code either through the code-space table or as two fixed bytes, turns
 * those bytes into an integer code, then maps the same bytes through the Unicode table and appends
 * one or two UTF-16 units. Both four-byte buffers are shared by every call, so calls on one
 * instance must not overlap.
 */
using System.Text;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    //=====================================================
    // Pdf.Internal.SurrogatePairDecoder
    // A decode converting character code to glyph strings
    //
    // Glyph strings are converted using UTF-16 and
    // surrogates are used if necessary
    //=====================================================
    internal class SurrogatePairDecoder : CharCodec
    {
        //----------------------------------------
        // Code maps:
        private FontTableBuilder codeSpaceMap;
        private FontTableBuilder unicodeMap;

        //-----------------------------------------
        // Buffers:
        private byte[] codeBuffer = new byte[4];
        private byte[] unicodeBuffer = new byte[4];

        //--------------------------------------
        // ctor:
        public SurrogatePairDecoder(FontTableBuilder first, FontTableBuilder second)
        {
            this.codeSpaceMap = first;
            this.unicodeMap = second;
        }

        /// <summary>
        /// With no code-space table, every code read by this decoder is exactly two bytes long.
        /// </summary>
        public SurrogatePairDecoder(byte[] encodingData)
            :
            this(null, new FontTableBuilder(encodingData))
        {
        }

        //---------------------------------------------
        // ReadCharCode
        //---------------------------------------------
        internal override int ReadCharCode(byte[] code, ref int ofs, StringBuilder glyphsBuilder)
        {
            // Aquire code
            int oCode = 0;
            int obyte = 0;

            if (this.codeSpaceMap != null)
            {
                // When the code-space table cannot map the bytes, the method returns 0 and appends
                // nothing.
                if (!this.codeSpaceMap.Map(code, ref ofs, this.codeBuffer, ref obyte))
                    return oCode;
            }
            else
            {
                // Two bytes are read big-endian: {0x00, 0x41} gives code 0x41. If only one byte
                // remains, the second counts as 0 and ofs still moves on by 2.
                this.codeBuffer[0] = code[ofs];
                this.codeBuffer[1] = 0;
                if (code.Length > ofs + 1)
                    this.codeBuffer[1] = code[ofs + 1];
                obyte = 2;
                ofs += 2;
            }

            oCode = CharCodec.ReadBigEndian(this.codeBuffer, 0, obyte);

            // Retrieve map data
            int ofs2 = 0;
            // obyte goes in as the code length and is read afterwards as the number of Unicode
            // bytes the table produced.
            this.unicodeMap.Map(this.codeBuffer, ref ofs2, this.unicodeBuffer, ref obyte);

            // With fewer than two Unicode bytes nothing is appended, but the code is still
            // returned.
            if (obyte >= 2)
            {
                char ucode = (char)CharCodec.ReadBigEndian(this.unicodeBuffer, 0, 2);
                glyphsBuilder.Append(ucode);

                // Four bytes give two UTF-16 units, such as a high and a low surrogate, appended
                // in order.
                if (obyte == 4)
                {
                    ucode = (char)CharCodec.ReadBigEndian(this.unicodeBuffer, 2, 2);
                    glyphsBuilder.Append(ucode);
                }
            }

            return oCode;
        }
    }
}
