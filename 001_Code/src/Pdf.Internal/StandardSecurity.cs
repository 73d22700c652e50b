using System;
using System.Security.Cryptography;
using System.Text;

namespace Pdf.Internal
{
    // Key bytes handed to a key deriver (the document key, an object's number and generation).
    public class KeyMaterial
    {
        public KeyMaterial(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; private set; }
    }

    // The key and initialization vector of a block cipher.
    internal class CipherParameters
    {
        public CipherParameters(byte[] key, byte[] iv)
        {
            Key = key;
            IV = iv;
        }

        public byte[] Key { get; private set; }

        public byte[] IV { get; private set; }
    }

    // The key of an object of an encrypted document (PDF standard security handler, algorithm 1): MD5 of the
    // document key, the low 3 bytes of the object number and 2 of the generation, and "sAlT" for AES.
    internal class ObjectKeyDeriver : IKeyDeriver
    {
        public byte[] DeriveKey(KeyMaterial first, KeyMaterial second, string label)
        {
            byte[] salt = label == null ? new byte[0] : Encoding.ASCII.GetBytes(label);
            byte[] input = new byte[first.Bytes.Length + second.Bytes.Length + salt.Length];
            Buffer.BlockCopy(first.Bytes, 0, input, 0, first.Bytes.Length);
            Buffer.BlockCopy(second.Bytes, 0, input, first.Bytes.Length, second.Bytes.Length);
            Buffer.BlockCopy(salt, 0, input, first.Bytes.Length + second.Bytes.Length, salt.Length);
            byte[] hash;
            using (MD5 md5 = MD5.Create()) hash = md5.ComputeHash(input);
            int length = Math.Min(first.Bytes.Length + 5, 16);
            byte[] key = new byte[length];
            Buffer.BlockCopy(hash, 0, key, 0, length);
            return key;
        }

        public static KeyMaterial ObjectId(int objectNumber, int generation)
        {
            return new KeyMaterial(new byte[] { (byte)objectNumber, (byte)(objectNumber >> 8), (byte)(objectNumber >> 16), (byte)generation, (byte)(generation >> 8) });
        }
    }

    // AES in CBC mode with PKCS#5 padding, as the AESV2 crypt filter uses it.
    internal class AesCbcCipher : IBlockCipher
    {
        private readonly CipherParameters parameters;
        private readonly bool encrypt;

        public AesCbcCipher(CipherParameters parameters, bool encrypt)
        {
            this.parameters = parameters;
            this.encrypt = encrypt;
        }

        public int BlockSize()
        {
            return 16;
        }

        public CipherParameters GetKeyInfo()
        {
            return parameters;
        }

        public byte[] Transform(byte[] input)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor(parameters.Key, parameters.IV) : aes.CreateDecryptor(parameters.Key, parameters.IV))
                    return transform.TransformFinalBlock(input, 0, input.Length);
            }
        }
    }

    // RC4, which the standard security handler uses to compute the O and U entries.
    internal static class Rc4
    {
        public static byte[] Transform(byte[] key, byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++) s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xff;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            byte[] result = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xff;
                j = (j + s[i]) & 0xff;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xff]);
            }
            return result;
        }
    }
}
