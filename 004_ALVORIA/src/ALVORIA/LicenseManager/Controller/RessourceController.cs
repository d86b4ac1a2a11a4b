using System.Text;

using System.Resources;

using System.Reflection;

using ALVORIA.LicenseManager.Controller;

namespace ALVORIA.LicenseManager.Controller
{
    public class RessourceController
    {

        /// <summary>
        /// The base name is fixed. A resource missing under it returns null rather than throwing.
        /// </summary>
        internal static ResourceManager resourceManager = new ResourceManager("Core.Licensing.Ressources", Assembly.GetExecutingAssembly());

        /// <summary>
        /// retourne un string de la ressource
        /// </summary>
        /// <param name="strName">nom de la propriété</param>
        public static string GetString(string strName)
        {
            return resourceManager.GetString(strName);
        }

        /// <summary>
        /// retourne un Image de la ressource
        /// </summary>
        /// <param name="strName">nom de la propriété</param>
        public static System.Drawing.Image GetImage(string strName)
        {
            // The cast throws if the named resource exists but is not an Image.
            return (System.Drawing.Image)resourceManager.GetObject(strName);
        }
    }
}
