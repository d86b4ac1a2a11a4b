/*
 * Builds a JSONError from a bare message, for errors that carry no SharePoint error code: the code
 * is empty and the message is tagged with language en-us.
 */
namespace SharepointRESTAPI.JSON.Sharepoint
{
    public class UnspecificError : JSONError
    {
        public UnspecificError(string inMessage) : base()
        {
            this.odata_error = new JSONOdataError();
            this.odata_error.code = string.Empty;
            this.odata_error.message = new JSONMessage();
            this.odata_error.message.lang = "en-us";
            this.odata_error.message.value = inMessage;
        }
    }
}
