/*
 * Ordinal codes, not bit counts: Depth4 is 3, Depth32 is 8.
 */
namespace Pdf.Internal
{
    internal enum ColorDepth
    {
        Depth1 = 1,
        Depth2 = 2,
        Depth4 = 3,
        Depth8 = 4,
        Depth12 = 5,
        Depth16 = 6,
        Depth24 = 7,
        Depth32 = 8
    }
}
