using System;
using System.IO;
using System.Text;
using App.Internal;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>Tests of 009, VELTELIX.Web: the core (state bag, runtime, renderers and the trial licence).</summary>
    public class Part009Tests
    {
        private const string InitScriptId = "32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6";

        [Fact]
        public void StateBag_SaveLoadRoundTrip()
        {
            SerializableStateBag bag = new SerializableStateBag(-3, 4);
            bag[-3] = "server only";
            bag[0] = "client id";
            bag.SetInt(1, 7, 0);
            bag[2] = new string[] { "a", "b" };
            bag.SetInt(3, 0, 0); // the default value is not stored

            SerializableStateBag loaded = new SerializableStateBag(-3, 4);
            loaded.LoadState(bag.SaveState());

            Assert.Equal("server only", SerializableStateBag.GetString(loaded, -3));
            Assert.Equal("client id", SerializableStateBag.GetString(loaded, 0));
            Assert.Equal(7, SerializableStateBag.GetInt(loaded, 1, 0));
            Assert.Equal(new string[] { "a", "b" }, (string[])loaded[2]);
            Assert.Null(loaded[3]);
            Assert.Equal(int.MinValue, SerializableStateBag.GetInt(loaded, 3));
            // The client-side array starts at slot 0.
            Assert.Equal(-3, loaded.Offset);
            Assert.Equal("client id", loaded.GetValues()[-loaded.Offset]);
            Assert.Throws<ArgumentOutOfRangeException>(() => loaded[4] = 1);
        }

        [Fact]
        public void StateBag_SavesOnlyChangesMadeWhileTracking()
        {
            SerializableStateBag bag = new SerializableStateBag(0, 3);
            bag[0] = "declared in markup";
            Assert.Equal("declared in markup", SerializableStateBag.GetString(LoadInto(bag.SaveState()), 0));

            bag.SetTrackChanges(true);
            Assert.Null(bag.SaveState());
            bag[1] = "set after tracking";
            SerializableStateBag saved = LoadInto(bag.SaveState());
            Assert.Null(saved[0]);
            Assert.Equal("set after tracking", saved[1]);

            // Loaded state stays in the saved state of the next round; MarkAllDirty saves everything.
            saved.SetTrackChanges(true);
            saved.LoadState(bag.SaveState());
            Assert.Equal("set after tracking", LoadInto(saved.SaveState())[1]);
            bag.MarkAllDirty();
            Assert.Equal("declared in markup", LoadInto(bag.SaveState())[0]);
        }

        private static SerializableStateBag LoadInto(string state)
        {
            SerializableStateBag bag = new SerializableStateBag(0, 3);
            bag.LoadState(state);
            return bag;
        }

        [Fact]
        public void ElementStyle_CssTextShorthandsSetTheirParts()
        {
            VELTELIX.Web.ElementStyle style = new VELTELIX.Web.ElementStyle();
            style.CssText = "font: bold small Verdana; padding: 1px 2px 3px; background: url(a.gif) fixed right 5px";
            VELTELIX.Web.InlineStyle parsed = style.InlineStyle;
            Assert.Equal("small", parsed["font-size"]);
            Assert.Equal(new[] { "1px", "2px", "3px", "2px" }, new[] { parsed["padding-top"], parsed["padding-right"], parsed["padding-bottom"], parsed["padding-left"] });
            Assert.Equal(new[] { "right", "5px" }, new[] { parsed["background-position-x"], parsed["background-position-y"] });
            Assert.Equal("fixed", parsed["background-attachment"]);
        }

        [Fact]
        public void ElementStyle_FontOverlineAndUnderlineWriteTheirOwnDecoration()
        {
            VELTELIX.Web.ElementStyle style = new VELTELIX.Web.ElementStyle();
            style.Font.Overline = true;
            Assert.Equal("overline", style.InlineStyle["text-decoration"]);
            Assert.False(style.Font.Underline);
            style.Font.Overline = false;
            style.Font.Underline = true;
            Assert.Equal("underline", style.InlineStyle["text-decoration"]);
            Assert.False(style.Font.Overline);
        }

        [Fact]
        public void Runtime_ServesScriptModuleAndImageByVirtualUrl()
        {
            using (ExampleSite site = SiteHost())
            {
                SiteResponse script = site.Request("eo_web.ashx?id=" + InitScriptId);
                Assert.Equal("application/x-javascript", script.ContentType);
                string text = Encoding.ASCII.GetString(script.Body);
                Assert.Contains("VELTELIX.Web Script Library", text);
                // The module's symbols got their short names and the module reports itself loaded.
                Assert.DoesNotContain("$$", text);
                Assert.Contains("=function(obj,id,type,data)", text);
                Assert.Contains("._fx_Loaded(\"i\");", text);

                // A built-in image ("Blank"): the placeholder GIF.
                SiteResponse image = site.Request("eo_web.ashx?id=DEF6B367-A60D-4f60-BE29-99C8A5D3FD0D");
                Assert.Equal("image/gif", image.ContentType);
                Assert.Equal("GIF89a", Encoding.ASCII.GetString(image.Body, 0, 6));
            }
        }

        [Fact]
        public void Runtime_OverlayImageTakesOnlyTheSitesOwnImages()
        {
            int outsideRequests = 0;
            using (ExampleSite site = SiteHost())
            using (Serve(request => { outsideRequests++; return string.Empty; }, out string outsideUrl))
            {
                byte[] gif = site.Request("eo_web.ashx?id=DEF6B367-A60D-4f60-BE29-99C8A5D3FD0D").Body;
                File.WriteAllBytes(Path.Combine(site.Root, "own.gif"), gif);
                string outsideFile = Path.Combine(Path.GetTempPath(), "veltelix-outside-" + Guid.NewGuid().ToString("N") + ".gif");
                File.WriteAllBytes(outsideFile, gif);
                // no page of the site makes the image overlay generator's URL: this one registers it
                File.WriteAllText(Path.Combine(site.Root, "Overlay.aspx"), "<%@ Page Language=\"C#\" %><% typeof(VELTELIX.Web.Runtime).Assembly" +
                    ".GetType(\"App.Internal.CacheRegistry\").GetMethod(\"Initialize\").Invoke(null, null); %>");
                site.Request("Overlay.aspx");
                Func<string, byte[]> overlay = image => site.Request("eo_web.ashx?id=477ED26A-2FF3-44e9-8659-87854008F167&type=2&img1=" + Uri.EscapeDataString(image)).Body;
                try
                {
                    Assert.Equal("GIF", Encoding.ASCII.GetString(overlay("own.gif"), 0, 3));
                    Assert.Equal("GIF", Encoding.ASCII.GetString(overlay(site.Url("own.gif")), 0, 3));
                    Assert.Empty(overlay(outsideFile));
                    Assert.Empty(overlay(outsideUrl));
                    Assert.Equal(0, outsideRequests);
                }
                finally
                {
                    File.Delete(outsideFile);
                }
            }
        }

        [Fact]
        public void CustomItem_RendersThroughItsAdapterWithTrialNotice()
        {
            using (ExampleSite site = SiteHost())
            {
                string page = site.Request("Default.aspx").Text;
                // ScriptManager: the page script header and the script module by its virtual URL.
                Assert.Contains("<script type=\"text/javascript\" src=\"eo_web.ashx?id=32f403c0-44d7-4d40-ac53-1a5c3b1dcaa6\">", page);
                Assert.Contains("name=\"eo_version\"", page);
                // CustomItem has no licence here (127.0.0.1 is not localhost): the adapter writes the trial notice.
                Assert.Contains("class=\"eo_trial_notice\"", page);
                Assert.Contains("VELTELIX.Web Controls - Trial Version", page);
            }
        }

        /// <summary>
        /// The example site (examples/WebSite) served on 127.0.0.1 by the xsp4 stand-in (stubs/XspHost), with
        /// the VELTELIX.Web build of this test run in its bin folder.
        /// </summary>
        private static ExampleSite SiteHost()
        {
            return new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll");
        }
    }
}
