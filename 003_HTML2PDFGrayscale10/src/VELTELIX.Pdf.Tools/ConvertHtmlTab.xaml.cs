/*
 * Converts HTML text typed by the user into a PDF file at a chosen path. The conversion writes to
 * a temporary file under the main window's wait dialog and error guard. It then moves the result
 * onto the target path and offers to open it.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// Interaction logic for ConvertHtmlTab.xaml
    /// </summary>
    public partial class ConvertHtmlTab : BaseTab
    {
        private string m_szSourceHtml;
        private string m_szTargetFile;

        public ConvertHtmlTab()
        {
            InitializeComponent();

            // With the DataContext bound to itself, the XAML can reach SourceHtml and TargetFile.
            // Their setters throw on null or empty input and keep the previous value.
            this.DataContext = this;
        }

        public string SourceHtml
        {
            set
            {
                if (String.IsNullOrEmpty(value))
                    throw new Exception("Please specify the HTML script you wish to convert.");

                m_szSourceHtml = value;
            }
            get { return m_szSourceHtml; }
        }

        public string TargetFile
        {
            set
            {
                if (String.IsNullOrEmpty(value))
                    throw new Exception("Please specify the target PDF file name.");

                m_szTargetFile = value;
            }
            get { return m_szTargetFile; }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Save Result PDF File As";
            dlg.Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*";

            // ShowDialog returns a nullable bool, so only an explicit true copies the chosen path.
            if (dlg.ShowDialog(Window) == true)
            {
                txtPDF.Text = dlg.FileName;
            }
        }

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            // The && stops at the first failed check, so the PDF box is not validated when the
            // HTML box fails.
            if (txtHtml.Validate() && txtPDF.Validate())
            {
                Window.Guard(String.Format("Failed to convert HTML '{0}' to PDF.", txtHtml.Text),
                    () =>
                    {
                        // Text is copied into locals before the wait action runs, so the action
                        // reads no controls.
                        string szHtml = txtHtml.Text;
                        string szTempFile = Path.GetTempFileName();

                        string resultPdf = txtPDF.Text;
                        try
                        {
                            if (Window.RunAndWait(
                                "Please wait for the PDF file to be generated...",
                                () =>
                                {
                                    // Layout settings are applied inside the action, just before
                                    // the conversion, because the options are static and shared.
                                    MainWindow.GetPageLayoutSettings();

                                    HtmlToPdf.ConvertHtml(szHtml, szTempFile);
                                }))
                            {
                                // File.Move fails when the destination exists, so an existing
                                // target is deleted first. The target is touched only after
                                // RunAndWait returns true.
                                if (File.Exists(resultPdf))
                                    File.Delete(resultPdf);

                                File.Move(szTempFile, resultPdf);
                                Window.PdfFileCreated(resultPdf);
                            }
                        }
                        finally
                        {
                            // Runs on every path. After a successful move the temporary file is
                            // gone, so this deletes it only when the conversion or the move did
                            // not complete.
                            if (File.Exists(szTempFile))
                                File.Delete(szTempFile);
                        }
                    });
            }
        }
    }
}
