<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // a trigger added in code (kept in the panel's view state from then on)
        if (!IsPostBack)
            CallbackPanel1.Triggers.Add(new VELTELIX.Web.CallbackTrigger("lnkReset", "reset"));
        lblLoaded.Text = "Page loaded " + (IsPostBack ? "by a postback" : "first");
    }

    void CallbackPanel1_Execute(object sender, VELTELIX.Web.CallbackEventArgs e)
    {
        lblPanel.Text = "Execute: " + e.Parameter;
        if (e.Parameter == "check")
            lblPanel.Text += Page.IsValid ? ", accepted " + PhoneEdit.Text : ", rejected";
        else if (e.Parameter == "reset")
            PhoneEdit.Text = string.Empty;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8">
    <title>VELTELIX.Web - CallbackPanel with triggers</title>
</head>
<body>
    <form id="form1" runat="server">
        <eo:ScriptManager runat="server" ID="ScriptManager1" />
        <asp:Label runat="server" ID="lblLoaded" />
        <h3>CallbackPanel: trigger buttons, a MaskedEdit validated inside the panel</h3>
        <asp:Button runat="server" ID="btnCheck" Text="Check the number" />
        <asp:LinkButton runat="server" ID="lnkReset" Text="Reset" CausesValidation="false" />
        <eo:CallbackPanel runat="server" ID="CallbackPanel1" Triggers="{ControlID:btnCheck;Parameter:check}"
            OnExecute="CallbackPanel1_Execute" Width="400px" BorderStyle="Solid" BorderWidth="1px">
            Phone number:
            <eo:MaskedEdit ID="PhoneEdit" runat="server">
                <eo:MaskedEditSegment SegmentType="Mask" Mask="000-0000" IsRequired="true" />
            </eo:MaskedEdit>
            <eo:MaskedEditValidator ID="PhoneValidator" runat="server" ControlToValidate="PhoneEdit" ErrorMessage="Invalid phone number" />
            <br />
            <asp:Label runat="server" ID="lblPanel" Text="Not checked yet" />
        </eo:CallbackPanel>
    </form>
</body>
</html>
