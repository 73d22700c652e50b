/*
 * Hosts the main tool window and the settings shared across the tool. A static configuration, read
 * from a file beside the executable, is exposed through Config and copied into the shared
 * HtmlToPdf.Options by GetPageLayoutSettings. ShowTools is the entry point: it merges the resource
 * dictionary, builds an UpdaterService and runs the window through it. When the window loads, it
 * reads or creates an id file, then starts two background jobs. One compares versions and reports
 * back on the UI thread through the Dispatcher; the other posts a page view. Closing the window
 * saves the configuration.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Net;
using System.Text;
using System.Windows.Controls;
using EO.Apps;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Used as the configuration path, relative to the application's base directory.
        /// </summary>
        public static string AppName = "html2pdf";
        private const string TITLE = "EO HTML to PDF Tools";
        /// <summary>
        /// Static, so every window and caller shares one configuration. It stays null until
        /// ResetConfig first runs.
        /// </summary>
        private static AppConfiguration m_Config = null;

        private UpdaterService m_Updater = null;
        /// <summary>
        /// Keeps the viewer started by PdfFileCreated so that the next call can close it before
        /// opening a new file.
        /// </summary>
        private Process m_PDFViewer = null;

        public MainWindow(UpdaterService updater)
        {
            m_Updater = updater;
            // Runs before InitializeComponent so that Config is already loaded when the XAML is
            // built and its handlers run.
            ResetConfig(true);
            InitializeComponent();
            // Stays hidden until the version check finds a newer version that does not get
            // installed.
            txtNewVersion.Visibility = Visibility.Hidden;
            this.Title = TITLE;
        }

        /// <summary>
        /// Always replaces the shared instance. With load false the new configuration is not read
        /// from its file, and anything unsaved in the old instance is lost.
        /// </summary>
        public static void ResetConfig(bool load)
        {
            m_Config = new AppConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppName));
            if( load )
                m_Config.Load();
        }

        public static AppConfiguration Config
        {
            get { return m_Config; }
        }

        public static void ShowTools(dynamic loader, string strVersion)
        {
            // Merged before the window is created so that the XAML can resolve the styles it uses.
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/EO.Pdf.Tools;component/Resources/App.xaml", UriKind.Relative)) as ResourceDictionary);

            UpdaterService updater = new UpdaterService(loader);
            MainWindow window = new MainWindow(updater);
            updater.RunDialog(window);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void downloadlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The window closes only when Update reports true; otherwise it stays open.
            if (m_Updater.Update())
                this.Close();
        }

        /// <summary>
        /// Any exception thrown by the action is shown in an error box, with the message followed
        /// by the full exception text, and is then swallowed, so the caller carries on.
        /// </summary>
        public void Guard(string message, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                m_Updater.MsgBox(message + " " + ex.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool RunAndWait(string message, Action action)
        {
            return WaitWnd.Run(m_Updater, message, action);
        }

        public void PdfFileCreated(string fileName)
        {
            // Nothing else happens unless the user answers Yes.
            if (MessageBoxResult.Yes != m_Updater.MsgBox(String.Format(
                "PDF file '{0}' has been sucessfully created. Do you want to open it?", fileName),
                MessageBoxButton.YesNo, MessageBoxImage.Question))
                return;

            if (m_PDFViewer != null && !m_PDFViewer.HasExited)
            {
                try
                {
                    // A viewer that has no main window can only be killed. Otherwise it is asked
                    // to close and killed if it has not exited after 2 seconds. Errors are
                    // ignored, since the process may exit between the check and the call.
                    if (m_PDFViewer.MainWindowHandle == IntPtr.Zero)
                        m_PDFViewer.Kill();
                    else
                    {
                        m_PDFViewer.CloseMainWindow();
                        if (!m_PDFViewer.WaitForExit(2000))
                        {
                            m_PDFViewer.Kill();
                        }
                    }
                }
                catch { }
            }
            // Cleared first so that a failed start leaves null. Process.Start also returns null
            // when no new process is started, for example when the file is handed to a viewer that
            // is already running; the message is shown in that case as well.
            m_PDFViewer = null;
            try
            {
                m_PDFViewer = Process.Start(fileName);
            }
            catch { }

            if (m_PDFViewer == null)
            {
                m_Updater.MsgBox(String.Format(
                    "PDF file '{0}' has been successfully generated. However this application is unable to start a PDF Viewer to display the generated file. Please check whether you have Adobe PDF viewer installed on your system.",
                    fileName), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The settings tab is loaded before the id is read.
            settingTab.loadSettings();
            Guid userId = Guid.Empty;
            try
            {
                // This relative path resolves against the current working directory, not the base
                // directory used for the configuration.
                string idFile = "html2pdf.id";
                if (File.Exists(idFile))
                {
                    byte[] b = File.ReadAllBytes(idFile);
                    // Only the first 16 bytes are used. A missing or shorter file leaves the id
                    // empty, and a new id is then written over it.
                    if (b.Length >= 16)
                    {
                        byte[] g = new byte[16];
                        Array.Copy(b, g, 16);
                        userId = new Guid(g);
                    }
                }

                if (userId == Guid.Empty)
                {
                    userId = Guid.NewGuid();
                    byte[] g = userId.ToByteArray();
                    File.WriteAllBytes(idFile, g);
                }
            }
            catch (Exception ex)
            {
                m_Updater.MsgBox(ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                // If the id cannot be read or written, the error is shown and the window closes
                // without starting either background job.
                this.Close();
                return;
            }

            Version verCur;
            Version verNew;
            // BeginInvoke runs GetVersions on a thread-pool thread. The callback also runs off the
            // UI thread, so controls are touched only inside Dispatcher.BeginInvoke.
            CheckUpdateDelegate del1 = new CheckUpdateDelegate(GetVersions);

            AsyncCallback call1 = delegate(IAsyncResult ar)
                {
                    // Fills both versions and rethrows any exception raised by GetVersions, on the
                    // worker thread.
                    del1.EndInvoke(out verCur, out verNew, ar);
                    this.Dispatcher.BeginInvoke(
                        new EventHandler(delegate(object sender2, EventArgs e2)
                        {
                            // The version follows the title directly in parentheses, with no space
                            // between them.
                            this.Title = string.Format(
                                "{0}({1})",
                                TITLE,
                                verCur);

                            if (verCur < verNew)
                            {
                                string s = string.Format(
                                    "New version found!\nYour version: {0}.\nNewest version: {1}.\nDo you want to upgrade?",
                                    verCur,
                                    verNew);

                                if (MessageBoxResult.Yes == m_Updater.MsgBox(
                                          s, MessageBoxButton.YesNo, MessageBoxImage.Question))
                                {
                                    try
                                    {
                                        if (!m_Updater.Update())
                                        {
                                            // The new-version text replaces the homepage link on
                                            // three paths: the update returns false, the update
                                            // throws, or the user declines.
                                            this.txtNewVersion.Visibility = Visibility.Visible;
                                            this.txtHomepage.Visibility = Visibility.Hidden;
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        m_Updater.MsgBox(ex2.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                                        this.txtNewVersion.Visibility = Visibility.Visible;
                                        this.txtHomepage.Visibility = Visibility.Hidden;
                                    }
                                }
                                else
                                {
                                    this.txtNewVersion.Visibility = Visibility.Visible;
                                    this.txtHomepage.Visibility = Visibility.Hidden;
                                }
                            }
                        }),
                        new object[2]);
                };
            del1.BeginInvoke(out verCur, out verNew, call1, null);

            Action del2 = new Action(
                delegate()
                {
                    // Exceptions from creating or writing the request are not caught in this
                    // delegate. They reappear from EndInvoke in call2.
                    WebRequest request = WebRequest.Create(UpdaterService.AnalyticsUrl); // a setting: this machine, not the vendor
                    request.Method = "POST";
                    // The client id is the installation id read or created above, written in
                    // hyphenated form.
                    string szPostdata = String.Format("v=1&tid=UA-XXXXXXX-X&cid={0}&t=pageview&dh=pdftools.example&dp=/EOPdfTools&dt=EOPdfTools", userId.ToString("D"));
                    byte[] data = Encoding.ASCII.GetBytes(szPostdata);

                    request.ContentLength = data.Length;
                    request.ContentType = "application/x-www-form-urlencoded";

                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }

                    try
                    {
                        using (WebResponse response = request.GetResponse())
                        {
                            // The body is read and discarded only when the response reports a
                            // positive length.
                            if (response.ContentLength > 0)
                            {
                                StreamReader reader = new StreamReader(response.GetResponseStream());
                                reader.ReadToEnd();
                                reader.Close();
                            }
                        }
                    }
                    catch (Exception) { }
                }
                );

            AsyncCallback call2 = new AsyncCallback(
                delegate(IAsyncResult ar)
                {
                    try { del2.EndInvoke(ar); } catch (Exception) { } // the page-view post may find no listener
                }
                );

            del2.BeginInvoke(call2, null);
        }

        /// <summary>
        /// Copies the configuration into the shared static HtmlToPdf.Options. It must run before a
        /// conversion for the current settings to take effect.
        /// </summary>
        public static void GetPageLayoutSettings()
        {
            HtmlToPdf.Options.PageSize = PdfPageSizes.FromName(Config.PageSize);
            HtmlToPdf.Options.MaxLoadWaitTime = Config.MaxLoadWaitTime > 0 ? Config.MaxLoadWaitTime : new HtmlToPdfOptions().MaxLoadWaitTime; // 0 (the default): the library's own limit, not "time out at once"
            // The margins are in the page size's units. For example, a page 8.5 wide with a left
            // margin of 1 and a right margin of 0.5 gives an area 7 wide that starts at x = 1.
            HtmlToPdf.Options.OutputArea = new System.Drawing.RectangleF(
                Config.PageMarginLeft,
                Config.PageMarginTop,
                HtmlToPdf.Options.PageSize.Width - Config.PageMarginRight - Config.PageMarginLeft,
                HtmlToPdf.Options.PageSize.Height - Config.PageMarginTop - Config.PageMarginBottom);
            HtmlToPdf.Options.ZoomLevel = Config.ZoomLevel;
            // A disabled header or footer is set to an empty string, so one left over from an
            // earlier call is cleared.
            HtmlToPdf.Options.HeaderHtmlFormat = Config.HasPageHeader ? Config.PageHeader : "";
            HtmlToPdf.Options.FooterHtmlFormat = Config.HasPageFooter ? Config.PageFooter : "";
        }

        void HomePage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.pdftools.example");
        }

        /// <summary>
        /// Lets GetVersions, which has two out parameters, run through BeginInvoke and EndInvoke.
        /// </summary>
        private delegate void CheckUpdateDelegate(out Version verCur, out Version verNew);

        private void GetVersions(out Version verCur, out Version verNew)
        {
            verCur = m_Updater.GetCurrentVersion();
            verNew = m_Updater.GetNewVersion();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close writes the shared configuration back to its file, including changes made
            // while the window was open.
            m_Config.Save();
        }
    }
}
