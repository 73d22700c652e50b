/*
 * An observable list of Marker items that raises change notifications when markers are added or
 * removed.
 */
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Reflection;

namespace LorlaNor.Gauge
{
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    public class MarkerCollection : ObservableCollection<Marker>
    {
    }
}
