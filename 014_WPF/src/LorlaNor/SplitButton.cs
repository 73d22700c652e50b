using System.Windows;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// Split button control
    /// </summary>
    public class SplitButton : DropDownButton
    {
        /// <summary>
        /// Create a new SplitButton.
        /// </summary>
        public SplitButton()
        {
        }
    }
}
