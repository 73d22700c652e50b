using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// The security settings of a document. A document without passwords is written unencrypted:
    /// no Encrypt dictionary, object data passes through unchanged. With a user and/or owner password it is
    /// encrypted with the PDF standard security handler (revision 4, AES 128-bit): a reader asks for the user
    /// password to open it; the owner password opens it as well.
    /// </summary>
    public class PdfDocumentSecurity
    {
        private static readonly byte[] Padding = new byte[]
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A,
        };

        // Every permission (bits 3-6 and 9-12 set, the reserved bits as the specification wants them).
        private const int AllPermissions = -4;

        // The document key of the file being written or read (null: not encrypted).
        private byte[] documentKey;

        /// <summary>
        /// Gets or sets the password a reader asks for to open the document (null or empty: none).
        /// </summary>
        public string UserPassword { get; set; }

        /// <summary>
        /// Gets or sets the owner password (null or empty: the user password).
        /// </summary>
        public string OwnerPassword { get; set; }

        // Returns a copy of the settings.
        internal PdfDocumentSecurity Copy()
        {
            return (PdfDocumentSecurity)this.MemberwiseClone();
        }

        // Returns the Encrypt dictionary to write for the document ID, or null when the
        // document is not encrypted.
        internal PdfDictionary CreateEncryptDictionary(PdfArray documentId)
        {
            documentKey = null;
            if (string.IsNullOrEmpty(UserPassword) && string.IsNullOrEmpty(OwnerPassword)) return null;
            byte[] id = ((PdfString)documentId[0]).ToByteArray();
            byte[] user = Pad(UserPassword);
            byte[] owner = ComputeOwnerEntry(string.IsNullOrEmpty(OwnerPassword) ? UserPassword : OwnerPassword, user);
            documentKey = ComputeDocumentKey(user, owner, AllPermissions, id);
            byte[] userEntry = ComputeUserEntry(documentKey, id);

            PdfDictionary filter = PdfDictionary.Create("CryptFilter", null);
            filter["CFM"] = new PdfName("AESV2");
            filter["AuthEvent"] = new PdfName("DocOpen");
            filter["Length"] = new PdfNumber(16);
            PdfDictionary filters = new PdfDictionary();
            filters["StdCF"] = filter;
            PdfDictionary encrypt = new PdfDictionary();
            encrypt["Filter"] = new PdfName("Standard");
            encrypt["V"] = new PdfNumber(4);
            encrypt["R"] = new PdfNumber(4);
            encrypt["Length"] = new PdfNumber(128);
            encrypt["CF"] = filters;
            encrypt["StmF"] = new PdfName("StdCF");
            encrypt["StrF"] = new PdfName("StdCF");
            encrypt["O"] = new PdfString(owner);
            encrypt["U"] = new PdfString(userEntry);
            encrypt["P"] = new PdfNumber(AllPermissions);
            return encrypt;
        }

        // Encrypts (or decrypts) the data of an object: without encryption the data is copied.
        internal void CryptData(int objectNumber, int generation, Stream input, Stream output, bool encrypt)
        {
            if (documentKey == null)
            {
                input.CopyTo(output);
                return;
            }
            MemoryStream buffer = new MemoryStream();
            input.CopyTo(buffer);
            byte[] data = buffer.ToArray();
            byte[] key = new ObjectKeyDeriver().DeriveKey(new KeyMaterial(documentKey), ObjectKeyDeriver.ObjectId(objectNumber, generation), "sAlT");
            byte[] iv = new byte[16];
            if (encrypt)
            {
                using (RandomNumberGenerator random = RandomNumberGenerator.Create()) random.GetBytes(iv);
                output.Write(iv, 0, iv.Length);
                byte[] result = new AesCbcCipher(new CipherParameters(key, iv), true).Transform(data);
                output.Write(result, 0, result.Length);
            }
            else
            {
                if (data.Length < 16) return;
                Buffer.BlockCopy(data, 0, iv, 0, 16);
                byte[] body = new byte[data.Length - 16];
                Buffer.BlockCopy(data, 16, body, 0, body.Length);
                byte[] result = new AesCbcCipher(new CipherParameters(key, iv), false).Transform(body);
                output.Write(result, 0, result.Length);
            }
        }

        // Opens an encrypted document (standard handler, AESV2): works out the document key from the user password
        // (or, failing that, from the owner password) and checks it against the U entry.
        internal void Authenticate(PdfDictionary encrypt, PdfArray documentId)
        {
            if (encrypt.GetString("Filter") != "Standard" || encrypt.GetInt("R", 0) != 4)
                throw new NotSupportedException("Only documents encrypted with the standard security handler (revision 4, AES) can be opened.");
            byte[] id = documentId == null || documentId.Count < 1 ? new byte[0] : ((PdfString)documentId[0].Resolved).ToByteArray();
            byte[] owner = ((PdfString)encrypt["O"].Resolved).ToByteArray();
            byte[] userEntry = ((PdfString)encrypt["U"].Resolved).ToByteArray();
            int permissions = encrypt.GetInt("P", AllPermissions);
            foreach (byte[] user in new byte[][] { Pad(UserPassword), UserFromOwner(owner, OwnerPassword ?? UserPassword) })
            {
                byte[] key = ComputeDocumentKey(user, owner, permissions, id);
                if (StartsWith(userEntry, ComputeUserEntry(key, id), 16))
                {
                    documentKey = key;
                    return;
                }
            }
            throw new UnauthorizedAccessException("The password is incorrect: the document is encrypted.");
        }

        private static byte[] Pad(string password)
        {
            byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(password ?? string.Empty);
            byte[] result = new byte[32];
            int length = Math.Min(32, bytes.Length);
            Buffer.BlockCopy(bytes, 0, result, 0, length);
            Buffer.BlockCopy(Padding, 0, result, length, 32 - length);
            return result;
        }

        // The RC4 key of the O entry (algorithm 3, steps a-d).
        private static byte[] OwnerKey(string ownerPassword)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Pad(ownerPassword));
                for (int i = 0; i < 50; i++) hash = md5.ComputeHash(hash);
                return hash;
            }
        }

        // Algorithm 3: the O entry.
        private static byte[] ComputeOwnerEntry(string ownerPassword, byte[] paddedUser)
        {
            byte[] key = OwnerKey(ownerPassword);
            byte[] data = paddedUser;
            for (int i = 0; i < 20; i++) data = Rc4.Transform(Xor(key, i), data);
            return data;
        }

        // The padded user password that the O entry holds for an owner password (algorithm 7).
        private static byte[] UserFromOwner(byte[] owner, string ownerPassword)
        {
            byte[] key = OwnerKey(ownerPassword);
            byte[] data = owner;
            for (int i = 19; i >= 0; i--) data = Rc4.Transform(Xor(key, i), data);
            return data;
        }

        // Algorithm 2: the document key.
        private static byte[] ComputeDocumentKey(byte[] paddedUser, byte[] owner, int permissions, byte[] id)
        {
            using (MD5 md5 = MD5.Create())
            {
                MemoryStream input = new MemoryStream();
                input.Write(paddedUser, 0, 32);
                input.Write(owner, 0, 32);
                input.Write(BitConverter.GetBytes(permissions), 0, 4);
                input.Write(id, 0, id.Length);
                byte[] hash = md5.ComputeHash(input.ToArray());
                for (int i = 0; i < 50; i++) hash = md5.ComputeHash(hash, 0, 16);
                return hash;
            }
        }

        // Algorithm 5: the U entry (16 bytes of hash, 16 bytes of padding).
        private static byte[] ComputeUserEntry(byte[] key, byte[] id)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                byte[] input = new byte[32 + id.Length];
                Buffer.BlockCopy(Padding, 0, input, 0, 32);
                Buffer.BlockCopy(id, 0, input, 32, id.Length);
                hash = md5.ComputeHash(input);
            }
            for (int i = 0; i < 20; i++) hash = Rc4.Transform(Xor(key, i), hash);
            byte[] result = new byte[32];
            Buffer.BlockCopy(hash, 0, result, 0, 16);
            return result;
        }

        private static byte[] Xor(byte[] key, int value)
        {
            byte[] result = new byte[key.Length];
            for (int i = 0; i < key.Length; i++) result[i] = (byte)(key[i] ^ value);
            return result;
        }

        private static bool StartsWith(byte[] data, byte[] prefix, int length)
        {
            if (data.Length < length || prefix.Length < length) return false;
            for (int i = 0; i < length; i++) if (data[i] != prefix[i]) return false;
            return true;
        }
    }
}
