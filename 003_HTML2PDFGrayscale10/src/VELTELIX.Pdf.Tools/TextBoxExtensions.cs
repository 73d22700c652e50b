using System.Windows.Controls;
using System.Windows.Data;

namespace VELTELIX.Pdf.Tools
{
    public static class TextBoxExtensions
    {
        /// <summary>
        /// Pushes the text box's text into its bound property (whose setter throws on a wrong value) and
        /// tells whether it was taken. A rejected text box gets the focus and shows the reason as its tool tip.
        /// </summary>
        public static bool Validate(this TextBox textBox)
        {
            BindingExpression binding = textBox.GetBindingExpression(TextBox.TextProperty);
            if (binding != null)
                binding.UpdateSource();

            if (Validation.GetHasError(textBox))
            {
                textBox.Focus();
                return false;
            }
            return true;
        }
    }
}
