using System;
using System.Collections.Generic;

namespace IX.Fox
{
    /// <summary>
    /// The document types a print job upload may carry, by file extension.
    /// </summary>
    public static class SystemFileFox
    {
        public static readonly Dictionary<string, string> ValidMimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".pdf", "application/pdf" },
            { ".xps", "application/vnd.ms-xpsdocument" },
            { ".oxps", "application/oxps" },
        };
    }
}
