<%@ Page Language="C#" %>
<script runat="server">
    void CallbackPanel1_Execute(object sender, VELTELIX.Web.CallbackEventArgs e)
    {
        lblPanel.Text = "Refreshed by callback: " + e.Parameter;
    }

    void btnMsgBox_Click(object sender, EventArgs e)
    {
        MsgBox1.Show("Notice", "The message box is open.", null, new VELTELIX.Web.MsgBoxButton("OK"));
    }

    void MsgBox1_ButtonClick(object sender, CommandEventArgs e)
    {
        lblMsgBox.Text = "MsgBox closed";
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        if (Session["explorer"] != null)
            lblExplorer.Text = "Explorer events: " + Session["explorer"];
        if (IsPostBack)
            lblExplorerSelection.Text = "SelectedFolder: " + FileExplorer1.SelectedFolder + ", SelectedFile: " + FileExplorer1.SelectedFile;
        if (IsPostBack)
            lblSplitter.Text = "Left pane: " + Splitter1.LeftPane.InitialSize + "px";
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        System.IO.Directory.CreateDirectory(Server.MapPath("~/App_Data/uploads"));
        System.IO.Directory.CreateDirectory(Server.MapPath("~/App_Data/Files"));
    }

    // the FileExplorer's events (folders created, renamed or deleted by callbacks): shown on the next page load
    void FileExplorer1_Changed(object sender, VELTELIX.Web.FileExplorerEventArgs e)
    {
        string root = Server.MapPath("~");
        Session["explorer"] += e.FileName.Substring(root.Length) + (e.NewFileName == null ? "" : " -> " + e.NewFileName.Substring(root.Length)) + "; ";
    }

    void Uploader1_FileUploaded(object sender, EventArgs e)
    {
        foreach (VELTELIX.Web.AJAXPostedFile file in ((VELTELIX.Web.AJAXUploader)sender).PostedFiles)
            lblUploaded.Text += "Uploaded: " + file.ClientFileName + " (" + file.Length + " bytes) ";
    }

    void btnCaptcha_Click(object sender, EventArgs e)
    {
        lblCaptcha.Text = Captcha1.IsValid ? "Captcha: accepted" : "Captcha: rejected";
    }

    void btnPdf_Click(object sender, EventArgs e)
    {
        ASPXToPDF1.RenderAsPDF("More.pdf");
    }

    void btnEditor_Click(object sender, EventArgs e)
    {
        lblEditor.Text = "Posted HTML: " + Server.HtmlEncode(Editor1.Html);
    }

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
    <script type="text/javascript">
        function onFileSelected(explorer, path, url) { document.getElementById('fileSelected').innerHTML = 'ClientSideOnFileSelected: ' + path; }
        function onUploadFailed(uploader, message) { document.getElementById('uploadFailed').innerHTML = 'The page was told: ' + message; }
    </script>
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
        <h3>CallbackPanel</h3>
        <input type="button" id="btnCallback" value="Refresh panel" onclick="eo_Callback('CallbackPanel1', 'hello')" />
        <eo:CallbackPanel runat="server" ID="CallbackPanel1" OnExecute="CallbackPanel1_Execute" Width="300px" Height="40px">
            <asp:Label runat="server" ID="lblPanel" Text="Initial content" />
        </eo:CallbackPanel>
        <h3>Dialog and MsgBox</h3>
        <input type="button" id="btnDialog" value="Open dialog" />
        <eo:Dialog runat="server" ID="Dialog1" ShowButton="btnDialog" CloseButtonUrl="00020312" HeaderHtml="A dialog" Width="300px" Height="100px" BackColor="White" BorderStyle="Solid" BorderWidth="1px">
            <ContentTemplate>The dialog's content.</ContentTemplate>
        </eo:Dialog>
        <asp:Button runat="server" ID="btnMsgBox" Text="Show message box" OnClick="btnMsgBox_Click" />
        <eo:MsgBox runat="server" ID="MsgBox1" OnButtonClick="MsgBox1_ButtonClick" Width="250px" BackColor="White" BorderStyle="Solid" BorderWidth="1px" />
        <asp:Label runat="server" ID="lblMsgBox" />
        <h3>Splitter</h3>
        <eo:Splitter runat="server" ID="Splitter1" Width="400px" Height="80px" BorderStyle="Solid" BorderWidth="1px">
            <eo:SplitterPane runat="server" ID="LeftPane" Width="200px" Height="80px">Left pane</eo:SplitterPane>
            <eo:SplitterPane runat="server" ID="RightPane" Width="194px" Height="80px">Right pane</eo:SplitterPane>
        </eo:Splitter>
        <asp:Button runat="server" ID="btnSplitter" Text="Submit" />
        <asp:Label runat="server" ID="lblSplitter" />
        <h3>AJAXUploader and ProgressBar</h3>
        <eo:AJAXUploader runat="server" ID="Uploader1" TempFileLocation="~/App_Data/uploads" Width="400px" OnFileUploaded="Uploader1_FileUploaded" />
        <asp:Label runat="server" ID="lblUploaded" />
        <p>An uploader that takes files of 1 KB at most:</p>
        <eo:AJAXUploader runat="server" ID="SmallUploader" TempFileLocation="~/App_Data/uploads" Width="400px" MaxDataSize="1" ClientSideOnCancel="onUploadFailed" OnFileUploaded="Uploader1_FileUploaded" />
        <div id="uploadFailed"></div>
        <h3>Captcha</h3>
        <eo:Captcha runat="server" ID="Captcha1" ErrorMessage="The text does not match the image." />
        <asp:Button runat="server" ID="btnCaptcha" Text="Check" OnClick="btnCaptcha_Click" />
        <asp:Label runat="server" ID="lblCaptcha" />
        <h3>Downloader</h3>
        <eo:Downloader runat="server" ID="Downloader1" FilePath="~/App_Data/sample.txt" SaveAsFileName="sample.txt" />
        <h3>ASPXToPDF</h3>
        <eo:ASPXToPDF runat="server" ID="ASPXToPDF1" />
        <asp:Button runat="server" ID="btnPdf" Text="Save this page as PDF" OnClick="btnPdf_Click" />
        <h3>Editor and SpellChecker</h3>
        <eo:Editor runat="server" ID="Editor1" Width="500px" ToolBarSet="Custom" SpellCheckerID="SpellChecker1" Html="The quick brown fox"
            ToolBarItems="Bold,Italic,Underline,,InsertOrEditLink,InsertOrEditImage,InsertOrEditTable,,Find,InsertEmoticon,,SpellCheck" />
        <eo:SpellChecker runat="server" ID="SpellChecker1" ControlToCheck="Editor1" DialogID="SpellCheckerDialog1" Language="en-US" />
        <eo:SpellCheckerDialog runat="server" ID="SpellCheckerDialog1" HeaderHtml="Spelling" BackColor="White" BorderStyle="Solid" BorderWidth="1px" />
        <asp:Button runat="server" ID="btnEditor" Text="Post the editor" OnClick="btnEditor_Click" />
        <asp:Label runat="server" ID="lblEditor" />
        <h3>FileExplorer</h3>
        <eo:FileExplorer runat="server" ID="FileExplorer1" RootFolder="~/App_Data/Files" BrowseOnlyRootFolders="~/App_Data/Shared" Width="640px"
            AllowUpload="true" AllowCreateFolder="true" AllowRenameFolder="true" AllowDeleteFolder="true" AllowRenameFile="true" AllowDeleteFile="true"
            TargetControl="txtExplorerFile" ClientSideOnFileSelected="onFileSelected" NoPreviewHtml="<i>No preview</i>"
            OnFolderCreated="FileExplorer1_Changed" OnFolderRenamed="FileExplorer1_Changed" OnFolderDeleted="FileExplorer1_Changed"
            OnFileRenamed="FileExplorer1_Changed" OnFileDeleted="FileExplorer1_Changed" OnFileUploaded="FileExplorer1_Changed">
            <LayoutTemplate>
                <eo:ToolBar runat="server" ID="ExplorerToolBar">
                    <Items>
                        <eo:ToolBarItem CommandName="NewFolder" Text="New folder" ImageUrl="00101055" />
                        <eo:ToolBarItem CommandName="RenameFolder" Text="Rename folder" ImageUrl="00101054" />
                        <eo:ToolBarItem CommandName="DeleteFolder" Text="Delete folder" ImageUrl="00101061" />
                        <eo:ToolBarItem CommandName="Refresh" Text="Refresh" ImageUrl="00101069" />
                    </Items>
                </eo:ToolBar>
                <asp:Label runat="server" ID="PathLabel" />
                <table><tr>
                    <td valign="top" style="width:150px"><eo:TreeView runat="server" ID="FolderTree" /></td>
                    <td valign="top">
                        <eo:Grid runat="server" ID="FileGrid" Width="480px">
                            <Columns>
                                <eo:TextBoxColumn Name="FileName" HeaderText="Name" Width="300" />
                                <eo:StaticColumn Name="FileSize" HeaderText="Size" Width="80" />
                                <eo:EditCommandColumn Name="Rename" Width="50" />
                                <eo:CheckBoxColumn Name="Delete" Width="30" />
                            </Columns>
                        </eo:Grid>
                        <div style="width:200px;height:100px;border:1px solid #ccc"><asp:PlaceHolder runat="server" ID="PreviewPanel" /></div>
                    </td>
                </tr></table>
                <eo:AJAXUploader runat="server" ID="FileUploader" TempFileLocation="~/App_Data/uploads" Width="480px" />
            </LayoutTemplate>
        </eo:FileExplorer>
        Selected file: <asp:TextBox runat="server" ID="txtExplorerFile" Width="300px" /> <span id="fileSelected"></span>
        <asp:Label runat="server" ID="lblExplorerSelection" /> <asp:Label runat="server" ID="lblExplorer" />
        <h3>ToolTip</h3>
        <span id="tipTarget" runat="server" style="border-bottom:1px dotted">Hover me</span>
        <eo:ToolTip runat="server" ID="ToolTip1" TriggerId="tipTarget" HeaderHtml="Tip" BodyHtml="This is the tool tip." />
    </form>
</body>
</html>
