/*
 * Minor tick options for linear scales. Default returns a new instance that uses the rectangle
 * tick template.
 */
using System.Windows;
using System.Reflection;

namespace LorlaNor.Gauge
{
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    public class MinorLinearTickOptions : LinearTickOptions
    {
        protected override Freezable CreateInstanceCore()
        {
            return new MinorLinearTickOptions();
        }

        static MinorLinearTickOptions()
        {
        }

        /// <summary>
        /// Each read builds a separate instance, so a caller's changes never affect other users.
        /// </summary>
        internal static MinorLinearTickOptions Default
        {
            get
            {
                return new MinorLinearTickOptions
                {
                    Template = ScaleBase.RectangleTickTemplate
                };
            }
        }
    }
}
