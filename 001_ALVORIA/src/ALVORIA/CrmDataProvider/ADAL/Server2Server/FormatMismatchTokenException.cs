using System.Security;
using System;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
  /// <summary>
  /// Token error for a token in the wrong format; every constructor sets the same code.
  /// </summary>
  public class FormatMismatchTokenException : TokenSecurityException
  {
    public FormatMismatchTokenException()
    {
      // Each constructor sets the code, since the base constructors leave it unset.
      ErrCode = 80001002;
    }

    /// <param name="message">The error message that explains the reason for the exception.</param>
    public FormatMismatchTokenException(string message) : base(message)
    {
      ErrCode = 80001002;
    }

    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public FormatMismatchTokenException(string message, Exception innerException) : base(message, innerException)
    {
      ErrCode = 80001002;
    }
  }
}
