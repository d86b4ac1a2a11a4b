/*
 * Reads a JSON upload-session reply. The explicit string conversion sends the UTF-8 bytes through
 * one static serializer and fills three members keyed by their property names. Keys absent from
 * the reply stay null.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract()]
    public class JSONUploadSessionResponse
    {
        private string uploadUrlValue;

        private string expirationDateTimeValue;

        private List<string> nextExpectedRangesValue;

        private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONUploadSessionResponse));

        /// <summary>
        /// Invalid JSON throws from ReadObject, and a null input fails in GetBytes.
        /// </summary>
        public static explicit operator JSONUploadSessionResponse(string inJson)
        {
            return (JSONUploadSessionResponse)roSerializer.ReadObject((Stream)new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }

        [DataMember]
        public string uploadUrl
        {
            get
            {
                return uploadUrlValue;
            }
            set
            {
                uploadUrlValue = value;
            }
        }

        /// <summary>
        /// Kept as the raw string from the reply with no parsing, so any expiry check must parse it
        /// first.
        /// </summary>
        [DataMember]
        public string expirationDateTime
        {
            get
            {
                return expirationDateTimeValue;
            }
            set
            {
                expirationDateTimeValue = value;
            }
        }

        /// <summary>
        /// Each entry is a string exactly as the reply writes it. The list is null, not empty, when
        /// the key is missing.
        /// </summary>
        [DataMember]
        public List<string> nextExpectedRanges
        {
            get
            {
                return nextExpectedRangesValue;
            }
            set
            {
                nextExpectedRangesValue = value;
            }
        }
    }
}
