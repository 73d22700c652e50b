/*
 * Owns a zeroed block of unmanaged UTF-16 memory, sized in characters and optionally seeded with a
 * string, for native calls that fill a character buffer. Afterwards, ReadFirstString takes the
 * text up to the first null. ReadPathList reads a directory followed by null-separated names,
 * ended by an empty string. Dispose frees the block, after which Buffer must not be used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Host.Internal
{
    // Reads like C structures
    internal class UnmanagedString : IDisposable
    {
        readonly IntPtr buffer;
        readonly int byteSize;

        // length is in characters and must leave room for the null ending
        public UnmanagedString(int length, string path = null)
        {
            // At least two characters are required: room for one character plus the terminator.
            if (length < 2)
                throw new ArgumentException();

            // Example: 260 characters become a 520-byte block.
            length *= 2; // Unicode
            this.byteSize = length;
            this.buffer = Marshal.AllocHGlobal(length);
            NativeMethods.ZeroMemory(this.Buffer, length);

            if (path != null) // The rest forms the path
            {
                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(path);
                int bytesLength = bytes.Length;
                // Keeps the last two bytes for the null; with 520 bytes, a longer path is cut to
                // 518 bytes, which is 259 characters.
                if (bytesLength > length - 2) // room for null ending
                    bytesLength = length - 2;
                for (int i = 0; i < bytesLength; i++)
                {
                    Marshal.WriteByte(this.Buffer, i, bytes[i]);
                }
                // Terminate
                for (int i = bytesLength; i < length; i++)
                {
                    Marshal.WriteByte(this.Buffer, i, 0);
                }
            }
        }

        string ReadString(ref int offset)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                // Reads one UTF-16 unit per step and stops at the first zero unit, leaving offset
                // just past it.
                short ch = Marshal.ReadInt16(this.Buffer, offset);
                offset += 2;
                if (ch == 0)
                    break;
                sb.Append((char) ch);
            }
            return sb.ToString();
        }

        public IntPtr Buffer
        {
            get
            {
                return this.buffer;
            }
        }

        public int ByteSize
        {
            get
            {
                return this.byteSize;
            }
        }

        public string ReadFirstString()
        {
            int offset = 0;
            return ReadString(ref offset);
        }

        // Interpret the buffer as path + names[]
        public string[] ReadPathList()
        {
            int offset = 0;
            string dir = ReadString(ref offset);
            List<string> paths = new List<string>();
            while (true)
            {
                string path = (ReadString(ref offset));
                if (path.Length == 0) // No more!
                    break;
                path = System.IO.Path.Combine(dir, path);
                paths.Add(path);
            }
            // When no names follow the directory, the first string is itself the full path and is
            // returned alone; otherwise each name is joined to the directory.
            if (paths.Count == 0) // Single path
                paths.Add(dir);
            return paths.ToArray();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Marshal.FreeHGlobal(this.Buffer);
        }

        #endregion
    }
}
