/*
 * Loads an .ico resource embedded in an assembly and turns it into two native icon handles, one
 * small and one large, each sized to the system's icon metrics. The static constructor reads those
 * metrics once, and the instance constructor reads the resource bytes and calls CreateIcon for
 * each size. SetWindowIcon gives one of the handles to a window. Dispose destroys whichever
 * handles were created.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Host.Internal
{
	internal class IconResource : IDisposable
	{
        [DllImport("user32.dll")]
        private static extern int LookupIconIdFromDirectoryEx(byte[] presbits, bool fIcon, int cxDesired, int cyDesired, uint Flags);
        [DllImport("user32.dll")]
        private static extern IntPtr CreateIconFromResourceEx(byte[] presbits, int dwResSize, bool fIcon, uint dwVer, int cxDesired, int cyDesired, uint Flags);
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public IntPtr SmallIcon
        {
            get;
            private set;
        }

        public IntPtr LargeIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs once, before any instance exists, so CreateIcon always has the system icon and
        /// small-icon sizes to ask for.
        /// </summary>
        static IconResource()
        {
            iconWidth = NativeMethods.GetSystemMetrics(NativeMethods.SystemMetric.CxIcon);
            iconHeight = NativeMethods.GetSystemMetrics(NativeMethods.SystemMetric.CyIcon);
            smallIconWidth = NativeMethods.GetSystemMetrics(NativeMethods.SystemMetric.CxSmallIcon);
            smallIconHeight = NativeMethods.GetSystemMetrics(NativeMethods.SystemMetric.CySmallIcon);
        }

        /// <summary>
        /// The resource name is the simple name of the assembly plus a dot plus icon. For example,
        /// assembly Foo with "UI.Icons.Image.ico" looks up "Foo.UI.Icons.Image.ico". type only
        /// chooses the assembly and defaults to this class's own.
        /// </summary>
        public IconResource(string icon, Type type = null)
        {
            if (type == null)
            {
                type = typeof(IconResource);
            }
            var assembly = type.Assembly;
            string assemblyName = assembly.GetName().Name;
            using (Stream stream = assembly.GetManifestResourceStream(assemblyName + "." + icon))
            {
                int length = (int)stream.Length;
                byte[] array = new byte[length];
                stream.Read(array, 0, length);
                // Both handles are built from the same bytes. A handle stays zero when no fitting
                // image is found.
                SmallIcon = CreateIcon(array, small: true);
                LargeIcon = CreateIcon(array, small: false);
            }
        }

        /// <summary>
        /// The value returned by LookupIconIdFromDirectoryEx is used as a byte offset into bits,
        /// and everything from there to the end is passed to CreateIconFromResourceEx. For example,
        /// a 1000-byte file with offset 22 copies 978 bytes. A result of 0 or less gives
        /// IntPtr.Zero.
        /// </summary>
        private IntPtr CreateIcon(byte[] bits, bool small)
        {
            int size = bits.Length;
            int cxDesired = (small ? smallIconWidth : iconWidth);
            int cyDesired = (small ? smallIconHeight : iconHeight);
            int offset = LookupIconIdFromDirectoryEx(bits, fIcon: true, cxDesired, cyDesired, 0u);
            if (offset > 0)
            {
                size -= offset;
                byte[] array = new byte[size];
                Buffer.BlockCopy(bits, offset, array, 0, size);
                return CreateIconFromResourceEx(array, size, fIcon: true, 196608u, cxDesired, cyDesired, 0u);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// small picks SmallIcon, the default, or LargeIcon. A zero handle is skipped, so a failed
        /// lookup leaves the window unchanged.
        /// </summary>
        public void SetWindowIcon(IntPtr hWnd, bool small = true)
        {
            IntPtr value = (small ? SmallIcon : LargeIcon);
            if (value != IntPtr.Zero)
            {
                DrawingHelper.SendMessage(hWnd, 128, IntPtr.Zero, value);
                NativeMethods.SetWindowPos(hWnd, IntPtr.Zero, IntPtr.Zero, 1025);
            }
        }

        /// <summary>
        /// Only non-zero handles are destroyed, because a failed CreateIcon leaves IntPtr.Zero.
        /// </summary>
        public void Dispose()
        {
            if (SmallIcon != IntPtr.Zero)
            {
                DestroyIcon(SmallIcon);
            }
            if (LargeIcon != IntPtr.Zero)
            {
                DestroyIcon(LargeIcon);
            }
        }

        private static int iconWidth;

        private static int iconHeight;

        private static int smallIconWidth;

        private static int smallIconHeight;
    }
}
