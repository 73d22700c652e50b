/*
 * Base control for tab pages that finds the hosting MainWindow by climbing the logical tree upward
 * from the tab's parent.
 */
using System.Windows;
using System.Windows.Controls;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// It's base tab page
    /// </summary>
    public class BaseTab : UserControl
    {
        public MainWindow Window
        {
            get
            {
                DependencyObject parent = Parent;
                do
                    parent = LogicalTreeHelper.GetParent(parent);
                while (parent.GetType() != typeof(MainWindow));
                return parent as MainWindow;
            }
        }
    }
}
