using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Host.Internal
{
    /// <summary>A range of addresses in a process: a module, or a function of a module (as an offset in it).</summary>
    internal class AddressRange
    {
        private long baseAddress;
        private int size;

        public AddressRange(long baseAddress, int size)
        {
            this.baseAddress = baseAddress;
            this.size = size;
        }

        public long BaseAddress
        {
            get { return baseAddress; }
        }

        public int Size
        {
            get { return size; }
        }

        /// <summary>The range that holds the address, in ranges sorted by their base address; null when none does.</summary>
        public static T Find<T>(T[] ranges, long address) where T : AddressRange
        {
            int low = 0;
            int high = ranges == null ? -1 : ranges.Length - 1;
            while (low <= high)
            {
                int middle = (low + high) / 2;
                T range = ranges[middle];
                if (address < range.baseAddress)
                {
                    high = middle - 1;
                }
                else if (address >= range.baseAddress + range.size)
                {
                    low = middle + 1;
                }
                else
                {
                    return range;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A module loaded in a process (the crash reports call them threads' modules): its file, where it is loaded,
    /// whether the process itself reported it, and the path of its debug symbols.
    /// </summary>
    internal class ThreadRecord : AddressRange
    {
        private string name;
        private bool reported;
        private string symbolPath;

        public ThreadRecord(string name, long baseAddress, int size, bool reported, string symbolPath)
            : base(baseAddress, size)
        {
            this.name = name;
            this.reported = reported;
            this.symbolPath = symbolPath;
        }

        /// <summary>Reads a module as <see cref="CrashDataBuilder"/> writes it: name, base address, size.</summary>
        public ThreadRecord(BinaryDataReader reader)
            : this(reader.ReadPackedString(), reader.ReadLong(), reader.ReadInt(), true, null)
        {
        }

        public string Name
        {
            get { return name; }
        }
    }

    /// <summary>The headers of a PE image (a Windows module) as they lie in memory.</summary>
    internal class PeImageReader
    {
        /// <summary>The offset of the data directories in the NT headers of a 64 bit image.</summary>
        private const int DataDirectoryOffset = 4 + 20 + 112;

        [StructLayout(LayoutKind.Explicit, Size = 64)]
        public struct DosHeader
        {
            [FieldOffset(60)]
            public int NtHeaderOffset;
        }

        [StructLayout(LayoutKind.Explicit, Size = 60)]
        public struct OptionalHeader
        {
            [FieldOffset(56)]
            public uint SizeOfImage;
        }

        [StructLayout(LayoutKind.Explicit, Size = 84)]
        public struct NtHeaders32
        {
            [FieldOffset(24)]
            public OptionalHeader OptionalHeader;
        }

        [StructLayout(LayoutKind.Explicit, Size = 84)]
        public struct NtHeaders64Copy
        {
            [FieldOffset(24)]
            public OptionalHeader OptionalHeader;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DataDirectory
        {
            public uint VirtualAddress;
            public uint Size;
        }

        /// <summary>An entry of the debug directory: its type (2 = CodeView) and where its data is loaded.</summary>
        [StructLayout(LayoutKind.Explicit, Size = 28)]
        public struct ResourceDirectory
        {
            [FieldOffset(12)]
            public int NamedEntryCount;
            [FieldOffset(20)]
            public int EntriesOffset;
        }

        /// <summary>The address of a data directory entry of a 64 bit image.</summary>
        public static long ComputeHeaderEnd(long baseAddress, int ntHeaderOffset, int directoryIndex)
        {
            return baseAddress + ntHeaderOffset + DataDirectoryOffset + directoryIndex * Marshal.SizeOf(typeof(DataDirectory));
        }
    }

    /// <summary>Reads the memory of a process (ReadProcessMemory).</summary>
    internal class RemoteMemory
    {
        private IntPtr process;
        private bool is64Bit;

        public RemoteMemory(IntPtr process, bool is64Bit)
        {
            this.process = process;
            this.is64Bit = is64Bit;
        }

        /// <summary>Reads the bytes from the offset to the buffer's count; false when some cannot be read.</summary>
        public bool ReadBuffer(long address, ByteBuffer buffer, int offset)
        {
            GCHandle pin = GCHandle.Alloc(buffer.Buffer, GCHandleType.Pinned);
            try
            {
                IntPtr read;
                return NativeMethods.ReadProcessMemory(process, new IntPtr(address), Marshal.UnsafeAddrOfPinnedArrayElement(buffer.Buffer, offset), new IntPtr(buffer.Count - offset), out read)
                    && read.ToInt64() == buffer.Count - offset;
            }
            finally
            {
                pin.Free();
            }
        }

        public T ReadStruct<T>(long address) where T : struct
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.EnsureCapacity(Marshal.SizeOf(typeof(T)));
            if (!ReadBuffer(address, buffer, 0))
            {
                throw new Exception(string.Format("Can not read the memory at {0:x}.", address));
            }
            GCHandle pin = GCHandle.Alloc(buffer.Buffer, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                pin.Free();
            }
        }

        /// <summary>Reads a zero-terminated string (UTF-16 or ANSI).</summary>
        public string ReadString(long address, bool unicode)
        {
            List<byte> bytes = new List<byte>();
            int width = unicode ? 2 : 1;
            ByteBuffer buffer = new ByteBuffer();
            buffer.EnsureCapacity(width);
            while (ReadBuffer(address, buffer, 0) && (buffer.Buffer[0] != 0 || (unicode && buffer.Buffer[1] != 0)))
            {
                bytes.AddRange(unicode ? new byte[] { buffer.Buffer[0], buffer.Buffer[1] } : new byte[] { buffer.Buffer[0] });
                address += width;
            }
            return unicode ? Encoding.Unicode.GetString(bytes.ToArray()) : Encoding.Default.GetString(bytes.ToArray());
        }
    }

    /// <summary>The stack of a thread: its registers when it stopped, and the return addresses found by unwinding.</summary>
    internal class StackRecord
    {
        private List<ulong> frames = new List<ulong>();

        /// <summary>The x64 registers of a thread (numbered as the unwind codes number them: 4 is RSP) and RIP.</summary>
        public struct Context
        {
            private ulong[] registers;
            public ulong Rip;

            public ulong Rsp
            {
                get { return GetRegister(4); }
                set { SetRegister(4, value); }
            }

            public ulong GetRegister(int register)
            {
                return registers == null ? 0 : registers[register];
            }

            public void SetRegister(int register, ulong value)
            {
                if (registers == null)
                {
                    registers = new ulong[16];
                }
                registers[register] = value;
            }
        }

        public ulong[] Frames
        {
            get { return frames.ToArray(); }
        }

        /// <summary>Reads RIP and the 16 registers, then unwinds through the modules whose memory the catalog reads.</summary>
        public static StackRecord Parse(ModuleCatalog catalog, byte[] data)
        {
            BinaryDataReader reader = new BinaryDataReader(data);
            Context context = new Context();
            context.Rip = (ulong)reader.ReadLong();
            for (int i = 0; i < 16; i++)
            {
                context.SetRegister(i, (ulong)reader.ReadLong());
            }
            StackRecord stack = new StackRecord();
            stack.frames.Add(context.Rip);
            while (stack.frames.Count < 256 && catalog.Reader != null && RuntimeFunction.UnwindModule(ref context, catalog))
            {
                context.Rip = catalog.Reader.ReadStruct<ulong>((long)context.Rsp);   // the return address
                context.Rsp += 8;
                if (context.Rip == 0)
                {
                    break;
                }
                stack.frames.Add(context.Rip);
            }
            return stack;
        }
    }
}
