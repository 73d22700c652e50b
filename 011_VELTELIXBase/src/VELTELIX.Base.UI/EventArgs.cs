using System;

namespace VELTELIX.Base.UI
{
    /// <exclude/>
    public class MouseEventArgs : EventArgs
    {
    }

    /// <exclude/>
    public class WndMsgEventArgs : EventArgs
    {
    }
}
