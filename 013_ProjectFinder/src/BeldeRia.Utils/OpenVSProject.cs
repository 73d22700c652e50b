/*
 * Launches a development environment on a sample project or solution named on the command line.
 * Main picks the IDE executable from machine registry keys by the version token, falls back to the
 * express web edition for the default product, and shows an error and stops when no IDE is found.
 * It then puts the name under a sample folder derived from a registry install directory, quotes it
 * and, for the default product, swaps project extensions for solution ones before starting the
 * process. The static product field, set from the optional third argument, steers each later
 * branch.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
namespace BeldeRia.Utils
{
	public class OpenVSProject
	{
        /// <summary>
        /// Default product. Main overwrites it when a third argument is given, before any branch
        /// below reads it.
        /// </summary>
        private static string m_Product = "EO.Web";

        // arg[0] For VS2003, 'net11'. For VS2005, 'net20'. Otherwise VS2008.
        // arg[1] Name of the project to be opened.
        // arg[2] The product name, such as 'EO.Web'

        public static void Main(string[] args)
		{
			string version = args[0];
			string name = args[1];

            if (args.Length > 2)
            {
                m_Product = args[2];
            }
            string vs = null;
            string reqVersion = "Visual Studio 2003";
            // Find VS.NET
            if (version == "net11")   // VS.NET 2003
            {
                vs = GetVSNetIDEPath("VisualStudio\\7.1", false);
            }
            else if (version == "net20")   // VS.NET 2005
            {
                vs = GetVSNetIDEPath("VisualStudio\\8.0", false);
                reqVersion = "Visual Studio 2005";
                // Only the default product accepts the express edition, and only when the full IDE
                // key gave no path.
                if (m_Product == "EO.Web")
                {
                    if (vs == null)
                        vs = GetVSNetIDEPath("VWDExpress\\8.0", true);
                    reqVersion = "Visual Studio 2005/Visual Web Developer 2005";
                }
            }
            else // VS.NET 2008
            {
                vs = GetVSNetIDEPath("VisualStudio\\9.0", false);
                reqVersion = "Visual Studio 2008";
                if (m_Product == "EO.Web")
                {
                    if (vs == null)
                        vs = GetVSNetIDEPath("VWDExpress\\9.0", true);
                    reqVersion = "Visual Studio 2008/Visual Web Developer 2008";
                }
            }

			if(vs == null)
			{
				MessageBox.Show(string.Format("Can not find {0} on this machine.", reqVersion), "Open Project", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

            string eoDir = GetInstallDir();
            if (eoDir != null)
            {
                // For the default product the folder splits by framework: "net11" maps to Net11,
                // and every other version token, including the 2008 case, maps to Net20.
                if (m_Product == "EO.Web")
                    if (version == "net11")
                        eoDir = Path.Combine(eoDir, "Net11");
                    else
                        eoDir = Path.Combine(eoDir, "Net20");
                string sampleDir = Path.Combine(eoDir, "Samples");
                // This is a case-insensitive substring match, so a name like "Demo_VB.csproj"
                // still lands in the VB folder.
                if (name.ToLower().IndexOf(".vbproj") >= 0 ||
                    name.ToLower().IndexOf("_vb") >= 0)
                    sampleDir = Path.Combine(sampleDir, "VB");
                else
                    sampleDir = Path.Combine(sampleDir, "CS");
                name = Path.Combine(sampleDir, name);
            }

            // Quoting keeps a path with spaces as one argument. A name that already contains a
            // quote is passed unchanged.
            if (name.IndexOf("\"") < 0)
                name = "\"" + name + "\"";
            if (m_Product == "EO.Web")
            {
                // Example: "...\Samples\CS\Demo.csproj" becomes "...\Samples\CS\Demo.sln".
                name = name.Replace(".csproj", ".sln");
                name = name.Replace(".vbproj", ".sln");
            }
			Process.Start(vs, name);
		}

		private static string GetVSNetIDEPath(string regRoot, bool express)
		{
			RegistryKey regRootKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\" + regRoot);
			if(regRootKey == null)
				return null;

			string ideDir = (string)regRootKey.GetValue("InstallDir");
            regRootKey.Close();
			// Values shorter than four characters count as no install, so the caller reports the
			// IDE as missing.
			if(ideDir == null || ideDir.Length < 4)
				return null;

            string appFile = express ? "VWDExpress.exe" : "devenv.exe";

			return Path.Combine(ideDir, appFile);
		}
         
        static string GetInstallDir(RegistryKey root)
        {
            RegistryKey root1 = null;
            try
            {
                root1 = root.OpenSubKey("Software\\Essential Objects\\EO.Web Controls 7.0 (2009)\\");
                if (root1 != null)
                    return (string)root1.GetValue("InstallDir");
            }
            catch{}
            finally
            {
                if (root1 != null)
                    root1.Close();
            }
            return null;
        }

        static string GetInstallDir()
        {
            string dir = GetInstallDir(Registry.CurrentUser);
            // The current-user value wins. A missing or empty value falls back to the machine-wide
            // key, and an empty result becomes null so that Main only needs to test for null.
            if (dir == null || dir == String.Empty)
                dir = GetInstallDir(Registry.LocalMachine);
            if (dir == String.Empty)
                dir = null;
            return dir;
        }
	}
}
