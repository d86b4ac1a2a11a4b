/*
 * A cache entry holding a licence SKU count, a user list, a creation time and a grace timestamp,
 * stored as an encrypted, zipped data-contract blob. SaveMS serializes the object, zips the XML
 * into one in-memory entry, base64-encodes the zip bytes, passes that text through Strings.Encrypt
 * and returns its UTF-8 bytes. Load reverses the chain and then keeps its input string in
 * Base64Cipher. Save base64-encodes SaveMS's bytes once more.
 */
using Core.Licensing;
using ALVORIA.CrmDataProvider.Compression;
using ALVORIA.MSGraphAPI;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AzureFunctions
{
    [DataContract]
    public class AFTeamMemberCacheItem
    {
        private static readonly DataContractSerializer _dcs = new DataContractSerializer(typeof(AFTeamMemberCacheItem));

        [DataMember]
        public DateTime CreatedOn { get; internal set; } = DateTime.Now;

        [DataMember]
        public DateTime GraceTimeStamp { get; internal set; } = DateTime.MinValue;

        [DataMember]
        internal List<User> _aadUPNs { get; set; } = null;

        /// <summary>
        /// Field initializers run only for objects created with new. DataContractSerializer skips
        /// constructors, so a loaded item takes its values from the stream.
        /// </summary>
        [DataMember]
        public SkuLicense SkuLicense { get; internal set; } = new SkuLicense() { OtherLicenseCount = 0, TeamLicenseCount = 0 };

        private string base_64_cipher = null;
        public string Base64Cipher { get { return base_64_cipher; } set { base_64_cipher = value; } }

        public string Save()
        {
            return Convert.ToBase64String(SaveMS().ToArray());
        }

        public MemoryStream SaveMS(bool encrypt = true)
        {
            using (var dataMemoryStream = new MemoryStream())
            {
                // Serializes object
                _dcs.WriteObject(dataMemoryStream, this);

                // WriteObject leaves the stream at its end, so rewinding lets Zip read the
                // serialized bytes from the start.
                if (dataMemoryStream.CanSeek)
                    dataMemoryStream.Seek(0, SeekOrigin.Begin);

                // Zips memory stream buffer (object serialization buffer)
                var outMemoryStream = ZipInMemory.Zip(dataMemoryStream, "zip_data_dcs", CompressionLevel.Optimal);

                if (outMemoryStream.CanSeek)
                    outMemoryStream.Seek(0, SeekOrigin.Begin);

                var cipherMemoryStream = default(MemoryStream);
                if (encrypt)
                {
                    var base64 = Convert.ToBase64String(outMemoryStream.ToArray());
                    base64 = Strings.Encrypt(base64);
                    cipherMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(base64));

                    if (cipherMemoryStream.CanSeek)
                        cipherMemoryStream.Seek(0, SeekOrigin.Begin);
                }
                return cipherMemoryStream;
            }
        }

        public static AFTeamMemberCacheItem Load(MemoryStream inData, bool encrypted = true)
        {
            // The whole buffer is decoded as UTF-8, whatever the stream's position, which matches
            // the text bytes that SaveMS produces.
            return Load(UnicodeEncoding.UTF8.GetString(inData.ToArray()), encrypted);
        }

        public static AFTeamMemberCacheItem Load(string inData, bool encrypted = true)
        {
            var inMemoryStream = default(MemoryStream);
            if (encrypted)
            {
                inMemoryStream = new MemoryStream(Convert.FromBase64String(Strings.Decrypt(inData)));
            }
            else
            {
                inMemoryStream = new MemoryStream(Convert.FromBase64String(inData));
            }

            // Only the first zip entry is read. An archive with no entries makes First throw
            // InvalidOperationException.
            var file = ZipInMemory.Unzip(inMemoryStream).First();
            var dataMemoryStream = new MemoryStream(file.Value);

            if (dataMemoryStream.CanSeek)
                dataMemoryStream.Seek(0, SeekOrigin.Begin);

            var outer = (AFTeamMemberCacheItem)_dcs.ReadObject(dataMemoryStream);
            // Holds the input exactly as given, which is the encrypted text when encrypted is
            // true.
            outer.Base64Cipher = inData;

            return outer;
        }
    }
}
