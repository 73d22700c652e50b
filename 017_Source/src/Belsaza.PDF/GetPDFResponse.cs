/*
 * Carries the PDF bytes back to the caller, keeping Result an empty array, not null, both at
 * construction and after any handled exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Belsaza.PDF
{
    [ComVisible(false)]
    public class GetPDFResponse : Response, IGetPDFResponse
    {
        public byte[] Result { get; set; }

        public GetPDFResponse()
            : base()
        {
            Result = new byte[0];
        }

        public override void HandleException(Exception x)
        {
            base.HandleException(x);
            Result = new byte[0];
        }
    }
}
