/*
 * Minor label options for linear scales. Default returns a new instance that uses the scale's
 * label template.
 */
using System.Windows;
using System.Reflection;

namespace LorlaNor.Gauge
{
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    public class MinorLinearLabelOptions : LinearLabelOptions
    {
        /// <summary>
        /// Freezable copies are created through this, so they keep this subclass type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new MinorLinearLabelOptions();
        }

        static MinorLinearLabelOptions()
        {
        }

        internal static MinorLinearLabelOptions Default
        {
            get
            {
                return new MinorLinearLabelOptions
                {
                    Template = ScaleBase.LabelTemplate
                };
            }
        }
    }
}
