<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // The data and input controls' server events, shown in the page so a browser (and the tests) can see them.
    // The grid's data: a DataTable kept in the session, changed by the grid's item events.
    DataTable Products
    {
        get
        {
            DataTable table = (DataTable)Session["Products"];
            if (table == null)
            {
                table = new DataTable("Products");
                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("Name", typeof(string));
                table.Columns.Add("Price", typeof(decimal));
                string[] names = { "Apple", "Banana", "Cherry", "Date", "Elderberry", "Fig", "Grape", "Honeydew" };
                for (int i = 0; i < names.Length; i++)
                    table.Rows.Add(i + 1, names[i], 1.5m + i);
                table.PrimaryKey = new DataColumn[] { table.Columns["ID"] };
                Session["Products"] = table;
            }
            return table;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Grid1.DataSource = Products;
        Grid1.DataBind();
        if (!IsPostBack)
        {
            Calendar1.VisibleDate = new DateTime(2026, 12, 1);
            DatePicker1.VisibleDate = new DateTime(2026, 12, 1);
        }
    }

    void Grid1_ItemChanged(object sender, VELTELIX.Web.GridItemEventArgs e)
    {
        DataRow row = Products.Rows.Find(e.Item.Key);
        row["Name"] = e.Item.Cells[1].Value;
        lblGrid.Text += "ItemChanged: " + e.Item.Key + "=" + e.Item.Cells[1].Value + "; ";
    }

    void Grid1_ItemDeleted(object sender, VELTELIX.Web.GridItemEventArgs e)
    {
        Products.Rows.Find(e.Item.Key).Delete();
        Products.AcceptChanges();
        lblGrid.Text += "ItemDeleted: " + e.Item.Key + "; ";
    }

    void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        lblCalendar.Text = "Calendar selected: " + Calendar1.SelectedDate.ToString("yyyy-MM-dd");
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (IsPostBack)
        {
            Validate();
            lblMaskedEdit.Text = "MaskedEdit: " + MaskedEdit1.Text + (MaskedEditValidator1.IsValid ? " (valid)" : " (invalid)");
            lblInputs.Text = "ListBox: " + (ListBox1.SelectedItem == null ? "" : ListBox1.SelectedItem.Value)
                + "; Rating: " + Rating1.Value
                + "; ColorPicker: " + System.Drawing.ColorTranslator.ToHtml(ColorPicker1.Value)
                + "; EditableLabel: " + EditableLabel1.Value
                + "; ComboBox: " + ComboBox1.Text
                + "; Slider: " + Slider1.Value
                + "; RangeSlider: " + RangeSlider1.LowValue + "-" + RangeSlider1.HighValue;
        }
        if (DatePicker1.SelectedDate != DateTime.MinValue)
            lblDatePicker.Text = "DatePicker: " + DatePicker1.SelectedDate.ToString("yyyy-MM-dd");
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>VELTELIX.Web - data and input</title>
    <style type="text/css">
        h2 { font-family: Verdana; font-size: 13px; margin: 14px 0 4px 0; }
        .box { font-family: Verdana; font-size: 12px; }
    </style>
</head>
<body class="box">
    <form id="form1" runat="server">
        <eo:ScriptManager ID="ScriptManager1" runat="server" />
        <h2>Grid</h2>
        <eo:Grid ID="Grid1" runat="server" Width="460px" Height="210px" AllowPaging="true" PageSize="5" ItemHeight="22"
            DataKeyField="ID" GridLines="Both" GridLineColor="#C0C0C0" OnItemChanged="Grid1_ItemChanged" OnItemDeleted="Grid1_ItemDeleted">
            <Columns>
                <eo:StaticColumn HeaderText="ID" DataField="ID" Width="40" AllowSort="true" />
                <eo:TextBoxColumn HeaderText="Name" DataField="Name" Width="160" AllowSort="true" />
                <eo:StaticColumn HeaderText="Price" DataField="Price" Width="70" AllowSort="true" />
                <eo:EditCommandColumn Width="60" />
                <eo:DeleteCommandColumn Width="60" />
            </Columns>
        </eo:Grid>
        <div id="gridEvents"><asp:Label ID="lblGrid" runat="server" EnableViewState="false" /></div>

        <h2>Calendar</h2>
        <eo:Calendar ID="Calendar1" runat="server" ControlSkinID="Windows" OnSelectionChanged="Calendar1_SelectionChanged" />
        <div id="calendarEvents"><asp:Label ID="lblCalendar" runat="server" EnableViewState="false" /></div>

        <h2>DatePicker</h2>
        <eo:DatePicker ID="DatePicker1" runat="server" PickerFormat="yyyy-MM-dd" PopupImageUrl="00040001">
            <CalendarStyle CssText="background-color:white;border:1px solid black;padding:4px;font-family:Verdana;font-size:11px" />
            <TitleStyle CssText="background-color:#316ac5;color:white;font-weight:bold;text-align:center" />
            <DayStyle CssText="padding:1px 4px;text-align:center" />
        </eo:DatePicker>
        <div id="datePickerEvents"><asp:Label ID="lblDatePicker" runat="server" EnableViewState="false" /></div>

        <h2>MaskedEdit</h2>
        <eo:MaskedEdit ID="MaskedEdit1" runat="server">
            <eo:MaskedEditSegment SegmentType="Mask" Mask="000-0000" IsRequired="true" />
        </eo:MaskedEdit>
        <eo:MaskedEditValidator ID="MaskedEditValidator1" runat="server" ControlToValidate="MaskedEdit1" ErrorMessage="Invalid phone number" />
        <div id="maskedEditEvents"><asp:Label ID="lblMaskedEdit" runat="server" EnableViewState="false" /></div>

        <h2>ListBox</h2>
        <eo:ListBox ID="ListBox1" runat="server" Width="150px" Height="80px">
            <Items>
                <eo:ListBoxItem Text="Red" Value="r" />
                <eo:ListBoxItem Text="Green" Value="g" />
                <eo:ListBoxItem Text="Blue" Value="b" />
            </Items>
        </eo:ListBox>

        <h2>ComboBox</h2>
        <eo:ComboBox ID="ComboBox1" runat="server" Width="150px">
            <DropDownTemplate>
                <div style="background-color:white;border:1px solid #808080;width:150px">
                    <div>Small</div><div>Medium</div><div>Large</div>
                </div>
            </DropDownTemplate>
        </eo:ComboBox>

        <h2>Slider and RangeSlider</h2>
        <eo:Slider ID="Slider1" runat="server" Width="220px" MinimumValue="0" MaximumValue="100" SmallChange="5" />
        <eo:RangeSlider ID="RangeSlider1" runat="server" Width="220px" MinimumValue="0" MaximumValue="100" SmallChange="5" />

        <h2>Rating</h2>
        <eo:Rating ID="Rating1" runat="server" />

        <h2>ColorPicker</h2>
        <eo:ColorPicker ID="ColorPicker1" runat="server" Width="30px" Height="20px" />

        <h2>EditableLabel</h2>
        <eo:EditableLabel ID="EditableLabel1" runat="server" Value="Click to edit" />

        <h2>ImageZoom</h2>
        <eo:ImageZoom ID="ImageZoom1" runat="server" SmallImageUrl="~/ZoomSmall.svg" BigImageUrl="~/ZoomBig.svg" AlternateText="A sun" />

        <div id="inputValues"><asp:Label ID="lblInputs" runat="server" EnableViewState="false" /></div>

        <p><input type="submit" id="submitButton" value="Submit" /></p>
    </form>
</body>
</html>
