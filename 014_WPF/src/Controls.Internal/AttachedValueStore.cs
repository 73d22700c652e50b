using System.Runtime.CompilerServices;
using System.Windows;

namespace Controls.Internal
{
    /// <summary>
    /// Holds one value per element without keeping the element alive.
    /// </summary>
    class AttachedValueStore<T> where T : class
    {
        readonly ConditionalWeakTable<DependencyObject, T> values = new ConditionalWeakTable<DependencyObject, T>();

        internal T Get(DependencyObject element)
        {
            T value;
            return values.TryGetValue(element, out value) ? value : null;
        }

        internal void Set(DependencyObject element, T value)
        {
            values.Remove(element);
            if (value != null)
                values.Add(element, value);
        }

        internal void Remove(DependencyObject element) { values.Remove(element); }
    }
}
