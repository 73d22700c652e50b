<%@ Page Language="C#" %>
<script runat="server">
    // The navigation controls' server events, shown in the page so a browser (and the tests) can see them.
    void Menu1_ItemClick(object sender, VELTELIX.Web.NavigationItemEventArgs e)
    {
        lblClicked.Text = "ItemClick: " + e.MenuItem.Text.Html;
    }

    void TreeView2_ItemClick(object sender, VELTELIX.Web.NavigationItemEventArgs e)
    {
        lblClicked.Text = "ItemClick: " + e.TreeNode.Text;
    }

    // Populate on demand: the children of a node are made when it is first expanded (by callback, no reload).
    void TreeView2_ItemPopulate(object sender, VELTELIX.Web.NavigationItemEventArgs e)
    {
        for (int i = 1; i <= 3; i++)
        {
            VELTELIX.Web.TreeNode child = new VELTELIX.Web.TreeNode(e.TreeNode.Text + "." + i);
            child.ItemID = "n" + i;
            child.PopulateOnDemand = e.TreeNode.Level < 1;
            e.TreeNode.ChildNodes.Add(child);
        }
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
    <script type="text/javascript">
        // The navigators' client side handlers (ClientSideOn...) write what they were called for into the box "navLog".
        function logger(name) {
            return function (e, info) {
                var item = info.getItem();
                document.getElementById("navLog").textContent += name + (item ? " " + item.getText() : "") + "; ";
            };
        }
        var onTabClick = logger("click"), onPaneExpand = logger("expand"), onPaneCollapsed = logger("collapsed"),
            onItemOver = logger("over"), onItemOut = logger("out"), onItemDown = logger("down"), onMenuOut = logger("menu out"),
            onNodeContextMenu = logger("context"), onNodePopulated = logger("populated");
        function onCheckChanging(e, info) {
            logger("checking")(e, info);
            return info.getItem().getItemID() != "pear"; // Pear's check box does not change
        }
    </script>
</head>
<body class="box">
    <form id="form1" runat="server">
        <h1>VELTELIX.Web navigation</h1>
        <eo:ScriptManager ID="ScriptManager1" runat="server" />

        <h2>Menu (two levels; Home navigates, the others post back and raise ItemClick)</h2>
        <eo:Menu ID="Menu1" runat="server" RaisesServerEvent="true" OnItemClick="Menu1_ItemClick"
            ClientSideOnItemMouseOver="onItemOver" ClientSideOnItemMouseOut="onItemOut" ClientSideOnItemMouseDown="onItemDown" ClientSideOnMouseOut="onMenuOut">
            <TopGroup>
                <Items>
                    <eo:MenuItem Text-Html="File">
                        <SubMenu>
                            <Items>
                                <eo:MenuItem Text-Html="Open" ItemID="open" />
                                <eo:MenuItem Text-Html="Save" ItemID="save" />
                                <eo:MenuItem Text-Html="Print" ItemID="print" Disabled="true" />
                            </Items>
                        </SubMenu>
                    </eo:MenuItem>
                    <eo:MenuItem Text-Html="Home" NavigateUrl="~/Default.aspx" ToolTip="Go to the start page" />
                    <eo:MenuItem ItemID="search" CustomItemID="SearchItem" />
                </Items>
            </TopGroup>
        </eo:Menu>
        <eo:CustomItem ID="SearchItem" runat="server">Search: <input type="text" id="searchText" size="10" /></eo:CustomItem>
        <asp:Label ID="lblClicked" runat="server" />
        <div>Client side events: <span id="navLog"></span></div>

        <h2>SlideMenu with the built-in skin "Phthalo_Green" (one pane open at a time; the pane items post back)</h2>
        <eo:SlideMenu ID="SlideMenu1" runat="server" ControlSkinID="Phthalo_Green" RaisesServerEvent="true" OnItemClick="Menu1_ItemClick"
            ClientSideOnGroupExpand="onPaneExpand" ClientSideOnGroupCollapsed="onPaneCollapsed">
            <TopGroup>
                <Items>
                    <eo:MenuItem Text-Html="Home" ItemID="home">
                        <SubMenu>
                            <Items>
                                <eo:MenuItem Text-Html="Bedding" ItemID="bedding" />
                                <eo:MenuItem Text-Html="Kitchen" ItemID="kitchen" />
                            </Items>
                        </SubMenu>
                    </eo:MenuItem>
                    <eo:MenuItem Text-Html="Furniture" ItemID="furniture">
                        <SubMenu>
                            <Items>
                                <eo:MenuItem Text-Html="Bed Room" ItemID="bedroom" />
                                <eo:MenuItem Text-Html="Living Room" ItemID="livingroom" />
                            </Items>
                        </SubMenu>
                    </eo:MenuItem>
                    <eo:MenuItem Text-Html="Electronics" ItemID="electronics">
                        <SubMenu>
                            <Items>
                                <eo:MenuItem Text-Html="Audio" ItemID="audio" />
                            </Items>
                        </SubMenu>
                    </eo:MenuItem>
                </Items>
            </TopGroup>
        </eo:SlideMenu>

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
        <eo:TabStrip ID="TabStrip1" runat="server" MultiPageID="MultiPage1" ClientSideOnItemClick="onTabClick">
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
        <eo:TreeView ID="TreeView1" runat="server" OnItemCheckStateChanged="TreeView1_ItemCheckStateChanged"
            ClientSideOnCheckStateChanging="onCheckChanging" ClientSideOnContextMenu="onNodeContextMenu">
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

        <h2>TreeView populating its nodes on demand (ItemPopulate, by callback)</h2>
        <eo:TreeView ID="TreeView2" runat="server" RaisesServerEvent="true" OnItemPopulate="TreeView2_ItemPopulate"
            OnItemClick="TreeView2_ItemClick" ClientSideAfterPopulate="onNodePopulated">
            <TopGroup>
                <Nodes>
                    <eo:TreeNode Text="Numbers" ItemID="numbers" PopulateOnDemand="true" />
                    <eo:TreeNode Text="Letters" ItemID="letters" PopulateOnDemand="true" />
                </Nodes>
            </TopGroup>
        </eo:TreeView>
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
