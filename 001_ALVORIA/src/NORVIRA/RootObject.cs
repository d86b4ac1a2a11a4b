using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;
using ALVORIA.CrmDataProvider;

namespace NORVIRA
{
	public class RootObject
	{
		public ResultEnvelope d { get; set; }

		public RestError error { get; set; }

		public string objectApiCall { get; set; }

		public string objectApiCallParameters { get; set; }


		/// <summary>
		/// The json serialize used to read a result object from a json string.
		/// </summary>
		static readonly DataContractJsonSerializer json_serialize = new DataContractJsonSerializer(typeof(RootObject));

		/// <summary>
		/// Performs an explicit conversion from <see cref="System.String"/> to <see cref="NORVIRA.RootObject"/>.
		/// </summary>
		/// <param name="inJson">The in JSON.</param>
		/// <returns>The result of the conversion.</returns>
		public static explicit operator RootObject(string inJson)
		{
			// The text is read as UTF-8; malformed JSON makes ReadObject throw rather than return
			// null.
			return (RootObject)json_serialize.ReadObject(new MemoryStream(UTF8Encoding.UTF8.GetBytes(inJson)));
		}

		private FieldsObject responseFieldObject;

		/// <summary>
		/// Returns the inner fields held by this result object.
		/// </summary>
		/// <returns>returns the inner content as a <see cref="NORVIRA.FieldsObject"/></returns>
		internal FieldsObject GetFields()
		{
			return responseFieldObject;
		}

		/// <summary>
		/// Associate the content embedded in this result object with a responsefieldobject.
		/// </summary>
		/// <param name="fields"></param>
		internal void SetFields(FieldsObject fields)
		{
			this.responseFieldObject = fields;
		}

		/// <summary>
		/// Every read of ParameterName consumes a number, so two reads give names ending in 1 and
		/// then 2.
		/// </summary>
		internal int parameterCounter = 0;
		/// <summary>
		/// Increments the counter and returns a unique parameter name
		/// </summary>
		public string ParameterName
		{
			get
			{
				// The counter increments before use, so numbering starts at 1, not 0.
				parameterCounter++;
				return ResourceLookup.ars(-1283053729) + parameterCounter;
			}
		}

		/// <summary>
		/// Copies the counter and fields, so if src is at 3, the next name here ends in 4. A null
		/// src leaves this unchanged.
		/// </summary>
		public void Sync(RootObject src)
		{
			if (src != null)
			{
				parameterCounter = src.parameterCounter;
				SetFields(src.GetFields());
			}
		}

		public string ErrorResponse { get; set; }
	}
}
