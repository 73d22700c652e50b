/*
 * Declares the dispatch-only COM interface used by late-bound callers, with GetPDF fixed at
 * dispatch ID 100.
 */
using System.Runtime.InteropServices;

namespace Belsaza.PDF
{

    [
        Guid("8D53F723-2BEE-4770-8D4F-C91C886E1D60"),
        InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)
    ]
    public interface IBelsazaPDF
    {
        [DispId(100)]
        IGetPDFResponse GetPDF(string StyleSheet, string XML, int WhichOne);
    }
}
