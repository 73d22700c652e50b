using System.Reflection;
using System.Windows;
namespace LorlaNor
{
    /// <summary>
    /// Provides data for item editing events.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class EditItemEventArgs : CancelEventArgs
    {
        private UIElement _Container;
        private object _Item;
        private string _Text;
        internal EditItemEventArgs(RoutedEvent routedEvent, UIElement container, string text) : base(routedEvent)
        {
            this.Container = container;
            this.Item = ItemsControlHelper.ItemFromContainer(container);
            this.Text = text;
        }

        /// <summary>
        /// Gets the container element of the item being edited.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public UIElement Container{get{return this._Container;}private set{this._Container=value;}}
        /// <summary>
        /// Gets the item's underlying data.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public object Item { get { return this._Item; } private set { this._Item = value; } }

        /// <summary>
        /// Gets or sets the edited text.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public string Text { get { return this._Text; } set { this._Text = value; } }
    }
}
