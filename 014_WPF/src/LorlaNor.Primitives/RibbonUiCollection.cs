/*
 * Keeps UI elements in an observable collection that raises change notifications when items are
 * added, removed or replaced.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Generic;

namespace LorlaNor.Primitives
{
    public class RibbonUiCollection : ObservableCollection<UIElement>
    {
        public RibbonUiCollection()
        {
        }

        /// <summary>
        /// An IList argument resolves to the base enumerable constructor, so this behaves like the
        /// next constructor.
        /// </summary>
        public RibbonUiCollection(IList<UIElement> list) : base(list)
        {
        }

        public RibbonUiCollection(IEnumerable<UIElement> collection) : base(collection)
        {
        }
    }
}
