using System;
using System.IO;
using Microsoft.Web.Administration;

namespace IIS7Admin
{

	public class Program
	{
		public static void Main(string[] args)
		{
			ServerManager _manager = new ServerManager();
			Site _selected = null;
			
			// look for web sites with port 80 bindings first
			foreach (Site site in _manager.Sites)
			{
				foreach (Binding binding in site.Bindings)
				{
					if (binding.EndPoint != null && binding.EndPoint.Port == 80)
					{
						_selected = site;
						break;
					}
				}
				if (_selected != null) break;
			}
			
			// if this fails name contains 'Default'
			if (_selected == null)
			{
				foreach (Site site in _manager.Sites)
				{
					if (site.Name.IndexOf("Default") >= 0)
					{
						_selected = site;
						break;
					}
				}
			}
			
			// if we still don't have a site, exit
			if (_selected != null)
			{
				string path = args[0];
				
				string appName = "/" + args[1];
			
				bool register = args[2] == "1";
				
				Application _app = null;
				
				// if there is an existing application, remove it
				foreach (Application app in _selected.Applications)
				{
					if (app.Path == appName)
					{
						_app = app;
						break;
					}
				}
				
				if (_app != null)
				{
					_selected.Applications.Remove(_app);
				}
				
				if (register)
				{
					_selected.Applications.Add(appName, path);
				}
			
				_manager.CommitChanges();
			}
		}
	}
}
