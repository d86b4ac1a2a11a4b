/*
 * Holds the licence requirements and the current user's and device's licence state as one
 * data-contract object, and converts it to and from JSON text. Only members marked as data members
 * travel in the JSON. The two timestamps are sent as UTC tick counts through private long
 * properties. One static DataContractJsonSerializer is shared by the string-to-object cast and by
 * ToJsonStringUTF8.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ALVORIA.CrmDataProvider.Licensing
{

    [System.Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public sealed class LicenseRequiredInformation
    {
        /// <summary>
        /// Based on int, so the JSON carries the number: CRM is 0 and Azure is 1.
        /// </summary>
        public enum eLicenseSource : int { CRM = 0, Azure = 1 };

        /// <summary>
        /// Data-contract deserialization builds the object without running this constructor or the
        /// property initializers below. A value missing from the JSON therefore ends up as the
        /// type's default, such as 0 or null, and not as the value set here.
        /// </summary>
        public LicenseRequiredInformation()
        {
            // Required counts start at int.MaxValue, so a new object asks for more licences than
            // any real count can meet until real figures are filled in.
            this.RequiredPerDeviceLicences = int.MaxValue;
            this.RequiredPerUserLicences = int.MaxValue;
            this.RequiredPerSiteLicences = int.MaxValue;
            // new Guid() is Guid.Empty, so the organization ID starts as that Guid's string form.
            Guid unknown = new Guid();
            this.RequiredLicensedBU = "Unknown";
            this.RequiredOrganizationID = unknown.ToString();
            this.RequiredLicensedBUFriendlyName = "Unknown";
            this.ApplicationDirectoryTS = DateTime.MinValue;
            this.ApplicationBuildTS = DateTime.MaxValue;
            this.CrmIsOffline = false;
            // Null here leaves it open whether the licence is per-user, which is different from
            // false.
            this.IsPerUserLicense = new Nullable<bool>();
            this.LicenseSource = eLicenseSource.CRM;
            this.IsInvalid = false;
            this.PerUserLicenseFieldSchemaName = null;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public eLicenseSource LicenseSource { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FloatingLicenses { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequiredPerDeviceLicences { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequiredPerUserLicences { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequiredPerSiteLicences { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequiredNumberOfReadOnlyLicences { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequiredNumberOfPerUserReadOnlyLicences { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RequiredLicensedBU { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RequiredOrganizationID { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RequiredLicensedBUFriendlyName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<string> AllowedDeviceList { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserDeviceName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<string> AllowedADBasedUsers { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequiredADBasedLicences { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ADBasedUserIdentity { get; set; }

        /// <summary>
        /// Has no data-member attribute, so it is written and read only through
        /// _applicationDirectoryTS below.
        /// </summary>
        public DateTime ApplicationDirectoryTS { get; set; }

        /// <summary>
        /// The private property is published under the public property's name, so the JSON key
        /// stays "ApplicationDirectoryTS" while the value is a long.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "ApplicationDirectoryTS")]
        private long _applicationDirectoryTS
        {
            get
            {
                // The value is converted to UTC first. For example, 10:00 local time at UTC+2 is
                // stored as the ticks of 08:00 UTC.
                return this.ApplicationDirectoryTS.ToUniversalTime().Ticks;
            }
            set
            {
                // A value read back always has Kind Utc. For example, 864000000000 ticks, which is
                // one day, becomes 0001-01-02 00:00 UTC.
                this.ApplicationDirectoryTS = new DateTime(value, System.DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Serialized the same way as ApplicationDirectoryTS, through _applicationBuildTS.
        /// </summary>
        public DateTime ApplicationBuildTS { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "ApplicationBuildTS")]
        private long _applicationBuildTS
        {
            get
            {
                return this.ApplicationBuildTS.ToUniversalTime().Ticks;
            }
            set
            {
                this.ApplicationBuildTS = new DateTime(value, System.DateTimeKind.Utc);
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseKey { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SubscriptionNumber { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CurrentUserReadOnlyState { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CurrentUserHasPerUserAccess { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CrmIsOffline { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> IsPerUserLicense { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Version CrmVersion { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsInvalid { get; set; } = false;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string JsonLicenseMessage { get; set; } = null;

        /// <summary>
        /// What the directory (MS Graph) reported while the licence information was read.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GraphMessage { get; set; } = null;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PerUserLicenseFieldSchemaName { get; set; } = null;

        /// <summary>
        /// Has no data-member attribute, so it is never written to JSON and is always null on an
        /// object read from JSON.
        /// </summary>
        public CrmDataProvider.PerfectCoding.IDebugDataExtensionBase IDebugDataExtensionBasePassthrough { get; set; } = null;

        /// <summary>
        /// Created once and shared by every conversion in both directions.
        /// </summary>
        private static System.Runtime.Serialization.Json.DataContractJsonSerializer jsonSerializer =
            new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(LicenseRequiredInformation));

        /// <summary>
        /// Deserializes input json with this class
        /// </summary>
        /// <param name="inJson"></param>
        public static explicit operator LicenseRequiredInformation(String inJson)
        {
            // Encodes the string as UTF-8 bytes and reads them back as an object. A null string
            // makes Encoding.GetBytes throw, and JSON that does not match the contract makes
            // ReadObject throw.
            return (LicenseRequiredInformation)LicenseRequiredInformation.jsonSerializer.ReadObject(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(inJson)));
        }

        /// <summary>
        /// Serializes itself into json
        /// </summary>
        public String ToJsonStringUTF8()
        {
            String retVal = default;
            using (System.IO.MemoryStream jsonData = new System.IO.MemoryStream())
            {
                // After writing, the stream's Position equals the number of bytes written, so that
                // count marks the end of the JSON.
                LicenseRequiredInformation.jsonSerializer.WriteObject(jsonData, this);
                // Decodes exactly the bytes written, from offset 0 up to Position, as UTF-8 text.
                retVal = System.Text.Encoding.UTF8.GetString(jsonData.ToArray(), 0, (int)jsonData.Position);
            }
            return retVal;
        }

    }
}
