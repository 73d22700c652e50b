using Controls.Internal;
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace LorlaNor
{
    /// <summary>
    /// Converts the splitter height to split line height.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class SplitLineHeightConverter : IValueConverter
    {
        #region Methods (2)

        // Public Methods (2) 

        /// <summary>
        /// Convert.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            // The value must be a boxed double or the cast throws; a splitter height of 100 gives
            // 96, and heights under 4 give a negative result.
            return (double)value - 4;
        }

        /// <summary>
        /// ConvertBack.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public object ConvertBack(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            // Always throws, so bindings using this converter must not write back to their source.
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
