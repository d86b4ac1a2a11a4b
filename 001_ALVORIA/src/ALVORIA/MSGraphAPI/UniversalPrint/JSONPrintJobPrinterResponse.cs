using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
	// SchemaClassPath="ALVORIA.MSGraphAPI.UniversalPrint" Name="printJob"	//{
	//	"@odata.context": "string",
	//	"id": "string",
	//	"createdDateTime": "string",
	//	"isFetchable": true,
	//	"redirectedFrom": {},
	//	"redirectedTo": {},
	//	"createdBy": {
	//		"@odata.context": "string",
	//		"user": {
	//			"@odata.context": "string",
	//			"id": "string",
	//			"claims": [
	//				{}
	//			],
	//			"claimsJson": "string",
	//			"created": "string",
	//			"id": "string",
	//			"isShared": {},
	//			"name": "string",
	//			"objectId": {},
	//			"password": "string"
	//		}
	//	},
	//	"status": {
	//		"state": "string",
	//		"description": "string",
	//		"isAcquiredByPrinter": true,
	//		"details": [
	//			{
	//				"state": "string",
	//				"description": "string",
	//				"isAcquiredByPrinter": true,
	//				"details": [
	//					{}
	//				]
	//			}
	//		]
	//	},
	//	"configuration": {
	//	},
	//	"documents": []
	//}
	[DataContract]
	public class JSONPrintJobPrinterResponse
	{
		// Properties
		[DataMember(Name = "@odata.context")]
		public string OdataContext { get; set; }

		// Identifier of the print job.
		// Read-only.
		[DataMember]
		public string id { get; set; }

		// Date and time of the job creation.
		[DataMember]
		public string createdDateTime { get; set; }

		// True if the print job can be cached locally; false if the job must be resubmitted for each printer it should be redirected to.
		[DataMember]
		public bool isFetchable { get; set; }

		// Internal printer identifier + createdDateTime for the originating job this was
		// redirected from. Format will be of "{printerId}\{redirectedFromCreatedDateTime}";
		// redirectedFrom will be null if this is the original job.
		// Not exposed publically.
		// Read-Only.
		[DataMember]
		public object redirectedFrom { get; set; }

		// Internal printer identifier + createdDateTime, in case this job has been redirected
		// to a child printerShare. Format will be of "{printerId}\{redirectedToCreatedDateTime}";
		// redirectedTo will be null if this is the redirected job.
		// Not exposed publically.
		// Read-only.
		[DataMember]
		public object redirectedTo { get; set; }

		//
		// Summary:
		//     Information about the user that created the print job.
		//     Read-only.
		[DataMember]
		public CreatedBy createdBy { get; set; }

		// Status of the job.
		// Read-only.
		[DataMember]
		public Status status { get; set; }

		//
		// Summary:
		//     Capabilities of the printer that this job should be printed on.
		//     Read-only.
		[DataMember]
		public ConfigurationPrinter configuration { get; set; }

		// List of documents that make up the print job.
		// Read-only.
		[DataMember]
		public List<Document> documents { get; set; }
		/// <summary>
		/// Shared serializer for reading job responses. This type has no write path of its own.
		/// </summary>
		private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONPrintJobPrinterResponse));

		public static explicit operator JSONPrintJobPrinterResponse(string inJson)
		{
			return (JSONPrintJobPrinterResponse)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
		}
	}
}
