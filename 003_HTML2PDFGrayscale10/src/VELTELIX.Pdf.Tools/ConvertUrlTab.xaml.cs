/*
 * Converts one web address or HTML file into a PDF chosen by the user. The two text boxes feed
 * btnConvert_Click, which renders into a temporary file first. It moves that file onto the target
 * only once RunAndWait reports success, so a failed run leaves any existing target as it was.
 * SourceUrl and TargetFile are properties on the tab itself, which is its own DataContext, and
 * their setters reject empty values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VELTELIX.Pdf;
using System.IO;
using Microsoft.Win32;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// Interaction logic for ConvertUrlTab.xaml
    /// </summary>
    public partial class ConvertUrlTab : BaseTab
    {
        string m_szSourceUrl;
        string m_szTargetFile;

        public ConvertUrlTab()
        {
            InitializeComponent();
            this.DataContext = this; // Make the data bind to ourself.
        }
        /// <summary>
        /// The setter throws on null or empty with a message written for the user, and the stored
        /// value stays unchanged in that case.
        /// </summary>
        public string SourceUrl
        {
            get
            {
                return m_szSourceUrl;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new Exception("Please specify the Web address (for example, http://www.google.com) or the full \r\nfile name of a HTML file (for example, c:\\invoice.html) you wish to convert.");
                m_szSourceUrl = value;
            }
        }
        public string TargetFile
        {
            get
            {
                return m_szTargetFile;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new Exception("Please specify the target PDF file name.");
                m_szTargetFile = value;
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Save Result PDF File As";
            dlg.Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*";

            // ShowDialog is true only when the user confirmed a file name, and the chosen path
            // goes into the text box, not straight into TargetFile.
            if (dlg.ShowDialog(Window).Value)
            {
                txtPDF.Text = dlg.FileName;
            }
        }

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            if (txtUrl.Validate() && txtPDF.Validate())
                Window.Guard(string.Format(
                    "Failed to convert Url '{0}' to PDF.", txtUrl.Text),
                    () =>
                    {
                        String urltoget = txtUrl.Text;
                        String fileSaveTo = txtPDF.Text;
                        // GetTempFileName creates an empty file on disk, so the finally block
                        // deletes it whenever the move below did not consume it.
                        String tempFileName = Path.GetTempFileName();

                        try
                        {
                            if (Window.RunAndWait("Please wait for the PDF file to be generated...",
                            () =>
                            {
                                MainWindow.GetPageLayoutSettings();
                                HtmlToPdf.ConvertUrl(urltoget, tempFileName);
                            }
                            ))
                            {
                                // File.Move throws if the destination already exists, hence the
                                // delete first, which runs only after conversion succeeded.
                                if (File.Exists(fileSaveTo))
                                    File.Delete(fileSaveTo);
                                File.Move(tempFileName, fileSaveTo);
                                Window.PdfFileCreated(fileSaveTo);
                            }
                        }
                        finally
                        {
                            if (File.Exists(tempFileName))
                                File.Delete(tempFileName);
                        }
                    });
        }
    }
}
