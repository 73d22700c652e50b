using System.Windows;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// A button without chrome: its template shows only its content. Used for the calendar's day
    /// headers, week numbers and month selector and for the tab close / new tab buttons.
    /// </summary>
    public class BareButton : Button
    {
        static BareButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BareButton), new FrameworkPropertyMetadata(typeof(BareButton)));
        }
    }
}
