/*
 * Represents one cloud printer and fills in its details when it is built. The public constructor
 * stores the name, id, reference object and token, then Initialize fetches the printer's JSON
 * through GoogleCloudPrintManager.Instance.GetPrinter. It deserializes that JSON into a second
 * instance of this class, whose success, xsrf_token, request and printers properties take the
 * response fields. Capabilities and DisplayName are then copied from the first entry of printers.
 */
namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
	public class GoogleCloudPrinter : ALVORIAPrinter
	{
		private string AuthToken;

		private CloudPrinter _googleRefObject;

		private System.Collections.Generic.List<string> _tags;

		private bool _success;

		private string _xsrfToken;

		private Request _request;

		private System.Collections.Generic.List<Printer> _printers;

		public bool success
		{
			get
			{
				return this._success;
			}
			set
			{
				_success = value;
			}
		}

		public string xsrf_token
		{
			get
			{
				return this._xsrfToken;
			}
			set
			{
				_xsrfToken = value;
			}
		}

		public Request request
		{
			get
			{
				return this._request;
			}
			set
			{
				_request = value;
			}
		}

		public System.Collections.Generic.List<Printer> printers
		{
			get
			{
				return this._printers;
			}
			set
			{
				_printers = value;
			}
		}

		public CloudPrinter GoogleRefObject
		{
			get
			{
				return this._googleRefObject;
			}
			set
			{
				_googleRefObject = value;
			}
		}

		public System.Collections.Generic.List<string> tags
		{
			get
			{
				return this._tags;
			}
			set
			{
				_tags = value;
			}
		}

		/// <summary>
		/// Json.NET builds response objects through this empty constructor, so deserializing does
		/// not run Initialize and start another fetch.
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		private GoogleCloudPrinter()
		{
		}

		public GoogleCloudPrinter(string inAuthToken, string inName, string inId, CloudPrinter inGoogleRefObject)
		{
			base.UniqueName = inName;
			base.Id = inId;
			this.GoogleRefObject = inGoogleRefObject;
			this.AuthToken = inAuthToken;
			this.Initialize();
		}

		private void Initialize()
		{
			GoogleCloudPrinter googleCloudPrinter = null;
			// Id and AuthToken must already be set; this call is outside the try, so its
			// exceptions reach the constructor's caller.
			string printer = GoogleCloudPrintManager.Instance.GetPrinter(this.AuthToken, base.Id);
			try
			{
				googleCloudPrinter = (GoogleCloudPrinter)Newtonsoft.Json.JsonConvert.DeserializeObject(printer, typeof(GoogleCloudPrinter));
				// An empty or missing printers list throws here; the catch swallows it and leaves
				// the values not yet assigned unset.
				this.Capabilities = googleCloudPrinter.printers[0].capabilities.PrinterCapabilities;
				base.DisplayName = googleCloudPrinter.printers[0].displayName;
			}
			catch (System.Exception)
			{
			}
		}
	}
}
