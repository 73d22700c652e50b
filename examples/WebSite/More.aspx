<%@ Page Language="C#" %>
<script runat="server">
    void ToolBar1_ItemClick(object sender, VELTELIX.Web.ToolBarEventArgs e)
    {
        lblToolBar.Text = "ItemClick: " + e.Item.CommandName;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8">
    <title>VELTELIX.Web - containers, AJAX, uploads, editor</title>
</head>
<body>
    <form id="form1" runat="server">
        <eo:ScriptManager runat="server" ID="ScriptManager1" />
        <h3>ToolBar</h3>
        <eo:ToolBar runat="server" ID="ToolBar1" ControlSkinID="Style3" OnItemClick="ToolBar1_ItemClick">
            <Items>
                <eo:ToolBarItem CommandName="New" Text="New" ToolTip="New" ImageUrl="00101001" />
                <eo:ToolBarItem Type="Separator" />
                <eo:ToolBarItem CommandName="Save" Text="Save" ToolTip="Save" ImageUrl="00101003" />
            </Items>
        </eo:ToolBar>
        <asp:Label runat="server" ID="lblToolBar" />
        <h3>ToolTip</h3>
        <span id="tipTarget" runat="server" style="border-bottom:1px dotted">Hover me</span>
        <eo:ToolTip runat="server" ID="ToolTip1" TriggerId="tipTarget" HeaderHtml="Tip" BodyHtml="This is the tool tip." />
    </form>
</body>
</html>
