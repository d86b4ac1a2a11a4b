/*
 * Reads a print job status from JSON text through an explicit string cast. It also maps the
 * free-text state onto a fixed enum, so callers can branch on it.
 */
using ALVORIA.MSGraphAPI;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
	[DataContract]
	public class JSONPrintJobStatus
	{
		public enum eJobState
		{
			unknown,
			pending,
			pendingHeld,
			processing,
			paused,
			stopped,
			completed,
			canceled,
			aborted
		};

		public eJobState JobState
		{
			get
			{
				eJobState js = eJobState.unknown;
				// The generic TryParse is case-sensitive and returns false for a null state. So
				// "pendingHeld" gives pendingHeld, while "PendingHeld" or a missing state falls
				// back to unknown.
				if (Enum.TryParse<eJobState>(state, out js))
				{
					return js;
				}
				return eJobState.unknown;
			}
		}

		// Properties
		// Job state
		[DataMember]
		public string state { get; set; }

		// Job state description.
		[DataMember]
		public string description { get; set; }

		// Indicates whether the job is executed by the printer.
		[DataMember]
		public bool isAcquiredByPrinter { get; set; }

		// List of detailed job states.
		[DataMember]
		public List<string> details { get; set; }
		private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONPrintJobStatus));

		/// <summary>
		/// The text is encoded as UTF-8 and read with the shared serializer built once for this
		/// type.
		/// </summary>
		public static explicit operator JSONPrintJobStatus(string inJson)
		{
			return (JSONPrintJobStatus)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
		}
	}
}
