using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Host.Internal
{
    internal class ProcessModules
    {
        private Int64[] _modules;
        private string[] _moduleNames;

        public ProcessModules(IntPtr hProcess, bool f64)
        {
            // get array length
            uint i = 0;
            EnumModules(hProcess, f64, IntPtr.Zero, 0, out i);
            if (i > 0)
            {
                IntPtr p = IntPtr.Zero;
                try
                {
                    uint cb = i;
                    p = Marshal.AllocHGlobal((int)cb);
                    EnumModules(hProcess, f64, p, cb, out i);
                    int l = (int)Math.Min(i, cb) / IntPtr.Size;
                    _modules = new Int64[l];
                    if (IntPtr.Size == 8)
                    {
                        Marshal.Copy(p, _modules, 0, l);
                    }
                    else
                    {
                        int[] b = new int[l];
                        Marshal.Copy(p, b, 0, l);
                        for (int j = 0; j < l; j++)
                        {
                            _modules[j] = b[j];
                        }
                    }
                }
                finally
                {
                    if (p != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(p);
                    }
                }
            }

            if (_modules == null)
            {
                _modules = new Int64[0];
            }

            _moduleNames = new string[_modules.Length];
            for (int k = 0; k < _modules.Length; k++)
            {
                _moduleNames[k] = GetModuleName(hProcess, _modules[k]);
            }
        }

        public Int64[] ModuleBases { get { return _modules; } }
        public string[] ModuleNames { get { return _moduleNames; } }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern int EnumProcessModulesEx(IntPtr hProcess, IntPtr lphModule, uint cb, out uint lpcbNeeded, int filter);
        static NativeFunction<EnumModulesDelegate> _kernelEnumProcessModulesEx = new NativeFunction<EnumModulesDelegate>("kernel32.dll", "EnumProcessModulesEx");
        [DllImport("psapi.dll", EntryPoint = "EnumProcessModulesEx", SetLastError = true)]
        static extern int EnumProcessModulesEx64(IntPtr hProcess, IntPtr lphModule, uint cb, out uint lpcbNeeded, int filter);
        static NativeFunction<EnumModulesDelegate> _psapiEnumProcessModulesEx = new NativeFunction<EnumModulesDelegate>("psapi.dll", "EnumProcessModulesEx");
        delegate Int32 EnumModulesDelegate(IntPtr hProcess, IntPtr lphModule, uint cb, out uint lpcbNeeded, int filter);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileNameExW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern uint GetModuleFileNameEx(IntPtr hProcess, IntPtr hModule, StringBuilder lpBaseName, Int32 nSize);
        static NativeFunction<ModuleNameDelegate> _kernelGetModuleFileNameEx = new NativeFunction<ModuleNameDelegate>("kernel32.dll", "GetModuleFileNameExW");
        [DllImport("psapi.dll", EntryPoint = "GetModuleFileNameExW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern uint GetModuleFileNameEx64(IntPtr hProcess, IntPtr hModule, StringBuilder lpBaseName, Int32 nSize);
        static NativeFunction<ModuleNameDelegate> _psapiGetModuleFileNameEx = new NativeFunction<ModuleNameDelegate>("psapi.dll", "GetModuleFileNameExW");
        delegate Int32 ModuleNameDelegate(IntPtr hProcess, IntPtr hModule, IntPtr lpBaseName, Int32 nSize);

        private const int ListModules32Bit = 0x01;
        private const int ListModules64Bit = 0x02;

        private int EnumModules(IntPtr hProcess, bool f64, IntPtr p, uint l, out uint lpcbNeeded)
        {
            lpcbNeeded = 0;
            int filter = f64 ? ListModules64Bit : ListModules32Bit;
            if (_kernelEnumProcessModulesEx.IsLoaded)
            {
                return _kernelEnumProcessModulesEx.Get()(hProcess, p, l, out lpcbNeeded, filter);
            }
            if (_psapiEnumProcessModulesEx.IsLoaded)
            {
                return _psapiEnumProcessModulesEx.Get()(hProcess, p, l, out lpcbNeeded, filter);
            }
            return 0;
        }

        private string GetModuleName(IntPtr hProcess, Int64 hModule)
        {
            int r = 0;
            // always use 2*buffer since it is wchar
        	IntPtr p = Marshal.AllocHGlobal(512);
        	try
        	{
        	    IntPtr hm = new IntPtr(hModule);
                if (_kernelGetModuleFileNameEx.IsLoaded)
                {
                    r = _kernelGetModuleFileNameEx.Get()(hProcess, hm, p, 256);
                }
                else
                {
                    r = _psapiGetModuleFileNameEx.Get()(hProcess, hm, p, 256);
                }
                if (r == 0)
                {
                    return string.Empty;
                }
                return Marshal.PtrToStringUni(p, r);
        	}
        	finally
        	{
        		Marshal.FreeHGlobal(p);
            }
        }
    }
}
