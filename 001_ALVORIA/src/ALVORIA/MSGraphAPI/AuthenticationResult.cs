/*
 * Holds a token response, with its token type, access token, resource and lifetime fields kept as
 * the strings received, and builds one from JSON through an explicit string conversion.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI
{
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
            // Records when the object was constructed, in UTC so the value compares across time
            // zones.
            CreatedOn = DateTime.UtcNow;
        }
        [DataMember]
        public string token_type { get; set; }
        [DataMember]
        public string expires_in { get; set; }
        [DataMember]
        public string ext_expires_in { get; set; }
        [DataMember]
        public string expires_on { get; set; }
        [DataMember]
        public string not_before { get; set; }
        [DataMember]
        public string resource { get; set; }
        [DataMember]
        public string access_token { get; set; }

  
        public DateTime CreatedOn { get; set; }

        static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(AuthenticationResult));
        public static explicit operator AuthenticationResult(string inJson)
        {
            // Input is encoded as UTF-8 before parsing; malformed JSON throws to the caller.
            return (AuthenticationResult)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }
        
    }
}
