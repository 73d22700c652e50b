namespace Pdf.Internal
{
    // Character classes of the PDF syntax.
    internal static class NameCharacters
    {
        // Two hex digits as bytes (hex strings).
        public static byte[] ToHexBytes(byte value)
        {
            string hex = ToHex(value);
            return new byte[] { (byte)hex[0], (byte)hex[1] };
        }

        // End of line (CR or LF).
        public static bool IsEndOfLine(int c)
        {
            return c == 10 || c == 13;
        }

        // Hex digit.
        public static bool IsHexDigit(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }

        // White-space (NUL, HT, LF, FF, CR, SP).
        public static bool IsWhiteSpace(int c)
        {
            return c == 0 || c == 9 || c == 10 || c == 12 || c == 13 || c == 32;
        }

        // A byte a literal string can hold as it is (printable ASCII or an escapable control).
        public static bool IsLiteralByte(byte c)
        {
            return (c >= 32 && c <= 126) || c == 10 || c == 13 || c == 9 || c == 8 || c == 12;
        }

        // Letter or digit.
        public static bool IsLetterOrDigit(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }

        // Another regular character a name holds without escaping (not a delimiter, not '#').
        public static bool IsRegularNameChar(char c)
        {
            return c > 32 && c < 127 && "()<>[]{}/%#".IndexOf(c) < 0;
        }

        // Two hex digits.
        public static string ToHex(int value)
        {
            return (value & 0xFF).ToString("X2");
        }
    }

    // Runs a loading step of lazily read data (the step runs when it is handed over).
    internal static class LazyLoader
    {
        public static void Run(VELTELIX.Base.Action action)
        {
            action();
        }
    }

    // The version of this library.
    internal static class PdfVersionInfo
    {
        public static string GetVersion()
        {
            return typeof(PdfVersionInfo).Assembly.GetName().Version.ToString();
        }
    }

    // Hashes seed bytes into a document ID (MD5, as the PDF specification suggests).
    internal class PdfIdHasher
    {
        private HashResult result;

        public PdfIdHasher(byte[] seed)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                this.result = new HashResult(md5.ComputeHash(seed));
            }
        }

        public HashResult Result
        {
            get { return this.result; }
        }

        internal class HashResult
        {
            public readonly byte[] Bytes;

            public HashResult(byte[] hash)
            {
                this.Bytes = hash;
            }
        }
    }

    // A zip archive read through System.IO.Compression.
    internal class ZipArchive : System.IDisposable
    {
        private System.IO.Compression.ZipArchive archive;

        public ZipArchive(System.IO.Stream stream)
        {
            this.archive = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Read);
        }

        // The bytes of an entry; empty if there is no such entry.
        public byte[] GetEntryBytes(string name)
        {
            System.IO.Compression.ZipArchiveEntry entry = this.archive.GetEntry(name);
            if (entry == null) return new byte[0];
            using (System.IO.Stream input = entry.Open())
            {
                System.IO.MemoryStream output = new System.IO.MemoryStream();
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        public void Dispose()
        {
            this.archive.Dispose();
        }
    }
}
