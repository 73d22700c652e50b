using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace Host.Internal
{
    internal class ModuleCatalog
    {
        bool _isBitPE;
        ThreadRecord[] _modules;
        RemoteMemory _memAccessor;
        Dictionary<string, RuntimeFunction[]> _symbolDict;

        const int DebugDirectoryIndex = 6;
        const int CodeViewDebugType = 2;
        const int ExceptionDirectoryIndex = 3;

        public bool IsEnabled
        {
            get { return _isBitPE; }
            private set { _isBitPE = value; }
        }
        public ThreadRecord[] Modules
        {
            get { return _modules; }
            private set { _modules = value; }
        }

        public RemoteMemory Reader
        {
            get { return _memAccessor; }
            private set { _memAccessor = value; }
        }

        public ModuleCatalog(bool isBitPE)
        {
            this.IsEnabled = isBitPE;
        }

        public ModuleCatalog(bool isBitPE, IntPtr hProcess, ThreadRecord[] moduleList)
            : this(isBitPE)
        {
            Reader = new RemoteMemory(hProcess, isBitPE);

            // this should be redundent but as a protection for some WOW64 process.
            List<ThreadRecord> mList = new List<ThreadRecord>();

            int n = moduleList.Length;
            for (int i = 0; i < n; i++)
            {
                ThreadRecord m = moduleList[i];
                int sz = GetImageSize(m.BaseAddress, isBitPE);
                string name = GetPdbPath(m.BaseAddress);
                m = new ThreadRecord(m.Name, m.BaseAddress, sz, true, name);
                LoadFunctions(m, true);
                mList.Add(m);
            }

            if (IntPtr.Size == 8 || !isBitPE)
            {
                ProcessModules modules = new ProcessModules(hProcess, isBitPE);
                for (int i = 0; i < modules.ModuleBases.Length; i++)
                {
                    Int64 h = modules.ModuleBases[i];
                    if (isBitPE || h <= UInt32.MaxValue)
                    {
                        string filename = modules.ModuleNames[i];
                        int sz = GetImageSize(h, isBitPE);
                        string name = GetPdbPath(h);
                        ThreadRecord m = new ThreadRecord(filename, h, sz, false, name);
                        LoadFunctions(m, true);
                        mList.Add(m);
                    }
                }
            }

            // order mList
            mList.Sort(delegate (ThreadRecord m1, ThreadRecord m2) { return m1.BaseAddress.CompareTo(m2.BaseAddress); });
            Modules = mList.ToArray();
        }

        public ModuleCatalog(bool isBitPE, ThreadRecord[] modules)
            : this(isBitPE)
        {
            Modules = modules;
        }

        private int GetImageSize(long baseAddress, bool isBitPE)
        {
            PeImageReader.DosHeader dosHeader = Reader.ReadStruct<PeImageReader.DosHeader>(baseAddress);
            long ntPtr = baseAddress + dosHeader.NtHeaderOffset;
            if (isBitPE)
            {
                PeImageReader.NtHeaders64Copy ntHeader64 = Reader.ReadStruct<PeImageReader.NtHeaders64Copy>(ntPtr);
                return (int)ntHeader64.OptionalHeader.SizeOfImage;
            }
            PeImageReader.NtHeaders32 ntHeader32 = Reader.ReadStruct<PeImageReader.NtHeaders32>(ntPtr);
            return (int)ntHeader32.OptionalHeader.SizeOfImage;
        }

        string GetPdbPath(long baseAddress)
        {
            PeImageReader.DosHeader dosHeader = Reader.ReadStruct<PeImageReader.DosHeader>(baseAddress);
            long ntPtr = PeImageReader.ComputeHeaderEnd(baseAddress, dosHeader.NtHeaderOffset, DebugDirectoryIndex);

            PeImageReader.DataDirectory linkInfo = Reader.ReadStruct<PeImageReader.DataDirectory>(ntPtr);

            ntPtr = baseAddress + (int)linkInfo.VirtualAddress;
            PeImageReader.ResourceDirectory resHeader = Reader.ReadStruct<PeImageReader.ResourceDirectory>(ntPtr);
            if (resHeader.NamedEntryCount != CodeViewDebugType)
            {
                return null;
            }

            ntPtr = baseAddress + (int)resHeader.EntriesOffset;
            CodeViewHeader info = Reader.ReadStruct<CodeViewHeader>(ntPtr);
            if (info.SignatureByte0 != (byte)0x52
                || info.SignatureByte1 != (byte)0x53
                || info.SignatureByte2 != (byte)0x44
                || info.SignatureByte3 != (byte)0x53
                )
            {
                return null;
            }

            string fileName = string.Format("{0:N}{1}", info.Identifier, info.Age);
            ntPtr += Marshal.SizeOf(typeof(CodeViewHeader));
            String a = Reader.ReadString(ntPtr, false);
            string b = Path.Combine(a, fileName);
            b = Path.Combine(b, a);
            return b;
        }

        public RuntimeFunction[] LoadFunctions(ThreadRecord module)
        {
            return LoadFunctions(module, false);
        }

        private RuntimeFunction[] LoadFunctions(ThreadRecord module, bool reload)
        {
            if (!IsEnabled)
            {
                return null;
            }
            long hModule = module.BaseAddress;
            if (_symbolDict == null)
            {
                _symbolDict = new Dictionary<string, RuntimeFunction[]>();
            }
            string key = string.Format("{0}:{1}", Path.GetFileName(module.Name).ToLower(), hModule);
            if (_symbolDict.ContainsKey(key))
            {
                return _symbolDict[key];
            }

            PeImageReader.DosHeader dosHeader = Reader.ReadStruct<PeImageReader.DosHeader>(hModule);
            long ntPtr = PeImageReader.ComputeHeaderEnd(hModule, dosHeader.NtHeaderOffset, ExceptionDirectoryIndex);
            PeImageReader.DataDirectory linkInfo = Reader.ReadStruct<PeImageReader.DataDirectory>(ntPtr);
            if (linkInfo.Size == 0)
            {
                return null;
            }

            ntPtr = hModule + (int)linkInfo.VirtualAddress;
            ByteBuffer symData = new ByteBuffer();
            symData.EnsureCapacity((int)linkInfo.Size, false);
            Reader.ReadBuffer(ntPtr, symData, 0);

            RuntimeFunction[] symbols = RuntimeFunction.ReadFunctions(module, Reader, symData);
            _symbolDict[key] = symbols;
            return symbols;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct CodeViewHeader
        {
            public byte SignatureByte0;
            public byte SignatureByte1;
            public byte SignatureByte2;
            public byte SignatureByte3;

            public Guid Identifier;

            public int Age;
        };

    }
}
