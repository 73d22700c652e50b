using System;

namespace Host.Internal
{
    /// <summary>Products and license editions.</summary>
    internal enum Edition
    {
        None,
        Standard,
        Professional,
        Enterprise,
        Ultimate,
        Pdf,
        Web,
        Wpf,
        WebBrowser,
    }

    /// <summary>Result of a license validation.</summary>
    [Flags]
    public enum LicenseStatus
    {
        Valid = 1,
        Free = 2,
        NotFound = 4,
        Invalid = 8,
        HostMismatch = 16,
    }

    /// <summary>Values of PROCESS_DPI_AWARENESS.</summary>
    internal enum ProcessDpiAwareness
    {
        ProcessDpiUnaware = 0,
        ProcessSystemDpiAware = 1,
        ProcessPerMonitorDpiAware = 2,
    }
}
