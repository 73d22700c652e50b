using System.Collections;

namespace Pdf.Internal
{
    // The collection of child items an object owns (see BaseObject.Items).
    public interface IItemContainer : IList
    {
    }
}
