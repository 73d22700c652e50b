// Stand-in for IIS 7's Microsoft.Web.Administration (not served): only the members IIS7Admin (015) calls, over an
// applicationHost.config-style XML file (configuration/system.applicationHost/sites/site, each with its
// <application path=...><virtualDirectory .../></application> and <bindings><binding .../></bindings>).
// The file is the one the environment variable APPLICATIONHOST_CONFIG names, else IIS's own
// %windir%\System32\inetsrv\config\applicationHost.config.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager
    {
        readonly string _path;
        readonly XmlDocument _doc = new XmlDocument();

        public ServerManager()
        {
            _path = Environment.GetEnvironmentVariable("APPLICATIONHOST_CONFIG")
                ?? Environment.ExpandEnvironmentVariables(@"%windir%\System32\inetsrv\config\applicationHost.config");
            _doc.Load(_path);
            Sites = new SiteCollection();
            foreach (XmlElement e in _doc.SelectNodes("/configuration/system.applicationHost/sites/site"))
                Sites.Items.Add(new Site(e));
        }

        public SiteCollection Sites { get; }

        public void CommitChanges() => _doc.Save(_path);
    }

    public sealed class SiteCollection : IEnumerable
    {
        internal readonly List<Site> Items = new List<Site>();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public sealed class Site
    {
        internal Site(XmlElement e)
        {
            Name = e.GetAttribute("name");
            Bindings = new BindingCollection();
            foreach (XmlElement b in e.SelectNodes("bindings/binding"))
                Bindings.Items.Add(new Binding(b.GetAttribute("protocol"), b.GetAttribute("bindingInformation")));
            Applications = new ApplicationCollection(e);
        }

        public string Name { get; }
        public BindingCollection Bindings { get; }
        public ApplicationCollection Applications { get; }
    }

    public sealed class BindingCollection : IEnumerable
    {
        internal readonly List<Binding> Items = new List<Binding>();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public sealed class Binding
    {
        internal Binding(string protocol, string bindingInformation)
        {
            // http/https binding information is "address:port:host"; other protocols have no end point, as in IIS.
            string[] parts = bindingInformation.Split(':');
            if ((protocol == "http" || protocol == "https") && parts.Length == 3)
                EndPoint = new IPEndPoint(parts[0] == "*" ? IPAddress.Any : IPAddress.Parse(parts[0]), int.Parse(parts[1]));
        }

        public IPEndPoint EndPoint { get; }
    }

    public sealed class ApplicationCollection : IEnumerable
    {
        readonly XmlElement _site;
        internal ApplicationCollection(XmlElement site) { _site = site; }

        public IEnumerator GetEnumerator()
        {
            var apps = new List<Application>();
            foreach (XmlElement e in _site.SelectNodes("application"))
                apps.Add(new Application(e));
            return apps.GetEnumerator();
        }

        public Application Add(string path, string physicalPath)
        {
            XmlElement app = _site.OwnerDocument.CreateElement("application");
            app.SetAttribute("path", path);
            XmlElement vdir = _site.OwnerDocument.CreateElement("virtualDirectory");
            vdir.SetAttribute("path", "/");
            vdir.SetAttribute("physicalPath", physicalPath);
            app.AppendChild(vdir);
            XmlNode last = _site.SelectNodes("application") is XmlNodeList l && l.Count > 0 ? l[l.Count - 1] : null;
            _site.InsertAfter(app, last);
            return new Application(app);
        }

        public void Remove(Application element) => _site.RemoveChild(element.Element);
    }

    public sealed class Application
    {
        internal readonly XmlElement Element;
        internal Application(XmlElement e) { Element = e; }
        public string Path => Element.GetAttribute("path");
    }
}
