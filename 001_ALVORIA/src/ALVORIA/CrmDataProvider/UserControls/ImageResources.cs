using System.Drawing;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Images of the connection control. The image resources are not in the repository; each is a
    /// blank placeholder of the size the control shows.
    /// </summary>
    internal static class ImageResources
    {
        internal static Image CancelImage()
        {
            return new Bitmap(16, 16);
        }
    }
}
