using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{

    /// <summary>
    /// Exception returned when a Token is missing
    /// </summary>
    public class MissingTokenException : TokenSecurityException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MissingTokenException"/> class.
        /// </summary>
        public MissingTokenException() : base() { ErrCode = 80001001; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingTokenException"/> class.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        public MissingTokenException(string message) : base(message) { ErrCode = 80001001; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingTokenException"/> class.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="innerException">The inner exception reference.</param>
        public MissingTokenException(string message, Exception innerException)
            : base(message, innerException)
        {
            // Every constructor sets the same ErrCode, so it is the same however the exception is
            // created.
            ErrCode = 80001001;
        }
    }
}
