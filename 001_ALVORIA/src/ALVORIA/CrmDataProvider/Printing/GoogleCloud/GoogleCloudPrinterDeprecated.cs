/*
 * Older form of the cloud printer wrapper. The constructor stores the name, id, reference object
 * and token, then Initialize fetches the printer JSON through
 * GoogleCloudPrintManager.Instance.GetPrinter. It deserializes that JSON into JsonResult and
 * copies Capabilities and DisplayName from the first printer.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class GoogleCloudPrinterDeprecated : ALVORIAPrinter
    {
		private string AuthToken;
        private CloudPrinter _GoogleRefObject;
		private List<string> _tags;

		public CloudPrinter GoogleRefObject
		{
            get
            {
                return this._GoogleRefObject;
            }
            set
            {
                this._GoogleRefObject = value;
            }
        }
		
		public List<string> tags
		{
			get
			{
				return this._tags;
			}
			set
			{
				this._tags = value;
			}
		}

        public GoogleCloudPrinterDeprecated(string inAuthToken, string inName, string inId, CloudPrinter inGoogleRefObject)
		{
			this.UniqueName = inName;
			this.Id = inId;
			this.GoogleRefObject = inGoogleRefObject;
            this.AuthToken = inAuthToken;
			this.Initialize();
		}
        private void Initialize()
        {
            JsonResult Printer = null;
			
            // The constructor must set Id and AuthToken before this runs; the call is outside the
            // try, so its exceptions propagate.
            string printer = GoogleCloudPrintManager.Instance.GetPrinter(this.AuthToken, this.Id);
	        
			try
			{
            
                Printer = (JsonResult) Newtonsoft.Json.JsonConvert.DeserializeObject(printer, typeof(JsonResult));
                // Any failure from here on, including an empty printers list, is swallowed.
                this.Capabilities = Printer.printers[0].Capabilities;
                this.DisplayName = Printer.printers[0].DisplayName;
				
            }
            catch (Exception)
            {
            
            }
        }        
    }
}
