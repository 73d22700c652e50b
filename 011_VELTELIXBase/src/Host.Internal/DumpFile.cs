using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Host.Internal
{
    /// <summary>
    /// A dump of this live process in the minidump format that debuggers open: system information, the modules
    /// (<see cref="ProcessModules"/>) and all committed writable memory (data segments and private read/write
    /// memory), found with VirtualQueryEx and read with ReadProcessMemory (<see cref="RemoteMemory"/>), plus the
    /// snapshot the image manager of the request's version gives when one runs (stream type 0x10000).
    /// </summary>
    internal class DumpFile
    {
        private const uint MemCommit = 0x1000;
        private const uint WritableProtection = 0x04 | 0x08 | 0x40 | 0x80;   // (EXECUTE_)READWRITE, (EXECUTE_)WRITECOPY
        private const int ChunkSize = 1024 * 1024;
        private const int ModuleSize = 108;

        private bool hasMissingRegions;
        private byte[] snapshot;
        private long[] moduleBases = new long[0];
        private string[] moduleNames = new string[0];
        private Dictionary<long, long> allocationEnds = new Dictionary<long, long>();
        private List<long[]> ranges = new List<long[]>();   // start, size of the memory read into the data file
        private string dataFile = Path.GetTempFileName();

        /// <summary>Gets whether some writable memory could not be read.</summary>
        public bool HasMissingRegions
        {
            get { return hasMissingRegions; }
        }

        public static DumpFile CollectFrom(RequestBuilder request)
        {
            DumpFile dump = new DumpFile();
            dump.snapshot = request.GetSnapshot();
            IntPtr process = NativeMethods.GetCurrentProcess();
            RemoteMemory memory = new RemoteMemory(process, IntPtr.Size == 8);
            ByteBuffer buffer = new ByteBuffer();
            NativeMethods.MemoryRegion region;
            using (FileStream data = File.Create(dump.dataFile))
            {
                long address = 0;
                while (NativeMethods.VirtualQueryEx(process, new IntPtr(address), out region, new IntPtr(Marshal.SizeOf(typeof(NativeMethods.MemoryRegion)))) != IntPtr.Zero)
                {
                    if (region.State == MemCommit)
                    {
                        dump.allocationEnds[region.AllocationBase] = region.BaseAddress + region.RegionSize;
                        if ((region.Protect & WritableProtection) != 0)
                        {
                            dump.ReadRegion(memory, region, buffer, data);
                        }
                    }
                    address = region.BaseAddress + region.RegionSize;
                }
            }
            ProcessModules modules = new ProcessModules(process, IntPtr.Size == 8);
            dump.moduleBases = modules.ModuleBases;
            dump.moduleNames = modules.ModuleNames;
            return dump;
        }

        private void ReadRegion(RemoteMemory memory, NativeMethods.MemoryRegion region, ByteBuffer buffer, FileStream data)
        {
            for (long offset = 0; offset < region.RegionSize; offset += ChunkSize)
            {
                buffer.EnsureCapacity((int)Math.Min(ChunkSize, region.RegionSize - offset));
                if (!memory.ReadBuffer(region.BaseAddress + offset, buffer, 0))
                {
                    hasMissingRegions = true;
                    continue;
                }
                data.Write(buffer.Buffer, 0, buffer.Count);
                long[] last = ranges.Count > 0 ? ranges[ranges.Count - 1] : null;
                if (last != null && last[0] + last[1] == region.BaseAddress + offset)
                {
                    last[1] += buffer.Count;
                }
                else
                {
                    ranges.Add(new long[] { region.BaseAddress + offset, buffer.Count });
                }
            }
        }

        /// <summary>Writes the dump: header, stream directory, streams, then the memory (Memory64ListStream).</summary>
        public void Save(string fileName)
        {
            int streams = snapshot != null && snapshot.Length > 0 ? 4 : 3;
            MemoryStream head = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(head);
            writer.Write(0x504D444D);                      // MDMP
            writer.Write(0xA793);
            writer.Write(streams);
            writer.Write(32);                              // the directory follows the header
            writer.Write(0);
            writer.Write((uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            writer.Write(0x201L);                          // MiniDumpWithDataSegs | MiniDumpWithPrivateReadWriteMemory
            int rva = 32 + streams * 12;
            int systemInfo = rva;
            int moduleList = systemInfo + 56 + 8;          // system information, then an empty service pack string
            int names = moduleList + 4 + moduleBases.Length * ModuleSize;
            int nameSize = 0;
            foreach (string name in moduleNames)
            {
                nameSize += 4 + (name.Length + 1) * 2;
            }
            int comment = names + nameSize;
            int memoryList = comment + (streams == 4 ? snapshot.Length : 0);
            WriteDirectoryEntry(writer, 7, 56, systemInfo);
            WriteDirectoryEntry(writer, 4, names - moduleList, moduleList);
            WriteDirectoryEntry(writer, 9, 16 + ranges.Count * 16, memoryList);
            if (streams == 4)
            {
                WriteDirectoryEntry(writer, 0x10000, snapshot.Length, comment);
            }

            writer.Write((short)(IntPtr.Size == 8 ? 9 : 0));   // AMD64 or x86
            writer.Write((short)0);
            writer.Write((short)0);
            writer.Write((byte)Environment.ProcessorCount);
            writer.Write((byte)1);
            Version version = Environment.OSVersion.Version;
            writer.Write(version.Major);
            writer.Write(version.Minor);
            writer.Write(version.Build);
            writer.Write(2);                               // VER_PLATFORM_WIN32_NT
            writer.Write(systemInfo + 56);
            writer.Write(new byte[28]);
            writer.Write(0L);                              // the empty string (length, terminator)

            writer.Write(moduleBases.Length);
            int nameRva = names;
            for (int i = 0; i < moduleBases.Length; i++)
            {
                long end;
                allocationEnds.TryGetValue(moduleBases[i], out end);
                writer.Write(moduleBases[i]);
                writer.Write((int)Math.Max(0, end - moduleBases[i]));
                writer.Write(0L);
                writer.Write(nameRva);
                writer.Write(new byte[ModuleSize - 24]);
                nameRva += 4 + (moduleNames[i].Length + 1) * 2;
            }
            foreach (string name in moduleNames)
            {
                writer.Write(name.Length * 2);
                writer.Write(Encoding.Unicode.GetBytes(name + "\0"));
            }
            if (streams == 4)
            {
                writer.Write(snapshot);
            }
            writer.Write((long)ranges.Count);
            writer.Write((long)(memoryList + 16 + ranges.Count * 16));
            foreach (long[] range in ranges)
            {
                writer.Write(range[0]);
                writer.Write(range[1]);
            }
            writer.Flush();
            using (FileStream output = File.Create(fileName))
            using (FileStream data = File.OpenRead(dataFile))
            {
                head.WriteTo(output);
                data.CopyTo(output);
            }
            File.Delete(dataFile);
        }

        private static void WriteDirectoryEntry(BinaryWriter writer, int streamType, int size, int rva)
        {
            writer.Write(streamType);
            writer.Write(size);
            writer.Write(rva);
        }
    }
}
