using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a class for provides options for the tick marks of minor axes with circular orientation.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    public class MinorCircularTickOptions : CircularTickOptions
    {
        static MinorCircularTickOptions()
        {
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return new MinorCircularTickOptions();
        }

        /// <summary>
        /// Gets a new instance of <see cref="MinorCircularTickOptions"/> class that contains the default settings.
        /// </summary>
        /// <value>The default settings.</value>
        internal static MinorCircularTickOptions DefaultInstance
        {
            get
            {
                return new MinorCircularTickOptions
                {
                    Template = ScaleBase.RectangleTickTemplate
                };
            }
        }
    }
}
