using System.Windows;
using System.Windows.Controls;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a class for provides options for the labels of minor axes with radial orientation.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    [System.Windows.StyleTypedProperty( Property = "Style", StyleTargetType = typeof( Label ) )]
    public class MinorCircularLabelOptions : CircularLabelOptions
    {
        static MinorCircularLabelOptions()
        {
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return new MinorCircularLabelOptions();
        }

        /// <summary>
        /// Gets a new instance of <see cref="MinorCircularLabelOptions"/> class that contains the default settings.
        /// </summary>
        /// <value>The default settings.</value>
        internal static MinorCircularLabelOptions DefaultInstance
        {
            get
            {
                return new MinorCircularLabelOptions
                {
                    Template = ScaleBase.LabelTemplate
                };
            }
        }
    }
}
