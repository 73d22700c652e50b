// Stand-in for DebugMonitorHelper.exe, the vendor's helper of VELTELIX.Base's debug monitor (DebugMonitorLauncher,
// DiagnosticTools.StartDebugMonitor), which must lie beside the program with its DebugMonitorHelper.exe.config.
// - As a program ("DebugMonitorHelper.exe <shared section> <process id>", which DebugMonitorLauncher.RunHelper starts
//   for a process of the other bitness) it records its arguments: it appends them as a line to
//   DebugMonitorHelper.log beside itself and exits with 0.
// - The monitor loads its thread reader from its resource "DebugMonitorHelper.Loading.gif" (a ResourceBundle whose
//   first file is an assembly: this same source compiled as a library): VELTELIX.API.GetThreads gives the threads of
//   a process (/proc/<id>/task) with their names as their only frames.
// Build:  mcs -t:library DebugMonitorHelper.cs -out:DebugMonitorHelper.Api.dll
//         (bundle that dll as the resource: 20 zero bytes as the key, then the count 1, the name and the file, each
//         with its Int32 length before it, then the key's offset 0 as an Int32)
//         mcs DebugMonitorHelper.cs -resource:<bundle>,DebugMonitorHelper.Loading.gif -out:DebugMonitorHelper.exe
using System;
using System.IO;
using System.Reflection;

namespace VELTELIX
{
    public static class API
    {
        public static void GetThreads(int processId, out int[] threadIds, out string[][] stacks)
        {
            string[] tasks = Directory.GetDirectories("/proc/" + processId + "/task");
            threadIds = new int[tasks.Length];
            stacks = new string[tasks.Length][];
            for (int i = 0; i < tasks.Length; i++)
            {
                threadIds[i] = int.Parse(Path.GetFileName(tasks[i]));
                stacks[i] = new string[] { File.ReadAllText(Path.Combine(tasks[i], "comm")).Trim() };
            }
        }
    }
}

public static class DebugMonitorHelper
{
    public static int Main(string[] args)
    {
        string exe = Assembly.GetEntryAssembly().Location;
        File.AppendAllText(Path.ChangeExtension(exe, ".log"), string.Join(" ", args) + Environment.NewLine);
        return 0;
    }
}
