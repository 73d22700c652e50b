using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a class for provides options for the tick marks of major axes with radial orientation.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    public class MajorCircularTickOptions : CircularTickOptions
    {
        static MajorCircularTickOptions()
        {
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return new MajorCircularTickOptions();
        }

        /// <summary>
        /// Gets a new instance of <see cref="MajorCircularTickOptions"/> class that contains the default settings.
        /// </summary>
        /// <value>The default settings.</value>
        internal static MajorCircularTickOptions DefaultInstance
        {
            get
            {
                return new MajorCircularTickOptions
                {
                    Template = ScaleBase.RectangleTickTemplate
                };
            }
        }
    }
}
