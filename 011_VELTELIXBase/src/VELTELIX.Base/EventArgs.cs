using System;

namespace VELTELIX.Base
{
    /// <exclude/>
    public class ExceptionEventArgs : EventArgs
    {
    }

    /// <exclude/>
    public class CrashDataEventArgs : EventArgs
    {
    }
}
