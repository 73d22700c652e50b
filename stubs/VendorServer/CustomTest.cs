// Stand-in for the vendor's custom test program (CustomTest.exe), which the vendor's server (VendorServer.cs)
// hands out zipped as Test/<test number>.zip and VELTELIX.Base's CustomTestRunner runs as
// "CustomTest.exe <arguments> --eopipe=<pipe name>". It checks the machine plainly (runtime, system, bitness,
// its arguments) and sends what it found to the runner's pipe (\\.\pipe\<pipe name>) in the runner's message
// form (length, id 0, kind 0, UTF-8 text), then reads the runner's answer. The pipe is reached through
// kernel32.dll, which its CustomTest.exe.config maps (dllmap) to VELTELIX.Base's kernel32 stand-in.
// Build:  mcs CustomTest.cs -out:CustomTest.exe   (beside it: CustomTest.exe.config, a copy of VELTELIX.Base.dll.config)
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

class CustomTest
{
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern IntPtr CreateFileW(string name, uint access, uint share, IntPtr attributes, uint disposition, uint flags, IntPtr template);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool WriteFile(IntPtr file, byte[] buffer, int size, out int written, IntPtr overlapped);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool ReadFile(IntPtr file, byte[] buffer, int size, out int read, IntPtr overlapped);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool CloseHandle(IntPtr handle);

    static int Main(string[] args)
    {
        string pipe = null;
        StringBuilder output = new StringBuilder();
        foreach (string arg in args)
        {
            if (arg.StartsWith("--eopipe="))
                pipe = arg.Substring(9);
            else
                output.AppendLine("Argument: " + arg);
        }
        output.AppendLine("Runtime: " + Environment.Version + (Type.GetType("Mono.Runtime") != null ? " (Mono)" : ""));
        output.AppendLine("System: " + Environment.OSVersion);
        output.AppendLine("64 bit process: " + Environment.Is64BitProcess);
        output.AppendLine("Custom test passed.");
        Console.Write(output);
        if (pipe == null)
            return 0;

        IntPtr handle = CreateFileW(@"\\.\pipe\" + pipe, 0xC0000000u, 0, IntPtr.Zero, 3, 0, IntPtr.Zero);
        if (handle == new IntPtr(-1))
        {
            Console.Error.WriteLine("Can not open the pipe {0}: error {1}", pipe, Marshal.GetLastWin32Error());
            return 1;
        }
        byte[] text = Encoding.UTF8.GetBytes(output.ToString());
        MemoryStream message = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(message);
        writer.Write(12 + text.Length);
        writer.Write(0);
        writer.Write(0);
        writer.Write(text);
        byte[] bytes = message.ToArray();
        int done;
        bool sent = WriteFile(handle, bytes, bytes.Length, out done, IntPtr.Zero);
        byte[] answer = new byte[12];
        int received = 0;
        while (sent && received < answer.Length)
        {
            byte[] part = new byte[answer.Length - received];
            if (!ReadFile(handle, part, part.Length, out done, IntPtr.Zero))
                break;
            Array.Copy(part, 0, answer, received, done);
            received += done;
        }
        CloseHandle(handle);
        return sent && received == answer.Length ? 0 : 1;
    }
}
