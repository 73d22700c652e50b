/*
 * Major tick options for linear scales, with a Style that targets shapes. Default gives each
 * caller a new instance that uses the rectangle tick template.
 */
using System.Windows;
using System.Reflection;

namespace LorlaNor.Gauge
{
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    [StyleTypedProperty(Property = "Style", StyleTargetType = typeof(System.Windows.Shapes.Shape))]
    public class MajorLinearTickOptions : LinearTickOptions
    {
        /// <summary>
        /// Freezable cloning calls this, so copies keep this subclass type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new MajorLinearTickOptions();
        }

        static MajorLinearTickOptions()
        {
        }

        internal static MajorLinearTickOptions Default
        {
            get
            {
                return new MajorLinearTickOptions
                {
                    Template = ScaleBase.RectangleTickTemplate
                };
            }
        }
    }
}
