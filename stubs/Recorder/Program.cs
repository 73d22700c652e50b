// Stand-in for the outside programs that OpenVSProject (013) and msetup (016) start and that cannot be had here:
// Visual Studio's devenv.exe, gacutil_net11.exe / gacutil_net20.exe, xcacls.exe and EOWinFormSetup.exe.
// Copied under each of those names, it records the command line it was given: it appends one line with its
// arguments to <its own name>.log beside itself (e.g. devenv.log), and exits with 0.
using System;
using System.IO;
using System.Reflection;

namespace Recorder
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string exe = Assembly.GetEntryAssembly().Location;
            File.AppendAllText(Path.ChangeExtension(exe, ".log"), string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
