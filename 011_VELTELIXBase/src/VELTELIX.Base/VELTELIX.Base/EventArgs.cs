using System;

namespace VELTELIX.Base
{
    /// <exclude/>
    public class ExceptionEventArgs : EventArgs
    {
        private Exception exception;

        public ExceptionEventArgs(Exception exception)
        {
            this.exception = exception;
        }

        /// <summary>Gets the error.</summary>
        public Exception ErrorException
        {
            get
            {
                return exception;
            }
        }
    }

    /// <exclude/>
    public class CrashDataEventArgs : EventArgs
    {
    }
}
