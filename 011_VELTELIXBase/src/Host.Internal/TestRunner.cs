using System;
using System.Collections.Generic;
using System.IO;

namespace Host.Internal
{
    internal class RequestBuilder
    {
        private string _source;

        public RequestBuilder(string source)
        {
            _source = source;
        }

        public string Source { get { return _source; } }

        private PipeCall<RequestKind> CreateCall(RequestKind kind)
        {
            //1. get the pipe name
            string id = null;
            if (_source != null)
            {
                id = IpcNaming.GetImPipeName(_source);
            }
            //2. setup request
            PipeCall<RequestKind> req = new PipeCall<RequestKind>(id, kind);
            return req;
        }

        private Byte[] Send(RequestKind kind)
        {
            return BinaryDataReader.ReadRemaining(CreateCall(kind).Execute());
        }

        public Byte[] GetSnapshot()
        {
            return Send(RequestKind.Snapshot);
        }

        public Byte[] GetSummary()
        {
            return Send(RequestKind.Summary);
        }

        public Byte[] GetDetails()
        {
            return Send(RequestKind.Details);
        }

        public Byte[] LookupDetails(String key)
        {
            PipeCall<RequestKind> req = CreateCall(RequestKind.Lookup);
            req.RequestWriter.WriteString(key, true);
            return BinaryDataReader.ReadRemaining(req.Execute());
        }

        private enum RequestKind : int
        {
            Summary = 100,
            Details = 101,
            Lookup = 102,
            Snapshot = 103,
        }
    }

    public class TestRunner : MarshalByRefObject
    {
        public String RunTests(TestKind[] reqs)
        {
            try
            {
                for (int i = 0; i < reqs.Length; i++)
                {
                    lock (this) currentIndex = i;
                    TestCase.Run(reqs[i]);
                }
            }
            catch (Exception e)
            {
                DiagnosticHelper.Log(e.ToString());
            }
            finally
            {
                lock (this) currentIndex = reqs.Length;
            }
            return DiagnosticHelper.GetLogBase64();
        }

        public int GetCompletedCount()
        {
            lock (this) return currentIndex;
        }

        int currentIndex = -1;
    }

    internal class TestHost
    {
        AppDomain _domain;
        TestRunner _clientHost;
        TestKind[] _reqs;
        System.Threading.Thread _thread;
        string _result;

        public TestHost(TestKind[] reqs)
        {
            // Create AppDomain
            _domain = AppDomain.CreateDomain("eo_test");

            // Create instance under that appdomain
            _clientHost = (TestRunner)_domain.CreateInstanceAndUnwrap(
                typeof(TestRunner).Assembly.FullName, typeof(TestRunner).FullName);

            _reqs = reqs;
            _thread = new System.Threading.Thread(new System.Threading.ThreadStart(RunInBackground));
            _thread.Start();
        }

        // execute requests, to be called by background thread
        void RunInBackground()
        {
            _result = _clientHost.RunTests(_reqs);
        }

        public int GetCompletedCount()
        {
            return _clientHost.GetCompletedCount();
        }

        //block call till request finish
        public string WaitForReport()
        {
            _thread.Join();
            // Unload AppDomain
            AppDomain.Unload(_domain);

            return _result;
        }
    }

    internal class TestCase
    {
        TestKind _cmd;

        static TestCase[] _cmds;
        static TestCase _currentRequest;

        TestCase(TestKind cmd)
        {
            _cmd = cmd;
        }

        static TestCase()
        {
            Array cmd_objs = Enum.GetValues(typeof(TestKind));
            System.Collections.Generic.List<TestCase> objs = new System.Collections.Generic.List<TestCase>();
            foreach (TestKind cmd in cmd_objs)
            {
                TestCase c = new TestCase(cmd);
                objs.Add(c);
            }
            _cmds = objs.ToArray();
        }
        public static TestCase[] All { get { return _cmds; } }

        public static bool IsCurrent(TestKind cmd)
        {
            return (_currentRequest != null) && (_currentRequest._cmd == cmd);
        }

        public override string ToString()
        {
            return string.Format("Test {0}", (int)_cmd + 1);
        }

        public TestKind Kind
        {
            get { return _cmd; }
        }

        public static void Run(TestKind cmd)
        {
            TestCase r = new TestCase(cmd);
            _currentRequest = r;

            string s = r.ToString();
            DiagnosticHelper.Log("Start test " + s);
            r.Perform();
            DiagnosticHelper.Log("Done test " + s);

            _currentRequest = null;
        }

        void Perform()
        {
            switch (_cmd)
            {
                case TestKind.InitWorkerProcess:
                    {
                        test1();
                        break;
                    }
                case TestKind.RunWithShell:
                    {
                        test2(true);
                        break;
                    }
                case TestKind.RunWithoutShell:
                    {
                        test2(false);
                        break;
                    }
                case TestKind.StartImageManager:
                case TestKind.RestartImageManager:
                    {
                        test4();
                        break;
                    }
                case TestKind.ListModules:
                    {
                        test5();
                        break;
                    }
            }
        }

        String test1()
        {
            String codeBase = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
            codeBase = new Uri(codeBase).LocalPath;
            string r = Path.GetDirectoryName(codeBase);
            String exePath = Path.Combine(r, "EOTest.EOWP.exe");
            VELTELIX.Base.Runtime.InitWorkerProcessExecutable(exePath);
            return exePath;
        }

        void test2(bool useShell)
        {
            String exePath = test1();

            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(exePath);
            startInfo.UseShellExecute = useShell;

            System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo);
            process.WaitForExit();
            DiagnosticHelper.Log("Process exit code = {0}", process.ExitCode);
        }

        void test4()
        {
            BaseLoader.GetInstance().Start();
            DiagnosticHelper.Log("Image manager started");
        }

        void test5()
        {
            String exePath = test1();
            String output = ChildProcess.RunAndCapture(exePath, "/debug.listModules", null);
            DiagnosticHelper.Log("Module Lists:");
            DiagnosticHelper.Log(output);
        }
    }

    internal class RuntimeFunction : AddressRange
    {
        int _prologSize;
        long _chainedAddress;
        int _frameRegister;
        int _frameOffset;
        RuntimeFunction.UnwindCode[] _codes;

        private RuntimeFunction(long beginAddress, int size)
            : base(beginAddress, size)
        {
        }

        public static RuntimeFunction[] ReadFunctions(ThreadRecord module, RemoteMemory memAccessor, ByteBuffer data)
        {
            long baseAddr = module.BaseAddress;

            uint[] ar = new uint[data.Count / 4 + 1];
            Buffer.BlockCopy(data.Buffer, 0, ar, 0, data.Count);
            RuntimeFunction[] functions = new RuntimeFunction[ar.Length / 3];

            for (int k = 0; k < functions.Length; k++)
            {
                uint vb = ar[k * 3];
                uint ve = ar[k * 3 + 1];
                RuntimeFunction s = new RuntimeFunction(vb, (int)(ve - vb));
                uint fs = ar[k * 3 + 2];
                long pos = baseAddr + fs;
                data.EnsureCapacity(4, false);
                memAccessor.ReadBuffer(pos, data, 0);
                pos += 4;
                int flags = data.Buffer[0] >> 3;
                bool isChained = (flags & (int)UnwindFlags.ChainInfo) != 0;

                s._prologSize = data.Buffer[1];

                int nCodes = data.Buffer[2];
                int frame = data.Buffer[3];
                s._frameRegister = frame & 0x0F;
                if (s._frameRegister != 0)
                {
                    s._frameOffset = frame >> 4;
                }

                int extra = nCodes * 2;
                if (isChained)
                {
                    extra += 4;
                }
                data.EnsureCapacity(extra, false);
                memAccessor.ReadBuffer(pos, data, 0);

                int j = 0;
                List<UnwindCode> codes = new List<UnwindCode>();
                while (j < nCodes)
                {
                    UnwindCode code = new UnwindCode();
                    code.Read(s, data, ref j);
                    codes.Add(code);
                }

                s._codes = codes.ToArray();

                functions[k] = s;
            }

            return functions;
        }

        public static bool UnwindModule(ref StackRecord.Context stackFrame, ModuleCatalog symbolProvider)
        {
            long addr = (long)stackFrame.Rip;
            ThreadRecord m = AddressRange.Find<ThreadRecord>(symbolProvider.Modules, addr);
            if (m == null)
            {
                return false;
            }
            RuntimeFunction[] functions = symbolProvider.LoadFunctions(m);
            if (functions != null)
            {
                addr -= m.BaseAddress;        // convert address to module offset
                while (addr != 0)
                {
                    RuntimeFunction s = AddressRange.Find<RuntimeFunction>(functions, addr);
                    if (s == null)
                    {
                        break;
                    }
                    s.Unwind(ref stackFrame, symbolProvider.Reader, addr);
                    addr = s._chainedAddress;
                }
            }
            return true;
        }

        private void Unwind(ref StackRecord.Context stackFrame, RemoteMemory memAccessor, long addr)
        {
            long offset = addr - BaseAddress;
            if (offset > _prologSize
                && _codes.Length > 0)
            {
                if (UnwindEpilog(ref stackFrame))
                {
                    return;
                }
            }
            bool frameCheck = _frameRegister > 0;
            foreach (RuntimeFunction.UnwindCode code in _codes)
            {
                if (code.CodeOffset > offset)
                {
                    continue;
                }
                if (frameCheck)
                {
                    if (!code.IsFrameRestore)
                    {
                        continue;
                    }
                    frameCheck = false;
                }
                code.Apply(this, ref stackFrame, memAccessor);
            }
        }

        private bool UnwindEpilog(ref StackRecord.Context stackFrame)
        {
            return false;
        }

        class UnwindCode
        {
            enum UnwindOpcode : byte
            {
                PushNonVolatile = 0,
                AllocLarge = 1,
                AllocSmall = 2,
                SetFramePointer = 3,
                SaveNonVolatile = 4,
                SaveNonVolatileFar = 5,
                SaveXmm128 = 8,
                SaveXmm128Far = 9,
                PushMachineFrame = 10,
            }

            UnwindOpcode _type;
            int _width;
            int _extra;

            byte _codeOffset;

            public byte CodeOffset
            {
                get { return _codeOffset; }
                private set { _codeOffset = value; }
            }

            public bool IsFrameRestore
            {
                get { return _type == UnwindOpcode.SetFramePointer; }
            }

            public void Read(RuntimeFunction symbol, ByteBuffer buffer, ref int idx)
            {
                int i = idx * 2;
                CodeOffset = buffer.Buffer[i];
                byte info = buffer.Buffer[i + 1];
                _type = (UnwindOpcode)(byte)(info & 0x0F);
                _width = info >> 4;

                switch (_type)
                {
                    case UnwindOpcode.AllocLarge:
                        if (_width == 0)
                        {
                            _extra = ReadOperand(buffer, i, false) * 8;
                            idx += 2;
                        }
                        else
                        {
                            _extra = ReadOperand(buffer, i, true);
                            idx += 3;
                        }
                        break;
                    case UnwindOpcode.AllocSmall:
                        _extra = _width * 8 + 8;
                        idx += 1;
                        break;
                    case UnwindOpcode.SetFramePointer:
                        _extra = symbol._frameOffset * 16;
                        _width = 0;
                        idx += 1;
                        break;
                    case UnwindOpcode.SaveNonVolatile:
                        _extra = ReadOperand(buffer, i, false) * 8;
                        idx += 2;
                        break;
                    case UnwindOpcode.SaveNonVolatileFar:
                        _extra = ReadOperand(buffer, i, true);
                        idx += 3;
                        break;
                    case UnwindOpcode.SaveXmm128:
                        _extra = ReadOperand(buffer, i, false) * 16;
                        idx += 2;
                        break;
                    case UnwindOpcode.SaveXmm128Far:
                        _extra = ReadOperand(buffer, i, true);
                        idx += 3;
                        break;
                    default:
                        idx += 1;
                        break;
                }
            }

            private int ReadOperand(ByteBuffer data, int p, bool wide)
            {
                int r = (data.Buffer[p + 3] << 8) + data.Buffer[p + 2];
                if (wide)
                {
                    int q = (data.Buffer[p + 5] << 8) + data.Buffer[p + 4];
                    r += q << 16;
                }
                return r;
            }

            public void Apply(RuntimeFunction symbol, ref StackRecord.Context m, RemoteMemory memAccessor)
            {
                switch (_type)
                {
                    case UnwindOpcode.PushNonVolatile:
                        {
                            RestoreRegister(ref m, memAccessor, _width, m.Rsp);
                            m.Rsp += 8;
                            break;
                        }
                    case UnwindOpcode.AllocLarge:
                    case UnwindOpcode.AllocSmall:
                        {
                            m.Rsp += (ulong)_extra;
                            break;
                        }
                    case UnwindOpcode.SetFramePointer:
                        {
                            m.Rsp = m.GetRegister(symbol._frameRegister) - (ulong)_extra;
                            break;
                        }
                    case UnwindOpcode.SaveNonVolatile:
                    case UnwindOpcode.SaveNonVolatileFar:
                        {
                            RestoreRegister(ref m, memAccessor, _width, m.Rsp + (ulong)_extra);
                            break;
                        }
                    case UnwindOpcode.PushMachineFrame:
                        {
                            if (_width == 1)
                            {
                                m.Rsp += 8;
                            }
                            m.Rip = memAccessor.ReadStruct<ulong>((long)m.Rsp);
                            m.Rsp = memAccessor.ReadStruct<ulong>((long)m.Rsp + 24);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            private void RestoreRegister(ref StackRecord.Context stack, RemoteMemory memAccessor, int register, UInt64 address)
            {
                ulong r = memAccessor.ReadStruct<ulong>((long)address);

                stack.SetRegister(register, r);
            }

        }

        [Flags]
        enum UnwindFlags : int
        {
            ExceptionHandler = 0x00000001,

            TerminationHandler = 0x00000002,

            ChainInfo = 0x00000004,
        }
    }
}
