/*
 * Abstract WPF Panel base class; each concrete subclass must implement G, which takes a Marker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LorlaNor.Gauge
{
    abstract class IndicatorsPanel : Panel
    {  
        internal abstract void G(Marker marker);

        protected IndicatorsPanel()
		{
        }
    }
}
