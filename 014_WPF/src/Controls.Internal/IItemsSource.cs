/*
 * Gives access to a non-generic list of items.
 */
namespace Controls.Internal {
    using System.Collections;

    internal interface IItemsSource {
        IList Items { get; }
    }
}
