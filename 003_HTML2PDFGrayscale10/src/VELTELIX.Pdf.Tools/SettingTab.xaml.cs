using System.Windows;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// Interaction logic for SettingTab.xaml: edits MainWindow.Config (saved when the window closes,
    /// applied to HtmlToPdf.Options by MainWindow.GetPageLayoutSettings before each conversion).
    /// </summary>
    public partial class SettingTab : BaseTab
    {
        public SettingTab()
        {
            InitializeComponent();

            cboPageSize.ItemsSource = new string[] { "Letter", "Legal", "A3", "A4", "A5" };
        }

        public void loadSettings()
        {
            this.DataContext = MainWindow.Config;
        }

        private void btnDefaults_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ResetConfig(false);
            loadSettings();
        }
    }
}
