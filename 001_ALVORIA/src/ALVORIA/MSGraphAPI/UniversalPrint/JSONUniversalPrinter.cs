/*
 * Holds one printer as the serializer reads it from JSON, with no logic of its own. Each
 * DataMember uses its property name as the JSON key, so keys match case-sensitively: "displayName"
 * matches but "DisplayName" does not. Keys absent from the input leave strings and nested objects
 * null and the three flags false.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract()]
    public class JSONUniversalPrinter
    {
        private string idValue;

        private string nameValue;

        private string displayNameValue;

        private string manufacturerValue;

        private string modelValue;

        /// <summary>
        /// isAcceptingJobs and acceptingJobs are separate keys with separate fields. Nothing here
        /// reconciles them, so a payload that carries only one leaves the other false.
        /// </summary>
        private bool isAcceptingJobsValue;

        private bool acceptingJobsValue;

        /// <summary>
        /// Timestamps stay as the raw JSON strings and nothing here parses them, so callers that
        /// compare or sort dates must convert them first.
        /// </summary>
        private string registeredDateTimeValue;

        private string lastSeenDateTimeValue;

        /// <summary>
        /// A false value here cannot be told apart from a missing "isShared" key.
        /// </summary>
        private bool isSharedValue;

        /// <summary>
        /// The "status" and "location" JSON objects are read into Status and Location instances, or
        /// left null when the key is missing or holds null.
        /// </summary>
        private Status statusValue;

        private Location locationValue;

        [DataMember]
        public string id
        {
            get
            {
                return idValue;
            }
            // Setters store the value as given, with no validation, so a null or empty id is
            // accepted.
            set
            {
                idValue = value;
            }
        }

        [DataMember]
        public string name
        {
            get
            {
                return nameValue;
            }
            set
            {
                nameValue = value;
            }
        }

        [DataMember]
        public string displayName
        {
            get
            {
                return displayNameValue;
            }
            set
            {
                displayNameValue = value;
            }
        }

        [DataMember]
        public string manufacturer
        {
            get
            {
                return manufacturerValue;
            }
            set
            {
                manufacturerValue = value;
            }
        }

        [DataMember]
        public string model
        {
            get
            {
                return modelValue;
            }
            set
            {
                modelValue = value;
            }
        }

        [DataMember]
        public bool isAcceptingJobs
        {
            get
            {
                return isAcceptingJobsValue;
            }
            set
            {
                isAcceptingJobsValue = value;
            }
        }

        [DataMember]
        public bool acceptingJobs
        {
            get
            {
                return acceptingJobsValue;
            }
            set
            {
                acceptingJobsValue = value;
            }
        }

        [DataMember]
        public string registeredDateTime
        {
            get
            {
                return registeredDateTimeValue;
            }
            set
            {
                registeredDateTimeValue = value;
            }
        }

        [DataMember]
        public string lastSeenDateTime
        {
            get
            {
                return lastSeenDateTimeValue;
            }
            set
            {
                lastSeenDateTimeValue = value;
            }
        }

        [DataMember]
        public bool isShared
        {
            get
            {
                return isSharedValue;
            }
            set
            {
                isSharedValue = value;
            }
        }

        [DataMember]
        public Status status
        {
            get
            {
                return statusValue;
            }
            set
            {
                statusValue = value;
            }
        }

        /// <summary>
        /// The Location instance is held by reference, so changing it through this property changes
        /// it for every holder of the same object.
        /// </summary>
        [DataMember]
        public Location location
        {
            get
            {
                return locationValue;
            }
            set
            {
                locationValue = value;
            }
        }
    }
}
