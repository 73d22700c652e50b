using System;
using System.Text.RegularExpressions;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// Tests of 009, VELTELIX.Web: the navigation controls (issue 12) on the example site's page Navigation.aspx,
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
                Assert.Equal("2 none block Open,Save", result);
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
