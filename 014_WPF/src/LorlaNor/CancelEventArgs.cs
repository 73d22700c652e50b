/*
 * Routed event data with a settable Canceled flag, which handlers set to ask the raiser to stop
 * the action; only code in this assembly can create it.
 */
using System.Reflection;
using System.Windows;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class CancelEventArgs : RoutedEventArgs
    {
        internal CancelEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        private bool _Cancel;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool Canceled
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }
    }
}
