/*
 * Concrete label options for the major ticks of a linear scale. CreateInstanceCore lets Freezable
 * copying produce this same type. Default builds a new instance on every read, with Template set
 * to ScaleBase.LabelTemplate.
 */
using System.Reflection;
using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Describes the visual appearance of the labels of the major ticks of a linear scale.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [System.Windows.StyleTypedProperty(Property = "Style", StyleTargetType = typeof(System.Windows.Controls.Label))]
    public class MajorLinearLabelOptions : LinearLabelOptions
    {
        static MajorLinearLabelOptions()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new MajorLinearLabelOptions();
        }

        internal static MajorLinearLabelOptions Default
        {
            get
            {
                // Because a new object is returned each time, changing one caller's default
                // options does not affect another caller's.
                return new MajorLinearLabelOptions
                {
                    Template = ScaleBase.LabelTemplate
                };
            }
        }
    }
}
