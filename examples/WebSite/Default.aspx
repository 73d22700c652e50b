<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>VELTELIX.Web - core</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>VELTELIX.Web core</h1>
        <eo:ScriptManager ID="ScriptManager1" runat="server" />
        <p>A CustomItem (it runs as a trial without a licence key):</p>
        <eo:CustomItem ID="CustomItem1" runat="server">
            <span id="customContent">CustomItem content</span>
        </eo:CustomItem>
        <p>An image served by the runtime through its virtual URL (built-in "Blank" image):</p>
        <img id="blankImage" src="eo_web.ashx?id=DEF6B367-A60D-4f60-BE29-99C8A5D3FD0D" alt="blank" width="16" height="16" style="border:1px solid #888" />
    </form>
</body>
</html>
