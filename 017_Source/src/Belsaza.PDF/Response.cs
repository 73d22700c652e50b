/*
 * Holds a success flag and error text for response types: a new instance reports success with an
 * empty error, and HandleException passes the exception to Exceptions.Handle before recording
 * failure and its message.
 */
using System;
using System.Runtime.InteropServices;
using Kredit.Diagnostics;

namespace Belsaza.PDF
{

    [ComVisible(false)]
    public class Response
    {
        /// <summary>
        /// Reads go through GetSuccess, so the property and the method return the same field.
        /// </summary>
        public bool Success
        {
            get { return GetSuccess(); }
            set { _Success = value; }
        }
        private Boolean _Success;

        public string Error
        {
            get { return GetError(); }
            set { _Error = value; }
        }
        private string _Error;

        public Response()
        {
            Error = string.Empty;
            Success = true;
        }

        public Boolean GetSuccess()
        {
            return (_Success);
        }

        public string GetError()
        {
            return (_Error);
        }

        public virtual void HandleException(Exception x)
        {
            Exceptions.Handle(x);
            Success = false;
            Error = x.Message;
        }
    }
}
