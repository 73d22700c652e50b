using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("Installer programs")]
    public class Part015Tests
    {
        // An applicationHost.config with the given sites ("name|port", or "name|port|protocol"), for the Microsoft.Web.Administration stand-in.
        static string Config(params string[] sites)
        {
            string path = Path.Combine(Path.GetTempPath(), "p015-" + Guid.NewGuid() + ".config");
            new XElement("configuration", new XElement("system.applicationHost", new XElement("sites",
                sites.Select(s => new XElement("site", new XAttribute("name", s.Split('|')[0]),
                    new XElement("application", new XAttribute("path", "/")),
                    new XElement("bindings", new XElement("binding", new XAttribute("protocol", s.Split('|').ElementAtOrDefault(2) ?? "http"),
                        new XAttribute("bindingInformation", "*:" + s.Split('|')[1] + ":")))))))).Save(path);
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", path);
            return path;
        }

        static string[] Apps(string path, string site) =>
            XDocument.Load(path).Descendants("site").Single(s => (string)s.Attribute("name") == site)
                .Elements("application").Select(a => (string)a.Attribute("path") + "=" +
                    (string)a.Element("virtualDirectory")?.Attribute("physicalPath")).ToArray();

        [Fact]
        public void AddsTheApplicationToThePort80Site()
        {
            string path = Config("Services|808|net.tcp", "Intranet|8080", "Public|80");
            IIS7Admin.Program.Main(new[] { "/srv/demo", "demo", "1" });
            Assert.Equal(new[] { "/=", "/demo=/srv/demo" }, Apps(path, "Public"));
            Assert.Equal(new[] { "/=" }, Apps(path, "Intranet"));
        }

        [Fact]
        public void ZeroRemovesTheApplication()
        {
            string path = Config("Default Web Site|80");
            IIS7Admin.Program.Main(new[] { "/srv/demo", "demo", "1" });
            IIS7Admin.Program.Main(new[] { "/srv/demo", "demo", "0" });
            Assert.Equal(new[] { "/=" }, Apps(path, "Default Web Site"));
        }

        [Fact]
        public void WithoutPort80ItTakesTheDefaultSite()
        {
            string path = Config("Intranet|8080", "My Default Site|8081");
            IIS7Admin.Program.Main(new[] { "/srv/demo", "demo", "1" });
            Assert.Equal(new[] { "/=", "/demo=/srv/demo" }, Apps(path, "My Default Site"));
        }

        [Fact]
        public void NoMatchingSiteChangesNothing()
        {
            string path = Config("Intranet|8080");
            string before = File.ReadAllText(path);
            IIS7Admin.Program.Main(new[] { "/srv/demo", "demo", "1" });
            Assert.Equal(before, File.ReadAllText(path));
        }
    }
}
