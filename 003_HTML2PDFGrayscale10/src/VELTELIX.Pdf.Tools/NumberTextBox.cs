/*
 * Text box that drops typed input containing anything but digits or the decimal separator.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// A textbox that allows to input only digits and the decimal separator
    /// </summary>
    public class NumberTextBox : TextBox
    {
        protected override void OnPreviewTextInput( TextCompositionEventArgs e )
        {
            e.Handled = !AreAllValidNumericChars( e.Text );
            base.OnPreviewTextInput( e );
        }

        private bool AreAllValidNumericChars( string str )
        {
            bool isValid = true;

            // A chunk equal to the culture's currency decimal separator passes on its own but
            // fails when mixed with digits: with '.' as separator, '.' passes and '1.' does not.
            // Separators may be typed repeatedly.
            if ( str == NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator )
                return isValid;

            var numofchar = str.Length;

            for ( int i = 0; i < numofchar; i++ )
            {
                Char ch = str[i];
                // Char.IsDigit accepts any Unicode decimal digit, not only 0-9.
                isValid &= Char.IsDigit( ch );
            }
            return isValid;
        }
    }
}
