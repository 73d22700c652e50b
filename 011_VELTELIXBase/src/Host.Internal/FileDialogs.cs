using System;
using System.Runtime.InteropServices;
using System.IO;
using VELTELIX.Base;

namespace Host.Internal
{
    /// <summary>
    /// Helper functions to show standard Windows file dialogs.
    /// </summary>
    public class FileDialogs
    {
        /// <summary>
        /// Shows a open file dialog.
        /// </summary>
        /// <param name="ownerHandle">Handle of the owner window.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="filter">File filters in the format "xxx|yyy|zzz".</param>
        /// <returns>The path name of the file chosed by the user, null if cancelled.</returns>
        public static string OpenFile(IntPtr ownerHandle, string title, string filter)
        {
            return (string)ShowOpenDialog(ownerHandle, title, filter, false);
        }

        /// <summary>
        /// Shows a open file dialog that selects multiple files.
        /// </summary>
        /// <param name="ownerHandle">Handle of the owner window.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="filter">File filters in the format "xxx|yyy|zzz".</param>
        /// <returns>The path names of the files chosen by the user, null if cancelled.</returns>
        public static string[] OpenFiles(IntPtr ownerHandle, string title, string filter)
        {
            return (string[])ShowOpenDialog(ownerHandle, title, filter, true);
        }

        /// <summary>
        /// Shows a save file dialog.
        /// </summary>
        /// <param name="ownerHandle">Handle of the owner window.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="filter">File filters in the format "xxx|yyy|zzz".</param>
        /// <param name="path">Initial path of the file.</param>
        /// <returns>The path name of the file chosen by the user, null if cancelled.</returns>
        public static string SaveFile(IntPtr ownerHandle, string title, string filter, string path)
        {
            OpenFileName ofn = new OpenFileName();

            ofn.StructSize = Marshal.SizeOf(ofn);

            {
                {
                    string fileName = Path.GetFileName(path);
                    UnmanagedString buffer = new UnmanagedString(256, string.IsNullOrEmpty(fileName) ? null : path);
                    try
                    {
                        ofn.OwnerHandle = ownerHandle;
                        ofn.Filter = BuildFilter(filter);
                        ofn.FileBuffer = buffer.Buffer;
                        ofn.MaxFile = buffer.ByteSize;
                        ofn.FileTitle = new string(new char[64]);
                        ofn.MaxFileTitle = ofn.FileTitle.Length;
                        if (!string.IsNullOrEmpty(path))
                        {
                            SafeInvoker.InvokeSafely(delegate
                            {
                                ofn.InitialDirectory = Path.GetDirectoryName(path);
                                ofn.DefaultExtension = Path.GetExtension(path);
                            });
                        }
                        ofn.Title = title;
                        if (!GetSaveFileName(ofn))
                        {
                            int errCode = CommDlgExtendedError();
                            DiagnosticHelper.ReportWarning($"GetSaveFileName failed with error code {errCode}");
                            return null;
                        }
                        return buffer.ReadFirstString();
                    }
                    finally
                    {
                        buffer?.Dispose();
                    }
                }
            }
        }

        private static string BuildFilter(string filter)
        {
            string[] parts = filter.Split(new char[] { '|' });
            filter = string.Join("\0", parts);
            filter += "\0";
            return filter;
        }

        private static object ShowOpenDialog(IntPtr ownerHandle, string title, string filter, bool multiSelect)
        {
            OpenFileName ofn = new OpenFileName();
            ofn.StructSize = Marshal.SizeOf(ofn);
            UnmanagedString buffer = new UnmanagedString(multiSelect ? 5120 : 256, null);
            try
            {
                ofn.OwnerHandle = ownerHandle;
                ofn.Filter = BuildFilter(filter);
                ofn.FileBuffer = buffer.Buffer;
                ofn.MaxFile = buffer.ByteSize;
                ofn.FileTitle = new string(new char[64]);
                ofn.MaxFileTitle = ofn.FileTitle.Length;
                ofn.Title = title;
                if (multiSelect)
                {
                    // Explorer style dialog with multiple selection
                    ofn.Flags = 524800;
                }
                if (GetOpenFileName(ofn))
                {
                    if (multiSelect)
                    {
                        return buffer.ReadPathList();
                    }
                    return buffer.ReadFirstString();
                }
            }
            finally
            {
                buffer?.Dispose();
            }
            return null;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class OpenFileName
        {
            public int StructSize;

            public IntPtr OwnerHandle = IntPtr.Zero;

            public IntPtr InstanceHandle = IntPtr.Zero;

            public string Filter;

            public string CustomFilter;

            public int MaxCustomFilter;

            public int FilterIndex;

            public IntPtr FileBuffer = IntPtr.Zero;

            public int MaxFile;

            public string FileTitle;

            public int MaxFileTitle;

            public string InitialDirectory;

            public string Title;

            public int Flags;

            public short FileOffset;

            public short FileExtensionOffset;

            public string DefaultExtension;

            public IntPtr CustomData = IntPtr.Zero;

            public IntPtr HookProc = IntPtr.Zero;

            public string TemplateName;

            public IntPtr Reserved = IntPtr.Zero;

            public int ReservedCode;

            public int FlagsEx;
        }

        [DllImport("Comdlg32.dll", EntryPoint = "GetOpenFileNameW", CharSet = CharSet.Unicode)]
        private static extern bool GetOpenFileName([In][Out] OpenFileName ofn);

        [DllImport("Comdlg32.dll", EntryPoint = "GetSaveFileNameW", CharSet = CharSet.Unicode)]
        private static extern bool GetSaveFileName([In][Out] OpenFileName ofn);

        [DllImport("Comdlg32.dll", EntryPoint = "CommDlgExtendedError")]
        private static extern int CommDlgExtendedError();
    }
}
