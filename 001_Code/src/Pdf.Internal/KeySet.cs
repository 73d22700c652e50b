using System.Collections.Generic;

namespace Pdf.Internal
{
    // A set of keys (structure elements, marked content ids) used while rebuilding structure trees.
    internal class KeySet<T> : ObjectSet<T>
    {
    }
}
