/*
 * One template chosen for import: id, name, and an overwrite action stored as a MemoryBoxResult
 * name.
 */
using System;

namespace TemplateImportExport.Helper
{
    public class TemplateInfo
    {
        public string Name { get; set; }

        public Guid ID { get; set; }

        public string Action { get; set; }
    }
}
