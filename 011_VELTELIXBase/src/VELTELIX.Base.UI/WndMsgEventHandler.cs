namespace VELTELIX.Base.UI
{
    /// <exclude/>
    public delegate void WndMsgEventHandler(object sender, VELTELIX.Base.UI.WndMsgEventArgs e);
}
