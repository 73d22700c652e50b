/*
 * Holds one embedded resource name and resolves the URL a page uses to fetch it. Resolve must run
 * first, because GetClientUrl returns the cached virtual URL, which stays null until then.
 */
using System.Web.UI;
using VELTELIX.Base;
using App.Internal;

namespace App.Internal
{
	internal class ResourceUrlResolver {
		private string displayName;
		private string id;
		private string resourceName;

		private string url;

		public ResourceUrlResolver(string displayName, string resourceName, string id) {
			this.displayName = displayName;
			this.resourceName = resourceName;
			this.id = id;
		}

		public void Resolve() {
			if (url == null) {
				url = VirtualUrlRegistry.GetUrl( "resx", resourceName, id);
			}
		}

		/// <summary>
		/// Returns the virtual URL when asked, under a designer render host that gives output, or
		/// without a page or ClientScript; otherwise the ASP.NET web resource URL.
		/// </summary>
		public string GetClientUrl(Control control, bool useVirtualUrl) {
			if (useVirtualUrl) return url;

			OutputContext ctx = null;
			if (DesignerServices.ActiveRenderHost!=null) {
				ctx = DesignerServices.ActiveRenderHost.GetOutput();
			}

			if (ctx != null) return url;

			Page page=control.Page;
			if (page==null) return url;
			if (page.ClientScript==null) return url;

			string webResourceUrl=page.ClientScript.GetWebResourceUrl(typeof(VELTELIX.Web.Control), resourceName);
			return webResourceUrl;
		}

		public string ResourceName {
			get {return resourceName;}
		}
	}
}
