/*
 * Declares the dispatch-only COM contract for a PDF call's outcome: a success flag, error text and
 * PDF bytes, with HandleException hidden from COM.
 */
using System;
using System.Runtime.InteropServices;

namespace Belsaza.PDF
{
    [
    Guid("80F255DA-A05C-47F1-81A7-3AC41CBD6E7E"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
    ]
    public interface IGetPDFResponse
    {
        bool Success { get; set; }
        string Error { get; set; }
        byte[] Result { get; set; }

        [ComVisible(false)]
        void HandleException(Exception x);
    }
}
