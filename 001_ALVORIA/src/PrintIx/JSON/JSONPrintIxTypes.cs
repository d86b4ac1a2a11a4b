/*
 * Maps JSON onto data-contract classes for printers, print jobs and sign-in results, with each
 * DataMember name giving the exact JSON key. Three response types parse a string through an
 * explicit cast that encodes it as UTF-8 and feeds it to a serializer built once per type. The
 * job-details type goes the other way, writing its defaulted print settings as UTF-8 JSON, either
 * as a rewound stream or as a string. Properties without DataMember, such as CreatedOn and Tenant,
 * never travel in the JSON.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Capabilities
    {
        [DataMember(Name = "printer")]
        public Printer2 Printer { get; set; }

    }

    [DataContract]
    public class Color
    {
        [DataMember(Name = "option")]
        public System.Collections.Generic.List<Option> Option { get; set; }
    }

    [DataContract]
    public class Copies
    {
        /// <summary>
        /// Read from the key spelled "defaultz"; if the JSON lacks that key the value stays 0.
        /// </summary>
        [DataMember(Name = "defaultz")]
        public int Defaultz { get; set; }

        [DataMember(Name = "max")]
        public int Max { get; set; }
    }

    [DataContract]
    public class JSONActiveJob
    {
        /// <summary>
        /// Built once in the static constructor and shared by every cast; UseSimpleDictionaryFormat
        /// reads any dictionary as a plain JSON object rather than a key/value array.
        /// </summary>
        private static System.Runtime.Serialization.Json.DataContractJsonSerializer roSerializer;

        static JSONActiveJob()
        {
            System.Runtime.Serialization.Json.DataContractJsonSerializer lo_SerializerTemp = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(JSONActiveJob), new System.Runtime.Serialization.Json.DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true });
            roSerializer = lo_SerializerTemp;
        }

        /// <summary>
        /// Used as (JSONActiveJob)json; a null string throws ArgumentNullException from GetBytes
        /// and malformed JSON makes ReadObject throw.
        /// </summary>
        public static explicit operator JSONActiveJob(string inJson)
        {
            return (JSONActiveJob)roSerializer.ReadObject(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(inJson)));
        }

        [DataMember(Name = "tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// Typed as object, so the JSON value's shape is not fixed by this contract.
        /// </summary>
        [DataMember(Name = "sortOrder")]
        public object SortOrder { get; set; }

        [DataMember(Name = "success")]
        public bool Success { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "jobs")]
        public System.Collections.Generic.List<Job> Jobs { get; set; }

        [DataMember(Name = "page")]
        public Page Page { get; set; }

    }

    [DataContract]
    public class JSONPrintIxAuthResult
    {
        /// <summary>
        /// Without a Name the property name itself is the JSON key, hence the snake_case.
        /// </summary>
        [DataMember]
        public string access_token { get; set; }
        [DataMember]
        public string refresh_token { get; set; }
        [DataMember]
        public int expires_in { get; set; }
        /// <summary>
        /// Not a DataMember, so it is never read from or written to JSON; the initializer covers
        /// only instances made with new.
        /// </summary>
        public System.DateTime CreatedOn { get; set; } = System.DateTime.UtcNow;

        /// <summary>
        /// The serializer creates objects without running constructors or initializers, so this
        /// callback is what stamps CreatedOn with the UTC time of parsing.
        /// </summary>
        [OnDeserialized]
        private void SetCreatedOnAfterRead(StreamingContext inContext)
        {
            CreatedOn = System.DateTime.UtcNow;
        }

        /// <summary>
        /// Unlike the other two parsers, built with default settings.
        /// </summary>
        private static System.Runtime.Serialization.Json.DataContractJsonSerializer roSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(JSONPrintIxAuthResult));


        public static explicit operator JSONPrintIxAuthResult(string inJson)
        {
            return (JSONPrintIxAuthResult)roSerializer.ReadObject(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(inJson)));
        }
    }

    [DataContract]
    public class JSONPrintIxJob
    {
        private static System.Runtime.Serialization.Json.DataContractJsonSerializer roSerializer;

        static JSONPrintIxJob()
        {
            System.Runtime.Serialization.Json.DataContractJsonSerializer lo_SerializerTemp = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(JSONPrintIxJob), new System.Runtime.Serialization.Json.DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true });
            roSerializer = lo_SerializerTemp;
        }

        /// <summary>
        /// Same parse pattern as JSONActiveJob, over this type's shared serializer.
        /// </summary>
        public static explicit operator JSONPrintIxJob(string inJson)
        {
            return (JSONPrintIxJob)roSerializer.ReadObject(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(inJson)));
        }

        [DataMember(Name = "job")]
        public Job Job { get; set; }

        [DataMember(Name = "_links")]
        public JobLinks Links { get; set; }

        [DataMember(Name = "success")]
        public bool Success { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "uploadLinks")]
        public System.Collections.Generic.List<UploadLink> UploadLinks { get; set; }

    }

    [DataContract]
    public class JSONPrintIxJobDetails
    {
        /// <summary>
        /// The initializers give a full default request when built with new: color, simplex, auto
        /// orientation, one copy, na_letter, fit.
        /// </summary>
        [DataMember(Name = "color")]
        public bool Color { get; set; } = true;

        [DataMember(Name = "duplex")]
        public string Duplex { get; set; } = "simplex";

        [DataMember(Name = "page_orientation")]
        public string PageOrientation { get; set; } = "auto";

        [DataMember(Name = "copies")]
        public int Copies { get; set; } = 1;

        [DataMember(Name = "media_size")]
        public string MediaSize { get; set; } = "na_letter";

        [DataMember(Name = "scaling")]
        public string Scaling { get; set; } = "fit";

        /// <summary>
        /// The caller gets a stream positioned at 0 holding the JSON and must dispose it.
        /// </summary>
        public System.IO.MemoryStream ToJsonStreamUTF8()
        {
            System.IO.MemoryStream loMemoryStream = null;
            System.Runtime.Serialization.Json.DataContractJsonSerializer loSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(JSONPrintIxJobDetails));
            loMemoryStream = new System.IO.MemoryStream();
            loSerializer.WriteObject(loMemoryStream, this);
            var lcJson = System.Text.Encoding.UTF8.GetString(loMemoryStream.ToArray(), 0, (int)loMemoryStream.Position);
            // Rewinding is needed because WriteObject leaves Position at the end, where a reader
            // would find nothing.
            loMemoryStream.Seek(0, System.IO.SeekOrigin.Begin);
            return loMemoryStream;
        }

        public string ToJsonStringUTF8()
        {
            string lcJsonString = "";
            using (var loMemoryStream = new System.IO.MemoryStream())
            {
                new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(JSONPrintIxJobDetails)).WriteObject(loMemoryStream, this);
                // After WriteObject, Position equals the number of bytes written, so the whole
                // JSON is decoded.
                lcJsonString = System.Text.Encoding.UTF8.GetString(loMemoryStream.ToArray(), 0, (int)loMemoryStream.Position);
            }
            return lcJsonString;
        }
    }

    [DataContract]
    public class JSONPrintIxPrinter
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "capabilities")]
        public Capabilities Capabilities { get; set; }

        [DataMember(Name = "_links")]
        public Links Links { get; set; }

        /// <summary>
        /// Outside the data contract, so JSON ignores it and it stays null until code assigns it.
        /// </summary>
        public PrintIxTenant Tenant { get; set; }
    }
}
