using System;

namespace VELTELIX.Base
{
    /// <exclude/>
    public delegate void CrashDataEventHandler(object sender, VELTELIX.Base.CrashDataEventArgs e);

    /// <exclude/>
    public delegate void ExceptionEventHandler(object sender, VELTELIX.Base.ExceptionEventArgs e);

    /// <exclude/>
    /// <summary>
    /// Parameterless delegate.
    /// </summary>
    public delegate void Action();
}
