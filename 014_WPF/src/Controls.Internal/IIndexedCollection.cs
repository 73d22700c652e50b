/*
 * Index-based clear, set and remove, plus a count; items are passed as object.
 */
namespace Controls.Internal {
    internal interface IIndexedCollection<T> {
        void Clear();
        void SetItem(int index, object item);
        void RemoveItem(int index);
        int Count { get; }
    }
}
