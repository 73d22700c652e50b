using System.Reflection;
using System.Windows;

namespace LorlaNor
{
    /// <summary>
    /// A value that specifies how to format the spin edit value when the ValueFormatProvider property is null.
    /// </summary>
    [Obfuscation(Feature = "rename", ApplyToMembers = false)]
    public enum SpinEditValueFormat
    {
        /// <summary>
        /// The value is displayed as an ordinary number. This is the default setting.
        /// </summary>
        Numeric,

        /// <summary>
        /// The value is displayed as a currency, by default the local currency format.
        /// </summary>
        Currency,

        /// <summary>
        /// The value is displayed as a percentage, by default the local percentage format.
        /// </summary>
        Percentage,
    }
}
