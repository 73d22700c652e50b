using System.Windows;

namespace LorlaNor.Primitives
{
    /// <summary>
    /// The repeat button of the LorlaNor sliders and tab strip scrollers; its look comes from the
    /// LorlaNor theme.
    /// </summary>
    public class RepeatButton : System.Windows.Controls.Primitives.RepeatButton
    {
        static RepeatButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RepeatButton), new FrameworkPropertyMetadata(typeof(RepeatButton)));
        }
    }
}
