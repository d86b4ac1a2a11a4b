/*
 * Event data for a finished template import: a success flag and a string dictionary of templates
 * with errors.
 */
namespace QuameRel {
    using System;
    using System.Collections.Generic;

    public class TemplateImportFinishedEventArgs : EventArgs {
        public Dictionary<string, string> TemplatesWithErrors { get; private set; }
        public bool Successfull { get; private set; }
        public TemplateImportFinishedEventArgs(bool successfull, Dictionary<string, string> templatesWithErrors) {
            this.Successfull = successfull;
            // Keeps the caller's dictionary reference rather than a copy, so null stays null and
            // later changes by the caller show through.
            this.TemplatesWithErrors = templatesWithErrors;
        }
    }
}
