/*
 * LicenseResult holds the outcome of a license check so it can be serialized and passed around:
 * granted counts per license model, the required count, key and product details, expiry dates and
 * flags, an overall state with a message, and the license and user access types. Each public
 * property is a plain get/set over a private field, with no validation and no link between fields.
 * The four DateTime values are not data members themselves; private long wrappers named after them
 * carry them as UTC ticks. A new instance starts invalid with an empty message, and
 * InvalidateLicense puts the state back to invalid.
 */
using System;
using System.Runtime.Serialization;

namespace ALVORIA.CrmDataProvider.Licensing
{
    /// <summary>
    /// With both attributes, DataContractSerializer writes only the members marked DataMember,
    /// while field-based serializers that honour Serializable write the private fields, including
    /// the DateTime fields directly.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class LicenseResult
    {
        /// <summary>
        /// The granted counts start at zero until something sets them; the setters accept any int,
        /// including negative values.
        /// </summary>
        private int m_GrantedPerDeviceLicences = 0;
        private int m_GrantedPerUserLicences = 0;
        private int m_GrantedPerSiteLicences = 0;
        private int m_GrantedNumberOfReadOnlyLicences = 0;
        private int m_GrantedADBasedLicences = 0;
        private string m_GrantedLicensedBU;
        private string m_GrantedLicensedBUFriendlyName;
        private int m_GrantedLicences;
        private int m_RequiredLicences;
        /// <summary>
        /// This initializer gives a new object a non-null LicenseRequestInfo, but the setter
        /// accepts null and DataContractSerializer does not run field initializers or the
        /// constructor when it deserializes.
        /// </summary>
        private LicenseRequiredInformation lri = new LicenseRequiredInformation();
        private string m_LicenseKey;
        private string m_ProductName;
        private string m_LicenseModellDescription;
        /// <summary>
        /// These DateTime fields default to DateTime.MinValue with Kind Unspecified; the tick
        /// wrappers below convert them with ToUniversalTime, which treats an Unspecified value as
        /// local time.
        /// </summary>
        private System.DateTime m_LicenseExpirationDate;
        private System.DateTime m_MaintainanceExpirationDate;
        private bool m_LicenseExpired = false;
        private bool m_MaintainanceExpired = false;
        private bool m_TrialExpired = false;
        /// <summary>
        /// No initializer here, so the constructor sets the state; for a deserialized object it
        /// comes from the payload, and an absent member leaves 0, which is valid.
        /// </summary>
        private eLicenseStates m_LicenseState;
        private string m_LicenseMessage;
        /// <summary>
        /// Not set by the constructor, so a new instance reads legacyLicense, the 0 member of each
        /// of the three enums below.
        /// </summary>
        private eLicenseType m_LicenseType;
        private eUserAccessStatus m_UserAccessState;
        private eUserAccessType m_UserAccessType;
        private string m_ClientDeviceName;
        private System.DateTime m_ApplicationDirectoryTS;
        private System.DateTime m_ApplicationBuildTS;

        /// <summary>
        /// These defaults hold only for objects created with new; a deserialized object gets its
        /// state from the serialized members.
        /// </summary>
        public LicenseResult()
        {
            m_LicenseState = eLicenseStates.invalid;
            m_LicenseMessage = string.Empty;
        }

        [DataMember]
        public int GrantedPerDeviceLicences
        {
            get
            {
                var tmp = m_GrantedPerDeviceLicences;
                return tmp;
            }
            set
            {
                m_GrantedPerDeviceLicences = value;
            }
        }

        [DataMember]
        public int GrantedPerUserLicences
        {
            get
            {
                var tmp = m_GrantedPerUserLicences;
                return tmp;
            }
            set
            {
                m_GrantedPerUserLicences = value;
            }
        }

        [DataMember]
        public int GrantedPerSiteLicences
        {
            get
            {
                var tmp = m_GrantedPerSiteLicences;
                return tmp;
            }
            set
            {
                m_GrantedPerSiteLicences = value;
            }
        }

        [DataMember]
        public int GrantedNumberOfReadOnlyLicences
        {
            get
            {
                var tmp = m_GrantedNumberOfReadOnlyLicences;
                return tmp;
            }
            set
            {
                m_GrantedNumberOfReadOnlyLicences = value;
            }
        }

        [DataMember]
        public int GrantedADBasedLicences
        {
            get
            {
                var tmp = m_GrantedADBasedLicences;
                return tmp;
            }
            set
            {
                m_GrantedADBasedLicences = value;
            }
        }

        [DataMember]
        public string GrantedLicensedBU
        {
            get
            {
                var tmp = m_GrantedLicensedBU;
                return tmp;
            }
            set
            {
                m_GrantedLicensedBU = value;
            }
        }

        [DataMember]
        public string GrantedLicensedBUFriendlyName
        {
            get
            {
                var tmp = m_GrantedLicensedBUFriendlyName;
                return tmp;
            }
            set
            {
                m_GrantedLicensedBUFriendlyName = value;
            }
        }

        /// <summary>
        /// GrantedLicences is stored separately from the per-model counts above; nothing in this
        /// class sums or checks them against each other.
        /// </summary>
        [DataMember]
        public int GrantedLicences
        {
            get
            {
                var tmp = m_GrantedLicences;
                return tmp;
            }
            set 
            { 
                m_GrantedLicences = value; 
            }
        }

        /// <summary>
        /// Nothing in this class compares RequiredLicences with GrantedLicences; that comparison is
        /// left to the caller.
        /// </summary>
        [DataMember]
        public int RequiredLicences
        {
            get
            {
                var tmp = m_RequiredLicences;
                return tmp;
            }
            set
            {
                m_RequiredLicences = value;
            }
        }

        /// <summary>
        /// Serialized under the property name LicenseRequestInfo, not the field name lri.
        /// </summary>
        [DataMember]
        public LicenseRequiredInformation LicenseRequestInfo
        {
            get
            {
                var tmp = lri;
                return tmp;
            }
            set
            {
                lri = value;
            }
        }

        [DataMember]
        public string LicenseKey
        {
            get
            {
                var tmp = m_LicenseKey;
                return tmp;
            }
            set
            {
                m_LicenseKey = value;
            }
        }

        [DataMember]
        public string ProductName
        {
            get
            {
                var tmp = m_ProductName;
                return tmp;
            }
            set
            {
                m_ProductName = value;
            }
        }

        [DataMember]
        public string LicenseModellDescription
        {
            get
            {
                var tmp = m_LicenseModellDescription;
                return tmp;
            }
            set
            {
                m_LicenseModellDescription = value;
            }
        }

        /// <summary>
        /// Not a data member; it travels through the private _licenseExpirationDate wrapper under
        /// the same contract name.
        /// </summary>
        public System.DateTime LicenseExpirationDate
        {
            get
            {
                var tmp = m_LicenseExpirationDate;
                return tmp;
            }
            set
            {
                m_LicenseExpirationDate = value;
            }
        }

        /// <summary>
        /// we'll always save DateTime values from .net in an UCT time-format so that it doesn't matter in which time-zone the value was written.
        /// so we need to add a wrapper for the serialization based on long-value
        /// </summary>
        [DataMember(Name = "LicenseExpirationDate")]
        private long _licenseExpirationDate
        {
            get
            {
                // For example, a local 10:00 value on a machine at UTC+2 is written as the ticks
                // of 08:00 UTC.
                return LicenseExpirationDate.ToUniversalTime().Ticks;
            }
            set
            {
                // A value read back has Kind Utc and is not converted to local time, so the
                // example above reads back as 08:00 Utc rather than the original 10:00 local.
                LicenseExpirationDate = new DateTime(value, DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Same pattern as LicenseExpirationDate: serialized only through the private
        /// _maintainanceExpirationDate tick wrapper.
        /// </summary>
        public System.DateTime MaintainanceExpirationDate
        {
            get
            {
                var tmp = m_MaintainanceExpirationDate;
                return tmp;
            }
            set
            {
                m_MaintainanceExpirationDate = value;
            }
        }

        /// <summary>
        /// we'll always save DateTime values from .net in an UCT time-format so that it doesn't matter in which time-zone the value was written.
        /// so we need to add a wrapper for the serialization based on long-value
        /// </summary>
        [DataMember(Name = "MaintainanceExpirationDate")]
        private long _maintainanceExpirationDate
        {
            get
            {
                return MaintainanceExpirationDate.ToUniversalTime().Ticks;
            }
            set
            {
                MaintainanceExpirationDate = new DateTime(value, DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// The three expired flags are stored on their own; nothing here derives them from the
        /// expiration dates, so they can disagree with those dates.
        /// </summary>
        [DataMember]
        public bool LicenseExpired
        {
            get
            {
                var tmp = m_LicenseExpired;
                return tmp;
            }
            set
            {
                m_LicenseExpired = value;
            }
        }

        [DataMember]
        public bool MaintainanceExpired
        {
            get
            {
                var tmp = m_MaintainanceExpired;
                return tmp;
            }
            set
            {
                m_MaintainanceExpired = value;
            }
        }

        [DataMember]
        public bool TrialExpired
        {
            get
            {
                var tmp = m_TrialExpired;
                return tmp;
            }
            set
            {
                m_TrialExpired = value;
            }
        }

        /// <summary>
        /// Stored as set; nothing here derives it from the expired flags or the dates.
        /// </summary>
        [DataMember]
        public eLicenseStates LicenseState
        {
            get
            {
                var tmp = m_LicenseState;
                return tmp;
            }
            set
            {
                m_LicenseState = value;
            }
        }

        [DataMember]
        public string LicenseMessage
        {
            get
            {
                var tmp = m_LicenseMessage;
                return tmp;
            }
            set
            {
                m_LicenseMessage = value;
            }
        }

        [DataMember]
        public eLicenseType LicenseType
        {
            get
            {
                var tmp = m_LicenseType;
                return tmp;
            }
            set
            {
                m_LicenseType = value;
            }
        }

        [DataMember]
        public eUserAccessStatus UserAccessState
        {
            get
            {
                var tmp = m_UserAccessState;
                return tmp;
            }
            set
            {
                m_UserAccessState = value;
            }
        }

        [DataMember]
        public eUserAccessType UserAccessType
        {
            get
            {
                var tmp = m_UserAccessType;
                return tmp;
            }
            set
            {
                m_UserAccessType = value;
            }
        }

        [DataMember]
        public string ClientDeviceName
        {
            get
            {
                var tmp = m_ClientDeviceName;
                return tmp;
            }
            set
            {
                m_ClientDeviceName = value;
            }
        }

        /// <summary>
        /// Serialized only through _applicationDirectoryTS, using the same UTC tick conversion as
        /// the expiry dates.
        /// </summary>
        public System.DateTime ApplicationDirectoryTS
        {
            get
            {
                var tmp = m_ApplicationDirectoryTS;
                return tmp;
            }
            set
            {
                m_ApplicationDirectoryTS = value;
            }
        }

        /// <summary>
        /// we'll always save DateTime values from .net in an UCT time-format so that it doesn't matter in which time-zone the value was written.
        /// so we need to add a wrapper for the serialization based on long-value
        /// </summary>
        [DataMember(Name = "ApplicationDirectoryTS")]
        private long _applicationDirectoryTS
        {
            get
            {
                return ApplicationDirectoryTS.ToUniversalTime().Ticks;
            }
            set
            {
                ApplicationDirectoryTS = new DateTime(value, DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Serialized only through _applicationBuildTS, using the same UTC tick conversion.
        /// </summary>
        public System.DateTime ApplicationBuildTS
        {
            get
            {
                var tmp = m_ApplicationBuildTS;
                return tmp;
            }
            set
            {
                m_ApplicationBuildTS = value;
            }
        }

        /// <summary>
        /// we'll always save DateTime values from .net in an UCT time-format so that it doesn't matter in which time-zone the value was written.
        /// so we need to add a wrapper for the serialization based on long-value
        /// </summary>
        [DataMember(Name = "ApplicationBuildTS")]
        private long _applicationBuildTS
        {
            get
            {
                return ApplicationBuildTS.ToUniversalTime().Ticks;
            }
            set
            {
                ApplicationBuildTS = new DateTime(value, DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Only LicenseState changes; counts, flags, message and dates keep their values.
        /// </summary>
        public void InvalidateLicense()
        {
            LicenseState = eLicenseStates.invalid;
        }

        /// <summary>
        /// Without a DataContract attribute on the enum, DataContractSerializer writes members by
        /// name, so renaming one changes the serialized form, while the explicit numbers fix what
        /// binary or integer storage sees.
        /// </summary>
        public enum eLicenseStates
        {
            valid = 0,
            /// <summary>
            /// invalid is 1, not 0, so an enum field left at its default reads as valid rather than
            /// invalid.
            /// </summary>
            invalid = 1,
            trial = 2,
            undefined = 3,
            unreadable = 4,
        }


        /// <summary>
        /// legacyLicense is 0 here and in both access enums below, so any of these fields left
        /// unset reads as legacyLicense.
        /// </summary>
        public enum eLicenseType
        {
            legacyLicense = 0,
            perUser = 1,
            perSite = 2,
            perSiteIgnoreReadOnly = 3,
            perDevice = 4,
        }


        /// <summary>
        /// Stored next to LicenseState and set independently of it; nothing here links the two.
        /// </summary>
        public enum eUserAccessStatus
        {
            legacyLicense = 0,
            accessPossible = 1,
            accessDenied = 2,
        }


        /// <summary>
        /// Stored independently of UserAccessState, so readOnly or fullAccess can sit alongside
        /// accessDenied.
        /// </summary>
        public enum eUserAccessType
        {
            legacyLicense = 0,
            readOnly = 1,
            fullAccess = 2,
        }
    }

}
