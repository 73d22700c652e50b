/*
 * Holds the file names of two Windows system DLLs as constants.
 */
namespace Host.Internal
{
    internal class NativeLibraries
    {
        public const string Kernel32 = "kernel32.dll";
        public const string Psapi = "psapi.dll";
    }
}
