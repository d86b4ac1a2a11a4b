using System;

namespace ALVORIA.MSGraphAPI
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// The exception with its inner exceptions and stack traces, for the debug log.
        /// </summary>
        internal static string ExceptionDetail(this Exception inException)
        {
            return inException?.ToString() ?? string.Empty;
        }
    }
}
