/*
 * Turns a JSON account-description document into an object whose properties mirror the JSON member
 * names. The static constructor builds one DataContractJsonSerializer before the type is first
 * used, and the explicit string conversion reuses it for every parse: it encodes the text as
 * UTF-8, wraps the bytes in a memory stream and reads the object back. Each property is a plain
 * get/set wrapper over its backing field, and the DataMember name on it is the exact JSON key it
 * binds to. Keys missing from the input leave their members at the default value: null for lists,
 * strings and object members, 0 for the ints and false for the bool.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace PrintNode.JSON
{
    [DataContract]
    public class JSONPrintNodeWhoAmI
    {
        /// <summary>
        /// Shared by every conversion, so the serializer is built once per process rather than once
        /// per parse.
        /// </summary>
        private static DataContractJsonSerializer roSerializer;

        static JSONPrintNodeWhoAmI()
        {
            // UseSimpleDictionaryFormat makes dictionaries read as plain JSON objects such as
            // {"k":"v"} rather than as arrays of key/value pairs.
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(JSONPrintNodeWhoAmI), new DataContractJsonSerializerSettings
            {
                UseSimpleDictionaryFormat = true
            });
            roSerializer = dataContractJsonSerializer;
        }

        private List<object> _apiKeys;
        private List<object> _tags;
        private bool _canCreateSubAccounts;
        private List<object> _childAccounts;
        private List<int> _connected;
        /// <summary>
        /// Typed as object so that any JSON value, including null, can be accepted here without a
        /// fixed contract type.
        /// </summary>
        private object _creatorEmail;
        private object _creatorRef;
        private object _credits;
        private string _email;
        private string _firstname;
        private int _id;
        private string _lastname;
        private int _numComputers;
        private List<string> _permissions;
        private string _state;
        private int _totalPrints;
        private List<object> _versions;
        /// <summary>
        /// Used as (JSONPrintNodeWhoAmI)jsonText. A null string makes Encoding.GetBytes throw
        /// ArgumentNullException before any parsing happens, and malformed JSON makes ReadObject
        /// throw a SerializationException, so callers get an exception rather than a null result in
        /// both cases.
        /// </summary>
        public static explicit operator JSONPrintNodeWhoAmI(string inJson)
        {
            DataContractJsonSerializer dataContractJsonSerializer = roSerializer;
            // UTF-8 is the encoding the JSON serializer expects to find in the stream by default,
            // so the bytes need to be produced in UTF-8.
            Encoding uTF = Encoding.UTF8;
            MemoryStream stream = new MemoryStream(uTF.GetBytes(inJson));
            return dataContractJsonSerializer.ReadObject(stream) as JSONPrintNodeWhoAmI;
        }

        /// <summary>
        /// JSON keys are matched case-sensitively, so this member binds only to "ApiKeys" with a
        /// capital A, unlike the camelCase keys further down; "apiKeys" would be ignored and the
        /// list would stay null.
        /// </summary>
        [DataMember(Name = "ApiKeys")]
        public List<object> ApiKeys
        {
            get
            {
                return _apiKeys;
            }
            set
            {
                _apiKeys = value;
            }
        }
        [DataMember(Name = "Tags")]
        public List<object> Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }
        [DataMember(Name = "canCreateSubAccounts")]
        public bool CanCreateSubAccounts
        {
            get
            {
                return _canCreateSubAccounts;
            }
            set
            {
                _canCreateSubAccounts = value;
            }
        }
        [DataMember(Name = "childAccounts")]
        public List<object> ChildAccounts
        {
            get
            {
                return _childAccounts;
            }
            set
            {
                _childAccounts = value;
            }
        }
        /// <summary>
        /// Receives a JSON array of integers, for example [12, 15] becomes a two-element list; an
        /// empty array gives an empty list, while a missing key leaves null.
        /// </summary>
        [DataMember(Name = "connected")]
        public List<int> Connected
        {
            get
            {
                return _connected;
            }
            set
            {
                _connected = value;
            }
        }
        [DataMember(Name = "creatorEmail")]
        public object CreatorEmail
        {
            get
            {
                return _creatorEmail;
            }
            set
            {
                _creatorEmail = value;
            }
        }
        [DataMember(Name = "creatorRef")]
        public object CreatorRef
        {
            get
            {
                return _creatorRef;
            }
            set
            {
                _creatorRef = value;
            }
        }
        [DataMember(Name = "credits")]
        public object Credits
        {
            get
            {
                return _credits;
            }
            set
            {
                _credits = value;
            }
        }
        [DataMember(Name = "email")]
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
            }
        }
        [DataMember(Name = "firstname")]
        public string Firstname
        {
            get
            {
                return _firstname;
            }
            set
            {
                _firstname = value;
            }
        }
        /// <summary>
        /// A JSON number with a fractional part is not accepted for this int member, so the input
        /// must carry a whole number here.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        [DataMember(Name = "lastname")]
        public string Lastname
        {
            get
            {
                return _lastname;
            }
            set
            {
                _lastname = value;
            }
        }
        [DataMember(Name = "numComputers")]
        public int NumComputers
        {
            get
            {
                return _numComputers;
            }
            set
            {
                _numComputers = value;
            }
        }
        [DataMember(Name = "permissions")]
        public List<string> Permissions
        {
            get
            {
                return _permissions;
            }
            set
            {
                _permissions = value;
            }
        }
        [DataMember(Name = "state")]
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }
        [DataMember(Name = "totalPrints")]
        public int TotalPrints
        {
            get
            {
                return _totalPrints;
            }
            set
            {
                _totalPrints = value;
            }
        }
        [DataMember(Name = "versions")]
        public List<object> Versions
        {
            get
            {
                return _versions;
            }
            set
            {
                _versions = value;
            }
        }
    }
}
