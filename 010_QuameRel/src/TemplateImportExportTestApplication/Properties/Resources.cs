using System.Drawing;
using System.Globalization;
using System.Linq;

namespace TemplateImportExportTestApplication.Properties
{
    /// <summary>
    /// The message box icons. No .resx ships with the code, so each named image is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManagerPlaceholder resourceMan = new ResourceManagerPlaceholder();

        internal static System.Resources.ResourceManager ResourceManager
        {
            get { return resourceMan; }
        }

        private class ResourceManagerPlaceholder : System.Resources.ResourceManager
        {
            private static readonly string[] ImageNames =
            {
                "Icon_PlainSeries_DeleteCross_Normal_48x48",
                "Icon_PlainSeries_InfoButton_Normal_48x48",
                "Icon_PlainSeries_WarningTriangle_Normal_48x48",
                "Icon_PlainSeries_ProhibitionSign_Normal_48x48",
                "Icon_PlainSeries_Questionmark_Button_Normal_48x48"
            };

            public override object GetObject(string name, CultureInfo culture)
            {
                return ImageNames.Contains(name) ? new Bitmap(48, 48) : null;
            }

            public override object GetObject(string name)
            {
                return GetObject(name, null);
            }
        }
    }
}
