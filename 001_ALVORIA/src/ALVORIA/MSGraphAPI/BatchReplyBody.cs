using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// Reads the record of a batch reply body: a request for one user answers with that user.
    /// </summary>
    internal static class BatchReplyBody
    {
        internal static T FirstRecord<T>(IEnumerable<T> inContent) where T : class
        {
            return inContent?.FirstOrDefault();
        }
    }
}
