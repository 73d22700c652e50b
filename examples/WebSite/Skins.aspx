<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8">
    <title>VELTELIX.Web skins and presets</title>
    <script type="text/javascript">
        // the script errors of the page, for a look (and the tests): none expected
        window.eo_errors = [];
        window.addEventListener('error', function (e) { window.eo_errors.push(e.message); });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <!-- Controls as a page holds them once 006's builders have given them a built-in skin's or preset's settings. -->
        <h2>Menu (Office 2003 look: glide effects, text paddings)</h2>
        <eo:Menu ID="EffectMenu" runat="server" Width="300px">
            <LookItems>
                <eo:MenuItem ItemID="_TopLevelItem" NormalStyle-CssText="padding:2px 6px" HoverStyle-CssText="padding:1px 5px;border:1px solid #316ac5;background-color:#c1d2ee">
                    <SubMenu ExpandEffect-Type="GlideTopToBottom" ExpandEffect-Duration="400" CollapseEffect-Type="Fade" CollapseEffect-Duration="200"
                        Style-CssText="border:1px solid #999999;background-color:#fcfcf9;font-family:Tahoma;font-size:8pt" />
                </eo:MenuItem>
                <eo:MenuItem ItemID="_Default" Text-Padding-Left="30" Text-Padding-Right="30" />
            </LookItems>
            <TopGroup>
                <Items>
                    <eo:MenuItem Text-Html="Format">
                        <SubMenu>
                            <Items>
                                <eo:MenuItem Text-Html="Styles..." />
                                <eo:MenuItem Text-Html="Font" />
                            </Items>
                        </SubMenu>
                    </eo:MenuItem>
                    <eo:MenuItem Text-Html="Layout" />
                </Items>
            </TopGroup>
        </eo:Menu>

        <h2>TabStrip (tab text paddings)</h2>
        <eo:TabStrip ID="PaddedTabs" runat="server">
            <LookItems>
                <eo:TabItem ItemID="_Default" Text-Padding-Left="10" Text-Padding-Right="10" />
            </LookItems>
            <TopGroup>
                <Items>
                    <eo:TabItem Text-Html="First" />
                    <eo:TabItem Text-Html="Second" />
                </Items>
            </TopGroup>
        </eo:TabStrip>

        <h2>Slider (Style 1 images)</h2>
        <eo:Slider ID="SkinSlider" runat="server" Width="300px" MinimumValue="0" MaximumValue="100" SmallChange="2"
            DecreaseButton-ImageUrl="00109001" DecreaseButton-HoverImageUrl="00109002" DecreaseButton-Width="20" DecreaseButton-Height="20"
            IncreaseButton-ImageUrl="00109005" IncreaseButton-HoverImageUrl="00109006" IncreaseButton-Width="20" IncreaseButton-Height="20"
            Track-ImageUrl="00109009" Track-Height="5" SelectedTrack-ImageUrl="00109029" SelectedTrack-Height="5"
            Thumb-ImageUrl="00109017" Thumb-HoverImageUrl="00109018" Thumb-DownImageUrl="00109019" Thumb-Width="9" Thumb-Height="13" />

        <h2>ColorPicker (HSB model)</h2>
        <eo:ColorPicker ID="HsbPicker" runat="server" ColorModel="HSB" Width="30px" Height="20px" />
    </form>
</body>
</html>
