using System.Windows;
using System.Windows.Controls;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a class for provides options for the labels of major axes with radial orientation.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    [System.Windows.StyleTypedProperty( Property = "Style", StyleTargetType = typeof( Label ) )]
    public class MajorCircularLabelOptions : CircularLabelOptions
    {
        static MajorCircularLabelOptions()
        {
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return new MajorCircularLabelOptions();
        }

        /// <summary>
        /// Gets a new instance of <see cref="MajorCircularLabelOptions"/> class that contains the default settings.
        /// </summary>
        /// <value>The default settings.</value>
        internal static MajorCircularLabelOptions DefaultInstance
        {
            get
            {
                return new MajorCircularLabelOptions
                {
                    Template = ScaleBase.LabelTemplate
                };
            }
        }
    }
}
