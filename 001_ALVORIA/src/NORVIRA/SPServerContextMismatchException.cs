/*
 * Exception for a server context mismatch. Both constructors pass the message on to SPException
 * and set ErrorCode to the ServerContextMismatch value of eSPException.
 */
using System;

namespace NORVIRA
{
    public class SPServerContextMismatchException : SPException
    {
        public SPServerContextMismatchException(string message) : base(message)
        {
            ErrorCode = (int)eSPException.ServerContextMismatch;
        }

        public SPServerContextMismatchException(string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = (int)eSPException.ServerContextMismatch;
        }
    }
}
