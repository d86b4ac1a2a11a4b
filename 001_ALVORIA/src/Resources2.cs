[System.Diagnostics.DebuggerNonUserCode]
[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class Resources2 {
    private static System.Resources.ResourceManager resourceMan;
    private static System.Globalization.CultureInfo resourceCulture;
    internal static System.Resources.ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new System.Resources.ResourceManager(ResourceLookup.GetString(-1282661869), typeof(Resources2).Assembly);
        }
        return resourceMan;
    }
    internal static System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    internal static void SetCulture(System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }
    internal static System.Drawing.Icon GetIcon() {
        return (System.Drawing.Icon)GetResourceManager().GetObject(ResourceLookup.GetString(-1282661858), resourceCulture);
    }
    internal static System.Drawing.Bitmap GetBitmap() {
        return (System.Drawing.Bitmap)GetResourceManager().GetObject(ResourceLookup.GetString(-1282661660), resourceCulture);
    }
}
