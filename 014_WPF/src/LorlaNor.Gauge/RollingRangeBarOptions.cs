using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a range bar that visualizes the proportion of a given range within a <see cref="RollingScale"/>.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    public class RollingRangeBarOptions : RangeBarOptionsBase
    {
        /// <summary>
        /// Gets default style options for <see cref="RollingRangeBarOptions"/> object.
        /// </summary>
        /// <value>The default options.</value>
        [System.Reflection.Obfuscation( Feature = "rename", Exclude = true )]
        public static RollingRangeBarOptions Default
        {
            get { return new RollingRangeBarOptions(); }
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return new RollingRangeBarOptions();
        }
    }
}
