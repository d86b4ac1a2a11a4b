/*
 * Describes a document to be uploaded for printing (its MIME type, display name and size in
 * bytes), wrapped under a "properties" key, and converts both levels to and from JSON. Each class
 * keeps a static serializer that its explicit string cast uses for reading. Its _jss override
 * hands the base JSONSerializable a newly built serializer on each access.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
	// SchemaClassPath="ALVORIA.MSGraphAPI.UniversalPrint" Name="PrintDocumentUploadSession"	//{
	//	"properties": {
	//		"contentType": "string",
	//		"documentName": "string",
	//		"size": 0
	//	}
	//}
	[DataContract]
	public class JSONPrintDocumentUploadSession : JSONSerializable
	{
		private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONPrintDocumentUploadSession));
		protected override DataContractJsonSerializer _jss
		{
			get
			{
				return new DataContractJsonSerializer(typeof(JSONPrintDocumentUploadSession));
			}
		}

		/// <summary>
		/// The text is decoded as UTF-8 before reading, so {"properties":{"size":1024}} yields
		/// properties.size 1024, with contentType and documentName left null.
		/// </summary>
		public static explicit operator JSONPrintDocumentUploadSession(string inJson)
		{
			return (JSONPrintDocumentUploadSession)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
		}
		// Properties
		[DataMember]
		public JSONPrintDocumentUploadProperties properties { get; set; }
	}


	/// <summary>
	/// The inner object of the upload session. size is a long, so byte counts above int.MaxValue
	/// still fit.
	/// </summary>
	[DataContract]
	public class JSONPrintDocumentUploadProperties : JSONSerializable
	{
		// MIME type of document data.
		[DataMember]
		public string contentType { get; set; }

		// Display name of document.
		[DataMember]
		public string documentName { get; set; }

		// Size of the document - in bytes.
		[DataMember]
		public long size { get; set; }
		private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONPrintDocumentUploadProperties));
		protected override DataContractJsonSerializer _jss
		{
			get
			{
				return new DataContractJsonSerializer(typeof(JSONPrintDocumentUploadProperties));
			}
		}

		public static explicit operator JSONPrintDocumentUploadProperties(string inJson)
		{
			return (JSONPrintDocumentUploadProperties)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
		}

	}
}
