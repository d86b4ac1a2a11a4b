using System.Security;
using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
  /// <summary>
  /// Token error for a token that does not validate; every constructor sets the same code.
  /// </summary>
  public class InvalidTokenException : TokenSecurityException
  {
    public InvalidTokenException()
    {
      // Each constructor sets the code, so it does not depend on which constructor is used.
      ErrCode = 80001003;
    }

    /// <param name="message">The error message that explains the reason for the exception.</param>
    public InvalidTokenException(string message) : base(message)
    {
      ErrCode = 80001003;
    }

    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public InvalidTokenException(string message, Exception innerException) : base(message, innerException)
    {
      ErrCode = 80001003;
    }
  }
}
