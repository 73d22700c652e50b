using System;

namespace Host.Internal
{
    /// <summary>A symmetric cipher: initialize, feed data, finish.</summary>
    internal interface ICipher
    {
        void Init(bool forEncryption, CipherParams parameters);

        int GetOutputSize(int length);

        int ProcessBytes(byte[] input, byte[] output, int outputOffset);

        int DoFinal(byte[] output, int outputOffset);
    }

    /// <summary>The AES key.</summary>
    internal class AesEngine
    {
        private byte[] key;

        public AesEngine(byte[] key)
        {
            this.key = key;
        }

        public byte[] Key
        {
            get
            {
                return key;
            }
        }
    }

    /// <summary>Key and initialization vector of a cipher.</summary>
    internal class CipherParams
    {
        private AesEngine key;

        private byte[] iv;

        public CipherParams(AesEngine key, byte[] iv, int offset, int length)
        {
            this.key = key;
            this.iv = new byte[length];
            Array.Copy(iv, offset, this.iv, 0, length);
        }

        public AesEngine Key
        {
            get
            {
                return key;
            }
        }

        public byte[] Iv
        {
            get
            {
                return iv;
            }
        }
    }

    /// <summary>The Rijndael (AES) block function with a 128 bit block.</summary>
    internal class Rijndael
    {
        public const int BlockSize = 16;

        private System.Security.Cryptography.ICryptoTransform transform;

        public void Init(AesEngine key)
        {
            using (System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged())
            {
                aes.BlockSize = BlockSize * 8;
                aes.Mode = System.Security.Cryptography.CipherMode.ECB;
                aes.Padding = System.Security.Cryptography.PaddingMode.None;
                transform = aes.CreateEncryptor(key.Key, new byte[BlockSize]);
            }
        }

        public void EncryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
        {
            transform.TransformBlock(input, inputOffset, BlockSize, output, outputOffset);
        }
    }

    /// <summary>
    /// Cipher feedback (CFB-128) over the block function. It turns the block cipher into a stream cipher,
    /// so the data needs no padding bytes and the output is as long as the input.
    /// </summary>
    internal class Padding
    {
        private Rijndael engine;

        private byte[] register = new byte[Rijndael.BlockSize];

        private byte[] keyStream = new byte[Rijndael.BlockSize];

        private bool encrypting;

        public Padding(Rijndael engine)
        {
            this.engine = engine;
        }

        public void Init(bool forEncryption, CipherParams parameters)
        {
            encrypting = forEncryption;
            engine.Init(parameters.Key);
            Array.Clear(register, 0, register.Length);
            Array.Copy(parameters.Iv, register, Math.Min(parameters.Iv.Length, register.Length));
        }

        /// <summary>Transforms one block; only the last block of the data may be shorter.</summary>
        public void ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
        {
            engine.EncryptBlock(register, 0, keyStream, 0);
            for (int i = 0; i < length; i++)
            {
                byte value = input[inputOffset + i];
                byte transformed = (byte)(value ^ keyStream[i]);
                output[outputOffset + i] = transformed;
                register[i] = encrypting ? transformed : value;
            }
        }
    }

    /// <summary>Feeds the data block by block to the mode, buffering a partial block until more data or the end comes.</summary>
    internal class CipherMode : ICipher
    {
        private Padding mode;

        private byte[] buffer = new byte[Rijndael.BlockSize];

        private int buffered;

        public CipherMode(Padding mode)
        {
            this.mode = mode;
        }

        public void Init(bool forEncryption, CipherParams parameters)
        {
            mode.Init(forEncryption, parameters);
            buffered = 0;
        }

        public int GetOutputSize(int length)
        {
            return length + buffered;
        }

        public int ProcessBytes(byte[] input, byte[] output, int outputOffset)
        {
            int written = 0;
            for (int i = 0; i < input.Length; i++)
            {
                buffer[buffered++] = input[i];
                if (buffered == buffer.Length)
                {
                    mode.ProcessBlock(buffer, 0, buffered, output, outputOffset + written);
                    written += buffered;
                    buffered = 0;
                }
            }
            return written;
        }

        public int DoFinal(byte[] output, int outputOffset)
        {
            int written = buffered;
            if (buffered > 0)
            {
                mode.ProcessBlock(buffer, 0, buffered, output, outputOffset);
                buffered = 0;
            }
            return written;
        }
    }

    /// <summary>SHA-1 digest of a byte array.</summary>
    internal class Hasher
    {
        internal class Digest
        {
            private byte[] bytes;

            public Digest(byte[] bytes)
            {
                this.bytes = bytes;
            }

            public byte[] Bytes
            {
                get
                {
                    return bytes;
                }
            }
        }

        private Digest result;

        public Hasher(byte[] data)
        {
            using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
            {
                result = new Digest(sha.ComputeHash(data));
            }
        }

        public Digest Result
        {
            get
            {
                return result;
            }
        }
    }
}
