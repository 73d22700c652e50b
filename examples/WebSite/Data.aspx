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
        foreach (VELTELIX.Web.Grid grid in new VELTELIX.Web.Grid[] { Grid1, Grid2, Grid3 })
        {
            grid.DataSource = Products;
            grid.DataBind();
        }
        Calendar1.DisabledDates.Clear();
        Calendar1.DisabledDates.Add(new DateTime(2026, 12, 24));
        if (!IsPostBack)
        {
            Calendar1.VisibleDate = new DateTime(2026, 12, 1);
            DatePicker1.VisibleDate = new DateTime(2026, 12, 1);
            ListBox2_MoreItemsNeeded(ListBox2, EventArgs.Empty);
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

    void Grid1_ItemAdded(object sender, VELTELIX.Web.GridItemEventArgs e)
    {
        int id = (int)Products.Compute("MAX(ID)", "") + 1;
        Products.Rows.Add(id, e.Item.Cells[1].Value, 0m);
        lblGrid.Text += "ItemAdded: " + id + "=" + e.Item.Cells[1].Value + "; ";
    }

    void Grid1_ItemCommand(object sender, VELTELIX.Web.GridCommandEventArgs e)
    {
        lblGrid.Text += "ItemCommand: " + e.CommandName + " " + e.Item.Key + "; ";
    }

    void Rating1_Changed(object sender, EventArgs e)
    {
        lblRating.Text = "Rating changed: " + Rating1.Value;
    }

    // ListBox2 loads its items on demand, four at a time (the first four with the page)
    void ListBox2_MoreItemsNeeded(object sender, EventArgs e)
    {
        int count = ListBox2.Items.Count;
        for (int i = count; i < count + 4 && i < ListBox2.TotalItemCount; i++)
            ListBox2.Items.Add(new VELTELIX.Web.ListBoxItem("Item " + (i + 1)));
    }

    void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        lblCalendar.Text = "Calendar selected:";
        foreach (DateTime date in Calendar1.SelectedDates)
            lblCalendar.Text += " " + date.ToString("yyyy-MM-dd");
    }

    // the first day of every month shows in bold
    void Calendar1_DayRender(object sender, VELTELIX.Web.DayRenderEventArgs e)
    {
        e.Writer.Write(e.Day.Date.Day == 1 ? "<b class=\"first\">1</b>" : e.Day.DayNumberText);
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (IsPostBack)
        {
            Validate();
            lblMaskedEdit.Text = "MaskedEdit: " + MaskedEdit1.Text + (MaskedEditValidator1.IsValid ? " (valid)" : " (invalid)");
            lblPhone.Text = "PhoneEdit: " + PhoneEdit.Text + (PhoneValidator.IsValid ? " (valid)" : " (invalid)");
            string selected = "";
            foreach (VELTELIX.Web.ListBoxItem item in ListBox1.SelectedItems)
                selected += (selected.Length > 0 ? "," : "") + item.Value;
            lblInputs.Text = "ListBox: " + selected + " (ListBox2: " + ListBox2.Items.Count + " items)"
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
            DataKeyField="ID" GridLines="Both" GridLineColor="#C0C0C0" AllowNewItem="true" GoToBoxVisible="true"
            OnItemChanged="Grid1_ItemChanged" OnItemDeleted="Grid1_ItemDeleted" OnItemAdded="Grid1_ItemAdded" OnItemCommand="Grid1_ItemCommand">
            <Columns>
                <eo:StaticColumn HeaderText="ID" DataField="ID" Width="40" AllowSort="true" />
                <eo:TextBoxColumn HeaderText="Name" DataField="Name" Width="160" AllowSort="true" />
                <eo:StaticColumn HeaderText="Price" DataField="Price" Width="70" AllowSort="true" />
                <eo:EditCommandColumn Width="60" />
                <eo:DeleteCommandColumn Width="60" />
                <eo:ButtonColumn ButtonText="Details" CommandName="Details" Width="60" />
            </Columns>
        </eo:Grid>
        <div id="gridEvents"><asp:Label ID="lblGrid" runat="server" EnableViewState="false" /></div>

        <h2>Grid (RunningMode Callback: pages, sorts and edits through its callback)</h2>
        <eo:Grid ID="Grid2" runat="server" Width="460px" Height="160px" AllowPaging="true" PageSize="3" ItemHeight="22" RunningMode="Callback"
            DataKeyField="ID" GridLines="Both" GridLineColor="#C0C0C0" OnItemChanged="Grid1_ItemChanged">
            <Columns>
                <eo:StaticColumn HeaderText="ID" DataField="ID" Width="40" AllowSort="true" />
                <eo:TextBoxColumn HeaderText="Name" DataField="Name" Width="160" AllowSort="true" />
                <eo:StaticColumn HeaderText="Price" DataField="Price" Width="70" AllowSort="true" />
                <eo:EditCommandColumn Width="60" />
            </Columns>
        </eo:Grid>

        <h2>Grid (RunningMode Client: pages and sorts in the browser)</h2>
        <eo:Grid ID="Grid3" runat="server" Width="460px" Height="160px" AllowPaging="true" PageSize="3" ItemHeight="22" RunningMode="Client"
            DataKeyField="ID" GridLines="Both" GridLineColor="#C0C0C0">
            <Columns>
                <eo:StaticColumn HeaderText="ID" DataField="ID" Width="40" AllowSort="true" />
                <eo:TextBoxColumn HeaderText="Name" DataField="Name" Width="160" AllowSort="true" />
                <eo:StaticColumn HeaderText="Price" DataField="Price" Width="70" AllowSort="true" />
            </Columns>
        </eo:Grid>

        <h2>Calendar</h2>
        <eo:Calendar ID="Calendar1" runat="server" ControlSkinID="Windows" FirstDayOfWeek="Monday" MultiSelectModifier="Control"
            OnSelectionChanged="Calendar1_SelectionChanged" OnDayRender="Calendar1_DayRender" />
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
        <eo:MaskedEdit ID="PhoneEdit" runat="server">
            <eo:MaskedEditSegment SegmentType="Literal" Text="(" />
            <eo:MaskedEditSegment SegmentType="Mask" Mask="000" IsRequired="true" />
            <eo:MaskedEditSegment SegmentType="Literal" Text=") " />
            <eo:MaskedEditSegment SegmentType="Mask" Mask="000-0000" IsRequired="true" />
        </eo:MaskedEdit>
        <eo:MaskedEditValidator ID="PhoneValidator" runat="server" ControlToValidate="PhoneEdit" ErrorMessage="Enter the area code and number" />
        <div id="phoneEvents"><asp:Label ID="lblPhone" runat="server" EnableViewState="false" /></div>

        <h2>ListBox</h2>
        <eo:ListBox ID="ListBox1" runat="server" Width="150px" Height="120px" AllowMultiSelect="true">
            <Items>
                <eo:ListBoxItem Text="Red" Value="r" />
                <eo:ListBoxItem Text="Green" Value="g" />
                <eo:ListBoxItem Text="Blue" Value="b" />
            </Items>
        </eo:ListBox>
        <eo:ListBox ID="ListBox2" runat="server" Width="150px" Height="120px" TotalItemCount="12" OnMoreItemsNeeded="ListBox2_MoreItemsNeeded" />

        <h2>ComboBox</h2>
        <eo:ComboBox ID="ComboBox1" runat="server" Width="150px">
            <DropDownTemplate>
                <div style="background-color:white;border:1px solid #808080;width:150px">
                    <div>Small</div><div>Medium</div><div>Large</div>
                </div>
            </DropDownTemplate>
        </eo:ComboBox>

        <h2>Slider and RangeSlider</h2>
        <eo:Slider ID="Slider1" runat="server" Width="220px" MinimumValue="0" MaximumValue="100" SmallChange="5" ClientSideOnValueChange="onValueChange" />
        <eo:RangeSlider ID="RangeSlider1" runat="server" Width="220px" MinimumValue="0" MaximumValue="100" SmallChange="5" ClientSideOnValueChange="onValueChange" />

        <h2>Rating</h2>
        <eo:Rating ID="Rating1" runat="server" AutoPostBack="true" ClientSideOnValueChange="onValueChange" ClientSideOnHoverValueChange="onHoverValueChange"
            OnChanged="Rating1_Changed" />
        <div id="ratingEvents"><asp:Label ID="lblRating" runat="server" EnableViewState="false" /></div>
        <script type="text/javascript">
            // the client value-change handlers of the Slider, RangeSlider and Rating: what they were told shows under the controls
            function onValueChange(control, value) { document.getElementById("clientEvents").textContent += control.id + "=" + value + "; "; }
            function onHoverValueChange(rating, value) { document.getElementById("ratingHover").textContent = "hover " + value; }
        </script>
        <div id="clientEvents"></div><div id="ratingHover"></div>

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
