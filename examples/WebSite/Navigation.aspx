<%@ Page Language="C#" %>
<script runat="server">
    void Menu1_ItemClick(object sender, VELTELIX.Web.NavigationItemEventArgs e)
    {
        lblClicked.Text = "ItemClick: " + e.MenuItem.Text.Html;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>VELTELIX.Web - navigation</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>VELTELIX.Web navigation</h1>
        <eo:ScriptManager ID="ScriptManager1" runat="server" />
        <h2>Menu</h2>
        <eo:Menu ID="Menu1" runat="server" OnItemClick="Menu1_ItemClick">
            <TopGroup>
                <Items>
                    <eo:MenuItem Text-Html="File">
                        <SubMenu>
                            <Items>
                                <eo:MenuItem Text-Html="Open" ItemID="open" />
                                <eo:MenuItem Text-Html="Save" ItemID="save" />
                            </Items>
                        </SubMenu>
                    </eo:MenuItem>
                    <eo:MenuItem Text-Html="Home" NavigateUrl="Default.aspx" />
                </Items>
            </TopGroup>
        </eo:Menu>
        <asp:Label ID="lblClicked" runat="server" />
    </form>
</body>
</html>
