using System.Text;
namespace Pdf.Internal
{
    /// <summary>
    /// Composite font encoding. Used to describe the character code that is used in the textshow program.
    /// </summary>
    internal class Ucs2CharCodec : CharCodec
    {
        internal override int ReadCharCode(byte[] data, ref int offset, StringBuilder text)
        {
            int code = CharCodec.ReadBigEndian(data, offset, 2);
            offset += 2;
            text.Append((char)code);
            if (char.IsSurrogate((char)code))
            {
                int code2 = CharCodec.ReadBigEndian(data, offset, 2);
                text.Append((char)code2);
                offset += 2;
                code = (code << 16) + (code2 & 0xffff);
            }
            return code;
        }
        public Ucs2CharCodec()
        {
        }
    }
}
