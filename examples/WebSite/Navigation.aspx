<%@ Page Language="C#" %>
<script runat="server">
    // The navigation controls' server events, shown in the page so a browser (and the tests) can see them.
    void Menu1_ItemClick(object sender, VELTELIX.Web.NavigationItemEventArgs e)
    {
        lblClicked.Text = "ItemClick: " + e.MenuItem.Text.Html;
    }

    void TreeView1_ItemCheckStateChanged(object sender, VELTELIX.Web.TreeNodeCheckStateChangedEventArgs e)
    {
        lblChecked.Text += "CheckStateChanged: " + e.Node.Text + "=" + e.Node.CheckState + "; ";
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        lblPage.Text = "MultiPage shows: " + MultiPage1.PageViews[MultiPage1.SelectedIndex].ID;
        lblCheckedNodes.Text = "Checked: " + string.Join(",", Array.ConvertAll(TreeView1.GetCheckedNodes(), n => n.Text));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>VELTELIX.Web - navigation</title>
    <style type="text/css">
        h2 { font-family: Verdana; font-size: 13px; margin: 14px 0 4px 0; }
        .box { font-family: Verdana; font-size: 12px; }
    </style>
</head>
<body class="box">
    <form id="form1" runat="server">
        <h1>VELTELIX.Web navigation</h1>
        <eo:ScriptManager ID="ScriptManager1" runat="server" />

        <h2>Menu (two levels; Home navigates, the others post back and raise ItemClick)</h2>
        <eo:Menu ID="Menu1" runat="server" RaisesServerEvent="true" OnItemClick="Menu1_ItemClick">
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
                    <eo:MenuItem Text-Html="Home" NavigateUrl="~/Default.aspx" />
                </Items>
            </TopGroup>
        </eo:Menu>
        <asp:Label ID="lblClicked" runat="server" />

        <h2>Menu with the built-in skin "MSDN"</h2>
        <eo:Menu ID="SkinnedMenu" runat="server" ControlSkinID="MSDN">
            <TopGroup>
                <Items>
                    <eo:MenuItem Text-Html="Skinned" ItemID="skinned">
                        <SubMenu>
                            <Items>
                                <eo:MenuItem Text-Html="Sub item" />
                            </Items>
                        </SubMenu>
                    </eo:MenuItem>
                </Items>
            </TopGroup>
        </eo:Menu>

        <h2>Menu bound to an XmlDataSource</h2>
        <asp:XmlDataSource ID="SiteXml" runat="server" DataFile="~/NavigationItems.xml" XPath="/site/*" />
        <eo:Menu ID="XmlMenu" runat="server" DataSourceID="SiteXml" />

        <h2>TabStrip selecting a MultiPage page</h2>
        <eo:TabStrip ID="TabStrip1" runat="server" MultiPageID="MultiPage1">
            <TopGroup>
                <Items>
                    <eo:TabItem Text-Html="First tab" PageViewID="PageView1" ItemID="tab1" />
                    <eo:TabItem Text-Html="Second tab" PageViewID="PageView2" ItemID="tab2" />
                </Items>
            </TopGroup>
        </eo:TabStrip>
        <eo:MultiPage ID="MultiPage1" runat="server">
            <eo:PageView ID="PageView1" runat="server">Content of the first page</eo:PageView>
            <eo:PageView ID="PageView2" runat="server">Content of the second page</eo:PageView>
        </eo:MultiPage>
        <asp:Label ID="lblPage" runat="server" />

        <h2>TreeView with check boxes</h2>
        <eo:TreeView ID="TreeView1" runat="server" OnItemCheckStateChanged="TreeView1_ItemCheckStateChanged">
            <CheckBoxImages Visible="true" />
            <TopGroup>
                <Nodes>
                    <eo:TreeNode Text="Fruits" ItemID="fruits">
                        <SubGroup>
                            <Nodes>
                                <eo:TreeNode Text="Apple" ItemID="apple" />
                                <eo:TreeNode Text="Pear" ItemID="pear" />
                            </Nodes>
                        </SubGroup>
                    </eo:TreeNode>
                    <eo:TreeNode Text="Vegetables" ItemID="vegetables" />
                </Nodes>
            </TopGroup>
        </eo:TreeView>
        <asp:Label ID="lblChecked" runat="server" /> <asp:Label ID="lblCheckedNodes" runat="server" />
        <div><asp:Button ID="btnSubmit" runat="server" Text="Submit" /></div>

        <h2>ContextMenu (right-click the box)</h2>
        <div id="contextTarget" style="width:220px;height:40px;border:1px dashed #888;padding:4px">Right-click here</div>
        <eo:ContextMenu ID="ContextMenu1" runat="server" ContextControlID="contextTarget" RaisesServerEvent="true" OnItemClick="Menu1_ItemClick">
            <TopGroup>
                <Items>
                    <eo:MenuItem Text-Html="Copy" ItemID="copy" />
                    <eo:MenuItem Text-Html="Paste" ItemID="paste" />
                </Items>
            </TopGroup>
        </eo:ContextMenu>
    </form>
</body>
</html>
