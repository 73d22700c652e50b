using System;
using System.Text;
using System.IO;

namespace Pdf.Internal
{
    /// <summary>
    /// Represents a COS string. 
    /// </summary>
    public class PdfString : PdfObject2
    {
        private string m_string;
        private bool m_forceHexNum;
        private MemoryStream m_data = new MemoryStream();

        private PdfString()
        {
        }

        public PdfString(string str)
        {//  Use the passed in string's bytes, or encode the string using UTF-16 with 
            //  FE FF BOM.
            bool needUnicode = false;
            char[] chars = str.ToCharArray();
            int length = chars.Length;
            for (int i = 0; i < length; i++)
                if (chars[i] > 255)
                {
                    needUnicode = true;
                    break;
                }
            if (needUnicode)
            {
                byte[] data = Encoding.GetEncoding("unicodeFFFE").GetBytes(str);
                m_data = new MemoryStream(data.Length + 2);
                m_data.WriteByte(0xfe);
                m_data.WriteByte(0xff);
                m_data.Write(data, 0, data.Length);
            }
            else
            {
                byte[] data = Encoding.GetEncoding("iso-8859-1").GetBytes(str);
                m_data = new MemoryStream(data.Length);
                m_data.Write(data, 0, data.Length);
            }
        }

        public PdfString(byte[] bytes)
        {
            m_data = new MemoryStream(bytes.Length);
            m_data.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Mark this string so that it is serialized as a hexadecimal string.
        /// </summary>
        /// <returns></returns>
        public PdfString UseHexEncoding()
        {
            //  Force to serialize the string as hex string.
            m_forceHexNum = true;
            return this;
        }

        //  Construct a COS string from a hexadecimal string.
        //  Every two hexadecimal digits are appended as one byte.
        public static PdfString FromHex(string hexText)
        {
            PdfString ret = new PdfString();
            StringBuilder hex = new StringBuilder(hexText.Trim());
            if (hex.Length % 2 != 0) hex.Append('0');
            int hexLength = hex.Length;
            for (int i = 0; i < hexLength; i += 2)
            {
                string hexS = hex[i] + hex[i + 1].ToString();
                ret.Append((byte)int.Parse(hexS, System.Globalization.NumberStyles.HexNumber));
            }
            return ret;
        }

        /// <summary>
        /// Convert a COS string to a hexadecimal string.
        /// </summary>
        /// <returns>Return hexadecimal string.</returns>
        public string ToHexString()
        {//  Convert the COS string bytes to a hexadecimal string.
            StringBuilder retS = new StringBuilder((int)m_data.Length * 2);
            byte[] bytes = ToByteArray();
            int len = bytes.Length;
            for (int i = 0; i < len; i++)
            {
                retS.Append(NameCharacters.ToHex(bytes[i]));
            }
            return retS.ToString();
        }

        public bool IsEmpty()
        {
            return m_data.Length == 0;
        }

        /// <summary>
        /// Convert the COS string to C# string.
        /// </summary>
        /// <returns>Return the string.</returns>
        public override string ToString()//  Convert the base stream to a C# string and cache it. 
            //  The string will be reset if the contents of the COS string are changed.
        {
            if (m_string == null)
            { //  Without a BOM the base stream is decoded as ISO-8859-1.
                string encodingName = "iso-8859-1";
                //  Get the body of the base stream.
                byte[] buf = ToByteArray();
                int startPos = 0;
                if (buf.Length >= 2)
                {
                    //  0xfffe BOM for little endian UTF-16.
                    if (buf[0] == 0xff && buf[1] == 0xfe)
                    {
                        encodingName = "utf-16";
                        startPos = 2;
                    }//  0xfeff BOM for big endian UTF-16.
                    else if (buf[0] == 0xfe && buf[1] == 0xff)
                    {   //unicodeFFFE is .NET big endian Unicode encoding
                        encodingName = "unicodeFFFE";
                        startPos = 2;
                    }
                }
                m_string = Encoding.GetEncoding(encodingName).GetString(buf, startPos, buf.Length - startPos);
            }
            return m_string;
        }

        //  Append bytes to the base stream of the COS string and reset cached C# string.
        private void Append(byte[] buf)
        {
            m_data.Seek(0, System.IO.SeekOrigin.End);
            m_data.Write(buf, 0, buf.Length);
            m_string = null;
        }

        /// <summary>
        /// Append a byte to the base stream of the COS string and reset cached C# string.
        /// </summary>
        /// <param name="val">Byte.</param>
        private void Append(byte val)
        {
            m_data.Seek(0, System.IO.SeekOrigin.End);
            m_data.WriteByte(val);
            m_string = null;
        }

        /// <summary>
        /// Append a char to the base stream of the COS string and reset cached C# string.
        /// </summary>
        /// <param name="val">Character</param>
        private void Append(char val)
        {
            Append((byte)val);
        }

        /// <summary>
        /// Reset the COS string.
        /// </summary>
        private void Reset()
        {
            m_data = new MemoryStream();
            m_string = null;
        }

        /// <summary>
        /// Get the string body of the base stream.
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            return m_data.ToArray();
        }

        private static readonly byte[] LPAREN = { (byte)'(' };
        private static readonly byte[] RPAREN = { (byte)')' };
        private static readonly byte[] LT = { (byte)'<' };
        public static readonly byte[] GT = { (byte)'>' };
        private static readonly byte[] BACKSLASH = { (byte)'\\' };
        private static readonly byte[] CR_ESC = { (byte)'\\', (byte)'r' };
        private static readonly byte[] LF_ESC = { (byte)'\\', (byte)'n' };
        private static readonly byte[] HT_ESC = { (byte)'\\', (byte)'t' };
        private static readonly byte[] BS_ESC = { (byte)'\\', (byte)'b' };
        private static readonly byte[] FF_ESC = { (byte)'\\', (byte)'f' };

        //  Serialize the data to output stream.
        internal override void WriteBody(ContentWriter writer)
        {
            byte[] data = ToByteArray();
            data = writer.Encrypt(data);
            int numBytes = data.Length;
            bool treatAsHex = m_forceHexNum;
            if (!treatAsHex)
            {//  Serialize it as hex string if there is any binary value in it.
                bool binaryDataFound = false;
                for (int j = 0; j < numBytes && !binaryDataFound; j++)
                {
                    binaryDataFound = !NameCharacters.IsLiteralByte(data[j]);
                }
                if (binaryDataFound)
                    treatAsHex = true;
            }
            if (!treatAsHex)
            {//  Serialize it as a literal string, escaping special characters.
                writer.Write(LPAREN);
                for (int j2 = 0; j2 < numBytes; j2++)
                {
                    int byteToWrite = ((data[j2] + 256) % 256);
                    switch (byteToWrite)
                    {
                        case 0x28:
                        case 0x29:
                        case 0x5C: /* backslash */
                            writer.Write(BACKSLASH);
                            writer.Write((byte)byteToWrite);
                            break;
                        case 0x0A:
                            writer.Write(LF_ESC);
                            break;
                        case 0x0D:
                            writer.Write(CR_ESC);
                            break;
                        case 0x09:
                            writer.Write(HT_ESC);
                            break;
                        case 0x08:
                            writer.Write(BS_ESC);
                            break;
                        case 0x0C:
                            writer.Write(FF_ESC);
                            break;
                        default:
                            writer.Write((byte)byteToWrite);
                            break;
                    }
                }
                writer.Write(RPAREN);
            }
            else
            {//  Convert the string data to a hexadecimal string and serialize it.
                writer.Write(LT);
                for (int i = 0; i < numBytes; i++)
                {
                    writer.Write(NameCharacters.ToHexBytes(data[i]));
                }
                writer.Write(GT);
            }
        }

        internal static PdfString ParseString(RewindableStream stream)
        {
            char nextChar = (char)(stream.ReadByte());
            PdfString ret = new PdfString();
            char openBrace;
            char closeBrace;
            if (nextChar == '(')
            {
                openBrace = '(';
                closeBrace = ')';
            }
            else if (nextChar == '<')
            {
                openBrace = '<';
                closeBrace = '>';
            }
            else
            {
                throw new Exception(
                        "parseCOSString string should start with '(' or '<' and not '" + nextChar + "'");
            }

            // This is the number of braces read
            int braces = 1;
            int c = stream.ReadByte();
            while (braces > 0 && c != -1)
            {
                char ch = (char)c;

                int paren2HexLiteral = -2;
                if (ch == closeBrace)
                {
                    braces--;
                    braces = CheckStringEnd(stream, braces);
                    if (braces != 0)
                    {
                        ret.Append(ch);
                    }
                }
                else if (ch == openBrace)
                {
                    braces++;
                    ret.Append(ch);
                }
                else if (ch == '\\')
                {
                    //here are the escaped characters supported by Acrobat 5:
                    //           Sequence   |  Description        |  Notation
                    //           \n         |  line feed (LF)     |  (0Ah)
                    //           \r         |  carriage return (CR)|  (0Dh)
                    //           \t         |  horizontal tab (HT)|  (09h)
                    //           \b         |  backspace (BS)     |  (08h)
                    //           \f         |  form feed (FF)     |  (0Ch)
                    //           \(         |  left parenthesis   |  (28h)
                    //           \)         |  right parenthesis  |  (29h)
                    //           \\         |  backslash          |  (5Ch)
                    //           \ddd ( backslash followed by three-digit octal number)

                    char next = (char)stream.ReadByte();
                    switch (next)
                    {
                        case 'n':
                            ret.Append('\n');
                            break;
                        case 'r':
                            ret.Append('\r');
                            break;
                        case 't':
                            ret.Append('\t');
                            break;
                        case 'b':
                            ret.Append('\b');
                            break;
                        case 'f':
                            ret.Append('\f');
                            break;
                        case ')':
                            braces = CheckStringEnd(stream, braces);
                            if (braces != 0)
                            {
                                ret.Append(next);
                            }
                            else
                            {
                                ret.Append('\\');
                            }
                            break;
                        case '(':
                        case '\\':
                            ret.Append(next);
                            break;
                        case '\n':
                        case '\r':
                            // this is a break in the line so ignore it and set the flag to not write the EOL below
                            c = stream.ReadByte();
                            while (NameCharacters.IsEndOfLine(c) && c != -1)
                            {
                                c = stream.ReadByte();
                            }
                            paren2HexLiteral = c;
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                            #region Handle 1 - 3 octal digits

                            System.Text.StringBuilder octal = new System.Text.StringBuilder();
                            octal.Append(next);
                            c = stream.ReadByte();
                            char digit = (char)c;
                            if (digit >= '0' && digit <= '7')
                            {
                                octal.Append(digit);
                                c = stream.ReadByte();
                                digit = (char)c;
                                if (digit >= '0' && digit <= '7')
                                {
                                    octal.Append(digit);
                                }
                                else
                                {
                                    paren2HexLiteral = c;
                                }
                            }
                            else
                            {
                                paren2HexLiteral = c;
                            }
                            int character = 0;
                            try
                            {
                                character = Convert.ToInt32(octal.ToString(), 8);
                            }
                            catch
                            {
                                throw new Exception("Error: Expected octal character, actual='" + octal + "'");
                            }
                            ret.Append((byte)(character));

                            #endregion
                            break;
                        default:
                            //Adobe Reader does not throw any exception in such cases
                            ret.Append('\\');
                            ret.Append(next);
                            break;
                    }
                }
                else
                {
                    if (openBrace == '<')
                    {
                        if (NameCharacters.IsHexDigit(ch))
                        {
                            ret.Append(ch);
                        }
                    }
                    else
                    {
                        ret.Append(ch);
                    }
                }

                if (paren2HexLiteral != -2)
                {
                    c = paren2HexLiteral;
                }
                else
                {
                    c = stream.ReadByte();
                }
            }
            if (c != -1)
            {
                stream.WriteByte(c);
            }
            if (openBrace == '<')
            {
                ret = FromHex(ret.ToString());
            }
            return ret;
        }

        private static int CheckStringEnd(RewindableStream stream, int openBraces)
        {
            // If there is a "\r" character after ")" we must abort the reading of the string literal
            int braces = openBraces;
            byte[] buf = new byte[3];
            int readCount = stream.ReadBytes(buf, 0, 3);
            if (readCount == 3)
            {
                //Adobe reader will read a string like this "(string)\r\n/title"
                if ((buf[0] == (byte)'\r' && buf[1] == (byte)'\n' && buf[2] == (byte)'/') || (buf[0] == (byte)'\r' && buf[1] == (byte)'/'))
                {
                    braces = 0;
                }
            }
            if (readCount > 0)
            {
                stream.WriteBytes(buf, 0, readCount);
            }
            return braces;
        }

        /// <summary>
        /// Clone the content and create a new COS string.
        /// </summary>
        /// <returns>Return an new COS string.</returns>
        public override PdfObject2 DeepCopy()
        {
            PdfString ret = new PdfString();
            ret.m_data = new MemoryStream(m_data.ToArray());
            return CopyOwnerTo(ret);
        }

        //  Encrypt the base stream with the document security.
        internal override void Encrypt(VELTELIX.Pdf.PdfDocumentSecurity security, int objectNumber, int generation)
        {
            //  ignore empty string
            if (IsEmpty())
                return;
            m_data.Seek(0, System.IO.SeekOrigin.Begin);
            MemoryStream newData = new MemoryStream();
            try
            {
                security.CryptData(objectNumber, generation, this.m_data, newData, false);
            }
            catch (Exception)
            {
                //  failed to process the string, ignore it.
            }
            m_data = newData;
        }
    }
}
