using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Enterprise.Tests
{
    // OpenVSProject, IIS7Admin and msetup share Mono's registry, the environment and Visual Studio's keys.
    [CollectionDefinition("Installer programs")]
    public class InstallerProgramsCollection { }

    [Collection("Installer programs")]
    public class Part013Tests
    {
        const string VsKey = @"SOFTWARE\Microsoft\VisualStudio\8.0";
        const string EoKey = @"Software\Essential Objects\EO.Web Controls 7.0 (2009)";

        [Fact]
        public void Net20OpensTheSampleSolutionInVisualStudio()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p013-" + Guid.NewGuid())).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Recorder.exe"), Path.Combine(dir, "devenv.exe"));
            try
            {
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(VsKey)) k.SetValue("InstallDir", dir + "/");
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(EoKey)) k.SetValue("InstallDir", dir);

                BeldeRia.Utils.OpenVSProject.Main(new[] { "net20", "EOWebDemo.csproj" });

                string log = Path.Combine(dir, "devenv.log");
                // The stand-in makes its log before it writes the line: wait for the whole line.
                for (int i = 0; i < 200 && !(File.Exists(log) && File.ReadAllText(log).EndsWith(Environment.NewLine)); i++) Thread.Sleep(100);
                Assert.Equal(Path.Combine(dir, "Net20", "Samples", "CS", "EOWebDemo.sln"), File.ReadAllText(log).Trim());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(VsKey, false);
                Registry.CurrentUser.DeleteSubKeyTree(EoKey, false);
            }
        }

        [Fact]
        public void WithoutVisualStudioItShowsItsMessage()
        {
            Registry.LocalMachine.DeleteSubKeyTree(VsKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\VWDExpress\8.0", false);
            string caption = null;
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm") { caption = f.Text; f.Close(); timer.Stop(); return; }
            };
            timer.Start();

            BeldeRia.Utils.OpenVSProject.Main(new[] { "net20", "EOWebDemo.csproj" });

            timer.Dispose();
            Assert.Equal("Open Project", caption);
        }
    }
}
