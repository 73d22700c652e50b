using System;
using System.Text.RegularExpressions;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// Tests of 009, VELTELIX.Web: the navigation controls on the example site's page Navigation.aspx,
    /// served by the xsp4 stand-in; the client-side jobs run in headless chromium (the page in an iframe of a
    /// small harness page that drives it and writes what it saw into the DOM chromium dumps).
    /// </summary>
    public class Part009NavigationTests
    {
        [Fact]
        public void Menu_ShowsTopItemsAndOpensSubmenu()
        {
            using (ExampleSite site = NavigationSite())
            {
                string result = site.RunInBrowser(Page, @"
                    var menu = d.getElementById('Menu1');
                    var file = menu.querySelector(""[data-eo-path='_i0']"");
                    var sub = file.querySelector('.eo_grp');
                    var before = w.getComputedStyle(sub).display;
                    file.dispatchEvent(new w.MouseEvent('mouseover', {bubbles: true}));
                    done(menu.querySelector('.eo_grp').children.length + ' ' + before + ' ' + w.getComputedStyle(sub).display + ' ' + sub.innerText.replace(/\s+/g, ','));");
                Assert.Equal("3 none block Open,Save,Print", result);
            }
        }

        [Fact]
        public void Menu_ClickPostsBackWithItemClickOrNavigates()
        {
            using (ExampleSite site = NavigationSite())
            {
                string result = site.RunInBrowser(Page, @"
                    if (step == 0) d.querySelector(""#Menu1 [data-eo-path='_i0/save']"").click();
                    else if (step == 1) { result = d.getElementById('lblClicked').textContent; d.querySelector(""#Menu1 [data-eo-path='_i1']"").click(); }
                    else done(result + ' ' + w.location.pathname);");
                Assert.Equal("ItemClick: Save /Default.aspx", result);
            }
        }

        [Fact]
        public void TabStrip_SelectsMultiPagePage()
        {
            using (ExampleSite site = NavigationSite())
            {
                string result = site.RunInBrowser(Page, @"
                    if (step == 0) {
                        d.querySelector(""#TabStrip1 [data-eo-path='tab2']"").click();
                        result = d.getElementById('PageView1').style.display + '/' + d.getElementById('PageView2').style.display;
                        d.getElementById('btnSubmit').click();
                    } else done(result + ' ' + d.getElementById('lblPage').textContent);");
                Assert.Equal("none/ MultiPage shows: PageView2", result);
            }
        }

        [Fact]
        public void TreeView_ExpandsNodeAndPostsCheckBoxState()
        {
            using (ExampleSite site = NavigationSite())
            {
                string result = site.RunInBrowser(Page, @"
                    if (step == 0) {
                        var fruits = d.querySelector(""#TreeView1 [data-eo-path='fruits']"");
                        fruits.querySelector('.eo_toggle').click();
                        result = w.getComputedStyle(fruits.querySelector('.eo_grp')).display;
                        fruits.querySelector(""[data-eo-path='fruits/apple'] > .eo_check"").click();
                        d.getElementById('btnSubmit').click();
                    } else done(result + ' ' + d.getElementById('lblChecked').textContent + d.getElementById('lblCheckedNodes').textContent);");
                Assert.Equal("block CheckStateChanged: Apple=Checked; Checked: Apple", result);
            }
        }

        [Fact]
        public void ContextMenu_OpensOnItsTarget()
        {
            using (ExampleSite site = NavigationSite())
            {
                string result = site.RunInBrowser(Page, @"
                    var menu = d.getElementById('ContextMenu1');
                    var before = w.getComputedStyle(menu).display;
                    d.getElementById('contextTarget').dispatchEvent(new w.MouseEvent('contextmenu', {bubbles: true, cancelable: true, clientX: 30, clientY: 40}));
                    done(before + ' ' + w.getComputedStyle(menu).display + ' ' + menu.style.left + ' ' + menu.innerText.replace(/\s+/g, ','));");
                Assert.Equal("none block 30px Copy,Paste", result);
            }
        }

        [Fact]
        public void Menu_ItemsBoundFromXmlDataSourceRender()
        {
            using (ExampleSite site = NavigationSite())
            {
                string menu = Element(site.Request(Page).Text, "XmlMenu");
                Assert.Matches("data-eo-url=\"[^\"]*Navigation.aspx\\?s=products\"[^>]*>\\s*<span class=\"eo_text\">Products</span>", menu);
                Assert.Contains(">TreeView</span>", menu);
                Assert.Contains(">Support</span>", menu);
            }
        }

        [Fact]
        public void Menu_BuiltInSkinApplies()
        {
            using (ExampleSite site = NavigationSite())
            {
                string page = site.Request(Page).Text;
                string menu = Element(page, "SkinnedMenu");
                // The MSDN skin's default look: its generated classes on the items, their rules in the page.
                Match item = Regex.Match(menu, "class=\"eo_item (eo_css_skin_Menu_MSDN\\d+)\"[^>]*data-eo-hover=\"(eo_css_skin_Menu_MSDN\\d+)\"");
                Assert.True(item.Success, menu);
                Assert.Contains("." + item.Groups[2].Value + " {background-color:#cccccc;", page);
                Assert.Contains("." + item.Groups[1].Value + " {background-color:transparent;", page);
            }
        }

        [Fact]
        public void SlideMenu_PanesSlideOpenInPlaceOneAtATime()
        {
            using (ExampleSite site = NavigationSite())
            {
                // SlideMenu1: skin Phthalo_Green (pane height 120px, width 120px), SingleExpand, the glide effect (300 ms)
                string result = site.RunInBrowser(Page, @"
                    function header(id) { return d.querySelector(""#SlideMenu1 [data-eo-path='"" + id + ""']""); }
                    function panes() {
                        var list = d.querySelectorAll('#SlideMenu1 [data-eo-pane]'), r = [];
                        for (var i = 0; i < list.length; i++) r.push(w.getComputedStyle(list[i]).display);
                        return r.join(',');
                    }
                    if (step == 0) {
                        header('home').querySelector('.eo_text').click();
                        setTimeout(function () {
                            var pane = header('home').querySelector('.eo_grp');
                            // in place: the next header moves down below the open pane
                            result = panes() + ' ' + pane.style.height + ' ' + (header('furniture').offsetTop >= pane.offsetTop + pane.offsetHeight) +
                                ' ' + (header('home').className == 'eo_item ' + header('home').getAttribute('data-eo-selected'));
                            header('furniture').querySelector('.eo_text').click();
                            setTimeout(function () {
                                result += ' / ' + panes();
                                header('furniture').querySelector(""[data-eo-path='furniture/livingroom']"").click();
                            }, 500);
                        }, 500);
                    } else done(result + ' / ' + d.getElementById('lblClicked').textContent + ', ' + panes() + ' ' + d.getElementById('SlideMenu1').style.width);");
                Assert.Equal("block,none,none 120px true true / none,block,none / ItemClick: Living Room, none,block,none 120px", result);
            }
        }

        [Fact]
        public void Menu_ItemShowsItsCustomItem()
        {
            using (ExampleSite site = NavigationSite())
            {
                // Menu1's third item has CustomItemID="SearchItem": the CustomItem (a text box) shows inside the item
                string result = site.RunInBrowser(Page, @"
                    if (step == 0) {
                        var item = d.querySelector(""#Menu1 [data-eo-path='search']""), box = d.getElementById('searchText');
                        result = item.contains(box) + ' ' + (box.offsetHeight > 0) + ' ' + item.textContent.trim();
                        w.kept = 'same page';
                        box.click();
                        setTimeout(function () { done(result + ' ' + w.kept); }, 500); // no postback
                    } else done('posted back');");
                Assert.Equal("true true Search: same page", result);
            }
        }

        [Fact]
        public void Menu_DisabledItemRendersDisabledAndDoesNothing()
        {
            using (ExampleSite site = NavigationSite())
            {
                string result = site.RunInBrowser(Page, @"
                    if (step == 0) {
                        var print = d.querySelector(""#Menu1 [data-eo-path='_i0/print']"");
                        result = print.getAttribute('data-eo-postback') + ' ' + w.getComputedStyle(print).color + ' ' + w.getComputedStyle(print).cursor;
                        print.click();
                        setTimeout(function () {
                            d.querySelector(""#Menu1 [data-eo-path='_i0/save']"").click(); // an enabled one posts back
                        }, 500);
                    } else done(result + ' / loads ' + step + ': ' + d.getElementById('lblClicked').textContent);");
                Assert.Equal("null rgb(160, 160, 160) default / loads 1: ItemClick: Save", result);
            }
        }

        [Fact]
        public void Menu_ItemToolTipShows()
        {
            using (ExampleSite site = NavigationSite())
            {
                Assert.Contains("<span class=\"eo_text\" title=\"Go to the start page\">Home</span>", Element(site.Request(Page).Text, "Menu1"));
            }
        }

        [Fact]
        public void Navigators_RunTheirClientSideHandlers()
        {
            using (ExampleSite site = NavigationSite())
            {
                // the page's handlers write "event item; " into navLog; onCheckChanging keeps Pear's check box unchecked
                string result = site.RunInBrowser(Page, @"
                    function fire(el, type, related) { el.dispatchEvent(new w.MouseEvent(type, {bubbles: true, cancelable: true, relatedTarget: related || null})); }
                    var file = d.querySelector(""#Menu1 [data-eo-path='_i0'] > .eo_text"");
                    fire(file, 'mouseover', d.body);
                    fire(file, 'mousedown');
                    fire(file, 'mouseout', d.body);
                    d.querySelector(""#TabStrip1 [data-eo-path='tab2']"").click();
                    d.querySelector(""#SlideMenu1 [data-eo-path='home'] > .eo_text"").click();
                    d.querySelector(""#SlideMenu1 [data-eo-path='furniture'] > .eo_text"").click();
                    var pear = d.querySelector(""#TreeView1 [data-eo-path='fruits/pear'] > .eo_check"");
                    pear.click();
                    fire(d.querySelector(""#TreeView1 [data-eo-path='vegetables'] > .eo_text""), 'contextmenu');
                    done(d.getElementById('navLog').textContent + pear.checked);");
                Assert.Equal("over File; down File; out File; menu out; click Second tab; expand Home; collapsed Home; expand Furniture; " +
                    "checking Pear; context Vegetables; false", result);
            }
        }

        [Fact]
        public void TreeView_PopulatesNodesOnDemandByCallback()
        {
            using (ExampleSite site = NavigationSite())
            {
                // TreeView2: ItemPopulate adds three children to a node (those of a top node populate on demand too)
                string result = site.RunInBrowser(Page, @"
                    function node(path) { return d.querySelector(""#TreeView2 [data-eo-path='"" + path + ""']""); }
                    function populated(path, then) {
                        var k = 0, t = setInterval(function () {
                            if (node(path).querySelector('.eo_grp') || ++k > 100) { clearInterval(t); then(); }
                        }, 100);
                    }
                    if (step == 0) {
                        result = node('numbers').querySelector('.eo_toggle').textContent;
                        w.kept = 'same page';
                        node('numbers').querySelector('.eo_toggle').click();
                        populated('numbers', function () {
                            node('numbers/n2').querySelector('.eo_toggle').click();
                            populated('numbers/n2', function () {
                                result += ' ' + d.getElementById('TreeView2').innerText.replace(/\s+/g, ',') + ' (' + w.kept + ') ' + d.getElementById('navLog').textContent;
                                node('numbers/n2/n3').querySelector('.eo_text').click(); // posts back: the server populates both nodes again
                            });
                        });
                    } else done(result + '/ ' + d.getElementById('lblClicked').textContent);");
                Assert.Equal("+ VELTELIX.Web,Controls,-,Trial,Version,-Numbers,+Numbers.1,-Numbers.2,Numbers.2.1,Numbers.2.2,Numbers.2.3,+Numbers.3,+Letters " +
                    "(same page) populated Numbers; populated Numbers.2; / ItemClick: Numbers.2.3", result);
            }
        }

        [Fact]
        public void MultiPage_IdIsOnItsOwnElement()
        {
            using (ExampleSite site = NavigationSite())
            {
                string page = site.Request(Page).Text;
                Assert.Contains("<table id=\"MultiPage1\"", page);
                Assert.DoesNotContain("id=\"MultiPage1\" class=\"eo_trial_notice\"", page);
            }
        }

        [Fact]
        public void SkinnedMenuAndTabStrip_LoadWithoutScriptErrors_AndTheSubmenuPlaysItsEffects()
        {
            // Skins.aspx: a Menu whose look items carry a skin's submenu effects (glide open in 400 ms, fade closed in
            // 200 ms) and text paddings, a TabStrip with text paddings; the page records its script errors
            using (ExampleSite site = NavigationSite())
            {
                string result = site.RunInBrowser("Skins.aspx", @"
                    var format = d.querySelector(""#EffectMenu [data-eo-path='_i0']""), sub = format.querySelector('.eo_grp');
                    format.dispatchEvent(new w.MouseEvent('mouseover', {bubbles: true}));
                    var opening = sub.style.display + ' ' + sub.style.transition + ' ' + sub.style.transform;
                    setTimeout(function () {
                        var opened = sub.style.display + ' ' + (sub.style.transition || 'none');
                        format.dispatchEvent(new w.MouseEvent('mouseout', {bubbles: true}));
                        var closing = sub.style.display + ' ' + sub.style.transition + ' ' + sub.style.opacity;
                        setTimeout(function () {
                            done('[' + w.eo_errors.join(';') + '] ' + opening + ' | ' + opened + ' | ' + closing + ' | ' + sub.style.display);
                        }, 500);
                    }, 700);");
                Assert.Equal("[] block clip-path 400ms, transform 400ms, opacity 400ms translate(0px, 0px) | block none" +
                    " | block clip-path 200ms, transform 200ms, opacity 200ms 0 | none", result);
            }
        }

        private const string Page = "Navigation.aspx";

        /// <summary>The example site on 127.0.0.1 (xsp4 stand-in, stubs/XspHost) with this test run's VELTELIX.Web build.</summary>
        private static ExampleSite NavigationSite()
        {
            return new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll");
        }

        /// <summary>The markup of a navigation control (its element up to the script its renderer writes after it).</summary>
        private static string Element(string page, string id)
        {
            int start = page.IndexOf("<div id=\"" + id + "\"", StringComparison.Ordinal);
            Assert.True(start >= 0, "no element " + id);
            return page.Substring(start, page.IndexOf("<script", start, StringComparison.Ordinal) - start);
        }
    }
}
