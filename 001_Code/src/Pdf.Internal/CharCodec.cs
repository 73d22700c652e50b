/*
 * Base for decoders that read a character code from a byte string, plus helpers that pack and
 * unpack big-endian multi-byte codes.
 */
namespace Pdf.Internal
{
    internal abstract class CharCodec
    {
        internal abstract int ReadCharCode(byte[] data, ref int offset, System.Text.StringBuilder text);
        /// <summary>
        /// Parse multi byte code from data.
        /// </summary>
        public static int ReadBigEndian(byte[] data, int offset, int length)
        {
            int code = 0;
            for (int i = 0; i < length; i++)
            {
                // Shifts the earlier bytes up so the first byte ends highest; for example, bytes
                // 0x12 0x34 with length 2 give 0x1234.
                code <<= 8;
                code |= (data[offset + i] + 0x100) % 0x100;
            }
            return code;
        }
        /// <summary>
        /// Output code.
        /// </summary>
        public static void WriteBigEndian(int code, byte[] buffer, int offset, int length)
        {
            // Unsigned, so the shift brings in zeros for negative codes.
            uint rem = (uint)code;
            for (int i = 1; i <= length; i++)
            {
                // Fills backward with the low byte last, so 0x1234 with length 2 writes 0x12 then
                // 0x34.
                buffer[offset + length - i] = (byte)(rem & 0xff);
                rem >>= 8;
            }
        }
        protected CharCodec()
        {
        }
    }
}
