/*
 * Sets a control's ClientIDMode property to AutoID through reflection, finding the ClientIDMode
 * enum in the loaded System.Web assembly at run time instead of at compile time. On a version 4 or
 * later runtime, the first call finds the assembly, the enum value and the property, and caches
 * them in static fields; later calls only run SetValue. Any exception is swallowed, and the
 * control keeps its current mode.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
	/// <summary>
	/// Works around the ClientID generation change introduced with .NET 4.0.
	/// </summary>
	public class ClientIdModeHelper
	{
		private static System.Reflection.Assembly systemWebAssembly;
		private static Type clientIdModeType;
		private static object autoIdValue;
		private static System.Reflection.PropertyInfo clientIdModeProperty;

		/// <summary>
		/// Sets a control's ClientIDMode to AutoID. 
		/// See http://www.asp.net/whitepapers/aspnet4/breaking-changes for details.
		/// </summary>
		public static void ForceAutoClientIdMode(Control page)
		{
			int ver = Environment.Version.Major;
			// Runtimes below major version 4 have no ClientIDMode property, so nothing is set.
			if(ver < 4) return;
			try
			{
				if(systemWebAssembly == null)
				{
					lock(typeof(ClientIdModeHelper))
					{
						Assembly[] ams = AppDomain.CurrentDomain.GetAssemblies();
						for(int i = 0; i < ams.Length; i ++)
						{
							Assembly asm = ams[i];
							AssemblyName asmn = asm.GetName();
							string asmname = asmn.Name.ToLower();
							if(asmname == "system.web")
							{
								systemWebAssembly = asm;
								break;
							}
						}
						clientIdModeType = systemWebAssembly
												.GetType("System.Web.UI.ClientIDMode");
						autoIdValue = Enum.Parse(clientIdModeType, "AutoID");
						clientIdModeProperty = typeof(Control)
							.GetProperty("ClientIDMode");
					}
				}
				clientIdModeProperty.SetValue(page, autoIdValue, new object[0]);
			}
			catch{}
		}
	}
}
