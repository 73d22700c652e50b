/*
 * Builds one PDF from a user-assembled list of web addresses or HTML files. btnAdd_Click and
 * btnDelete_Click edit urlList, an ObservableCollection bound as lstUrl's ItemsSource, so the list
 * view follows every change. btnConvert_Click renders every entry in list order into a single
 * PdfDocument and saves it to a temporary file. It moves that file onto the chosen target only
 * when RunAndWait reports success. The tab is its own DataContext, and its TargetFile and TxtURL
 * setters reject empty values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Collections.ObjectModel;
namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// Interaction logic for MergePagesTab.xaml
    /// </summary>
    public partial class MergePagesTab : BaseTab
    {
        /// <summary>
        /// Wraps one list entry. Being a class, two entries with the same text stay distinct
        /// objects, so Remove takes out exactly the clicked row.
        /// </summary>
        public class UrlToConvert
        {
            public UrlToConvert( string urlTxt )
            {
                UrlTxt = urlTxt;
            }
            public string UrlTxt { get; set; }
        }

        string m_szTxtURL;
        string m_szTargetFile;


        ObservableCollection<UrlToConvert> urlList;
        public MergePagesTab()
        {
            InitializeComponent();
            this.DataContext = this; // Make the data bind to ourself.
            urlList = new ObservableCollection<UrlToConvert>();
            lstUrl.ItemsSource = urlList;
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
                    throw new System.Exception("Please specify the target PDF file name.");
                m_szTargetFile = value;
            }
        }
        public string TxtURL
        {
            get
            {
                return m_szTxtURL;
            }
            set
            {
                if ( string.IsNullOrEmpty( value ) )
                    throw new System.Exception( "Please specify the URL." );

                m_szTxtURL = value;
            }
        }

        private void btnBrowse_Click( object sender, RoutedEventArgs e )
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Save Result PDF File As";
            dlg.Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*";

            if ( dlg.ShowDialog( Window ).Value )
            {
                txtPDF.Text = dlg.FileName;
            }
        }

        private void btnConvert_Click( object sender, RoutedEventArgs e )
        {
            // Nothing happens without a valid target and at least one listed entry. The failure
            // message names the text still in the input box, not the list entries.
            if ( txtPDF.Validate() && urlList.Count > 0)
                Window.Guard( string.Format(
                    "Failed to convert HTML '{0}' to PDF.", txtUrl.Text ),
                    () =>
                    {
                        String fileSaveTo = txtPDF.Text;
                        String tempFileName = Path.GetTempFileName();

                        if (lstUrl.Items.Count >= 1)
                        {

                            try
                            {
                                if ( Window.RunAndWait( "Please wait for the PDF file to be generated...",
                                    () =>
                                    {
                                        PdfDocument doc = new PdfDocument();
                                        MainWindow.GetPageLayoutSettings();
                                        HtmlToPdfResult r;

                                        // Each entry is converted into the same doc in list order,
                                        // and its result is handed to HtmlToPdf.Options.Follow
                                        // before the next one starts.
                                        for (int i=0; i < lstUrl.Items.Count; i++)
                                        {
                                            r = HtmlToPdf.ConvertUrl(((UrlToConvert)lstUrl.Items.GetItemAt(i)).UrlTxt, doc);
                                            HtmlToPdf.Options.Follow( r );
                                        }
                                        // Saved to the temp file rather than the target, so an
                                        // error midway leaves the target untouched and the finally
                                        // block removes the temp file.
                                        doc.Save( tempFileName );
                                    }
                                    ) )
                                {
                                    if ( File.Exists( fileSaveTo ) )
                                        File.Delete( fileSaveTo );
                                    File.Move( tempFileName, fileSaveTo );
                                    Window.PdfFileCreated( fileSaveTo );
                                }
                            }
                            finally
                            {
                                if ( File.Exists( tempFileName ) )
                                    File.Delete( tempFileName );
                            }
                        }
                    } );
        }

        private void btnAdd_Click( object sender, RoutedEventArgs e )
        {
            // Null becomes empty and surrounding whitespace is trimmed, so '  a.html ' is added as
            // 'a.html' while a blank entry is ignored. Duplicates are not checked.
            string urltxt = txtUrl.Text; if ( urltxt == null ) urltxt = string.Empty;
            urltxt = urltxt.Trim();
            if (!string.Empty.Equals(urltxt))
            {
                urlList.Add(new UrlToConvert(urltxt));
                txtUrl.Text = "";
                
            }
        }

        private void btnDelete_Click( object sender, RoutedEventArgs e )
        {
            Button button = sender as Button;

            if ( button != null )
            {
                // Inside the list's item template each row's button inherits that row's
                // UrlToConvert as DataContext. A null here makes Remove a no-op.
                var urlItem = button.DataContext as UrlToConvert;
                urlList.Remove( urlItem );
            }
        }
    }
}
