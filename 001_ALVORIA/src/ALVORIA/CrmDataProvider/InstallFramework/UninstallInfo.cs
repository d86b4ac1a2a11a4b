using System;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
    /// <summary>
    /// Contains "storage" information retrieved when a uninstall operation has begun
    /// I.e. Temp Storage
    /// </summary>
    [Serializable()]
    public class UninstallInfo
    {
        /// <summary>
        /// Version of the installed product.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Name of the installed product.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Full path to the MSIExec uninstall.
        /// </summary>
        public string UninstallString { get; set; }

        /// <summary>
        /// Major version of the installed product.
        /// </summary>
        public int? VersionMajor { get; set; }

        /// <summary>
        /// Minor version of the installed product.
        /// </summary>
        public int? VersionMinor { get; set; }

        /// <summary>
        /// Registry name of the uninstall registry entry.
        /// </summary>
        public string UninstallRegistry { get; set; }

        /// <summary>
        /// This is here for legacy reasons, but removed for this version
        /// </summary>
        public string UninstallMessage { get; set; }

        /// <summary>
        /// This is here for legacy reasons, but removed for this version
        /// </summary>
        public string UninstallWarning { get; set; }


        /// <summary>
        /// String representation of this instance.
        /// </summary>
        /// <returns>String representation of this instance.</returns>
        public override string ToString()
        {
            // A null ProductName with a version gives just " (vX)", and with no version returns
            // null.
            string lInfo = this.ProductName;

            if (!String.IsNullOrEmpty(this.Version))
            {
                lInfo += " (v" + this.Version + ")";
            }
            return lInfo;

        }

        /// <summary>
        /// Serialize Object of this type
        /// </summary>
        /// <returns>Serialized Object</returns>
        public String Serialize()
        {
            // XML is Base64-wrapped so it can be stored as a single plain string, for example in
            // the registry.
            MemoryStream lMemoryStream = new MemoryStream();
            XmlSerializer lSerializer = new XmlSerializer(typeof(UninstallInfo));

            lSerializer.Serialize(lMemoryStream, this);

            return Convert.ToBase64String(lMemoryStream.ToArray());
        }

        /// <summary>
        /// Deserialize an object of this type.
        /// </summary>
        /// <param name="inObject">A Serialized object of this type.</param>
        /// <returns>Deserialized object of this type.</returns>
        public static UninstallInfo Deserialize(String inObject)
        {
            byte[] lByteStream = Convert.FromBase64String(inObject);
            XmlSerializer lSerializer = new XmlSerializer(typeof(UninstallInfo));
            // DTDs are prohibited and no resolver is set, so the stored text cannot pull in
            // external entities while being read back.
            XmlReaderSettings lSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

            // Throws FormatException on invalid Base64 and InvalidOperationException on XML that
            // does not match UninstallInfo.
            using (XmlReader lReader = XmlReader.Create(new MemoryStream(lByteStream), lSettings))
            {
                return (UninstallInfo)lSerializer.Deserialize(lReader);
            }
        }

    }
}
