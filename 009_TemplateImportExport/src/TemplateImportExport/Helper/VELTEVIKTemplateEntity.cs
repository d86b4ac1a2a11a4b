/*
 * Plain data holder for a template record: its name, group and entity with their display names,
 * and its Guid.
 */
using System;

namespace TemplateImportExport.Helper
{
    public class VELTEVIKTemplateEntity
    {
        public string Name { get; set; }

        public string Group { get; set; }

        public string GroupDisplayName { get; set; }

        public string EntityName { get; set; }

        public string EntityDisplayName { get; set; }

        public Guid ID { get; set; }
    }
}
