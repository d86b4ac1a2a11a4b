/*
 * Forwards resource lookups by name to the TemplateImportExportTestApplication resource manager
 * and returns its object unchanged.
 */
namespace QuameRel.Properties.Resources
{
    internal class ResourceManager
    {
        internal static object GetObject(string resource)
        {
            return TemplateImportExportTestApplication.Properties.Resources.ResourceManager.GetObject(resource);
        }
    }
}
