using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Host.Internal
{
    /// <summary>
    /// Win32 functions and structures used by the base classes (kernel32, user32, gdi32).
    /// </summary>
    internal class NativeMethods
    {
        public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        [Flags]
        public enum PageProtection : uint
        {
            ReadOnly = 0x02,
            ReadWrite = 0x04,
        }

        [Flags]
        public enum FileMapAccess : uint
        {
            Write = 0x0002,
            Read = 0x0004,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int GetWidth()
            {
                return Right - Left;
            }

            public int GetHeight()
            {
                return Bottom - Top;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NativePoint2
        {
            public int X;
            public int Y;
        }

        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetProcAddress(HandleRef module, string procName);

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentProcessId();

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ProcessIdToSessionId(int processId, out int sessionId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "UnmapViewOfFile", SetLastError = true)]
        public static extern bool FreeHandle(IntPtr baseAddress);

        [DllImport("kernel32.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);

        [DllImport("kernel32.dll", EntryPoint = "OpenEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenEvent(uint desiredAccess, bool inheritHandle, string name);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetEvent(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int WaitForMultipleObjects(int count, IntPtr[] handles, bool bWaitAll, int milliseconds);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int MsgWaitForMultipleObjectsEx(int count, IntPtr[] handles, int milliseconds, uint wakeMask, uint flags);

        [DllImport("kernel32.dll", EntryPoint = "WaitNamedPipeW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WaitNamedPipe(string pipeName, int timeout);

        /// <summary>Waits until an instance of the named pipe is free (WaitNamedPipe).</summary>
        [DllImport("kernel32.dll", EntryPoint = "WaitNamedPipeW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WaitForNamedPipe(string pipeName, int timeout);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(IntPtr file, IntPtr buffer, int bytesToRead, IntPtr bytesRead, IntPtr overlapped);

        [DllImport("kernel32.dll", EntryPoint = "CreateFileMappingW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateFileMapping(IntPtr file, ref SecurityDescriptor.SecurityAttributes attributes, PageProtection protect, uint maximumSizeHigh, uint maximumSizeLow, string name);

        [DllImport("kernel32.dll", EntryPoint = "OpenFileMappingW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenFileMapping(FileMapAccess desiredAccess, bool inheritHandle, string name);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr fileMappingObject, FileMapAccess desiredAccess, uint fileOffsetHigh, uint fileOffsetLow, UIntPtr numberOfBytesToMap);

        /// <summary>A region of a process's address space (MEMORY_BASIC_INFORMATION, 64 bit).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MemoryRegion
        {
            public long BaseAddress;
            public long AllocationBase;
            public uint AllocationProtect;
            public long RegionSize;
            public uint State;
            public uint Protect;
            public uint Type;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr VirtualQueryEx(IntPtr process, IntPtr address, out MemoryRegion region, IntPtr length);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadProcessMemory(IntPtr process, IntPtr address, IntPtr buffer, IntPtr size, out IntPtr read);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool TerminateProcess(IntPtr process, uint exitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DuplicateHandle(IntPtr sourceProcess, IntPtr sourceHandle, IntPtr targetProcess, out IntPtr targetHandle, uint desiredAccess, bool inheritHandle, uint options);

        /// <summary>Fills a block of memory with zeros (RtlZeroMemory).</summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
        public static extern void ZeroMemory(IntPtr destination, int length);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentThread();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenThread(uint desiredAccess, bool inheritHandle, uint threadId);

        /// <summary>The id of the calling thread.</summary>
        public static IntPtr CurrentThreadId()
        {
            return new IntPtr(GetCurrentThreadId());
        }

        /// <summary>A waitable handle (SYNCHRONIZE) of the thread with the given id: it is signaled when the thread ends.</summary>
        public static IntPtr OpenThreadWaitHandle(IntPtr threadId)
        {
            return OpenThread(0x00100000u, false, (uint)threadId.ToInt64());
        }

        /// <summary>Closes a handle returned by <see cref="OpenThreadWaitHandle"/>.</summary>
        public static bool CloseThreadWaitHandle(IntPtr handle)
        {
            return CloseHandle(handle);
        }

        [DllImport("user32.dll", EntryPoint = "SetTimer", SetLastError = true)]
        public static extern IntPtr SetTimer(IntPtr hWnd, IntPtr idEvent, uint elapse, IntPtr timerProc);

        [DllImport("user32.dll", EntryPoint = "KillTimer", SetLastError = true)]
        public static extern bool KillTimer(IntPtr hWnd, IntPtr idEvent);

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode)]
        public static extern int DrawText(IntPtr hDC, string text, int count, ref NativeRect rect, uint format);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, out NativeRect rect);

        [DllImport("user32.dll", EntryPoint = "GetClientRect", SetLastError = true)]
        public static extern bool GetClientRect(IntPtr hWnd, out NativeRect rect);

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string message);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", EntryPoint = "PostMessageW", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Throws (or only logs, when <paramref name="throwError"/> is false) the last Win32 error with the given message.</summary>
        public static void ReportLastError(string message, bool throwError = true)
        {
            int errorCode = Marshal.GetLastWin32Error();
            string text = string.Format("{0} Error code = {1}", message, errorCode);
            DiagnosticHelper.WriteLine(text);
            if (throwError)
            {
                throw new Win32Exception(errorCode, text);
            }
        }
    }
}
