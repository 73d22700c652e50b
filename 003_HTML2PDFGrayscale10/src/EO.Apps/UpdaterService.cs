using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Windows;

namespace EO.Apps
{
    /// <summary>
    /// The launcher's services to the tool it starts: runs the tool's window, shows its message boxes and
    /// checks for / starts an update. The version check, the download page and the tool's page-view post
    /// go to the addresses in the program's appSettings, which point at this machine.
    /// </summary>
    public class UpdaterService
    {
        private Window m_Window;

        /// <param name="loader">the launcher that started the tool (Program passes none): the services
        /// below need nothing of it</param>
        public UpdaterService(dynamic loader)
        {
        }

        internal static string GetSetting(string name, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            return String.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public static string VersionCheckUrl
        {
            get { return GetSetting("VersionCheckUrl", "http://127.0.0.1:8080/html2pdf/version.txt"); }
        }

        public static string DownloadUrl
        {
            get { return GetSetting("DownloadUrl", "http://127.0.0.1:8080/html2pdf/download.html"); }
        }

        public static string AnalyticsUrl
        {
            get { return GetSetting("AnalyticsUrl", "http://127.0.0.1:8080/collect"); }
        }

        /// <summary>
        /// The window the tool runs in (owner of message boxes and wait windows).
        /// </summary>
        public Window Window
        {
            get { return m_Window; }
        }

        /// <summary>
        /// Shows the tool's window and returns when it is closed.
        /// </summary>
        public void RunDialog(Window window)
        {
            m_Window = window;
            window.ShowDialog();
        }

        public MessageBoxResult MsgBox(string text, MessageBoxButton button, MessageBoxImage icon)
        {
            string caption = m_Window != null ? m_Window.Title : "";
            if (m_Window != null && m_Window.IsVisible)
                return MessageBox.Show(m_Window, text, caption, button, icon);
            return MessageBox.Show(text, caption, button, icon);
        }

        /// <summary>
        /// Starts the update: opens the download page. Returns true when it was opened (the tool then closes).
        /// </summary>
        public bool Update()
        {
            try
            {
                Process.Start(DownloadUrl);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The version of the tool, which is that of the HTML to PDF library it runs on.
        /// </summary>
        public Version GetCurrentVersion()
        {
            return typeof(VELTELIX.Pdf.HtmlToPdf).Assembly.GetName().Version;
        }

        /// <summary>
        /// The newest version, as the version check address gives it (its text is a version number);
        /// 0.0 when it can not be had, so that no update is offered.
        /// </summary>
        public Version GetNewVersion()
        {
            try
            {
                using (WebClient client = new WebClient())
                    return new Version(client.DownloadString(VersionCheckUrl).Trim());
            }
            catch (Exception)
            {
                return new Version(0, 0);
            }
        }
    }
}
