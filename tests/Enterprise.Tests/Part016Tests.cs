using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("Installer programs")]
    public class Part016Tests
    {
        static readonly Type Msetup = Assembly.Load("msetup").GetType("msetup.Program");

        // The test runner shadow-copies msetup.exe away from libnsetup.so (nsetup.dll's stand-in, mapped by
        // msetup.exe.config); loaded here first from the test folder, Mono's lookup by name finds it.
        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int mode);
        static Part016Tests() => dlopen(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libnsetup.so"), 2 | 0x100);
        readonly string support = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p016-" + Guid.NewGuid())).FullName;
        readonly string baseDir;

        public Part016Tests()
        {
            // baseDir holds the programs msetup starts: the tool stand-in under each tool's name, and IIS7Admin.exe.
            baseDir = Directory.CreateDirectory(Path.Combine(support, "base")).FullName;
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string tool in new[] { "gacutil_net20.exe", "xcacls.exe", "EOWinFormSetup.exe", "devenv.exe" })
                File.Copy(Path.Combine(bin, "Recorder.exe"), Path.Combine(baseDir, tool));
            foreach (string file in new[] { "IIS7Admin.exe", "Microsoft.Web.Administration.dll" })
                File.Copy(Path.Combine(bin, file), Path.Combine(baseDir, file));
        }

        // One run of msetup: a fresh process each time in the installer, so its product name starts as EO.Web.
        static int Run(params string[] args)
        {
            Msetup.GetField("m_Product", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "EO.Web");
            return (int)Msetup.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        string[] Log(string tool, int lines)
        {
            string path = Path.Combine(baseDir, tool + ".log");
            for (int i = 0; i < 200 && (!File.Exists(path) || File.ReadAllLines(path).Length < lines); i++) Thread.Sleep(100);
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        [Theory]
        [InlineData("I")]                  // too few arguments
        [InlineData("X", "GAC_NET20")]     // unknown operation
        [InlineData("U", "GAC_NET20")]     // uninstall without a version
        public void BadArgumentsGiveMinusOne(params string[] rest) =>
            Assert.Equal(-1, Run(new[] { support, baseDir }.Concat(rest).ToArray()));

        [Fact]
        public void LReportsAdministrator() =>
            Assert.Equal(Environment.UserName == "root" ? 1 : 0, Run(support, baseDir, "L", "x"));

        [Fact]
        public void SStartWithoutIndexingServiceGivesZero() => Assert.Equal(0, Run(support, baseDir, "S", "START"));

        [Fact]
        public void SampleRewritesTheHintPath()
        {
            string proj = Path.Combine(Directory.CreateDirectory(Path.Combine(support, "CS")).FullName, "EOWebDemo.csproj");
            XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
            new XElement(ns + "Project", new XElement(ns + "ItemGroup", new XElement(ns + "Reference",
                new XAttribute("Include", "EO.Web"), new XElement(ns + "HintPath", @"..\..\Bin\EO.Web.dll")))).Save(proj);

            Assert.Equal(0, Run(support, baseDir, "SAMPLE", "x"));
            Assert.Equal(Path.Combine(support, "CS", "bin", "EO.Web.dll"), XDocument.Load(proj).Descendants(ns + "HintPath").Single().Value);
        }

        [Fact]
        public void GacNet20InstallsAndUninstallsThroughGacutil()
        {
            Assert.Equal(0, Run(support, baseDir, "I", "GAC_NET20"));
            Assert.Equal(0, Run(support, baseDir, "U", "GAC_NET20", "7.0.20"));
            Assert.Equal(new[] { "/i " + Path.Combine(support, "EO.Web.dll"), "/u EO.Web,Version=7.0.20.2" }, Log("gacutil_net20", 2));
        }

        [Fact]
        public void Ide20CopiesTheControlsAndRunsVisualStudio()
        {
            const string hosts = @"Software\Microsoft\MSEnvCommunityContent";
            const string root = @"Software\Microsoft\VisualStudio\8.0";
            File.WriteAllText(Path.Combine(support, "EO.Web.dll"), "dll");
            try
            {
                Registry.LocalMachine.CreateSubKey(root).Close();
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(hosts + @"\ContentTypes\Toolbox Control\ContentHosts\1.0\Visual Studio 2005"))
                {
                    k.SetValue("ApplicationPath", Path.Combine(baseDir, "devenv.exe"));
                    k.SetValue("RegistryRoot", root);
                    k.SetValue("UserDataFolder", Path.Combine(support, "vs"));
                }

                Assert.Equal(0, Run(support, baseDir, "I", "IDE_20"));
                Assert.True(File.Exists(Path.Combine(support, "vs", @"Controls\EO.Web", "EO.Web.dll")));
                Assert.Equal(new[] { "/Command Tools.InstallCommunityControls", "/Command Tools.InstallCommunityControls" }, Log("devenv", 2));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(hosts, false);
                Registry.LocalMachine.DeleteSubKeyTree(root, false);
            }
        }

        [Fact]
        public void Sample20OpensTheFoldersAndAddsTheIisApplications()
        {
            string config = Path.Combine(support, "applicationHost.config");
            new XElement("configuration", new XElement("system.applicationHost", new XElement("sites",
                new XElement("site", new XAttribute("name", "Default Web Site"), new XElement("bindings",
                    new XElement("binding", new XAttribute("protocol", "http"), new XAttribute("bindingInformation", "*:80:"))))))).Save(config);
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", config);
            Environment.SetEnvironmentVariable("NSETUP_IIS_VERSION", "7");
            try
            {
                Assert.Equal(0, Run(support, baseDir, "I", "SAMPLE_20"));
            }
            finally { Environment.SetEnvironmentVariable("NSETUP_IIS_VERSION", null); }

            Assert.Equal(Path.Combine(support, "Samples", "CS", "eo_upload") + " /Y /E /G Everyone:F", Log("xcacls", 8)[2]);
            Assert.Equal(new[] { "/EOWebDemo_CS=" + Path.Combine(support, "Samples", "CS"), "/EOWebDemo_VB=" + Path.Combine(support, "Samples", "VB") },
                XDocument.Load(config).Descendants("application").Select(a => (string)a.Attribute("path") + "=" +
                    (string)a.Element("virtualDirectory").Attribute("physicalPath")));
        }

        [Fact]
        public void WinFormFillsTheSetupScriptAndRunsTheSetup()
        {
            File.WriteAllText(Path.Combine(baseDir, "eowinform_version.txt"), "2008.1.20.2");
            File.WriteAllLines(Path.Combine(baseDir, "winform_args.txt"), new[] { "/opt/EO/EO.Web Controls", "Jane", "Acme" });
            string iss = Path.Combine(baseDir, "winform_install.iss");
            File.WriteAllText(iss, "[szName]|[szCompany]|[szDir]");

            Assert.Equal(0, Run(support, baseDir, "WINFORM"));
            Assert.Equal("Jane|Acme|/opt/EO/EO.WinForm Controls 2008.1", File.ReadAllText(iss));
            Assert.Equal(new[] { "/s /f1" + iss + " FROM_EO_WEB" }, Log("EOWinFormSetup", 1));
        }
    }
}
