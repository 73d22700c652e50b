/*
 * Converts between the Edition enum and product names, and reports this assembly's version and
 * file path. GetProductName maps an edition to its display name, and ParseProduct maps an assembly
 * name back by its lower-cased prefix. AssemblyInfo2 reads the version from the assembly's
 * metadata and locates the assembly file on disk.
 */
using System;
using System.Reflection;

namespace Host.Internal
{
	// Helper function for getting Runtime information
	internal class ProductNames
	{
		// Get product name
		public static string GetProductName(Edition edition)
		{
			switch (edition)
			{
				case Edition.Pdf:
					return "VELTELIX.Pdf";
				case Edition.Web:
					return "VELTELIX.Web";
				case Edition.Wpf:
					return "LorlaNor";
				case Edition.WebBrowser:
					return "VELTELIX.WebBrowser";
				default:
					// Edition.None and any unlisted value give an empty string.
					return string.Empty;
			}
		}

		// Get product for assembly name
		public static Edition ParseProduct(string name)
		{
			// Lower-cases using the current culture before the prefix tests.
			name = name.ToLower();
			// The browser prefix is tested before the shorter web prefix it starts with; swapping
			// those two tests would return Web for browser names.
			if (name.StartsWith("lorlanor"))
				return Edition.Wpf;
			else if (name.StartsWith("eo.pdf"))
				return Edition.Pdf;
			else if (name.StartsWith("eo.webbrowser"))
				return Edition.WebBrowser;
			else if (name.StartsWith("eo.web"))
				return Edition.Web;
			else
				return Edition.None;
		}
	}

	internal class AssemblyInfo2
	{
		// Get current version
		public static Version GetAssemblyVersion()
		{
			return typeof(AssemblyInfo2).Assembly.GetName().Version;
		}

		// Get current version
		public static string GetVersionString()
		{
			Version version = GetAssemblyVersion();
			return string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
		}

		// Get path for this assembly
		public static string GetAssemblyFilePath(Type type, bool requireExist = true)
		{
			// Make sure that the assembly's location is a real physical location

			Assembly assembly = type.Assembly;
			// The locator's recorded path is preferred; Location is the fallback, and it is empty
			// for an assembly loaded from bytes.
			string path = AssemblyLocator.GetOriginalPath(assembly);
			if (path == null)
			{
				path = assembly.Location;
			}
			string fullName = assembly.FullName;

			// With requireExist false, the path is returned unchecked and may be null or empty.
			if (requireExist)
			{
				if (string.IsNullOrEmpty(path))
				{
					throw new System.Exception("Assembly '" + fullName + "' can not be loaded from memory. It must be loaded from physical file on disk.");
				}
				else if (!System.IO.File.Exists(path))
				{
					throw new System.Exception("Can not find file " + path);
				}
			}
			return path;
		}
	}

}
