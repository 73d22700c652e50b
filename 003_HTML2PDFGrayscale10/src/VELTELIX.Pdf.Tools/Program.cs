using System;
using System.Windows;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// Starts the tool on its own (without an outside launcher): an application for its resources, then
    /// MainWindow.ShowTools.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            new Application();
            MainWindow.ShowTools(null, typeof(HtmlToPdf).Assembly.GetName().Version.ToString());
        }
    }
}
