/*
 * An exception whose text holds its message, any inner exception and the stack captured where it
 * was constructed.
 */
using System;


namespace VELTELIX.Base
{
    public class BaseException : Exception
    {
        public BaseException(string message, Exception innerException = null) : base(message, innerException)
        {
            // Recorded at construction, so a trace exists even if the exception is never thrown.
            this.creationStackTrace = Environment.StackTrace;
        }

        /// <summary>
        /// The type name and throw-site trace are left out; the creation stack always comes last.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder_ = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(this.Message))
            {
                builder_.AppendLine(this.Message);
            }
            if (this.InnerException != null)
            {
                builder_.AppendLine("InnerException:");
                builder_.AppendLine(this.InnerException.ToString());
                builder_.AppendLine();
            }
            builder_.AppendLine(this.creationStackTrace);
            return builder_.ToString();
        }

        private string creationStackTrace;
    }

}
