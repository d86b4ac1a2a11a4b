/*
 * Outcome of an import: an overall success flag and one error text per template key, with the map
 * starting out empty.
 */
using System.Collections.Generic;

namespace TemplateImportExport.Helper
{
    public class TemplateImportResult
    {
        public bool GlobalSuccess { get; set; }

        public Dictionary<string, string> TemplatesWithErrors { get; set; }

        public TemplateImportResult()
        {
            TemplatesWithErrors = new Dictionary<string, string>();
        }

        public bool Cancelled { get; private set; }

        /// <summary>
        /// Each read builds a new instance, and this is the only place that sets Cancelled.
        /// </summary>
        public static TemplateImportResult CancelledResult
        {
            get { return new TemplateImportResult() { Cancelled = true, GlobalSuccess = false }; }
        }
    }
}
