/*
 * Exposes the strings and images stored under the
 * "TelephoneIntegrationServerConfig.language.Language" resources of the executing assembly through
 * one shared ResourceManager, which resolves lookups for the current UI culture.
 */
using System.Reflection;
using System.Resources;

public sealed class ResourceLookup {

    internal static global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager("TelephoneIntegrationServerConfig.language.Language", Assembly.GetExecutingAssembly());

    public static string GetString(string resourceName) {
        return resourceManager.GetString(resourceName);
    }

    public static global::System.Drawing.Image GetImage(string resourceName) {
        // A resource that is not an Image makes this cast throw InvalidCastException.
        return (global::System.Drawing.Image)resourceManager.GetObject(resourceName);
    }
}
