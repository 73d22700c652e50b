using System.ComponentModel;

namespace Borders.Internal
{
    /// <summary>
    /// The Visual Studio side of a builder opened on a control of a page: the control's site and the
    /// root directory of the web project the page belongs to.
    /// </summary>
    internal class DesignTimeHost
    {
        private readonly ISite site;

        public DesignTimeHost(ISite site)
        {
            this.site = site;
        }

        public ISite Site
        {
            get { return this.site; }
        }

        public string RootPath
        {
            get { return new SiteNameResolver(this.site).PhysicalRootPath; }
        }
    }

    /// <summary>Finds the physical root directory of the web project a designed control sits in.</summary>
    internal class SiteNameResolver
    {
        private readonly ISite site;

        public SiteNameResolver(ISite site)
        {
            this.site = site;
        }

        /// <summary>The root path the previews of the site's forms resolve against.</summary>
        public string Context
        {
            get { return this.PhysicalRootPath; }
        }

        /// <summary>The web application's physical root path, or null outside a web project.</summary>
        public string PhysicalRootPath
        {
            get
            {
                if (this.site == null)
                    return null;
                System.Web.UI.Design.IWebApplication application = (System.Web.UI.Design.IWebApplication)this.site.GetService(typeof(System.Web.UI.Design.IWebApplication));
                if (application == null || application.RootProjectItem == null)
                    return null;
                return application.RootProjectItem.PhysicalPath;
            }
        }
    }
}
