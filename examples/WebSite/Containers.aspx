<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string[] pictures = new string[] { "Red", "Green", "Blue", "Yellow", "Purple" };
            Slide1.DataSource = pictures;
            Slide1.DataBind();
            Slide2.DataSource = pictures;
            Slide2.DataBind();
        }
    }

    void Slide1_Scroll(object sender, EventArgs e)
    {
        lblSlide.Text = "Scroll: first item " + Slide1.FirstItemIndex;
    }

    void ScriptEvent1_Command(object sender, CommandEventArgs e)
    {
        object[] list = e.CommandArgument as object[];
        lblScriptEvent.Text = "Command: " + e.CommandName + " " + (list != null ? string.Join(",", Array.ConvertAll(list, Convert.ToString)) : Convert.ToString(e.CommandArgument));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8">
    <title>VELTELIX.Web - Flyout, Floater, Slide, ScriptEvent, ControlFrame</title>
</head>
<body>
    <form id="form1" runat="server">
        <eo:ScriptManager runat="server" ID="ScriptManager1" />
        <h3>Flyout</h3>
        <span id="flyTrigger" style="border:1px solid #336699;padding:2px">Point at me</span>
        <eo:Flyout runat="server" ID="Flyout1" TriggerId="flyTrigger" ExpandDirection="BottomRight" OffsetX="5" OffsetY="3">
            <ContentTemplate><div style="background-color:#ffffe0;border:1px solid gray;padding:4px;width:150px">The flyout's content.</div></ContentTemplate>
        </eo:Flyout>
        <h3>Floater</h3>
        <div id="floatAnchor" style="width:300px;height:60px;border:1px dashed gray">Anchor box</div>
        <eo:Floater runat="server" ID="Floater1" LeftAnchorID="floatAnchor" LeftAnchorOffset="320" TopAnchorID="floatAnchor" TopAnchorOffset="10" ScrollMode="Y">
            <div style="background-color:#e0f0ff;border:1px solid #336699;padding:4px;width:120px">Floating note</div>
        </eo:Floater>
        <h3>Slide</h3>
        <eo:Slide runat="server" ID="Slide1" OnScroll="Slide1_Scroll" AutoPostBack="true" VisibleSmallItemCount="3" SmallItemWidth="80" SmallItemHeight="30" BigItemWidth="240" BigItemHeight="60" ScrollLeftImageUrl="~/SlideLeft.svg" ScrollRightImageUrl="~/SlideRight.svg">
            <BigItemTemplate><div style="font-size:24px;padding:10px"><%# Container.DataItem %></div></BigItemTemplate>
            <SmallItemTemplate><div style="border:1px solid gray;margin:2px;height:24px"><%# Container.DataItem %></div></SmallItemTemplate>
        </eo:Slide>
        <asp:Label runat="server" ID="lblSlide" />
        <p>Slide playing by itself:</p>
        <eo:Slide runat="server" ID="Slide2" AutoStart="true" AutoLoop="true" Interval="1000" VisibleSmallItemCount="1" SmallItemWidth="120" SmallItemHeight="30" ScrollLeftImageUrl="~/SlideLeft.svg" ScrollRightImageUrl="~/SlideRight.svg">
            <SmallItemTemplate><div style="font-size:18px"><%# Container.DataItem %></div></SmallItemTemplate>
        </eo:Slide>
        <h3>ScriptEvent</h3>
        <input type="button" id="btnScriptEvent" value="Raise the server event" onclick="eo_TriggerServerEvent('ScriptEvent1', 'Save', ['last draft', 3])" />
        <eo:ScriptEvent runat="server" ID="ScriptEvent1" OnCommand="ScriptEvent1_Command" />
        <asp:Label runat="server" ID="lblScriptEvent" />
        <h3>ControlFrame</h3>
        <eo:ControlFrame runat="server" ID="MyFrame" Width="300px">
            <BorderImages TopLeftCorner="00020101" TopBorder="00020109" TopRightCorner="00020104" LeftBorder="00020110" RightBorder="00020111" BottomLeftCorner="00020107" BottomBorder="00020112" BottomRightCorner="00020108" />
            <ContentTemplate><div style="border:2px solid #336699;padding:6px">Content inside the frame.</div></ContentTemplate>
        </eo:ControlFrame>
        <div style="height:1500px"></div>
    </form>
</body>
</html>
