using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// Shows a rendered snapshot (its Source); the Calendar slides a snapshot of the old month
    /// view (template part PART_DuplicateView) while it changes months.
    /// </summary>
    public class Bitmap : Image
    {
    }
}
