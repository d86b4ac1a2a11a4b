/*
 * Holds a printer's place as the serializer reads it from JSON, using each property name as its
 * JSON key. Almost every member is typed object, so it takes whatever the serializer builds from
 * the JSON value, and callers must check the runtime type before using it. Three members are
 * List<object> and take JSON arrays. A key that is missing from the input or set to JSON null
 * leaves its member null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract()]
    public class Location
    {
        /// <summary>
        /// Latitude, longitude and altitude are stored untyped like the rest, so this class
        /// enforces no numeric range or unit.
        /// </summary>
        private object latitudeValue;

        private object longitudeValue;

        /// <summary>
        /// Only the exact key "altitudeInMeters" matches. A key with different casing is ignored,
        /// and the member stays null.
        /// </summary>
        private object altitudeInMetersValue;

        private object streetAddressValue;

        /// <summary>
        /// subunit, organization and subdivision take JSON arrays. An empty array gives an empty
        /// list but a missing key gives null, so callers need both checks.
        /// </summary>
        private List<object> subunitValue;

        private object cityValue;

        private object postalCodeValue;

        private object siteValue;

        private object buildingValue;

        /// <summary>
        /// floorNumber and floor are distinct keys with distinct fields, and nothing copies one
        /// into the other.
        /// </summary>
        private object floorNumberValue;

        private object floorValue;

        private object floorDescriptionValue;

        /// <summary>
        /// roomNumber is untyped, so it holds a number or a string depending on how the JSON writes
        /// it, and comparisons must allow for both.
        /// </summary>
        private object roomNumberValue;

        private object roomNameValue;

        private object roomDescriptionValue;

        private List<object> organizationValue;

        private List<object> subdivisionValue;

        private object stateOrProvinceValue;

        private object countryOrRegionValue;

        /// <summary>
        /// Setters store the value as given and make no checks, so any object can be assigned,
        /// including one of an unrelated type.
        /// </summary>
        [DataMember]
        public object latitude
        {
            get
            {
                return latitudeValue;
            }
            set
            {
                latitudeValue = value;
            }
        }

        [DataMember]
        public object longitude
        {
            get
            {
                return longitudeValue;
            }
            set
            {
                longitudeValue = value;
            }
        }

        [DataMember]
        public object altitudeInMeters
        {
            get
            {
                return altitudeInMetersValue;
            }
            set
            {
                altitudeInMetersValue = value;
            }
        }

        [DataMember]
        public object streetAddress
        {
            get
            {
                return streetAddressValue;
            }
            set
            {
                streetAddressValue = value;
            }
        }

        /// <summary>
        /// The list reference is kept as passed in, not copied, so later changes to the caller's
        /// list show up here.
        /// </summary>
        [DataMember]
        public List<object> subunit
        {
            get
            {
                return subunitValue;
            }
            set
            {
                subunitValue = value;
            }
        }

        [DataMember]
        public object city
        {
            get
            {
                return cityValue;
            }
            set
            {
                cityValue = value;
            }
        }

        [DataMember]
        public object postalCode
        {
            get
            {
                return postalCodeValue;
            }
            set
            {
                postalCodeValue = value;
            }
        }

        [DataMember]
        public object site
        {
            get
            {
                return siteValue;
            }
            set
            {
                siteValue = value;
            }
        }

        [DataMember]
        public object building
        {
            get
            {
                return buildingValue;
            }
            set
            {
                buildingValue = value;
            }
        }

        [DataMember]
        public object floorNumber
        {
            get
            {
                return floorNumberValue;
            }
            set
            {
                floorNumberValue = value;
            }
        }

        [DataMember]
        public object floor
        {
            get
            {
                return floorValue;
            }
            set
            {
                floorValue = value;
            }
        }

        /// <summary>
        /// Description fields hold the JSON values as received; nothing here trims them or limits
        /// their length.
        /// </summary>
        [DataMember]
        public object floorDescription
        {
            get
            {
                return floorDescriptionValue;
            }
            set
            {
                floorDescriptionValue = value;
            }
        }

        [DataMember]
        public object roomNumber
        {
            get
            {
                return roomNumberValue;
            }
            set
            {
                roomNumberValue = value;
            }
        }

        [DataMember]
        public object roomName
        {
            get
            {
                return roomNameValue;
            }
            set
            {
                roomNameValue = value;
            }
        }

        [DataMember]
        public object roomDescription
        {
            get
            {
                return roomDescriptionValue;
            }
            set
            {
                roomDescriptionValue = value;
            }
        }

        [DataMember]
        public List<object> organization
        {
            get
            {
                return organizationValue;
            }
            set
            {
                organizationValue = value;
            }
        }

        [DataMember]
        public List<object> subdivision
        {
            get
            {
                return subdivisionValue;
            }
            set
            {
                subdivisionValue = value;
            }
        }

        [DataMember]
        public object stateOrProvince
        {
            get
            {
                return stateOrProvinceValue;
            }
            set
            {
                stateOrProvinceValue = value;
            }
        }

        /// <summary>
        /// countryOrRegion and stateOrProvince are untyped too, and nothing here normalises their
        /// case or format.
        /// </summary>
        [DataMember]
        public object countryOrRegion
        {
            get
            {
                return countryOrRegionValue;
            }
            set
            {
                countryOrRegionValue = value;
            }
        }
    }
}
